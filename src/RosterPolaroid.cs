/*
 * Drives one spider card in the roster. Init stores the spider's saved data and its static info,
 * unlocks the spider once the player's level is high enough, subscribes to sale updates and draws
 * the card. UpdatePolaroid chooses one of five looks: opened, bought but unopened, special,
 * buyable with coins, or locked. For an unbought special spider with a running sale, it then lays
 * a sale badge and countdown over the card. OnClick acts on the same states, either entering the
 * game, buying with gems or coins, or unlocking early with gems, and then saves the spider and
 * adds to total played time.
 */
using UnityEngine;
using System.Collections;

public class RosterPolaroid : MonoBehaviour
{
#region Editor Assigned

[SerializeField] private UITexture m_RosterImage; //Spider Image as seen on the polaroid
[SerializeField] private UITexture m_BackgroundImage;
[SerializeField] private UILabel m_Label;

[SerializeField] private GameObject m_PriceTag; //Used to buy premium, and unlock spider early
[SerializeField] private TweenScale m_DisappearPriceTag;

[SerializeField] private GameObject m_Alert;
[SerializeField] private GameObject m_Lock;

[SerializeField] private SaleDisplay m_SalePrefab;
[SerializeField] private GameObject m_SaleTimer;
[SerializeField] private UILabel m_SaleTimerLabel;

#endregion
#region Local Global Variables

string m_BackgroundString;

SpiderData m_SpiderData; //This contains all the info for this particular spider from savedata
SpiderInfo m_SpiderInfo; //This contains all the info that isn't saved for this particular spider
/// <summary>
/// Holds the sale found for this species on the last refresh, or null. OnClick reads it to discount
/// the price, and SaleTimerUpdate loops while it is set.
/// </summary>
SalesController.SaleEvent m_ActiveSale;

#endregion

/// <summary>
/// Kept so the countdown coroutine can be stopped once no sale applies.
/// </summary>
Coroutine m_SaleTimerRoutine;
/// <summary>
/// Created from m_SalePrefab on first use and reused across refreshes.
/// </summary>
SaleDisplay m_SaleDisplay;

#region Initialisation

	/// <summary>
	/// Removes the handler that Init added, so the static event stops calling into a destroyed
	/// card.
	/// </summary>
	private void OnDestroy() {
        SalesController.OnSalesUpdated -= UpdatePolaroid;
    }

	/// <summary>
	/// The roster image stays hidden until a texture arrives through _DisplayTexture, which turns
	/// it back on.
	/// </summary>
	public void Init( SpiderData lSpiderData, SpiderInfo lSpiderInfo, string lBackground ) {
		m_SpiderData = lSpiderData;
		m_SpiderInfo = lSpiderInfo;
		m_BackgroundString = lBackground;
		m_RosterImage.gameObject.SetActive( false );
		m_PriceTag.gameObject.SetActive( false );
		m_Alert.gameObject.SetActive( false );
        // The spider unlocks when the player's level reaches xpLevel; for example, xpLevel 5 at
        // level 5 unlocks it. The change is only in memory until OnClick saves the spider data.
        if( m_SpiderData.m_IsLocked && SingletonMonoBehaviour<User>.Instance.GetInt("Level") >= m_SpiderInfo.xpLevel ) {
			m_SpiderData.m_IsLocked = false;
        }

		// Each call adds one subscription, and OnDestroy removes one.
		SalesController.OnSalesUpdated += UpdatePolaroid;
		UpdatePolaroid();
	}

	/// <summary>
	/// Only opened spiders are checked, and the ranges are inclusive on floored values. For a range
	/// of 22–26, a temperature of 26.9 floors to 26 and passes, while 21.9 floors to 21 and raises
	/// the alert.
	/// </summary>
	public void UpdateAlert() {
		if( m_SpiderData.m_IsOpened ) {
			// if health or mood is less than 50, screencondition is more than 50
			// or temperature or humidity are not in the preferred range
			if( m_SpiderData.m_Health < 50f || 
				m_SpiderData.m_Mood < 50f || 
				m_SpiderData.m_ScreenCondition > 50f || 
				Mathf.Floor(m_SpiderData.m_Temp ) < m_SpiderInfo.temperatureRange[0] || 
				Mathf.Floor( m_SpiderData.m_Temp ) > m_SpiderInfo.temperatureRange[1] || 
				Mathf.Floor( m_SpiderData.m_Humidity ) < m_SpiderInfo.humidityRange[0] || 
				Mathf.Floor( m_SpiderData.m_Humidity ) > m_SpiderInfo.humidityRange[1] ) {

				m_Alert.SetActive( true );				
			} else {
				m_Alert.SetActive( false );
			}
		}
	}

