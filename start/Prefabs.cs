using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

namespace Start
{
    /// <summary>
    /// The prefab table, beside the scene table: Resources path -> the game's components and named children a prefab
    /// holds, found from the code's own lookups (the X.instance each sets in Awake, GetComponent, transform.Find,
    /// FindObjectOfType, the tags it searches for). Composition only: art stays blank, and the serialised references
    /// the table does not set come from the engine stand-in's placeholder rule. A path not in the table loads blank.
    /// </summary>
    internal static class Prefabs
    {
        public static void Register() { Engine.PrefabContents = Contents; }

        private static Action<GameObject> Contents(string path)
        {
            string[] parts = path.Split('/');
            if (parts.Length == 3 && parts[0] == "Spiders" && parts[2] == "SpiderDataBundle") return go => Bundle(go, parts[1]);
            if (parts.Length == 2 && parts[0] == "Habitats") return Habitat;
            if (parts.Length == 2 && parts[0] == "Food2" && parts[1].EndsWith("Dead") && FoodKind(parts[1].Substring(0, parts[1].Length - 4)) != null) return DeadFood;
            if (parts.Length == 2 && parts[0] == "Food2" && FoodKind(parts[1]) != null) return go => Food(go, FoodKind(parts[1]));
            switch (path)
            {
                case "Spiders/SpiderUnlockCommon": return SpiderUnlockCommon;
                case "Crates/Regular": return Crate;
                case "DailyPrizeGame": return DailyPrizeGame;
                case "Pickups/GenericPickup": return GenericPickup;
                case "Teleporter": return Teleporter;
                case "ARScenePrefab":
                case "ARPack": return ARScene;
                case "Crates/RegularAR": return ARCrates;
                case "TRUFly":
                case "TRUMoth": return Flyer;
                default: return null;
            }
        }

        /// <summary>
        /// A species' bundle: its habitat (the habitat its data names), its common name, the regular crate, and the
        /// special feeding of the three themed species the code gives one (the pirate's sword, the robot's laser, the
        /// zombie's spit). A species without data has no bundle (the code then falls back to Spiders/Debug).
        /// </summary>
        private static void Bundle(GameObject go, string species)
        {
            TextAsset info = Resources.Load<TextAsset>("Spiders/" + species + "/Info");
            if (info == null && species != "Debug") return;
            SpiderDataBundle bundle = go.AddComponent<SpiderDataBundle>();
            bundle.m_NewHabitat = info == null ? "Scrubland" : Json(info.text, "habitatImage");
            bundle.m_CommonName = info == null ? species : Json(info.text, "shortName");
            bundle.m_Crate = Resources.Load<GameObject>("Crates/Regular");
            bundle.m_SpecialFeeding = species == "Pirate" ? SpiderDataBundle.SpecialFeedType.Sword
                : species == "Robot" ? SpiderDataBundle.SpecialFeedType.Shoot
                : species == "Zombie" ? SpiderDataBundle.SpecialFeedType.Spit : SpiderDataBundle.SpecialFeedType.None;
        }

        private static string Json(string text, string key)
        {
            using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(text))
                return doc.RootElement.GetProperty(key).GetString();
        }

        /// <summary>
        /// What every habitat shares: the controller that takes the taps (with the food drag beside it), the spider
        /// with its swipe detector, the habitat camera, and the helpers the controller and the spider find.
        /// </summary>
        private static void SpiderUnlockCommon(GameObject go)
        {
            CrateDeliveryController controller = (CrateDeliveryController)Add(go, "CrateDeliveryController", "DeliveryFoodController");
            GameObject spider = Child(go, "Spider", "BoxCollider", "DeliverySpider", "SwipeDetector");
            spider.tag = "Player";
            spider.SetActive(false);
            controller.sceneSpider = spider.GetComponent<DeliverySpider>();
            // The mouth the spider holds its food by (the food's parent while eaten: a tap on the food looks at it).
            Point(controller.sceneSpider, "mouthAnchor", Child(spider, "MouthAnchor").transform);
            Child(go, "DeliveryCamera", "CrateDeliveryCamera", "DeliveryCameraSettings");
            Child(go, "FloorCollider", "BoxCollider", "DeliveryFloor");
            Child(go, "PickupEmitter", "PickupEmitter");
            Child(go, "PickupTargetXP");
            Child(go, "PickupTargetCurrency");
            Child(go, "RangeMarker", "RangeMarker");
            Child(go, "HumiditySprayer", "HumiditySprayer");
            Child(go, "ScreenCleaner", "ScreenCleaner");
            Child(go, "GooSplatter", "GooSplatter");
        }

