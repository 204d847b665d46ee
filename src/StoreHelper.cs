/*
 * Holds the fixed store catalogue and turns store taps and completed purchases into rewards.
 * GetStoreString first fills real-money prices from the Android store through ProcessAppStoreData,
 * then flattens the listed items into one string for the store UI. PurchaseMade sends a tap to
 * StoreItem.OnPurchase, which buys gold with gems, grants link rewards, or starts a store purchase
 * and sets iapLock. IAPCallback matches a completed purchase to its item's IAPSuccess, and
 * IAPFailed only clears the lock. The static catalogue and the delayed reward totals are shared by
 * every caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreHelper
{
	/// <summary>
	/// These sum the rewards of BuySpiders goals that a pro pack forces complete; this class only
	/// adds to them.
	/// </summary>
	public static int delayedXPvalue = 0;
	public static int delayedSoftCurrency = 0;
	public static int delayedHardCurrency = 0;
	/// <summary>
	/// How an item is paid for, as sent to the store UI: Real is money, Hard is gems (Gold items
	/// spend gems), and None marks free link items.
	/// </summary>
	public enum Currency
	{
		Real,
		Hard,
		None
	}

	public const bool DISPLAY_PURCHASED = true;

	/// <summary>
	/// One catalogue entry; several entries share a name, such as the six Gems bundles, and are
	/// told apart by ID and androidID.
	/// </summary>
	public class StoreItem
	{
		public string name;
		public Currency currency;
		public int currencyAmount;
		
		/// <summary>
		/// Stays null until ProcessAppStoreData finds the item in the Android store.
		/// </summary>
		public string priceWithoutSymbols;
		public string priceString;
		
		public string ID;
		/// <summary>
		/// Keeps the constructor price so ProcessAppStoreData can rebuild priceString with the
		/// local currency symbol when a store lookup fails.
		/// </summary>
		public string fallbackPrice;
		
		public string androidID;
		
		public bool IAP;
		
		/// <summary>
		/// AndroidID defaults to empty, which ProcessAppStoreData treats as having no store
		/// product.
		/// </summary>
		public StoreItem(string itemName, Currency itemCurrency, string price, int amount, string itemID, bool isIAP, string AndroidID = "")
		{
			name = itemName;
			currency = itemCurrency;
			currencyAmount = amount;
			priceString = price;
			ID = itemID;
			fallbackPrice = price;
			IAP = isIAP;
			androidID = AndroidID;
		}

		//used for non-IAP purchasables
		public void OnPurchase()
		{
			// Branches on name for Gold and the real-money items, then on ID for Rate, Facebook
			// and TRUScan; any other item, such as TRUWebsite, does nothing.
			Debug.Log ("OnPurchase() called for item: " + ID);
			if(name.Equals("Gold"))
			{
				// For Gold, priceString holds the gem cost, e.g. Gold_2 spends 10 gems for 550
				// gold; ProcessAppStoreData never rewrites it because Gold has no androidID.
				// Nothing happens if the spend fails.
				if(Tapsad.instance.SpendHardCurrency(int.Parse(priceString)))
				{
					// Analytics are logged only after the tutorial is complete or past state 14;
					// the gold is granted either way.
					if(TutorialSystem.isComplete || TutorialSystem.tutorialState > 14)
					{
						LogSuccessfullPurchase();
					}
					int amount = Tapsad.instance.AwardSoftCurrency(currencyAmount, false, true);
					RSPCore.instance.scaleform.movie.SendCurrency();

					PopupManager.instance.TriggerGoldPop(amount, "THANKS FOR BUYING");
				}
			}
			else if(name.Equals("Gems") || name.Equals("GoldDoubler") ||  name.Equals("ProPack") || name.Equals("DiscountProPack") || name.Equals("DiscountGems"))
			{
				// Real-money items need a connection. Release and sandbox builds go to the Android
				// store, while other builds grant the item at once through IAPSuccess.
				if(RSPCore.HasNetConnection)
				{
					if(BuildConfig.instance.isReleaseBuild || BuildConfig.instance.useSandboxPurchases)
					{
						// iapLock allows one store purchase at a time; taps while it is set are
						// ignored until IAPFailed clears it.
						if(!ScaleformMovie.instance.iapLock)
						{
							FFAndroidIAP.instance.PurchaseItem(androidID);
							ScaleformMovie.instance.iapLock = true;
						}
					}
					else
					{
						Debug.Log("non-release build without sandbox flag, grant debug purchase");
						IAPSuccess();
					}
				}
				else
				{
					ScaleformMovie.instance.GeneralPopup("Need to be online", "You have to be online to purchase this from the store.");
				}
			}
			else if(ID.Equals("Rate",System.StringComparison.OrdinalIgnoreCase))
			{
                LogSuccessfullPurchase();

				// currencyAmount is set from RewardList in GetStoreString. The popup doubles the
				// shown amount when the doubler is owned, e.g. 50 shows as 100, matching the flag
				// passed to the award call.
				Tapsad.instance.AwardSoftCurrency(currencyAmount, Player.instance.doubleGold, true);
				PopupManager.instance.TriggerGoldPop(currencyAmount * (Player.instance.doubleGold ? 2 : 1), "THANKS");
                                
				if(ScaleformMovie.instance != null)
				{
					ScaleformMovie.instance.SendCurrency();
				}
			}
			else if(ID.Equals("Facebook",System.StringComparison.OrdinalIgnoreCase))
			{
				// Same reward flow as Rate, but no analytics event is logged.
				Tapsad.instance.AwardSoftCurrency(currencyAmount, Player.instance.doubleGold, true);
				PopupManager.instance.TriggerGoldPop(currencyAmount * (Player.instance.doubleGold ? 2 : 1), "THANKS");
                if(ScaleformMovie.instance != null)
                {
				    ScaleformMovie.instance.SendCurrency();
                }
			}
			else if(ID.Equals("TRUScan"))
			{
				if(ScaleformMovie.instance != null)
				{
					ScaleformMovie.instance.TRUPromoButtonPressed();
				}
			}
		}
		
		//used for IAP's, where item id is IAP for android and ID for apple store
		public void IAPSuccess()
		{
			// Every path ends with a save and the advert flag, including an already owned doubler
			// or pro pack and an unmatched name.
			Debug.Log("Match found. purchasing.");
			if(name.Equals("Gems",System.StringComparison.OrdinalIgnoreCase) || name.Equals("DiscountGems",System.StringComparison.OrdinalIgnoreCase))
			{
				LogSuccessfullPurchase();
				Debug.Log("Purchasing gems.");

				// Example: a first bundle of 10 gems grants 20 and sets HasPurchasedGems; later
				// bundles grant their listed amount.
				if(!Player.instance.data.GetBool("HasPurchasedGems")) // first purchase is double
				{
					Player.instance.data.SetData("HasPurchasedGems", true);

					GoalSystem.instance.ModifyObjectiveValue("FIRST_GEM_PURCHASE", 1, true, true);
					
					Tapsad.instance.AwardHardCurrency(currencyAmount * 2, true);
					PopupManager.instance.TriggerGemsPop(currencyAmount * 2, "THANKS FOR BUYING");
				}
				else
				{
					Tapsad.instance.AwardHardCurrency(currencyAmount, true);
					PopupManager.instance.TriggerGemsPop(currencyAmount, "THANKS FOR BUYING");
				}

				RSPCore.instance.scaleform.movie.SendCurrency();

				Player.instance.LogUserConversion();
			}
			else if(name.Equals("GoldDoubler",System.StringComparison.OrdinalIgnoreCase))
			{
				// Owning the doubler already leaves only the save and advert hiding below.
				if(!Player.instance.doubleGold)
				{
					LogSuccessfullPurchase();
					Player.instance.GoldDoublerPurchased();
					
					if(PopupManager.instance != null)
					{
						PopupManager.instance.TriggerDoublerPost();
					}

					UISoundPlayer.PlaySound("GetCoins", 1f);

					RSPCore.instance.scaleform.movie.SendRealMoneyData();
				}
				else
				{
					Debug.Log("Player already owns gold doubler");
				}
			}
            else if(name.Equals("ProPack") || name.Equals("DiscountProPack"))
			{
				// The pro pack is granted once, guarded by AutomaticSpiderUnlock, which
				// EligibleForSale also checks.
				if(!Player.instance.data.GetBool("AutomaticSpiderUnlock"))
				{
					LogSuccessfullPurchase();

					Player.instance.LogUserConversion();
					
					Player.instance.data.SetData("AutomaticSpiderUnlock", true);
					SpiderInfoDatabase.PurchaseAllSpiders();
					
					ScaleformMovie.instance.ConfirmProPackPurchase();
					
					// Goals BuySpiders-3 through BuySpiders-11 that are not yet complete are
					// forced complete. Before that, their soft-currency, hard-currency and
					// experience rewards are added to the delayed totals; other reward types are
					// not counted.
					for(int i = 3; i < 12; i++)
					{
						string key = ("BuySpiders-" + i);
						
						if(!GoalSystem.instance.GoalIsComplete(key))
						{
							GoalSystem.Goal goal = GoalSystem.instance.GetGoalFromID(key);
							
							if(goal != null)
							{
								foreach(GoalSystem.Reward reward in goal.rewards)
								{
									if(reward.type == GoalSystem.Reward.RewardType.SoftCurrency)
									{
										delayedSoftCurrency += reward.amount;
										continue;
									}
									
									if(reward.type == GoalSystem.Reward.RewardType.HardCurrency)
									{
										delayedHardCurrency += reward.amount;
										continue;
									}
									
									if(reward.type == GoalSystem.Reward.RewardType.Experience)
									{
										delayedXPvalue += reward.amount;
										continue;
									}
								}
							}
							
							GoalSystem.instance.ForceGoalComplete(key, false, false);
						}
					}
					
					// The pack also grants currencyAmount gems, 550 for either pack, doubled to
					// 1100 if no gems were bought before.
					if(!Player.instance.data.GetBool("HasPurchasedGems")) // first purchase is double
					{
						Player.instance.data.SetData("HasPurchasedGems", true);
						
						GoalSystem.instance.ModifyObjectiveValue("FIRST_GEM_PURCHASE", 1, true, true);
						
						Tapsad.instance.AwardHardCurrency(currencyAmount * 2, true);
						PopupManager.instance.TriggerGemsPop(currencyAmount * 2, "THANKS FOR BUYING");
					}
					else
					{
						Tapsad.instance.AwardHardCurrency(currencyAmount, true);
						PopupManager.instance.TriggerGemsPop(currencyAmount, "THANKS FOR BUYING");
					}
					
					// This save runs in addition to the one after the branch, so a pro pack
					// purchase saves twice.
					GameDataController.SaveAllUserData(false, null, true);
				}
			}

			GameDataController.SaveAllUserData(false, null, true);
			_HideAds();
		}

		private void LogSuccessfullPurchase()
		{
			// Sends one analytics event per purchase, plus a second one with an -ADVERT suffix
			// when wasAdvertTriggered is set. IAP items report androidID and others report ID;
			// when useAnalytics is false, the Pirate-prefixed names are used.
			Debug.LogWarning("Purchase was advert triggered? " + wasAdvertTriggered);
			Dictionary<string,string> parameterList;

			if(IAP)
			{	
				Debug.Log("Logging Store Purchase to Flurry: " + ID);

				string eventID = RSPCore.useAnalytics ? "RealMoneyPurchase" : "PirateRealMoneyPurchase";

				parameterList = new Dictionary<string, string>();
				parameterList.Add("Item", androidID);
				FFFlurry.LogEventWithParameters(eventID, parameterList, false);
				
				if(wasAdvertTriggered)
				{
					eventID = RSPCore.useAnalytics ? "RealMoneyPurchase-ADVERT" : "PirateRealMoneyPurchase-ADVERT";
					
					parameterList = new Dictionary<string, string>();
					parameterList.Add("Item", androidID);
					FFFlurry.LogEventWithParameters(eventID, parameterList, false);
				}

				PurchaseMadePhoneFuzzyHome("iap-one.example", 41234, ID, priceWithoutSymbols, FFInAppPurchase.GetStoreCountryCode(), RSPCore.IsDeviceJailbroken());
				PurchaseMadePhoneFuzzyHome("iap-two.example", 41234, ID, priceWithoutSymbols, FFInAppPurchase.GetStoreCountryCode(), RSPCore.IsDeviceJailbroken());
			}
			else
			{
				Debug.Log("Logging Store Purchase to Flurry: " + ID);

				string eventID = RSPCore.useAnalytics ? "StorePurchase" : "PirateStorePurchase";

				parameterList = new Dictionary<string, string>();
				parameterList.Add("Item", ID);
				FFFlurry.LogEventWithParameters(eventID, parameterList,false);
				
				if(wasAdvertTriggered)
				{
					eventID = RSPCore.useAnalytics ? "StorePurchase-ADVERT" : "PirateStorePurchase-ADVERT";
					
					parameterList = new Dictionary<string, string>();
					parameterList.Add("Item", ID);
					FFFlurry.LogEventWithParameters(eventID, parameterList, false);
				}
			}
		}

		private void PurchaseMadePhoneFuzzyHome(string server, int port, string productId, string cost, string countrycode, bool isPirate)
		{
		}

		private void _HideAds()
		{
			// Only the first call sets HideAdverts and hides the no-ads store entry.
			if(!Player.instance.data.GetBool("HideAdverts"))
			{
				Player.instance.data.SetData("HideAdverts", true);
				RSPCore.instance.scaleform.movie.CallMovieMethod("SetStoreNoAdsVisible", "NO");
			}
		}

		public bool EligibleForSale()
		{
			// Names not listed, including the Discount items, are always eligible; each one-time
			// item becomes ineligible once its player-data flag is set.
			if(name.Equals("Gems") || name.Equals("Gold"))
			{
				return true;
			}
			
			if(name.Equals("ProPack"))
			{
				return !Player.instance.data.GetBool("AutomaticSpiderUnlock");
			}
			
			if(name.Equals("GoldDoubler"))
			{
				return !Player.instance.data.GetBool("PurchasedGoldDoubler");
			}
			
			if(name.Equals("Rate"))
			{
				// Rate is also never eligible on the AndroidTarget.Amazon build target.
				return !Player.instance.data.GetBool("HasRated") && BuildConfig.instance.androidTarget != BuildConfig.AndroidTarget.Amazon;
			}

			if(name.Equals("Facebook"))
			{
				return !Player.instance.data.GetBool("Has_Logged_Facebook");
			}

			if (name.Equals("TRUScan"))
			{
				// TRUScan is eligible only when TruSpiderUnlocked is false, the tutorial is
				// complete and TRU content is included.
				return !(Player.instance.data.GetBool("TruSpiderUnlocked") || !TutorialSystem.isComplete || !BuildConfig.instance.includeTRUContent);
			}
			
			if(name.Equals("TRUWebsite"))
			{
				return BuildConfig.instance.includeTRUContent;
			}


			return true;
		}
	}

	/// <summary>
	/// Becomes true once prices are usable and is false after a failed lookup, so GetStoreString
	/// retries the lookup on each call until it succeeds.
	/// </summary>
	private static bool _grabbedIAPValues = false;
	private const string NO_PRICE_STRING = "...";
	public static bool wasAdvertTriggered = false;

	/// <summary>
	/// List order is the order items appear in the store string. Prices are fallback text:
	/// real-money prices may be replaced from the Android store, free items hold their button
	/// label, and Gold items hold their gem cost.
	/// </summary>
	private static List<StoreItem> _storeItems = new List<StoreItem>()
	{
		new StoreItem("TRUWebsite", Currency.None, "VISIT", 0, "TRUWebsite", false),
		new StoreItem("Facebook", Currency.None, "SIGN IN", 0, "Facebook", false),
		new StoreItem("Rate", Currency.None, "RATE APP", 0, "Rate", false),
		new StoreItem("GoldDoubler", Currency.Real, "0.99", 0, "GoldDoubler", true, "rss_gold_double"),
		new StoreItem("TRUScan", Currency.None, "SCAN BOX", 0, "TRUScan", false),
		new StoreItem("Gems", Currency.Real, "1.99", 10, "GemBundle1", true, "rss_gems_00"),
		new StoreItem("Gems", Currency.Real, "3.99", 25, "GemBundle2", true, "rss_gems_01"),
		new StoreItem("Gems", Currency.Real, "6.99", 55, "GemBundle3", true, "rss_gems_02"),
		new StoreItem("Gems", Currency.Real, "12.99", 120, "GemBundle4", true, "rss_gems_03"),
		new StoreItem("Gems", Currency.Real, "24.99", 260, "GemBundle5", true, "rss_gems_04"),
		new StoreItem("Gems", Currency.Real, "49.99", 550, "GemBundle6", true, "rss_gems_05"),
		new StoreItem("ProPack", Currency.Real, "99.99", 550, "ProPack", true, "rss_pro_pack"),
        new StoreItem("DiscountGems", Currency.Real, "0.99", 10, "DiscountGemBundle1", true, "rss_discount_gems_00"),
		new StoreItem("DiscountGems", Currency.Real, "1.99", 25, "DiscountGemBundle2", true, "rss_discount_gems_01"),
		new StoreItem("DiscountGems", Currency.Real, "3.99", 55, "DiscountGemBundle3", true, "rss_discount_gems_02"),
		new StoreItem("DiscountGems", Currency.Real, "6.99", 120, "DiscountGemBundle4", true, "rss_discount_gems_03"),
		new StoreItem("DiscountGems", Currency.Real, "12.99", 260, "DiscountGemBundle5", true, "rss_discount_gems_04"),
		new StoreItem("DiscountGems", Currency.Real, "24.99", 550, "DiscountGemBundle6", true, "rss_discount_gems_05"),
		new StoreItem("DiscountProPack", Currency.Real, "49.99", 550, "DiscountProPack", true, "rss_discount_pro_pack"),
		new StoreItem("Gold", Currency.Hard, "1", 50, "Gold_1", false, ""),
		new StoreItem("Gold", Currency.Hard, "10", 550, "Gold_2", false, ""),
        new StoreItem("Gold", Currency.Hard, "50", 3000, "Gold_3", false, "")
	};

	public static string GetStoreString ()
	{
		// Builds five lists, each joined with '|', then joins them with '*' in this order: names,
		// currency types, amounts, prices, IDs; position n in every list is the same item. With
		// prices loaded, the names start TRUWebsite|Facebook|Rate and the IDs start
		// TRUWebsite|none|none.
		string itemNames = string.Empty;
		string itemCurrencies = string.Empty;
		string itemPrices = string.Empty;
		string itemCurrencyTypes = string.Empty;
		string itemIDs = string.Empty;

		if(!_grabbedIAPValues)
		{
			ProcessAppStoreData();
		}

		if(!_grabbedIAPValues)
		{
			// When prices still could not be loaded, a leading APPSTOREFAIL entry is written and
			// every IAP item is skipped below, so only free and Gold items follow.
			itemNames += "APPSTOREFAIL";
			itemCurrencyTypes += "None";
			itemCurrencies += "0";
			itemPrices += "0";
			itemIDs += "none";
		}


		foreach(StoreItem item in _storeItems)
		{
			if(!_grabbedIAPValues && item.IAP)
	        {
	            continue;
	        }
			
			string itemID = item.ID;
			// Facebook and Rate take their reward from RewardList on each call and are sent with
			// the ID none.
			if(item.name.Equals("Facebook", System.StringComparison.OrdinalIgnoreCase))
			{
				item.currencyAmount = RewardList.facebookConnectReward;
				itemID = "none";
			}
			else if(item.name.Equals("Rate", System.StringComparison.OrdinalIgnoreCase))
			{
				item.currencyAmount = RewardList.newsletterReward;
				itemID = "none";
			}

			// Discount items are never listed here, though PurchaseMade and IAPCallback still
			// match them by ID.
			if(item.name.Contains("Discount"))
			{
				continue;
			}

			// TRUScan is also left out once the pro pack is owned.
			if(item.name.Equals("TRUScan") && Player.instance.data.GetBool("AutomaticSpiderUnlock"))
			{
				continue;
			}
			
			item.EligibleForSale();
			
			{
				// A '|' goes only before the second and later entries, so no list has a leading or
				// trailing separator.
				itemNames += (itemNames.Length > 0 ? "|" : string.Empty) + item.name;
				itemCurrencyTypes += (itemCurrencyTypes.Length > 0 ? "|" : string.Empty) + item.currency.ToString();
				itemCurrencies += (itemCurrencies.Length > 0 ? "|" : string.Empty) + item.currencyAmount;

				if(!_grabbedIAPValues && item.IAP)
				{
					itemPrices += (itemPrices.Length > 0 ? "|" : string.Empty) + NO_PRICE_STRING;
				}
				else
				{
					itemPrices += (itemPrices.Length > 0 ? "|" : string.Empty) + item.priceString;
				}

				itemIDs += (itemIDs.Length > 0 ? "|" : string.Empty) + itemID;
			}
		}
		
		return itemNames + "*" + itemCurrencyTypes + "*" + itemCurrencies + "*" + itemPrices + "*" + itemIDs;
	}

	public static void ProcessAppStoreData()
	{
		// Builds without sandbox purchases skip the lookup and keep the constructor prices.
		if(!BuildConfig.instance.useSandboxPurchases)
		{
			_grabbedIAPValues = true;
			return;
		}

		foreach(StoreItem item in _storeItems)
		{
			// Items without an androidID, that is the free items and Gold, keep their prices.
			if(item.androidID == string.Empty)
			{
				continue;
			}

			FFAndroidIAP.AndroidStoreItem androidStoreEntry = FFAndroidIAP.instance.GetAvailableSkuItem(item.androidID);

			// Both price fields take the store's price text. The first item missing from the store
			// stops the loop with the flag false and gets the local symbol plus its fallback, e.g.
			// £ and 1.99 give £1.99; later items keep their previous price.
			if(androidStoreEntry != null)
			{
                item.priceString = androidStoreEntry.price;
                item.priceWithoutSymbols = androidStoreEntry.price;
				_grabbedIAPValues = true;
			}
			else
			{
				item.priceString = RSPCore.localCurrencySymbol + item.fallbackPrice;
		
				_grabbedIAPValues = false;
				break;
			}
		}

		// Set after each sandbox lookup, whether or not it succeeded.
		FFInAppPurchase.instance.OnInvalidReciept = ValidationFailed;
	}

	public static void PurchaseMade(string id)
	{
        // Matches ID or androidID, ignoring case, and runs only the first matching entry's
        // OnPurchase.
        Debug.Log("Store helper checking for: " + id);

		foreach(StoreItem item in _storeItems)
		{
			if(item.ID.Equals( id, System.StringComparison.OrdinalIgnoreCase) || item.androidID.Equals(id, System.StringComparison.OrdinalIgnoreCase))
			{
                Debug.Log("Making purchase: " + id);
				item.OnPurchase();
				break;
			}
		}
	}

	public static void IAPCallback(string id)
	{
		// Unlike PurchaseMade, matching is case-sensitive; an unmatched id is only logged.
		Debug.Log("Looking for matching store item: " + id);
		foreach(StoreItem item in _storeItems)
		{
			if(item.ID.Equals(id) || item.androidID.Equals(id))
			{
				item.IAPSuccess();
				return;
			}
		}
		Debug.Log("Failed to find matching item.");
	}

	public static void IAPFailed()
	{
		Debug.Log("StoreHelper.IAPFailed() called");
		// Clearing the lock lets OnPurchase start another store purchase.
		ScaleformMovie.instance.iapLock = false;
	}

	public static void ValidationFailed()
	{
		// Installed as the invalid-receipt handler by ProcessAppStoreData; shows nothing when no
		// store UI instance exists.
		if(ScaleformMovie.instance != null)
		{
			ScaleformMovie.instance.GeneralPopup("Purchase error","Failed to validate purchase reciept.");
		}
	}

	public static StoreItem GetItem(string itemID)
	{
		// Case-sensitive match on androidID or ID that skips null entries and returns null when
		// nothing matches; an empty itemID matches the first item with an empty androidID.
		for(int i = 0; i < _storeItems.Count; i++)
		{
			if(_storeItems[i] != null)
			{
				if(_storeItems[i].androidID == itemID || _storeItems[i].ID == itemID)
				{
					return _storeItems[i];
				}
			}
		}
		
		return null;
	}
}