	//Enable Polaroid Texts based on spiders attributes
	private void UpdatePolaroid() {
		// The order of the branches decides the look: opened is tested before bought, and bought
		// before special, so a bought special spider shows as bought.
		if( !m_SpiderData.m_IsLocked ) {
			if( m_SpiderData.m_IsOpened ) {	
				//If its already open, show Spider with usual background.
				//Spiders have already been bought in the past.
				Texture2D lBackgroundTex = Resources.Load<Texture2D>( "Backgrounds/" + m_BackgroundString );
				m_BackgroundImage.mainTexture = lBackgroundTex;

				// The image is delivered through a callback, so it may show after this method
				// returns.
				SingletonMonoBehaviour<SpiderResources>.Instance.GetRosterImage( m_SpiderInfo.species, _DisplayTexture );

				// Real roster art sits at y -1.6, while every box image below sits at y 20.
				m_RosterImage.transform.localPosition = new Vector3( 0.0f, -1.6f, 0.0f );

				m_Lock.SetActive( false );
				m_PriceTag.gameObject.SetActive( false );

				m_Label.text = m_SpiderData.m_SpiderNickname;

				UpdateAlert();

			} else if( m_SpiderData.m_IsBought ) {

				Texture2D lBackgroundTex = Resources.Load<Texture2D>( "Backgrounds/Polaroid_unknown" ); //Common spider
				m_BackgroundImage.mainTexture = lBackgroundTex;
				
				SingletonMonoBehaviour<SpiderResources>.Instance.GetBoxImage( m_SpiderInfo.species, m_SpiderData.m_IsLocked, _DisplayTexture );

				m_RosterImage.transform.localPosition = new Vector3( 0.0f, 20.0f, 0.0f );

				m_Lock.SetActive( false );
				m_PriceTag.gameObject.SetActive( false );

				// A "Blind" display type hides the species and shows the localised Unknown text in
				// capitals instead.
				if( !m_SpiderInfo.displayType.Equals( "Blind" ) ) {
					m_Label.text = m_SpiderInfo.shortName; //Short species
				} else {
					m_Label.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Unknown).ToUpper();
				}

			} else if( m_SpiderData.m_IsSpecial ) {

				Texture2D lBackgroundTex = Resources.Load<Texture2D>( "Backgrounds/Polaroid_unknown" );
				m_BackgroundImage.mainTexture = lBackgroundTex;

				SingletonMonoBehaviour<SpiderResources>.Instance.GetBoxImage( m_SpiderInfo.species, m_SpiderData.m_IsLocked, _DisplayTexture );

				m_RosterImage.transform.localPosition = new Vector3( 0.0f, 20.0f, 0.0f );

				m_Lock.SetActive( false );
				m_PriceTag.gameObject.SetActive( true );
				// A special spider shows its gem price taken from m_BuyPrice in "Text", with the
				// "Price" child hidden.
				m_PriceTag.gameObject.transform.FindChild( "Price" ).gameObject.SetActive( false );
				m_PriceTag.transform.FindChild( "Icon" ).GetComponent<UISprite>().spriteName = "Gem";
				m_PriceTag.transform.FindChild( "Icon" ).FindChild( "CoinSheen" ).gameObject.SetActive( false );
				m_PriceTag.transform.FindChild( "Text" ).GetComponent<UILabel>().text = m_SpiderData.m_BuyPrice.ToString();
				m_Label.text = m_SpiderInfo.shortName;

			} else if( !m_SpiderData.m_IsBought ) {
				//If its locked with a price tag, show Spider with Locked background.
				//This shows that you can buy a spider for the price.
				Texture2D lBackgroundTex = Resources.Load<Texture2D>( "Backgrounds/Polaroid_unknown" );
				m_BackgroundImage.mainTexture = lBackgroundTex;

				// This is a common spider that can be bought with coins. The coin icon gets a
				// random sheen from CoinSheen.
				SingletonMonoBehaviour<SpiderResources>.Instance.GetBoxImage( m_SpiderInfo.species, m_SpiderData.m_IsLocked, _DisplayTexture );				

				m_RosterImage.transform.localPosition = new Vector3( 0.0f, 20.0f, 0.0f );

				m_Lock.SetActive( false );
				m_PriceTag.gameObject.SetActive( true );
				m_PriceTag.gameObject.transform.FindChild( "Price" ).gameObject.SetActive( false );
				m_PriceTag.transform.FindChild( "Icon" ).GetComponent<UISprite>().spriteName = "Coin64";
				m_PriceTag.transform.FindChild( "Icon" ).FindChild( "CoinSheen" ).gameObject.SetActive( false );
				StartCoroutine( CoinSheen() );
               	m_PriceTag.transform.FindChild( "Text" ).GetComponent<UILabel>().text = m_SpiderData.m_BuyPrice.ToString();
				if( !m_SpiderInfo.displayType.Equals( "Blind" ) ) {
					m_Label.text = m_SpiderInfo.shortName; //Short species
				} else {
					m_Label.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Unknown).ToUpper();
				}

			}
			
		} else if( m_SpiderData.m_IsLocked ) {

			//If it's locked and has no price tag, show Spider with Locked Background.
			//This shows that you can't buy this Spider yet, player can just look forward to it.
			Texture2D lBackgroundTex = Resources.Load<Texture2D>( "Backgrounds/Polaroid_unknown" );
			m_BackgroundImage.mainTexture = lBackgroundTex;

			SingletonMonoBehaviour<SpiderResources>.Instance.GetBoxImage( m_SpiderInfo.species, m_SpiderData.m_IsLocked, _DisplayTexture );

			m_RosterImage.transform.localPosition = new Vector3( 0.0f, 20.0f, 0.0f );

			m_Lock.SetActive( true );
			// Before the tutorial is complete, no early unlock is offered and the label states the
			// level needed. After it, the gem unlock price goes in "Price" and the label fills {0}
			// with xpLevel, so level 8 gives its number in the text.
			if( SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") ) {
				m_PriceTag.gameObject.SetActive( true );
				m_PriceTag.gameObject.transform.FindChild( "Price" ).gameObject.SetActive(true);
				m_PriceTag.gameObject.transform.FindChild( "Price" ).gameObject.GetComponent<UILabel>().text = m_SpiderData.m_UnlockPrice.ToString();
               	m_PriceTag.transform.FindChild( "Text" ).GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.UnlockNow);
				m_PriceTag.transform.FindChild( "Icon" ).GetComponent<UISprite>().spriteName = "Gem";
				m_PriceTag.transform.FindChild( "Icon" ).FindChild( "CoinSheen" ).gameObject.SetActive( false );
               	m_Label.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.UnlockFree).Replace("{0}",m_SpiderInfo.xpLevel.ToString());
			}
			else {
				m_PriceTag.gameObject.SetActive( false );
				m_Label.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.UnlockLevel).Replace("{0}",m_SpiderInfo.xpLevel.ToString());
			}
		}

		// Sales apply only to unbought special spiders. With time left on the sale, the price tag
		// is hidden and the badge is placed at the tag's position under the same parent.
		if( !m_SpiderData.m_IsBought && m_SpiderData.m_IsSpecial ) {
			m_ActiveSale = SingletonMonoBehaviour<SalesController>.Instance.GetItemSale( m_SpiderInfo.species );
			if( m_ActiveSale != null ) {
				if( m_ActiveSale.GetTimeRemaining().TotalSeconds > 0.0 ) {
					m_PriceTag.gameObject.SetActive( false );
					
					// A destroyed Unity object compares equal to null, so a badge destroyed by the
					// cleanup below is rebuilt here.
					if( m_SaleDisplay == null ) {
						m_SaleDisplay = Instantiate( m_SalePrefab );
					}

					Generic.ObjectAttach( m_SaleDisplay.transform, m_PriceTag.transform.parent );
					m_SaleDisplay.transform.localPosition = m_PriceTag.transform.localPosition;
					m_SaleDisplay.Init( m_SpiderData.m_BuyPrice, m_SpiderData.m_IsSpecial, m_ActiveSale );

					m_SaleTimer.SetActive( true );
					m_SaleTimerLabel.text = string.Empty;
					m_SaleTimerRoutine = StartCoroutine(SaleTimerUpdate());
				}
			}
		} else {
			m_ActiveSale = null;
		}

		// With no sale, the countdown stops, the timer hides and the badge is destroyed.
		if( m_ActiveSale == null ) {
			if( m_SaleTimerRoutine != null ) {
				StopCoroutine( m_SaleTimerRoutine );
			}

			m_SaleTimer.SetActive( false );
			m_ActiveSale = null;

			if( m_SaleDisplay != null ) {
				Destroy( m_SaleDisplay.gameObject );
			}
		}
	}
	
	/// <summary>
	/// Once a second it rolls a random number, and above 0.95, about a 5% chance, it plays the
	/// sheen animation. It loops until the coroutine is stopped or the card is disabled or
	/// destroyed.
	/// </summary>
	private System.Collections.IEnumerator CoinSheen() {
		while(true) {
			if( Random.Range(0.0f, 1.0f) > 0.95f ) {
				m_PriceTag.transform.FindChild( "Icon" ).FindChild( "CoinSheen" ).gameObject.SetActive( true );
				UISpriteAnimation lSheen = m_PriceTag.transform.FindChild( "Icon" ).FindChild( "CoinSheen" ).GetComponent<UISpriteAnimation>();
				lSheen.Play();
			}
			yield return new WaitForSeconds( 1.0f );
		}
	}

    /// <summary>
    /// The countdown text refreshes every 0.2 seconds and stops once m_ActiveSale is null.
    /// </summary>
    private System.Collections.IEnumerator SaleTimerUpdate() {
        while( m_ActiveSale != null ) {
            System.TimeSpan lRemaining = m_ActiveSale.GetTimeRemaining();

            m_SaleTimerLabel.text = m_ActiveSale.GetPrettyRemainingString();
            yield return new WaitForSeconds( 0.2f );
        }
    }

	/// <summary>
	/// MakePixelPerfect sizes the widget to the loaded texture before it is shown.
	/// </summary>
	void _DisplayTexture( Texture2D lTexture ) {
		m_RosterImage.mainTexture = lTexture;
		m_RosterImage.MakePixelPerfect();
		m_RosterImage.gameObject.SetActive( true );
	}