        /// <summary>A habitat: its floor, which the spider walks on and the food lands on (the controller's floor
        /// collider, which it finds on waking, is in the common part).</summary>
        private static void Habitat(GameObject go)
        {
            Child(go, "Floor", "BoxCollider").tag = "Floor";
        }

        /// <summary>The delivery crate: the crate the player taps, its second stage and its ribbon.</summary>
        private static void Crate(GameObject go)
        {
            GameObject crate = Child(go, "Crate", "BoxCollider", "Animation", "AudioSource", "DeliveryCrate1");
            Child(crate, "Ribbon", "CrateRibbon");
        }

        /// <summary>
        /// The daily prize game: its camera, in front of three crates the player picks from, each in its slot in a
        /// row (DailyPrizeCrate1 to 3, the names the game matches to the popup's prize cards), with its ribbon.
        /// </summary>
        private static void DailyPrizeGame(GameObject go)
        {
            DailyPrizeCrateGame game = (DailyPrizeCrateGame)Add(go, "DailyPrizeCrateGame");
            game.cam = Child(go, "PrizeCamera", "Camera").GetComponent<Camera>();
            game.cam.transform.position = new Vector3(0f, 1f, -5f);
            game.crates = new DailyPrizeCrate[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject slot = Child(go, "DailyPrizeCrate" + (i + 1));
                GameObject crate = Child(slot, "PrizeCrate", "BoxCollider", "Animation", "AudioSource", "DailyPrizeCrate");
                Child(crate, "Ribbon", "DailyPrizeRibbon");
                slot.transform.position = new Vector3(i - 1f, 0f, 0f);
                game.crates[i] = crate.GetComponent<DailyPrizeCrate>();
            }
        }

        /// <summary>A coin or XP pickup: the body it falls with, the collider a tap hits, its sound and fade, and the
        /// billboard and the sprites it shows, its shadow, and the collider taps hit once it rests (on a child: a hit on it is a hit on the pickup's body).</summary>
        private static void GenericPickup(GameObject go)
        {
            Pickup pickup = (Pickup)Add(go, "Pickup", "Rigidbody", "BoxCollider", "Animation", "AudioSource");
            Child(go, "Billboard", "Billboard");
            pickup.secondaryCollider = Child(go, "RestingCollider", "BoxCollider").GetComponent<BoxCollider>();
            pickup.secondaryCollider.enabled = false;
            pickup.shadowTransform = Child(go, "Shadow").transform;
            pickup.innerSprites = Child(go, "Sprites", "MeshRenderer", "AnimatedPickupSprites").GetComponent<AnimatedPickupSprites>();
            // Its sprite sheet: 4 by 4 frames (Pickup.Init starts each pickup on one of 16).
            pickup.innerSprites.uvTileX = 4;
            pickup.innerSprites.uvTileY = 4;
        }

        /// <summary>
        /// How each food of the species' food lists moves once dropped (FoodData names them): flies and moths fly,
        /// crickets and locusts hop, worms and caterpillars crawl as worms, roaches and beetles crawl.
        /// </summary>
        private static string FoodKind(string food)
        {
            switch (food)
            {
                case "Fly": case "Moth": return "FlyingFood";
                case "Cricket": case "Locust": return "HoppingFood";
                case "Silkworm": case "Mealworm": case "Caterpillar": return "WormFood";
                case "Cockroach": case "StagBeetle": return "CrawlingFood";
                default: return null;
            }
        }

        /// <summary>A live food: the body it falls with, the collider the spider and the taps meet, its model's
        /// animator, and for a flyer the part a tap on it hits.</summary>
        private static void Food(GameObject go, string kind)
        {
            Add(go, "Rigidbody", "BoxCollider", "AudioSource");
            Child(go, "Model", "Animator");
            if (kind == "FlyingFood") Child(go, "Touchable", "FlyingFoodTouchable");
            Add(go, kind);
        }

        /// <summary>What is left of a food once eaten: a tap clears it.</summary>
        private static void DeadFood(GameObject go)
        {
            Add(go, "BoxCollider", "DeadFoodPickup");
        }

        /// <summary>
        /// The teleporter the habitat spider leaves through for AR: its grow and shrink clips sit on the parent of the
        /// teleporter itself (whose animation's events show the spiral, hide the spider and change the scene).
        /// </summary>
        private static void Teleporter(GameObject go)
        {
            go.AddComponent<Animation>();
            Child(go, "Teleporter", "Animation", "DeliveryCollectionTeleporter");
        }

