using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Queue of the Flash movie's popups (Scaleform flow): one is on screen at a time, and the next is
/// shown when the movie reports the current one gone (ScaleformMovie.SetNoPopupOnScreen calls
/// OnPopupComplete). Gold, gem and doubler popups use the movie's currency confirmation; goal and
/// tutorial popups its TriggerPopup frames "GoalPopup" and "TutorialPopup".
/// </summary>
public class PopupManager : BaseObject
{
	private enum PopupKind
	{
		Tutorial,
		Gold,
		Gems,
		Goal,
		Doubler
	}

	private class QueuedPopup
	{
		public PopupKind kind;
		public string text;
		public int amount;
	}

	public static PopupManager instance { get; private set; }

	/// <summary>
	/// Counts the impact sounds of the popup on screen (ScaleformMovie.PlaySlamSound); reset for
	/// each popup.
	/// </summary>
	public static int slamSoundIndx = 0;

	private Queue<QueuedPopup> m_Queue = new Queue<QueuedPopup>();
	private bool m_PopupOnScreen = false;
	private bool m_TutorialOnScreen = false;

	protected override void CustomAwake()
	{
		base.CustomAwake();
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// True while a popup is on screen or waiting.
	/// </summary>
	public static bool PopupsQueued()
	{
		return instance != null && (instance.m_PopupOnScreen || instance.m_Queue.Count > 0);
	}

	public void TriggerTutorialPop(string lMessage)
	{
		_Enqueue(PopupKind.Tutorial, lMessage, 0);
	}

	public void TriggerGoldPop(int lAmount, string lReason)
	{
		_Enqueue(PopupKind.Gold, lReason, lAmount);
	}

	public void TriggerGemsPop(int lAmount, string lReason)
	{
		_Enqueue(PopupKind.Gems, lReason, lAmount);
	}

	public void TriggerDoublerPost()
	{
		_Enqueue(PopupKind.Doubler, "THANKS FOR BUYING", 0);
	}

	/// <summary>
	/// Goal popup text is "description|gold|gems|stars".
	/// </summary>
	public void TriggerGoalPop(string lDescription, int lGold, int lGems, int lStars)
	{
		_Enqueue(PopupKind.Goal, lDescription.Replace("|", "/") + "|" + lGold + "|" + lGems + "|" + lStars, 0);
	}

	/// <summary>
	/// The popup on screen has closed: a tutorial popup's step starts (TutorialSystem.SetTutorialQueued), and
	/// the next one is shown.
	/// </summary>
	public void OnPopupComplete()
	{
		m_PopupOnScreen = false;
		if (m_TutorialOnScreen)
		{
			m_TutorialOnScreen = false;
			TutorialSystem.instance.SetTutorialQueued();
		}
		_ShowNext();
	}

	private void _Enqueue(PopupKind lKind, string lText, int lAmount)
	{
		m_Queue.Enqueue(new QueuedPopup { kind = lKind, text = lText, amount = lAmount });
		_ShowNext();
	}

	private void _ShowNext()
	{
		if (m_PopupOnScreen || m_Queue.Count == 0)
		{
			return;
		}

		ScaleformMovie lMovie = ScaleformMovie.instance;
		if (lMovie == null)
		{
			Debug.LogWarning("[PopupManager] No Flash movie, dropping " + m_Queue.Count + " popup(s).");
			m_Queue.Clear();
			return;
		}

		QueuedPopup lPopup = m_Queue.Dequeue();
		m_PopupOnScreen = true;
		m_TutorialOnScreen = lPopup.kind == PopupKind.Tutorial;
		slamSoundIndx = 0;

		switch (lPopup.kind)
		{
			case PopupKind.Tutorial:
				lMovie.TriggerPopup("TutorialPopup", lPopup.text);
				break;
			case PopupKind.Goal:
				lMovie.TriggerPopup("GoalPopup", lPopup.text);
				break;
			case PopupKind.Gold:
				lMovie.ConfirmCurrency("gold", lPopup.amount.ToString(), lPopup.text);
				break;
			case PopupKind.Gems:
				lMovie.ConfirmCurrency("gems", lPopup.amount.ToString(), lPopup.text);
				break;
			case PopupKind.Doubler:
				lMovie.ConfirmCurrency("doubler", lPopup.amount.ToString(), lPopup.text);
				break;
		}
	}
}