#endregion

	/// <summary>
	/// The price tag animates only when it is visible.
	/// </summary>
	public void AnimatePolaroid() {
		m_RosterImage.GetComponent<TweenScale>().PlayForward();
		if( m_PriceTag.activeSelf ) {
			m_PriceTag.GetComponent<TweenScale>().PlayForward();
		}
	}

	//Killing Premium Spider Price tag after the purchase is complete
	public void OnBoughtComplete() {
		// Turns the frame collider back on, after OnClick turned it off during the purchase.
		transform.FindChild("Frame").GetComponent<BoxCollider>().enabled = true;
		UpdatePolaroid();
	}


	/// <summary>
	/// The branches follow the same states as UpdatePolaroid. Whatever happens, the method ends by
	/// saving the spider and adding the time since m_LastPauseTime to TotalTimePlayed. It then
	/// resets that mark so the same time is not counted twice.
	/// </summary>
	public void OnClick() {
		if( !m_SpiderData.m_IsLocked ) {
			if( m_SpiderData.m_IsOpened ) { //If this spider has been bought and opened before
				UI.DebugLog( "Spider Clicked: " + m_Label.text + "Opened" );

				// Makes this spider the current one before the scene changes.
				SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData = m_SpiderData;
             	SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo = m_SpiderInfo;
             	SingletonMonoBehaviour<ChangeScene>.Instance.MenusToGame();
			} else if( m_SpiderData.m_IsBought ) { //If this spider has been bought by not opened
				UI.DebugLog( "Spider Clicked: " + m_Label.text + "Bought" );

				SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData = m_SpiderData;
             	SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo = m_SpiderInfo;

                // Goals are switched on by objective names built from the species.
                GoalSystem.instance.ActivateGoalsWithObjectiveName( "COMPLETE_"+m_SpiderInfo.species);
                GoalSystem.instance.ActivateGoalsWithObjectiveName( "MOLTJUVENILE_" + m_SpiderInfo.species);

                 SingletonMonoBehaviour<ChangeScene>.Instance.MenusToGame();

			} else if( m_SpiderData.m_IsSpecial ) {
				int price = m_SpiderData.m_BuyPrice;
				if( m_ActiveSale != null ) {
					// additionalData holds a whole-number percentage, and the price rounds up. For
					// example, 25 gems at 15% gives 21.25, which becomes 22. This matches the
					// SaleDisplay formula, so the price charged equals the price shown.
					float discount = (int.Parse(m_ActiveSale.additionalData) * 0.01f);
					price = Mathf.CeilToInt( price * (1.0f-discount) );
				}

				// If GemCheck fails, nothing is bought, but the spider is still saved below.
				if( SingletonMonoBehaviour<PlayerDataController>.Instance.GemCheck( price ) ) { // If you have enough GEMS to buy premium Spider
					UI.DebugLog( "Spider Clicked: " + m_Label.text + "Special" );
					m_SpiderData.m_IsBought = true;

					if (RSPCore.useAnalytics)
					{
						string eventName = "Spider Purchased";
						var parameters = new System.Collections.Generic.Dictionary<string, string>();
						parameters.Add("Species", m_SpiderInfo.species);

						SpidersMetrics.LogEventWithParameters( eventName, parameters );
                    }

					// The frame collider is turned off so the card cannot be clicked again while
					// the price tag tween plays.
					transform.FindChild("Frame").GetComponent<BoxCollider>().enabled = false;
					m_DisappearPriceTag.PlayForward();
					SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData = m_SpiderData;
					SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo = m_SpiderInfo;

                    GoalSystem.instance.ActivateGoalsWithObjectiveName( "COMPLETE_"+m_SpiderInfo.species);
                    GoalSystem.instance.ActivateGoalsWithObjectiveName( "MOLTJUVENILE_" + m_SpiderInfo.species);
                    SingletonMonoBehaviour<ChangeScene>.Instance.MenusToGame();

                    SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge( FFAchievement.BuyPremium );
                }
			} else if( !m_SpiderData.m_IsBought && SingletonMonoBehaviour<PlayerDataController>.Instance.CoinCheck( m_SpiderData.m_BuyPrice ) ) { //If you have enough coins to buy common spider
				UI.DebugLog( "Spider Clicked: " + m_Label.text + "Not Bought" );

				GoalSystem.instance.ModifyObjectiveValue( "BUY_SPIDER", 1, true, true );

				m_SpiderData.m_IsBought = true;

				if (RSPCore.useAnalytics)
				{
					string eventName = "Spider Purchased";
					var parameters = new System.Collections.Generic.Dictionary<string, string>();
					parameters.Add("Species", m_SpiderInfo.species);

					SpidersMetrics.LogEventWithParameters( eventName, parameters );
                }

				transform.FindChild("Frame").GetComponent<BoxCollider>().enabled = false;
				m_DisappearPriceTag.PlayForward();
				SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData = m_SpiderData;
				SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo = m_SpiderInfo;

                GoalSystem.instance.ActivateGoalsWithObjectiveName( "COMPLETE_"+m_SpiderInfo.species);
                GoalSystem.instance.ActivateGoalsWithObjectiveName( "MOLTJUVENILE_" + m_SpiderInfo.species);
                SingletonMonoBehaviour<ChangeScene>.Instance.MenusToGame();
			}
        } else if( m_SpiderData.m_IsLocked && SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && SingletonMonoBehaviour<PlayerDataController>.Instance.GemCheck( m_SpiderData.m_UnlockPrice ) ) {
			UI.DebugLog( "Spider Clicked: " + m_Label.text + "Locked" );
			m_SpiderData.m_IsBought = false;
			m_SpiderData.m_IsLocked = false;

			if (RSPCore.useAnalytics)
			{
				int levelGap = m_SpiderInfo.xpLevel - SingletonMonoBehaviour<User>.Instance.GetInt("Level");
				string eventName = "Spider Early Unlock";
				var parameters = new System.Collections.Generic.Dictionary<string, string>();
				parameters.Add("Species", m_SpiderInfo.species);
				parameters.Add("LevelGap", levelGap.ToString());

				SpidersMetrics.LogEventWithParameters( eventName, parameters );
			}
		}

		// After a purchase the scene changes, so only unbought cards are redrawn.
		if( !m_SpiderData.m_IsBought ) {
			UpdatePolaroid();
		}

		SingletonMonoBehaviour<User>.Instance.SaveSpiderData( m_SpiderData, m_SpiderInfo );
		SingletonMonoBehaviour<User>.Instance.SetSettingCloud( "TotalTimePlayed", SingletonMonoBehaviour<User>.Instance.GetFloat("TotalTimePlayed") + (Time.time- RSPCore.instance.m_LastPauseTime) );//Store Total time player has played
		RSPCore.instance.m_LastPauseTime = Time.time;
	}
}