        /// <summary>
        /// The AR scene: the AR camera (Vuforia's behaviour), the user-defined target builder, the controller, the
        /// pointer to an off-screen spider, the shadow caster, and the target template the controller copies for each
        /// target it builds. The template holds, inactive until its target is found, the delivery target (the spider
        /// and its crate group) in its shrinking container, the floor the spider walks on and the tap marker.
        /// </summary>
        internal static void ARScene(GameObject go)
        {
            GameObject camera = Child(go, "ARCamera", "Camera", "Vuforia.VuforiaBehaviour");
            GameObject builder = Child(go, "UserDefinedTargetBuilder", "Vuforia.UserDefinedTargetBuildingBehaviour");
            GameObject template = Child(go, "UserDefinedTarget", "Vuforia.ImageTargetBehaviour", "ARTargetLostAndFound");
            GameObject container = Child(template, "TargetContainer", "Animation");
            GameObject delivery = Child(container, "DeliveryTarget", "AudioSource", "Animation");
            ARCrateSwapper swapper = (ARCrateSwapper)Add(Child(delivery, "CrateGroup", "Animation"), "ARCrateSwapper");
            Crates(swapper.gameObject, swapper);
            ARSpider spider = (ARSpider)Add(Child(delivery, "ARSpider", "BoxCollider"), "ARSpider", "SwipeDetector");
            ARDeliveryTarget target = (ARDeliveryTarget)Add(delivery, "ARDeliveryTarget");
            Point(target, "crateGroup", swapper);
            Point(target, "spider", spider);
            Child(template, "Floor", "BoxCollider", "ARFloor");
            Child(template, "TargetMarker", "MeshRenderer", "TargetMarker");
            foreach (Transform part in template.transform) part.gameObject.SetActive(false);
            Child(go, "PointToSpider", "PointToSpider");
            GameObject shadow = Child(go, "Shadow", "Camera", "CharacterShadowAlt");
            ARTestController controller = (ARTestController)Add(Child(go, "ARController"), "ARTestController");
            Point(controller, "qcarBehaviour", camera.GetComponent<Vuforia.VuforiaBehaviour>());
            Point(controller, "targetBuilder", builder.GetComponent<Vuforia.UserDefinedTargetBuildingBehaviour>());
            Point(controller, "imageTargetTemplate", template.GetComponent<Vuforia.ImageTargetBehaviour>());
            Point(controller, "shadow", shadow.GetComponent<CharacterShadowAlt>());
            Point(controller, "swapper", swapper);
        }

        /// <summary>A fly or moth of the toy spider's game: the collider a tap hits, its animator, the flyer.</summary>
        private static void Flyer(GameObject go)
        {
            Add(go, "BoxCollider", "Animator", "TRUFlyer");
        }

        /// <summary>A special spider's AR crates, which the crate swapper puts in place of the scene's.</summary>
        private static void ARCrates(GameObject go)
        {
            Crates(go, null);
        }

        /// <summary>The AR crate pair: the crate the player taps and its exploding second stage.</summary>
        private static void Crates(GameObject go, ARCrateSwapper swapper)
        {
            DeliveryCrate2 second = (DeliveryCrate2)Add(Child(go, "Crate_Secondary", "Animation"), "DeliveryCrate2");
            GameObject primary = Child(go, "Crate_Primary", "BoxCollider", "Animation", "AudioSource");
            DeliveryCrate3 crate = (DeliveryCrate3)Add(primary, "DeliveryCrate3");
            Child(primary, "Ribbon", "CrateRibbon");
            Point(crate, "stage2Crate", second);
            if (swapper == null) return;
            Point(swapper, "crate1", crate);
            Point(swapper, "crate2", second);
        }

        /// <summary>
        /// Points a serialised field at a part of the prefab; the blank placeholder the engine made for it when the
        /// component was added is taken out of the prefab.
        /// </summary>
        private static void Point(Component owner, string field, UnityEngine.Object value)
        {
            System.Reflection.FieldInfo f = owner.GetType().GetField(field);
            UnityEngine.Object old = f.GetValue(owner) as UnityEngine.Object;
            f.SetValue(owner, value);
            GameObject blank = old is Component ? ((Component)old).gameObject : old as GameObject;
            if (blank != null && old != value && blank.transform.parent == owner.transform) blank.transform.parent = null;
        }

        private static GameObject Child(GameObject parent, string name, params string[] types)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            Add(go, types);
            return go;
        }

        /// <summary>Adds the game's (or the engine's) components of those names; returns the first.</summary>
        private static Component Add(GameObject go, params string[] types)
        {
            Component first = null;
            foreach (string name in types)
            {
                Type type = Program.GameType(name) ?? Program.GameType("UnityEngine." + name);
                Component c = go.AddComponent(type);
                if (first == null) first = c;
            }
            return first;
        }
    }
}
