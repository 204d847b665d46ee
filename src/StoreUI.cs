/*
 * Store screen built on the parchment menu. Populate turns each item of the main store front into
 * a tilted tile named after the item, with payout and cost labels and a purchased state, and hands
 * it PurchaseCallback. PurchaseCallback blocks real-money items under the child lock; otherwise it
 * buys through the store manager, shows the bought card and greys out finished one-time items via
 * UpdateSinglePurchaseItem, which finds tiles by name. Closing rolls up the scrolls, and their
 * callback deactivates the object, clears the grid and calls the base hide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BrivaRo.Store;
using EvneDor.Store.Core;

public class StoreUI : ParchmentMenu
{
    /// <summary>
    /// Largest tilt in degrees, either side of upright, applied to each tile's z rotation.
    /// </summary>
    private const float m_ROT_RANGE = 2.5f;

    [SerializeField]
    private GameObject m_SpiderWranglerTemplate;

    /// <summary>
    /// Overlay paired with the please-wait popup by PurchaseFadePanelIn and PurchaseFadePanelOut.
    /// The purchase handlers and ChildLockPopup's hide callback call the Out side.
    /// </summary>
    [SerializeField]
    private FadePanel m_PurchaseFadePanel;

    protected override void Populate()
	{
		ClearGrid();

        EvneDor.Store.Core.StoreFront lStoreFront = SpidersStoreManager.Instance.StoreFrontCollection.GetStoreFront("MainStore");

        for(int i=0; i<lStoreFront.Items.Length; i++)
        {
            // Empty slots in the store front are skipped and get no tile.
            if(lStoreFront.Items[i] == null)
            {
                continue;
            }

            GameObject lTile = null;

            // Any item whose name contains ProPack uses the wrangler tile template. The same test
            // later picks its label and, after purchase, its gem sprite.
            if(!lStoreFront.Items[i].Name.Contains("ProPack"))
            {
                lTile = CreateTile(m_TileTemplate, lStoreFront.Items[i].Name);
            }
            else
            {
                lTile = CreateTile(m_SpiderWranglerTemplate, lStoreFront.Items[i].Name);
            }

            EvneDor.Mineria.StoreItems.CoinRewardPackage lCoinPayout = null;
            EvneDor.Mineria.StoreItems.GemRewardPackage lGemPayout = null;
            // Only the first reward is read. The as casts leave a payout null when that reward is
            // neither coins nor gems.
            if (lStoreFront.Items[i].Rewards != null && lStoreFront.Items[i].Rewards.Length > 0)
            {
                lCoinPayout = lStoreFront.Items[i].Rewards[0] as EvneDor.Mineria.StoreItems.CoinRewardPackage;
                lGemPayout = lStoreFront.Items[i].Rewards[0] as EvneDor.Mineria.StoreItems.GemRewardPackage;
            }

            int lPayoutAmount = 0;
            if (lCoinPayout != null)
            {
                lPayoutAmount = lCoinPayout.decryptedCoins;
            }
            // A gem payout overwrites a coin payout if both casts succeed. With neither, the
            // amount stays 0.
            if (lGemPayout != null)
            {
                lPayoutAmount = lGemPayout.decryptedGems;
            }

            string lGoldLabel = string.Empty;
            if(lStoreFront.Items[i].Name.Contains("ProPack"))
            {
                lGoldLabel = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderWranglerBuy).Replace("{0}",lPayoutAmount.ToString());
            }
            else if(lStoreFront.Items[i].Name == "GoldDoubler")
            {
                lGoldLabel = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.GoldDoubler);
            }
            else
            {
                // Plain items show, for example, x500 for a payout of 500, and no label when the
                // payout is 0.
                lGoldLabel = lPayoutAmount != 0 ? "x" + lPayoutAmount.ToString() : string.Empty;
            }

            EvneDor.Store.Core.InAppPurchaseCost lGemBuyCostData = null;
            EvneDor.Mineria.StoreItems.GemPackage lCost = null;
            // The first cost is cast both ways. A gem price is shown as a gem count, and an in-app
            // cost gets its label from the store manager.
            if (lStoreFront.Items[i].Costs != null && lStoreFront.Items[i].Costs.Length > 0)
            {
                lGemBuyCostData = lStoreFront.Items[i].Costs[0] as EvneDor.Store.Core.InAppPurchaseCost;
                lCost = lStoreFront.Items[i].Costs[0] as EvneDor.Mineria.StoreItems.GemPackage;
            }
            string lCostReplace = string.Empty;
            if (lCost != null)
            {
                // Exactly one gem uses the singular Gem string and any other count the plural Gems
                // string, each with the count put in place of {0}.
                if (lCost.decryptedGems == 1)
                {
                    lCostReplace = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Gem).Replace("{0}", lCost.decryptedGems.ToString());
                }
                else
                {
                    lCostReplace = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Gems).Replace("{0}", lCost.decryptedGems.ToString());
                }
            }
            else if (lGemBuyCostData != null)
            {
                // The Rate and Facebook labels are only reached when the item has neither a gem
                // cost nor an in-app cost.
                SpidersStoreManager.Instance.GetLabelCostOfItem(lGemBuyCostData, out lCostReplace);
            }
            else if(lStoreFront.Items[i].Name.Equals("Rate"))
            {
                lCostReplace = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.RateApp);
            }
            else if(lStoreFront.Items[i].Name.Equals("Facebook"))
            {
                lCostReplace = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SignIn);
            }

            // A tile counts as taken when a normal item is recorded as purchased, when the
            // Facebook item is shown while logged in, or when the Rate item is shown once
            // HasRatedApp is set.
            if((!lStoreFront.Items[i].Name.Equals("Facebook") && !lStoreFront.Items[i].Name.Equals("Rate") && SingletonMonoBehaviour<PlayerDataController>.Instance.CheckPurchase(lStoreFront.Items[i].ItemId))
                || (lStoreFront.Items[i].Name.Equals("Facebook") && FFFacebook.IsLoggedIn())
                || (lStoreFront.Items[i].Name.Equals("Rate") && SingletonMonoBehaviour<User>.Instance.GetBool("HasRatedApp")))
            {
                // A taken tile is dimmed to 0.4 alpha with the stamp shown and its button
                // disabled. Clearing tweenTarget stops the button's state colours being applied to
                // the tile.
                lTile.GetComponent<UISprite>().alpha = 0.4f;
                lTile.GetComponent<StoreBar>().PurchasedStamp.SetActive(true);
                lTile.GetComponent<UIButton>().tweenTarget = null;
                lTile.GetComponent<UIButton>().isEnabled = false;
            }

            // Init also runs for taken tiles, and is passed PurchaseCallback for StoreBar to
            // invoke with the item.
            lTile.GetComponent<StoreBar>().Init(lStoreFront.Items[i], lGoldLabel, lCostReplace, PurchaseCallback);
        }

        PopulationComplete();
        m_ParchmentScrolls.ScrollView = m_ScrollView.transform;

    }

    public void PurchaseFadePanelIn()
    {
        m_PurchaseFadePanel.gameObject.SetActive(true);
        m_PurchaseFadePanel.Fade(0.01f, 0.4f, null);
        SingletonMonoBehaviour<UI>.Instance.PleaseWaitPopup.StartPopup(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PleaseWait_Purchase));
    }

    public void PurchaseFadePanelOut()
    {
        m_PurchaseFadePanel.gameObject.SetActive(false);
        m_PurchaseFadePanel.Fade(0.4f, 0, null);
        SingletonMonoBehaviour<UI>.Instance.PleaseWaitPopup.StopPopup();;
    }

    protected override void SetMenuBar()
    {
        // Buttons are rebuilt inside CloseBar's callback. The bar then reopens with the Social,
        // Settings and Back buttons.
        SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar(
            () =>
            {
                SingletonMonoBehaviour<UI>.Instance.MenuBar.ClearAll();
                SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("SOCIAL", "Icon_Trophy", SingletonMonoBehaviour<UI>.Instance.Colour_Social,
                    () =>
                    {
                        SingletonMonoBehaviour<PlatformSocialButton>.Instance.OnSocialClick();
                    }, 0.6f);
                SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("SETTINGS", "icon_settings", SingletonMonoBehaviour<UI>.Instance.Colour_Transparent,
                    () =>
                    {
                        SingletonMonoBehaviour<MenuUI>.Instance.SettingsPopup.StartPopup();
                    }, 0.95f);
                SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("BACK", "icon_back", SingletonMonoBehaviour<UI>.Instance.Colour_Transparent,
                    () =>
                    {
                        BackButtonAction();
                        SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();
                    }, 0.75f);
                SingletonMonoBehaviour<UI>.Instance.MenuBar.OpenBar();
            }
        );
        
        // Setup Store Button and perform the action to turn off the Store Action when the store button is removed.
        if(SingletonMonoBehaviour<UI>.Instance.StoreButton.GetComponent<UIPanel>().alpha != 0 && SingletonMonoBehaviour<SalesController>.Instance.LongestStoreSale() == null)
        {   
            // The store button is faded out only while it is visible and no store sale is running.
            // HideMenu fades it back in when its panel alpha is 0.
            SingletonMonoBehaviour<UI>.Instance.StoreButton.FadeOut();
        }
        
        SingletonMonoBehaviour<UI>.Instance.StoreButton.SetupSaleIcon();
    }

    private void BackButtonAction()
    {
        // If we're in the Store for normal gameplay return to the normal game scene.
        if(SingletonMonoBehaviour<ChangeScene>.Instance.GameToStoreBool())
        {
            SingletonMonoBehaviour<ChangeScene>.Instance.MenusToGame();
            return;
        }

        // if it's not, just go back to the roster.
        HideMenu();
    }

    protected override GameObject CreateTile(GameObject lTile, string lItemName)
    {
        GameObject lObj = base.CreateTile(lTile, lItemName);

        Vector3 lEuler = lObj.transform.localEulerAngles;
        // Random.Range with floats includes both ends, so each tile gets a z tilt from -2.5 to 2.5
        // degrees.
        lEuler.z = UnityEngine.Random.Range(-m_ROT_RANGE, m_ROT_RANGE);
        lObj.transform.localEulerAngles = lEuler;
        // The tile is named after the item so that UpdateSinglePurchaseItem and GoToSaleItem can
        // find it by name in the grid.
        lObj.name = lItemName;

        return lObj;
    }

    public void UpdateSinglePurchaseItem(string lItemName)
    {
        List<Transform> lList = m_Grid.GetChildList();
        for (int i = 0; i < lList.Count; i++)
        {
            // Every tile with that name is dimmed and stamped. Clearing onClick removes its click
            // actions, rather than disabling the button as Populate does.
            if(lList[i].name.Equals(lItemName))
            {
                lList[i].GetComponent<UISprite>().alpha = 0.4f;
                lList[i].transform.GetComponent<UIButton>().onClick.Clear();
                lList[i].GetComponent<StoreBar>().PurchasedStamp.SetActive(true);
            }
        }
    }

    // When exiting the Gameplay scene and going to the Roster.
    public void ReturnToMenuActive()
    {
        SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();
        // Unlike ReturnToMenuInactive, the scrolls close with no callback, so the object stays
        // active and its tiles stay in the grid.
        m_ParchmentScrolls.SetupTweenPointers();
        m_ParchmentScrolls.CloseScrolls(null);
        m_ParchmentScrolls.PauseAnimations();
    }

    // When returning to the menu from the main menu at start up.
    public void ReturnToMenuInactive()
    {
        SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();
        m_ParchmentScrolls.SetupTweenPointers();
        m_ParchmentScrolls.CloseScrolls(
        ()=>
        {
            // Same teardown as the end of HideMenu, but without showing the roster, touching the
            // store button or changing music.
            gameObject.SetActive(false);
            ClearGrid();
            base.HideMenu();
        });
        m_ParchmentScrolls.PauseAnimations();
    }

    public override void HideMenu()
    {
        SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();
        // Sound
        SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("UISounds", "UIScrollClose");

        m_ParchmentScrolls.CloseScrolls(
        ()=>
        {
            // All follow-up work waits for the scrolls to finish closing. Then the roster is
            // shown, the store button restored and the ambient music swapped.
            SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.ShowMenu();

            if (SingletonMonoBehaviour<UI>.Instance.StoreButton.GetComponent<UIPanel>().alpha == 0)
            {
                SingletonMonoBehaviour<UI>.Instance.StoreButton.FadeIn();
            }
            // Ambient Music
            if (SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic != null)
            {
                SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic.Stop();
            }
            // The current ambient track is stopped either way. The Roster track only starts when
            // MusicActive is set, and its handle is stored for the next stop.
            if (SingletonMonoBehaviour<User>.Instance.GetBool("MusicActive"))
            {
                SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic = SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("AmbientMusic", "Roster");
            }

            gameObject.SetActive(false);
            ClearGrid();
            base.HideMenu();
        });
    }

    private void PurchaseCallback(EvneDor.Store.Core.StoreItem lStoreItem)
    {
        // Items whose first cost is not an InAppPurchaseCost get null here.
        EvneDor.Store.Core.InAppPurchaseCost lCostData = lStoreItem.Costs != null && lStoreItem.Costs.Length > 0 ? lStoreItem.Costs[0] as EvneDor.Store.Core.InAppPurchaseCost : null;

        EvneDor.Mineria.StoreItems.CoinRewardPackage lGoldPayout = null;
        EvneDor.Mineria.StoreItems.GemRewardPackage lGemPayout = null;

        int lPayout = 0;

        if (lStoreItem.Rewards != null && lStoreItem.Rewards.Length > 0)
        {
            lGoldPayout = lStoreItem.Rewards[0] as EvneDor.Mineria.StoreItems.CoinRewardPackage;
            lGemPayout = lStoreItem.Rewards[0] as EvneDor.Mineria.StoreItems.GemRewardPackage;
        }
        // Here coins take priority over gems, whereas Populate lets gems win.
        if (lGoldPayout != null)
        {
            lPayout = lGoldPayout.decryptedCoins;
        }
        else if (lGemPayout != null)
        {
            lPayout = lGemPayout.decryptedGems;
        }

        // With the child lock on, no real-money purchase is made; the popup closes the fade panel.
        if (lCostData != null && SingletonMonoBehaviour<User>.Instance.GetBool(User.m_ChildLockActive))
        {
            // Returns before Purchase, so no store call or handler runs. The child lock card
            // clears the fade panel when it is hidden.
            SingletonMonoBehaviour<MenuUI>.Instance.ChildLockPopup.StartPopup();
            return;
        }

        SpidersStoreManager.Instance.Purchase(lStoreItem, new StoreManagerBase.SuccessHandler( lStoreItem2 =>
        {
            PurchaseFadePanelOut();

            // Save the Seconds played up to macro analytics.
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalTimePlayed", SingletonMonoBehaviour<User>.Instance.GetFloat("TotalTimePlayed") + (Time.time - RSPCore.instance.m_LastPauseTime));
            // Resetting the mark stops the same time being added twice. For example, a stored 100
            // with Time.time at 250 and a mark of 200 saves 150 and moves the mark to 250.
            RSPCore.instance.m_LastPauseTime = Time.time;

            // The bought card appears only for a positive payout. Gold items pass their own name
            // as the sprite name.
            if (lGoldPayout != null && lPayout > 0)
            {
                SingletonMonoBehaviour<UI>.Instance.BoughtPopup.StartPopup(true, lPayout, lStoreItem.Name);
            }
            else
            if (lGemPayout != null && lPayout > 0)
            {
                // Discount is stripped so a discounted pack uses the base pack's sprite, so
                // Gems05Discount becomes Gems05. ProPack gem payouts use Gems06.
                string lSpriteName = lStoreItem.Name.Replace("Discount", string.Empty);
                if (lSpriteName.Contains("ProPack"))
                {
                    SingletonMonoBehaviour<UI>.Instance.BoughtPopup.StartPopup(false, lPayout, "Gems06");
                }
                else
                {
                    SingletonMonoBehaviour<UI>.Instance.BoughtPopup.StartPopup(false, lPayout, lSpriteName);
                }
            }

            if (lStoreItem.Name.Equals("Facebook"))
            {
                // Facebook and Rate tiles are marked as taken here directly, matching the checks
                // Populate makes for them. Rate also sets the HasRatedApp flag that Populate
                // reads.
                FFFacebook.Login(VelreLorFacebook.READ_PERMISSIONS);
                UpdateSinglePurchaseItem(lStoreItem.Name);
            }
            else if (lStoreItem.Name.Equals("Rate"))
            {
                SingletonMonoBehaviour<User>.Instance.SetSettingCloud("HasRatedApp", true);
                Application.OpenURL("market://details?id=com.example.app");
                UpdateSinglePurchaseItem(lStoreItem.Name);
            }

            if(!lStoreItem.Consumable)
            {
                // Discount is removed, so buying a discounted non-consumable greys out the tile
                // named after the base item.
                UpdateSinglePurchaseItem(lStoreItem.Name.Replace("Discount", string.Empty));
            }
        }), new StoreManagerBase.FailureHandler( lStoreItem2 =>
        {
            // On failure only the overlay is removed; no card is shown and no tile changes.
            PurchaseFadePanelOut();
        }));
    }

    public void GoToSaleItem()
    {
        SalesController.SaleEvent lSaleEvent = SingletonMonoBehaviour<SalesController>.Instance.LongestStoreSale();
        // The target y is 130 plus the distance of the sale's base item tile from the grid origin.
        float lHeight = Mathf.Abs(m_Grid.transform.FindChild(lSaleEvent.nonSaleItemID).localPosition.y);
        StartCoroutine(RollToSale(130 + lHeight));
    }

    private IEnumerator RollToSale(float lSalePos)
    {
        float lScrollSpeed = 25f;
        
        // Moves 25 units per frame toward the target until within 25 of it. For example, going
        // from 0 toward 430 takes 17 steps and stops at 425. The x and z values are reset to 0 on
        // each step.
        while (m_ScrollView.transform.localPosition.y > lSalePos + lScrollSpeed || m_ScrollView.transform.localPosition.y < lSalePos - lScrollSpeed )
        {
            if(m_ScrollView.transform.localPosition.y > lSalePos)
            {
                m_ScrollView.transform.localPosition = new Vector3(0, m_ScrollView.transform.localPosition.y - lScrollSpeed, 0);
            }
            else
            {
                m_ScrollView.transform.localPosition = new Vector3(0, m_ScrollView.transform.localPosition.y + lScrollSpeed, 0);
            }
            
            yield return new WaitForEndOfFrame();
        }
    }
}
