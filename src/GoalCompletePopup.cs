/*
 * Slides in the goal-complete card and decides what comes after it. StartPopup turns off
 * interaction with the delivery and AR spiders and fills GoalComplete. It wires the show callback
 * to reveal rewards and the hide callback to turn interaction back on, then slides the card in.
 * StopPopup does nothing until the reward animation has finished. After that, it checks for a
 * level-up, may open the quest log or a pending loading screen, and hides the card.
 */
using UnityEngine;

public class GoalCompletePopup : UISlideCard {
	[SerializeField] private GoalComplete m_GoalComplete;
	public bool m_ShowQuestLogAfterGoal;

	public void StartPopup( int lStars, int lCoins, int lGems, string lGoalDesc, System.Action lHideCallback = null ) {
		m_ShowQuestLogAfterGoal = false;
		if( DeliverySpider.instance != null ) {
			DeliverySpider.instance.allowInteraction = false;
		}
		if(ARSpider.mainSpider != null) {
			ARSpider.mainSpider.canInteract = false;
		}
		// Each time the card finishes showing, the next reward is revealed.
		m_ShowMenuCallback = new System.Action( m_GoalComplete.ActivateRewards );
		// The caller's callback runs first. Spider interaction comes back only when no other
		// fullscreen popup is open.
		m_HideMenuCallback = new System.Action( delegate {
			if( lHideCallback != null ) {
				lHideCallback();
			}
			if( !SingletonMonoBehaviour<UI>.Instance.OtherFullscreenPopupActive() ) {
				if( DeliverySpider.instance != null ) {
					DeliverySpider.instance.allowInteraction = true;
				}
				if(ARSpider.mainSpider != null) {
					ARSpider.mainSpider.canInteract = true;
				}
			}
		} );
		m_GoalComplete.Init( lStars, lCoins, lGems, lGoalDesc );
		ShowMenu();
	}

	public void StopPopup() {
		if( m_GoalComplete.AnimationFinished ) {
			CheckLevel();
			if( SingletonMonoBehaviour<User>.Instance.GetBool( "TutorialComplete" ) ) {
				// The quest log is wanted only after the tutorial and only when the AR UI is
				// absent or inactive. The flag records this even when a showing level-up popup
				// stops the quest log from opening here.
				if( SingletonMonoBehaviour<ARUI>.Instance == null || ( SingletonMonoBehaviour<ARUI>.Instance != null && !SingletonMonoBehaviour<ARUI>.Instance.gameObject.activeSelf ) ) {
					m_ShowQuestLogAfterGoal = true;
					if( !SingletonMonoBehaviour<UI>.Instance.LevelUpPopup.isActiveAndEnabled ) {
						SingletonMonoBehaviour<UI>.Instance.QuestsPopup.StartPopup();
					}
				}
			}
			// A pending load waits while either the level-up popup or the quest popup is showing.
			if( SingletonMonoBehaviour<UI>.Instance.LoadingScreen.m_NeedToLoad && !SingletonMonoBehaviour<UI>.Instance.LevelUpPopup.isActiveAndEnabled && !SingletonMonoBehaviour<UI>.Instance.QuestsPopup.isActiveAndEnabled ) {
				SingletonMonoBehaviour<UI>.Instance.LoadingScreen.m_NeedToLoad = false;
				SingletonMonoBehaviour<UI>.Instance.LoadingScreen.StartLoadScreen();
			}
			HideMenu();
		}
	}

	public void CheckLevel() {
		int _prevLevel = SingletonMonoBehaviour<PlayerDataController>.Instance.GetPrevLevel();
		// Example: with a previous level of 3 and a stored level of 4, the level-up popup opens
		// and 4 is posted as the score.
		if( _prevLevel < SingletonMonoBehaviour<User>.Instance.GetInt( "Level" ) ) {
			SingletonMonoBehaviour<UI>.Instance.LevelUpPopup.StartPopup();
			VelreLorFacebook.PostFacebookScore( SingletonMonoBehaviour<User>.Instance.GetInt( "Level" ) );
			VelreLorFacebook.DetectFriendLevelOvertake();
		}
	}

	[ContextMenu( "ShowTest" )]
	private void ShowTest() {
		PopupTester.Instance.PopupTest( ShowTestHold );
	}
	
	public void ShowTestHold() {
		StartPopup( 123, 555, 4, "You completed a very difficult task well done. Have some rewards." );
	}
}
