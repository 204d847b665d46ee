/*
 * Drives a step-by-step tutorial overlay. For each step it reads a tag string and text from
 * TutorialUI, slides the note into place, copies the highlighted button onto its own panel, puts a
 * pointing hand beside the copy, and hooks the copy's click or tween-finish events so that using
 * it moves to the next step. Substring tags in m_ButtonTags switch on extra behaviour such as
 * menu-bar buttons, glows, hiding, depth changes, goals and cloud settings. SkipToNext and
 * InstantSkip destroy the old copy, hide the hands, call MoveToNext and then run
 * ActivateTutorialPopup again. Swipe and cleaner hand animations run as their own loops over
 * numbered child objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialPopup : UISlideCard
{
	/// <summary>
	/// Label for the step's text. RepositionPopup reads its height to place the note.
	/// </summary>
	[SerializeField] private UILabel m_TutorialText;
	/// <summary>
	/// Its onClick list is emptied in CardBackingButton before the next step wires new handlers.
	/// </summary>
	[SerializeField] private UIButton m_CardButton;
	/// <summary>
	/// Note logo. Its sprite size places the left hand in the card-backing case, and its UIButton
	/// is given the target's onClick list.
	/// </summary>
	[SerializeField] private GameObject m_NoteLogo;
	/// <summary>
	/// Tween that slides the note to m_NoteDesiredYPos when the card is already showing.
	/// </summary>
	[SerializeField] private TweenPosition m_TutorialNote;

	/// <summary>
	/// Hand placed at the lower right of a highlighted button. Its TweenScale is rewound by
	/// ResetRightHand.
	/// </summary>
	[SerializeField] private GameObject m_RightHand;
	/// <summary>
	/// Hand placed at the lower left of a highlighted button or the note logo. Its TweenScale is
	/// rewound by ResetLeftHand.
	/// </summary>
	[SerializeField] private GameObject m_LeftHand;
	[SerializeField] private Transform m_SwipeRightHand;
	/// <summary>
	/// Ordered hands for the swipe-right animation. The list is rebuilt from children named
	/// SwipeRightHand1, 2, … and emptied as each hand is shown.
	/// </summary>
	private List<GameObject> m_SubSwipeRightHands;
	[SerializeField] private Transform m_SwipeUpHand;
	/// <summary>
	/// Same as the swipe-right list, but built from children named SwipeUpHand1, 2, ….
	/// </summary>
	private List<GameObject> m_SubSwipeUpHands;
	[SerializeField] private GameObject m_FoodHand;
	[SerializeField] private Transform m_CleanerHand;
	/// <summary>
	/// Queue of cleaner hands, consumed from the front as each hand's tween finishes.
	/// </summary>
	private List<GameObject> m_SubCleanerHands;
	[SerializeField] private GameObject m_SpiderStatsGlow;

 	/// <summary>
 	/// Sprite of the right hand, cached in ActivateTutorialPopup. Its width and height offset both
 	/// hands, so SetButtonDuplicate needs that method to have run first.
 	/// </summary>
 	private UISprite m_HandSprite;

	/// <summary>
	/// The current copy of the highlighted button, parented to this popup. It is replaced or
	/// destroyed between steps unless the tags contain dontDeleteButton.
	/// </summary>
	private GameObject m_DuplicateButton;
	/// <summary>
	/// Tags for the current step, tested with Contains. Several tags can share one string in any
	/// order, and a tag matches wherever it appears as a substring.
	/// </summary>
	private string m_ButtonTags;

	private float m_NoteDesiredYPos;

	/// <summary>
	/// Makes TimerFinish call DeleteButton only once per step. ActivateTutorialPopup resets it.
	/// </summary>
	private bool m_TimerFinishCalled;

	/// <summary>
	/// Sets up the current step: shows the popup, restores the touch blocker, reads tags and text,
	/// adds menu-bar buttons, then creates the button copy.
	/// </summary>
	public void ActivateTutorialPopup()
	{
		m_TimerFinishCalled = false;
		if(!gameObject.activeSelf)
		{
			ShowMenu();
		}
		// The collider on FadePanel/TweenedSprite is turned off by the RemoveBlocker tag in
		// CheckTags. It is turned back on here only when no AR UI exists or the AR UI is inactive.
		if(gameObject.transform.FindChild("FadePanel").FindChild("TweenedSprite").GetComponent<BoxCollider>().enabled == false)
		{
			if(ARUI.Instance == null || !ARUI.Instance.gameObject.activeSelf)
			{
				gameObject.transform.FindChild("FadePanel").FindChild("TweenedSprite").GetComponent<BoxCollider>().enabled = true;
			}
		}
		m_HandSprite = m_RightHand.GetComponent<UISprite>();
		// Tags are read before every check below. SetButtonDuplicate and CheckTags also read this
		// field.
		m_ButtonTags = TutorialUI.Instance.GetButtonTags();
		m_TutorialText.text = TutorialUI.Instance.GetTutorialPopupText();
		// Runs after the new text is set, because the note's target position comes from the label
		// height.
		RepositionPopup();
		if(m_ButtonTags.Contains("showTutorial"))
		{
			ShowTutorial();
		}
		if(m_ButtonTags.Contains("addQuestButton"))
		{
			UI.Instance.QuestButton.gameObject.SetActive(true);
		}
		if(m_ButtonTags.Contains("addBackButton"))
		{
			// The back button leaves the game for the menus and closes the bar.
			UI.Instance.MenuBar.AddButton("ZBACK","icon_back", UI.Instance.Colour_Transparent, () => {ChangeScene.Instance.GameToMenus(); UI.Instance.MenuBar.CloseBar(); }, 0.75f);
		}
		if(m_ButtonTags.Contains("addInfoButton"))
		{
			UI.Instance.MenuBar.AddButton("XINFO", "icon_info", UI.Instance.Colour_Info, () => { GameUI.Instance.InfoPopup.StartPopup();}, 0.75f);
		}
		if(m_ButtonTags.Contains("addFoodButton"))
		{
			UI.Instance.MenuBar.AddButton("WFOOD", "icon_food", UI.Instance.Colour_Food, () => { GameUI.Instance.FoodPopup.StartPopup();}, 0.75f);
		}
		TutorialUI.Instance.SetButtonList();
		// With the menuBar tag, the button copy is made only inside the callback passed to
		// OpenBar, not right away.
		if(m_ButtonTags.Contains("menuBar"))
		{
			UI.Instance.MenuBar.OpenBar(() => { SetButtonDuplicate(TutorialUI.Instance.GetButton());});
		}
		else
		{
			SetButtonDuplicate(TutorialUI.Instance.GetButton());
		}
	}

	/// <summary>
	/// Restarts the current step without advancing TutorialUI: it removes the copy, hides both
	/// hands and activates the popup again.
	/// </summary>
	public void StartSubTutorial()
	{
		if(m_DuplicateButton != null && !m_ButtonTags.Contains("dontDeleteButton"))
		{
			Destroy(m_DuplicateButton);
		}
		ResetRightHand();
		ResetLeftHand();

		ActivateTutorialPopup();
	}

	/// <summary>
	/// Advances TutorialUI, waits 0.75 s, then activates the next step. It is started as a
	/// coroutine from click and tween-finish handlers. InstantSkip does the same steps without the
	/// wait.
	/// </summary>
	public IEnumerator SkipToNext(bool lStartOfTutorial = false)
	{
		if(m_DuplicateButton != null && !m_ButtonTags.Contains("dontDeleteButton"))
		{
			Destroy(m_DuplicateButton);
		}

		ResetRightHand();
		ResetLeftHand();

		TutorialUI.Instance.MoveToNext();

		yield return new WaitForSeconds(0.75f);

		ActivateTutorialPopup();
	}

	public void InstantSkip()
	{
		if(m_DuplicateButton != null && !m_ButtonTags.Contains("dontDeleteButton"))
		{
			Destroy(m_DuplicateButton);
		}

		ResetRightHand();
		ResetLeftHand();

		TutorialUI.Instance.MoveToNext();

		ActivateTutorialPopup();
	}

	/// <summary>
	/// Places the note above the bottom of the popup according to the text height. Example: a label
	/// height of 100 gives (384 − 130) × −1 = −254. A height of 354 gives 0.
	/// </summary>
	void RepositionPopup()
	{
		m_NoteDesiredYPos = ((384 - (m_TutorialText.height + 30) ) * -1);

		// If the card is at rest at zero, it is visible, so the note tweens from where it is.
		// Otherwise the note jumps straight to its spot.
		if(m_Tweener.transform.localPosition == Vector3.zero)
		{
			m_TutorialNote.from = m_TutorialNote.transform.localPosition;
			m_TutorialNote.to = new Vector3(0.0f, m_NoteDesiredYPos, 0.0f);
			m_TutorialNote.ResetToBeginning();
			m_TutorialNote.PlayForward();
		}
		else
		{
			m_TutorialNote.transform.localPosition = new Vector3(0.0f, m_NoteDesiredYPos, 0.0f);
		}
	}

	/// <summary>
	/// Returns null when no copy exists. For a Disc target, the name is the Disc's parent name.
	/// </summary>
	public string GetDuplicateButtonName()
	{
		if(m_DuplicateButton != null)
		{
			return m_DuplicateButton.name;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Needs a direct child with exactly this name. FindChild does not search deeper levels.
	/// </summary>
	public void DestroyButton(string lButtonName)
	{
		Destroy(gameObject.transform.FindChild(lButtonName).gameObject);
	}


	/// <summary>
	/// Handler for the note and card backing. It first empties the click lists and
	/// m_Tweener.onFinished, so this step's handlers, including the delegate that shows the left
	/// hand, do not fire again on later steps.
	/// </summary>
	public void CardBackingButton()
	{
		m_CardButton.onClick.Clear();
		m_NoteLogo.GetComponent<UIButton>().onClick.Clear();
		m_Tweener.onFinished.Clear();
		// checkTimer step whose timer popup reports completion: calls GoToNext rather than
		// MoveToNext, slides the card away and hides the left hand without activating a new step.
		if(m_ButtonTags.Contains("checkTimer") && GameUI.Instance != null && GameUI.Instance.gameObject.activeSelf && GameUI.Instance.TimerPopup.CheckIsComplete())
		{
			TutorialUI.Instance.GoToNext();
			HideTutorial();
			ResetLeftHand();
		}
		else if(!m_ButtonTags.Contains("stopSkip"))
		{
			StartCoroutine(SkipToNext());
		}
	}

	/// <summary>
	/// Progress callback from the timer bar. A value of 1.0 or more deletes the copy once. Later
	/// calls with 1.0 do nothing until the next step resets the flag.
	/// </summary>
	public void TimerFinish(float lProgress)
	{
		if(lProgress >= 1f && !m_TimerFinishCalled)
		{
			DeleteButton();
			m_TimerFinishCalled = true;
		}
	}

	public void DeleteButton()
	{
		if(m_DuplicateButton != null && !m_ButtonTags.Contains("dontDeleteButton"))
		{
			Destroy(m_DuplicateButton);
		}
		ResetLeftHand();
		ResetRightHand();
	}

	/// <summary>
	/// Slides the card down by the root's manualHeight, and only when it rests at zero. Example:
	/// manualHeight 768 gives a target of (0, −768, 0).
	/// </summary>
	public void HideTutorial()
	{
		if(m_Tweener.transform.localPosition == Vector3.zero)
		{
			m_Tweener.to = Vector3.zero;
			m_Tweener.to += Vector3.down * UI.Instance.Root.manualHeight;
			m_Tweener.from = Vector3.zero;
			m_Tweener.ResetToBeginning();
			m_Tweener.PlayForward();
		}
	}

	public void ShowTutorial()
	{
		// The reverse slide runs only when the card is off zero. It always starts from
		// −manualHeight, wherever the card actually is.
		if(m_Tweener.transform.localPosition != Vector3.zero)
		{
			m_Tweener.from = Vector3.zero;
			m_Tweener.from += Vector3.down * UI.Instance.Root.manualHeight;
			m_Tweener.to = Vector3.zero;
			m_Tweener.ResetToBeginning();
			m_Tweener.PlayForward();
		}
	}

	/// <summary>
	/// Puts the popup at depth 19 over its fade panel at 18, the same values the depthChange tag
	/// uses.
	/// </summary>
	public void LowerDepth()
	{
		gameObject.GetComponent<UIPanel>().depth = 19;
		gameObject.transform.FindChild("FadePanel").GetComponent<UIPanel>().depth = 18;
	}

	public void ActivateRightHand()
	{
		m_RightHand.SetActive(true);
	}

	/// <summary>
	/// Hides the hand. If its scale tween last ran in reverse, PlayForward first turns it forward
	/// so ResetToBeginning rewinds to the forward start.
	/// </summary>
	public void ResetRightHand()
	{
		m_RightHand.SetActive(false);
		if(m_RightHand.GetComponent<TweenScale>().direction == AnimationOrTween.Direction.Reverse)
		{
			m_RightHand.GetComponent<TweenScale>().PlayForward();
		}
		m_RightHand.GetComponent<TweenScale>().ResetToBeginning();
	}

	public void ResetLeftHand()
	{
		m_LeftHand.SetActive(false);
		if(m_LeftHand.GetComponent<TweenScale>().direction == AnimationOrTween.Direction.Reverse)
		{
			m_LeftHand.GetComponent<TweenScale>().PlayForward();
		}
		m_LeftHand.GetComponent<TweenScale>().ResetToBeginning();
	}

	public void ActivateSwipeRightHand()
	{
		m_SwipeRightHand.gameObject.SetActive(true);
		SetupSwipeRightHand();
	}

	/// <summary>
	/// Builds the list in numeric order by searching, for i from 1 to childCount, for a child named
	/// SwipeRightHand{i}. The first match is taken. Unmatched names are skipped. Example: children
	/// SwipeRightHand2, SwipeRightHand1 and Label give the list [1, 2]; "SwipeRightHand3" is not
	/// found.
	/// </summary>
	public void SetupSwipeRightHand()
	{
		m_SubSwipeRightHands = new List<GameObject>();
		for(int i = 1; i <= m_SwipeRightHand.childCount; i++)
		{
			foreach(Transform lChild in m_SwipeRightHand)
			{
				if(lChild.name.Equals("SwipeRightHand"+i))
				{
					m_SubSwipeRightHands.Add(lChild.gameObject);
					lChild.GetComponent<TweenPosition>().ResetToBeginning();
					break;
				}
			}
		}
		StartCoroutine(ActivateSubSwipeRightHands());
	}

	/// <summary>
	/// Reveals exactly four hands with gaps of 0.1, 0.05 and 0.05 s, taking each hand off the list.
	/// The list must therefore hold at least four entries.
	/// </summary>
	IEnumerator ActivateSubSwipeRightHands()
	{
		m_SubSwipeRightHands[0].SetActive(true);
		m_SubSwipeRightHands[0].GetComponent<TweenPosition>().PlayForward();
		m_SubSwipeRightHands.RemoveAt(0);
		yield return new WaitForSeconds(0.1f);
		m_SubSwipeRightHands[0].SetActive(true);
		m_SubSwipeRightHands[0].GetComponent<TweenPosition>().PlayForward();
		m_SubSwipeRightHands.RemoveAt(0);
		yield return new WaitForSeconds(0.05f);
		m_SubSwipeRightHands[0].SetActive(true);
		m_SubSwipeRightHands[0].GetComponent<TweenPosition>().PlayForward();
		m_SubSwipeRightHands.RemoveAt(0);
		yield return new WaitForSeconds(0.05f);
		m_SubSwipeRightHands[0].SetActive(true);
		m_SubSwipeRightHands[0].GetComponent<TweenPosition>().PlayForward();
		m_SubSwipeRightHands.RemoveAt(0);
	}

	/// <summary>
	/// Empties the list, then rebuilds it after 0.5 s. SetupSwipeRightHand rewinds each hand's
	/// tween and starts the reveal again.
	/// </summary>
	public void ResetSwipeRightHands()
	{
		m_SubSwipeRightHands.Clear();
		StartCoroutine(RestartSwipeRight());
	}

	IEnumerator RestartSwipeRight()
	{
		yield return new WaitForSeconds(0.5f);
		SetupSwipeRightHand();
	}

	public void DeactivateSwipeRightHand()
	{
		m_SwipeRightHand.gameObject.SetActive(false);
	}

	/// <summary>
	/// Same as the swipe-right setup and start combined. It does not activate the parent object.
	/// </summary>
	public void ActivateSwipeUpHand()
	{
		m_SubSwipeUpHands = new List<GameObject>();
		for(int i = 1; i <= m_SwipeUpHand.childCount; i++)
		{
			foreach(Transform lChild in m_SwipeUpHand)
			{
				if(lChild.name.Equals("SwipeUpHand"+i))
				{
					m_SubSwipeUpHands.Add(lChild.gameObject);
					lChild.GetComponent<TweenPosition>().ResetToBeginning();
					break;
				}
			}
		}
		StartCoroutine(ActivateSubSwipeUptHands());
	}

	IEnumerator ActivateSubSwipeUptHands()
	{
		m_SubSwipeUpHands[0].SetActive(true);
		m_SubSwipeUpHands[0].GetComponent<TweenPosition>().PlayForward();
		m_SubSwipeUpHands.RemoveAt(0);
		yield return new WaitForSeconds(0.1f);
		m_SubSwipeUpHands[0].SetActive(true);
		m_SubSwipeUpHands[0].GetComponent<TweenPosition>().PlayForward();
		m_SubSwipeUpHands.RemoveAt(0);
		yield return new WaitForSeconds(0.05f);
		m_SubSwipeUpHands[0].SetActive(true);
		m_SubSwipeUpHands[0].GetComponent<TweenPosition>().PlayForward();
		m_SubSwipeUpHands.RemoveAt(0);
		yield return new WaitForSeconds(0.05f);
		m_SubSwipeUpHands[0].SetActive(true);
		m_SubSwipeUpHands[0].GetComponent<TweenPosition>().PlayForward();
		m_SubSwipeUpHands.RemoveAt(0);
	}

	public void ResetSwipeUpHands()
	{
		m_SubSwipeUpHands.Clear();
		StartCoroutine(RestartSwipeUp());
	}

	IEnumerator RestartSwipeUp()
	{
		yield return new WaitForSeconds(0.5f);
		ActivateSwipeUpHand();
	}

	public void DeactivateSwipeUpHand()
	{
		m_SwipeUpHand.gameObject.SetActive(false);
	}

	public void ActivateFoodHand()
	{
		m_FoodHand.SetActive(true);
	}

	public void DeactivateFoodHand()
	{
		m_FoodHand.SetActive(false);
	}

	/// <summary>
	/// Plays the first queued hand. When its position tween finishes, the hand is hidden and
	/// dequeued, and the chain continues with the next hand. When the next hand is named
	/// CleanerHand5, the chain hands over to ActivateFinalCleanerHand. Example: with CleanerHand1
	/// to CleanerHand5 queued, hands 1 to 4 chain and hand 5 is played as the final one. For the
	/// chain to stop, a CleanerHand5 must follow the first entry.
	/// </summary>
	public void ActivateSubCleanerHand()
	{
		m_SubCleanerHands[0].SetActive(true);
		m_SubCleanerHands[0].GetComponent<TweenPosition>().PlayForward();
		if(m_SubCleanerHands[0].GetComponent<TweenAlpha>() != null)
		{
			m_SubCleanerHands[0].GetComponent<TweenAlpha>().PlayForward();
		}
		// The onFinished list is cleared first, so repeated runs do not stack callbacks on the
		// same tween.
		m_SubCleanerHands[0].GetComponent<TweenPosition>().onFinished.Clear();
		m_SubCleanerHands[0].GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(() =>
		{
			m_SubCleanerHands[0].SetActive(false);
			m_SubCleanerHands.RemoveAt(0);
			if(m_SubCleanerHands[0].name != "CleanerHand5")
			{
				ActivateSubCleanerHand();
			}
			else
			{
				ActivateFinalCleanerHand();
			}
		}));
	}

	/// <summary>
	/// Plays the final hand. Its finish starts RestartCleanerHand instead of dequeuing.
	/// </summary>
	public void ActivateFinalCleanerHand()
	{
		m_SubCleanerHands[0].SetActive(true);
		m_SubCleanerHands[0].GetComponent<TweenPosition>().PlayForward();
		if(m_SubCleanerHands[0].GetComponent<TweenAlpha>() != null)
		{
			m_SubCleanerHands[0].GetComponent<TweenAlpha>().PlayForward();
		}
		m_SubCleanerHands[0].GetComponent<TweenPosition>().onFinished.Clear();
		m_SubCleanerHands[0].GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(() =>
		{
			StartCoroutine(RestartCleanerHand());
		}));
	}

	/// <summary>
	/// After 0.5 s, hides the final hand, rebuilds the full queue with rewound position and alpha
	/// tweens, and starts the chain again, so the animation loops.
	/// </summary>
	public IEnumerator RestartCleanerHand()
	{
		yield return new WaitForSeconds(0.5f);
		m_SubCleanerHands[0].SetActive(false);
		m_SubCleanerHands.RemoveAt(0);
		for(int i = 1; i <= m_CleanerHand.childCount; i++)
		{
			foreach(Transform lChild in m_CleanerHand)
			{
				if(lChild.name.Equals("CleanerHand"+i))
				{
					m_SubCleanerHands.Add(lChild.gameObject);
					lChild.GetComponent<TweenPosition>().ResetToBeginning();
					if(lChild.GetComponent<TweenAlpha>() != null)
					{
						lChild.GetComponent<TweenAlpha>().ResetToBeginning();
					}
					break;
				}
			}
		}
		ActivateSubCleanerHand();
	}

	public void DeactivateCleanerHand()
	{
		m_CleanerHand.gameObject.SetActive(false);
	}

	/// <summary>
	/// Builds the copy of the target button and wires how using it ends the step. A null target
	/// places hands at fixed spots by tutorial tag. A target named CardBacking points the left hand
	/// at the note logo. Any other target is copied, and a hand is positioned from the copy's
	/// sprite or collider size.
	/// </summary>
	private void SetButtonDuplicate(GameObject lTargetButton)
	{
		// The earlier copy stays when the target is null, is a Disc, or the tags contain
		// dontDeleteButton. The thermostat branch below depends on this.
		if(m_DuplicateButton != null && lTargetButton != null && lTargetButton.name != "Disc" && !m_ButtonTags.Contains("dontDeleteButton"))
		{
			Destroy(m_DuplicateButton);
		}

		if(ARTestController.instance != null && ARTestController.instance.currentMode == ARTestController.Mode.Area && 
		   GoalSystem.instance.GoalIsComplete("Teleport your bouncing crate in AR."))
		{
			ShowTutorial();
		}

		if(lTargetButton != null)
		{
			if(lTargetButton.name != "CardBacking")
			{
				// The copy is parented to the popup with the original's world position and
				// rotation, so it lies over the original. Its localScale is copied as a raw value.
				m_DuplicateButton = Instantiate(lTargetButton);
				m_DuplicateButton.transform.parent = gameObject.transform;
				m_DuplicateButton.transform.position = lTargetButton.transform.position;
				m_DuplicateButton.transform.localScale = lTargetButton.transform.localScale;
				m_DuplicateButton.transform.rotation = lTargetButton.transform.rotation;
				// Generic.ForceLayer is given the popup's layer. A ConditionScreen copy keeps its
				// layer and gets panel depth 550 instead.
				if(lTargetButton.name != "ConditionScreen")
				{
					Generic.ForceLayer(m_DuplicateButton, gameObject.layer);
				}
				else
				{
					m_DuplicateButton.GetComponent<UIPanel>().depth = 550;
				}

				ResetLeftHand();
				if(lTargetButton.name != "ConditionScreen")
				{
					// The UIButton on the copy's root is used first, then one in its children,
					// then a UIEventTrigger. Only the first one found is wired.
					UIButton lNGUIButton = m_DuplicateButton.GetComponent<UIButton>();
					UIButton lNGUIButtonChild = m_DuplicateButton.GetComponentInChildren<UIButton>();
					UIEventTrigger lUIEventChild = m_DuplicateButton.GetComponentInChildren<UIEventTrigger>();
					if(lNGUIButton != null)
					{
						UISprite lButtonSprite = lNGUIButton.GetComponent<UISprite>();
						BoxCollider lButtonBox = lNGUIButton.GetComponent<BoxCollider>();
						TweenScale lButtonScale = lNGUIButton.GetComponent<TweenScale>();

						if(lButtonSprite != null)
						{
							// Hand position: copy x plus a third of the button width plus a
							// quarter of the hand width, and y minus the same fractions of the
							// heights, using integer division. Example: copy at (100, 50), sprite
							// 90×60, hand 80×80 gives (150, 10).
							m_RightHand.transform.localPosition = new Vector3(m_DuplicateButton.transform.localPosition.x + lButtonSprite.width/3 + m_HandSprite.width/4, 
							                                                 m_DuplicateButton.transform.localPosition.y - lButtonSprite.height/3 - m_HandSprite.height/4, 0.0f);
						}
						else if(lButtonBox != null)
						{
							m_RightHand.transform.localPosition = new Vector3(m_DuplicateButton.transform.localPosition.x + lButtonBox.size.x/3 + m_HandSprite.width/4, 
						                                                 m_DuplicateButton.transform.localPosition.y - lButtonBox.size.y/3 - m_HandSprite.height/4, 0.0f);
						}
						m_RightHand.SetActive(true);

						// With a TweenScale, a click plays the original's scale tween, and the
						// copy's onFinished is emptied before the skip handler is added. Advancing
						// then waits for the copy's tween to finish, not for the click.
						if(lButtonScale != null)
						{
							EventDelegate.Add(lNGUIButton.onClick, () => {lTargetButton.GetComponent<TweenScale>().PlayForward(); });
							lButtonScale.onFinished.Clear();
						}
						if(!m_ButtonTags.Contains("stopSkip"))
						{
							if(lButtonScale == null)
							{
								EventDelegate.Add(lNGUIButton.onClick, () => {StartCoroutine(SkipToNext()); });
							}
							else
							{
								EventDelegate.Add(lButtonScale.onFinished, () => {StartCoroutine(SkipToNext()); });
							}
						}
					}
					else if(lNGUIButtonChild != null)
					{
						UISprite lButtonSprite = lNGUIButtonChild.GetComponent<UISprite>();
						BoxCollider lButtonBox = lNGUIButtonChild.GetComponent<BoxCollider>();
						TweenScale lButtonScale = lNGUIButtonChild.GetComponent<TweenScale>();

						if(lButtonSprite != null)
						{
							m_RightHand.transform.localPosition = new Vector3(m_DuplicateButton.transform.localPosition.x + lButtonSprite.width/3 + m_HandSprite.width/4, 
							                                                 m_DuplicateButton.transform.localPosition.y - lButtonSprite.height/3 - m_HandSprite.height/4, 0.0f);
						}
						else if(lButtonBox != null)
						{
							m_RightHand.transform.localPosition = new Vector3(m_DuplicateButton.transform.localPosition.x + lButtonBox.size.x/3 + m_HandSprite.width/4, 
						                                                 m_DuplicateButton.transform.localPosition.y - lButtonBox.size.y/3 - m_HandSprite.height/4, 0.0f);
						}
						m_RightHand.SetActive(true);

						if(lButtonScale != null)
						{
							// Like the root-button case, but it reaches the original's child
							// UIButton for the tween to play.
							EventDelegate.Add(lNGUIButtonChild.onClick, () => {lTargetButton.GetComponentInChildren<UIButton>().GetComponent<TweenScale>().PlayForward(); });
							lButtonScale.onFinished.Clear();
						}
						if(!m_ButtonTags.Contains("stopSkip"))
						{
							if(lButtonScale == null)
							{
								EventDelegate.Add(lNGUIButtonChild.onClick, () => {StartCoroutine(SkipToNext()); });
							}
							else
							{
								EventDelegate.Add(lButtonScale.onFinished, () => {StartCoroutine(SkipToNext()); });
							}
						}
					}
					else if(lUIEventChild != null)
					{
						// The trigger case has no collider fallback, so it needs a UISprite on the
						// trigger. Both onClick and onPress are hooked.
						UISprite lButtonSprite = lUIEventChild.GetComponent<UISprite>();
						TweenScale lButtonScale = lUIEventChild.GetComponent<TweenScale>();

						m_RightHand.transform.localPosition = new Vector3(m_DuplicateButton.transform.localPosition.x + lButtonSprite.width/3 + m_HandSprite.width/4, 
						                                                 m_DuplicateButton.transform.localPosition.y - lButtonSprite.height/3 - m_HandSprite.height/4, 0.0f);
						m_RightHand.SetActive(true);

						if(lButtonScale != null)
						{
							EventDelegate.Add(lUIEventChild.onClick, () => {lTargetButton.GetComponentInChildren<UIEventTrigger>().GetComponent<TweenScale>().PlayForward(); });
							EventDelegate.Add(lUIEventChild.onPress, () => {lTargetButton.GetComponentInChildren<UIEventTrigger>().GetComponent<TweenScale>().PlayForward(); });
							lButtonScale.onFinished.Clear();
						}
						if(!m_ButtonTags.Contains("stopSkip"))
						{
							if(lButtonScale == null)
							{
								EventDelegate.Add(lUIEventChild.onClick, () => {StartCoroutine(SkipToNext()); });
								EventDelegate.Add(lUIEventChild.onPress, () => {StartCoroutine(SkipToNext()); });
							}
							else
							{
								EventDelegate.Add(lButtonScale.onFinished, () => {StartCoroutine(SkipToNext()); });
							}
						}
					}

				}

				// A Disc copy takes its parent's name, and its click asks TutorialUI for a button
				// again and builds a new copy. The copy needs a UIButton on its root.
				if(lTargetButton.name == "Disc")
				{
					m_DuplicateButton.name = lTargetButton.transform.parent.name;
					EventDelegate.Add(m_DuplicateButton.GetComponent<UIButton>().onClick, () => {SetButtonDuplicate(TutorialUI.Instance.GetButton());});

					if(lTargetButton.transform.parent.name == "Temperament")
					{
						EventDelegate.Add(m_DuplicateButton.GetComponent<UIButton>().onClick, () => {DeleteButton();});
					}
				}
				
				// For these buttons, the left hand replaces the right one, mirrored to the lower
				// left by subtracting the width terms. The copy needs a UISprite on its root.
				if(lTargetButton.name == "ARButton" || lTargetButton.name == "CamButton")
				{
					ResetRightHand();
					UISprite lButtonSprite = m_DuplicateButton.GetComponent<UISprite>();
					m_LeftHand.transform.localPosition = new Vector3(m_DuplicateButton.transform.localPosition.x - lButtonSprite.width/3 - m_HandSprite.width/4, 
					                                                 m_DuplicateButton.transform.localPosition.y - lButtonSprite.height/3 - m_HandSprite.height/4, 0.0f);
					m_LeftHand.SetActive(true);
				}

				// Inside Tabs, the glow child is shown and every other sprite's atlas is set to
				// null, so only the glow draws.
				if(lTargetButton.transform.parent.name == "Tabs")
				{
					if(m_DuplicateButton.transform.FindChild("TutorialGlow") != null)
					{
						m_DuplicateButton.transform.FindChild("TutorialGlow").gameObject.SetActive(true);
					}
					foreach(UISprite lSprite in m_DuplicateButton.GetComponentsInChildren<UISprite>())
					{
						if(lSprite.gameObject.name != "TutorialGlow")
						{
							lSprite.atlas = null;
						}
					}
				}
				if(m_ButtonTags.Contains("showGlow"))
				{
					// showGlow needs a TutorialGlow child on the copy.
					m_DuplicateButton.transform.FindChild("TutorialGlow").gameObject.SetActive(true);
				}
				if(m_ButtonTags.Contains("humiditySprayer"))
				{
					ResetRightHand();
					// The squirt button sits two levels down, so its position adds Humidity's
					// local position before the left-hand offsets are applied.
					Transform lSquirtButton = m_DuplicateButton.transform.FindChild("Humidity").FindChild("SquirtButton");
					float lPosX = lSquirtButton.localPosition.x + m_DuplicateButton.transform.FindChild("Humidity").localPosition.x - lSquirtButton.GetComponent<UISprite>().width / 3  - m_HandSprite.width / 4;
					float lPosY = lSquirtButton.localPosition.y + m_DuplicateButton.transform.FindChild("Humidity").localPosition.y - lSquirtButton.GetComponent<UISprite>().height / 3  - m_HandSprite.height / 4;
					m_LeftHand.transform.localPosition = new Vector3(lPosX, lPosY, 0.0f);
					m_LeftHand.SetActive(true);
				}
				// Tags are applied before the copy is activated.
				CheckTags(lTargetButton);
				m_DuplicateButton.SetActive(true);
			}
			else
			{
				ResetRightHand();
				ResetLeftHand();

				// The left hand is placed by the note logo and shifted by the note's current tween
				// y. It appears only when m_Tweener finishes, after the card has slid in.
				UISprite lNoteSprite = m_NoteLogo.GetComponent<UISprite>();
				m_LeftHand.transform.localPosition = new Vector3(m_NoteLogo.transform.localPosition.x - lNoteSprite.width/3 - m_HandSprite.width/4, 
				                                                 m_NoteLogo.transform.localPosition.y - lNoteSprite.height/3 - m_HandSprite.height/4 + m_TutorialNote.transform.localPosition.y, 0.0f);
				m_Tweener.onFinished.Add( new EventDelegate(() => { m_LeftHand.SetActive(true); } ) );
				CheckTags(lTargetButton);
				// This handler is added before the CardBackingButton handler, so on click the
				// timer is marked complete before checkTimer tests it.
				if(TutorialUI.Instance.GetTutorialTag().Equals("SpiderTutorial_MoltNow"))
				{
					EventDelegate.Add(lTargetButton.GetComponent<UIButton>().onClick, () => { GameUI.Instance.TimerPopup.SetIsCompleteTrue(); });
				}
				EventDelegate.Add(lTargetButton.GetComponent<UIButton>().onClick, () => { CardBackingButton(); if(m_ButtonTags.Contains("spiderStats")) {m_SpiderStatsGlow.SetActive(false);} } );

				// Assigns the same list instance, so the note logo and the target share click
				// handlers, and clearing one clears the other.
				m_NoteLogo.GetComponent<UIButton>().onClick = lTargetButton.GetComponent<UIButton>().onClick;
			}
		}
		else
		{
			// No target: the hands go to fixed coordinates chosen by the tutorial tag.
			ResetRightHand();
			ResetLeftHand();

			string lTag = TutorialUI.Instance.GetTutorialTag();

			if(lTag.Equals("SpiderTutorial_CleanFood"))
			{
				m_RightHand.transform.localPosition = new Vector3(240.0f, -190.0f, 0.0f);
				m_RightHand.SetActive(true);
			}

			if(lTag.Equals("SpiderTutorial_TapCrate1") || lTag.Equals("SpiderTutorial_TapCrate2"))
			{
				m_RightHand.transform.localPosition = new Vector3(75.0f, -180.0f, 0.0f);
				m_RightHand.SetActive(true);
			}
			if(m_ButtonTags.Contains("thermostat"))
			{
				ResetLeftHand();
				// Uses the copy kept from an earlier step. A null target never destroys it.
				Transform lDialButton = m_DuplicateButton.transform.FindChild("Temperature").FindChild("Dial");
				float lPosX = lDialButton.localPosition.x + m_DuplicateButton.transform.FindChild("Temperature").localPosition.x + lDialButton.GetComponent<UISprite>().width / 3  + m_HandSprite.width / 4;
				float lPosY = lDialButton.localPosition.y + m_DuplicateButton.transform.FindChild("Temperature").localPosition.y - lDialButton.GetComponent<UISprite>().height / 3  - m_HandSprite.height / 4;
				m_RightHand.transform.localPosition = new Vector3(lPosX, lPosY, 0.0f);
				m_RightHand.SetActive(true);
			}
			CheckTags(lTargetButton);
		}


	}

	/// <summary>
	/// Applies tag effects. The first block needs a target. The rest runs for every step and often
	/// uses m_DuplicateButton, which for a CardBacking or null target is still the previous step's
	/// copy.
	/// </summary>
	private void CheckTags(GameObject lTargetButton)
	{
		if(lTargetButton != null)
		{

			if(m_ButtonTags.Contains("RenameSpider"))
			{
				// Added to the original target's button, not the copy.
				EventDelegate.Add(lTargetButton.GetComponent<UIButton>().onClick, () => { CrateDeliveryController.instance.TriggerRename(); });

			}
			if(m_ButtonTags.Contains("hidePopup"))
			{
				// Only one popup is closed: the quests popup if it is open, otherwise the info
				// popup.
				if(UI.Instance.QuestsPopup.gameObject.activeSelf)
				{
					UI.Instance.QuestsPopup.HideMenu();
				}
				else if(GameUI.Instance != null && GameUI.Instance.gameObject.activeSelf && GameUI.Instance.InfoPopup.gameObject.activeSelf)
				{
					GameUI.Instance.InfoPopup.HideMenu();
				}
			}

			if(m_ButtonTags.Contains("menuBar"))
			{
				MenuBarButton lButton = m_DuplicateButton.GetComponentInChildren<MenuBarButton>();
				// The copy's MenuBarButton callback is set explicitly from the original's.
				lButton.m_Callback = lTargetButton.GetComponent<MenuBarButton>().m_Callback;

				if(lTargetButton.name == "UAR")
				{
					lButton.GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(() => {ResetRightHand();}));
				}

			}
			if(m_ButtonTags.Contains("spiderStats"))
			{
				m_SpiderStatsGlow.SetActive(true);
				GameUI.Instance.SpiderAttributeGrid.gameObject.SetActive(true);
				GameUI.Instance.SpiderAttributeGrid.SetupGrid();
			}

			if(lTargetButton.name != "CardBacking")
			{
				if(m_ButtonTags.Contains("tutorialTimer"))
				{
					ResetRightHand();
					ResetLeftHand();
					HideTutorial();
					// The handler reads the original's progress bar value, although it is hooked
					// to the copy's bar.
					m_DuplicateButton.GetComponentInChildren<UIProgressBar>().onChange.Add(new EventDelegate(() => {TimerFinish(lTargetButton.GetComponentInChildren<UIProgressBar>().value);}));
					m_DuplicateButton.GetComponentInChildren<TweenScale>().onFinished.Add(new EventDelegate(() => { DeleteButton(); }));
				}
				
				if(m_ButtonTags.Contains("hideOnClick"))
				{
					UIButton lButton = m_DuplicateButton.GetComponent<UIButton>();
					UIButton lChildButton = m_DuplicateButton.GetComponentInChildren<UIButton>();
					if(lButton != null)
					{
						// Only the root button is hooked when it exists; otherwise the first child
						// button is.
						lButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => {HideTutorial();}));
					}
					else if(lChildButton != null)
					{
						lChildButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => {HideTutorial();}));
					}

				}
				
				if(m_ButtonTags.Contains("hideTutorial"))
				{
					HideTutorial();
				}
			}

			if(m_ButtonTags.Contains("deleteButton"))
			{

				// GetComponentInChildren also checks the root, so the child branch runs only when
				// the root has no UIButton. Deletion waits for the scale tween when there is one,
				// otherwise it happens on click.
				UIButton lButton = m_DuplicateButton.GetComponent<UIButton>();
				TweenScale lButtonScale = m_DuplicateButton.GetComponent<TweenScale>();
				UIButton lChildButton = m_DuplicateButton.GetComponentInChildren<UIButton>();
				TweenScale lChildButtonScale = m_DuplicateButton.GetComponentInChildren<TweenScale>();
				if(lButton != null)
				{
					if(lButtonScale == null)
					{
						EventDelegate.Add(lButton.onClick, () => {DeleteButton();});
					}
					else
					{
						EventDelegate.Add(lButtonScale.onFinished, () => {DeleteButton();});
					}
				}
				else if(lChildButton != null)
				{
					if(lChildButtonScale == null)
					{
						EventDelegate.Add(lChildButton.onClick, () => {DeleteButton();});
					}
					else
					{
						EventDelegate.Add(lChildButtonScale.onFinished, () => {DeleteButton();});
					}
				}
			}
		}

		if(m_ButtonTags.Contains("spiderPlay"))
		{
			// Fixed screen position for the play hint, set even without a target.
			m_RightHand.transform.localPosition = new Vector3(80.0f, -180.0f, 0.0f);
			m_RightHand.SetActive(true);
		}

		if(m_ButtonTags.Contains("depthChange"))
		{
			// The fade panel always drops to 18. The popup drops to 19 unless keepPopupOnTop is
			// set.
			if(!m_ButtonTags.Contains("keepPopupOnTop"))
			{
				gameObject.GetComponent<UIPanel>().depth = 19;
			}
			gameObject.transform.FindChild("FadePanel").GetComponent<UIPanel>().depth = 18;
		}

		if(m_ButtonTags.Contains("RemoveBlocker") && gameObject.transform.FindChild("FadePanel").FindChild("TweenedSprite").GetComponent<BoxCollider>().enabled)
		{
			// Lets touches through for this step. ActivateTutorialPopup turns the blocker back on
			// later when AR UI is absent.
			gameObject.transform.FindChild("FadePanel").FindChild("TweenedSprite").GetComponent<BoxCollider>().enabled = false;
		}

		if(m_ButtonTags.Contains("AddDirt"))
		{
			// Sets the screen condition to 100.
			SpiderDataController.Instance.m_SpiderData.m_ScreenCondition = 100.0f;
		}
		if(m_ButtonTags.Contains("foodButton"))
		{
			ResetRightHand();
			ResetLeftHand();
			ActivateFoodHand();
			// The food hand stays until the copy's trigger is pressed.
			m_DuplicateButton.GetComponentInChildren<UIEventTrigger>().onPress.Add(new EventDelegate(() => {DeactivateFoodHand();}));
		}
		if(m_ButtonTags.Contains("screenCleaner"))
		{
			ResetRightHand();
			ResetLeftHand();
			m_SubCleanerHands = new List<GameObject>();

			// Unlike RestartCleanerHand, this first build does not rewind the hands' tweens.
			for(int i = 1; i <= m_CleanerHand.childCount; i++)
			{
				foreach(Transform lChild in m_CleanerHand)
				{
					if(lChild.name.Equals("CleanerHand"+i))
					{
						m_SubCleanerHands.Add(lChild.gameObject);
						break;
					}
				}
			}
			ActivateSubCleanerHand();
		}
		if(m_ButtonTags.Contains("activateGoals"))
		{
			ActivateRestOfTutorialGoals();
		}

		if(m_ButtonTags.Contains("endMainTutorial"))
		{
			UIButton lButton = m_DuplicateButton.GetComponent<UIButton>();
			UIButton lChildButton = m_DuplicateButton.GetComponentInChildren<UIButton>();
			if(lButton != null)
			{
				EventDelegate.Add(lButton.onClick, () => { HideMenu(); });
			}
			else if(lChildButton != null)
			{
				EventDelegate.Add(lChildButton.onClick, () => { HideMenu(); });
			}
		}

		if(m_ButtonTags.Contains("endMainTutorial"))
		{
			// The setting is written as soon as the step is set up, not when the copy is clicked.
			User.Instance.SetSettingCloud("ARTutorialComplete",true);
		}

		if(m_ButtonTags.Contains("secondSpiderStart"))
		{
			User.Instance.SetSettingCloud("GotToSecondSpider",true);
		}
	}

	/// <summary>
	/// Turns on a fixed set of goals, some by ID and some by objective name.
	/// </summary>
	private void ActivateRestOfTutorialGoals()
	{
		GoalSystem.instance.ActivateGoalByID("BuySpiders-2");
		GoalSystem.instance.ActivateGoalByID("TUT-RevealSecondSpider");
		GoalSystem.instance.ActivateGoalsWithObjectiveName("SWIPE_UP");
		GoalSystem.instance.ActivateGoalsWithObjectiveName("FEED_SPIDER");
		GoalSystem.instance.ActivateGoalByID("RemoveFood-1");
		GoalSystem.instance.ActivateGoalByID("CleanScreen-1");
		GoalSystem.instance.ActivateGoalsWithObjectiveName("START_MOLT");
		GoalSystem.instance.ActivateGoalsWithObjectiveName("GOTO_AR");

	}
	/// <summary>
	/// Turns on the AR goals by objective name.
	/// </summary>
	public void ActivateARTutorialGoals()
	{
		GoalSystem.instance.ActivateGoalsWithObjectiveName("AR_CRATE");
		GoalSystem.instance.ActivateGoalsWithObjectiveName("AR_TAP");
		GoalSystem.instance.ActivateGoalsWithObjectiveName("TAKE_PHOTO");
	}
}
