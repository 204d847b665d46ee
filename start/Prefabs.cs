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
