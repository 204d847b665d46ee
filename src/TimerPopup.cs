using UnityEngine;
using System;

/// <summary>
/// Countdown card for the current spider's feeding or molt. The time left is kept in the spider's
/// data, so the countdown carries on across leaving the habitat and the app: on leaving, the time is
/// stamped, and on entering again the time away is taken off. When it runs out feeding ends, and a
/// molting crate can be opened.
/// </summary>
public class TimerPopup : UISlideCard
{
	/// <summary>
	/// Frames to wait after entering the habitat before finishing a timer that ran out while away,
	/// so the habitat's own start has seen the spider's state first.
	/// </summary>
	private const int FINISH_DELAY_FRAMES = 2;

	[SerializeField] private UILabel m_Title = null;
	[SerializeField] private UILabel m_TimeText = null;
	[SerializeField] private UIProgressBar m_ProgressBar = null;

	private SpiderData m_SpiderData;
	private bool m_IsRunning;
	/// <summary>
	/// True when nothing holds the spider back; the tutorial may set it early.
	/// </summary>
	private bool m_IsComplete = true;
	private bool m_FinishPending;
	private int m_FinishFrame;
	/// <summary>
	/// The habitat controller when the scene was last left; a different one on finishing means the
	/// habitat was built again and has already dealt with a meal that ended while away.
	/// </summary>
	private CrateDeliveryController m_LeftController;

	/// <summary>
	/// Starts a countdown of lDuration seconds for the current spider, titled lText.
	/// </summary>
	public void StartPopup(float lDuration, string lText)
	{
		m_SpiderData = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData;
		m_SpiderData.m_TimerDuration = lDuration;
		m_SpiderData.m_TimerCountdown = lDuration;
		m_SpiderData.m_TimerText = lText;

		m_IsComplete = false;
		m_FinishPending = false;
		m_IsRunning = true;

		UpdateDisplay();
		ShowMenu();
	}

	public bool CheckIsComplete()
	{
		return m_IsComplete;
	}

	/// <summary>
	/// Lets the spider be treated as done while the countdown goes on, as the molt tutorial needs.
	/// </summary>
	public void SetIsCompleteTrue()
	{
		m_IsComplete = true;
	}

	/// <summary>
	/// Stamps the leave time on the running timer and puts the card away at once, since the game
	/// screen is about to be turned off or the app paused.
	/// </summary>
	public void OnLeaveGameScene()
	{
		m_LeftController = CrateDeliveryController.instance;

		if (m_SpiderData != null && (m_IsRunning || m_FinishPending))
		{
			m_SpiderData.SetTimerLeave(DateTime.Now);
		}

		m_IsRunning = false;
		m_FinishPending = false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Picks up the current spider's feeding or molt timer, less the time spent away.
	/// </summary>
	public void OnEnterGameScene()
	{
		m_SpiderData = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData;
		m_IsRunning = false;
		m_FinishPending = false;

		if (m_SpiderData == null || !(m_SpiderData.m_IsFeeding || m_SpiderData.m_IsMolting))
		{
			m_IsComplete = true;
			gameObject.SetActive(false);
			return;
		}

		// A feeding or molt flag with no time left (an older save, or a meal left before it was
		// caught) is finished like one that ran out while away.
		if (m_SpiderData.m_TimerCountdown > 0f)
		{
			float lAway = (float)(DateTime.Now - m_SpiderData.m_TimerLeaveTime).TotalSeconds;
			m_SpiderData.m_TimerCountdown -= Mathf.Max(0f, lAway);
		}
		m_SpiderData.SetTimerLeave(DateTime.Now);
		m_IsComplete = false;

		if (m_SpiderData.m_TimerCountdown > 0f)
		{
			m_IsRunning = true;
			UpdateDisplay();
			ShowMenu();
		}
		else
		{
			m_SpiderData.m_TimerCountdown = 0f;
			m_FinishPending = true;
			m_FinishFrame = Time.frameCount + FINISH_DELAY_FRAMES;
			UpdateDisplay();
			gameObject.SetActive(true);
		}
	}

	private void Update()
	{
		if (m_FinishPending)
		{
			if (Time.frameCount >= m_FinishFrame)
			{
				Finish(CrateDeliveryController.instance == m_LeftController);
			}
			return;
		}

		if (!m_IsRunning)
		{
			return;
		}

		m_SpiderData.m_TimerCountdown -= Time.deltaTime;
		if (m_SpiderData.m_TimerCountdown <= 0f)
		{
			m_SpiderData.m_TimerCountdown = 0f;
			Finish(true);
		}
		else
		{
			UpdateDisplay();
		}
	}

	/// <summary>
	/// Ends feeding or readies the molting crate. lSpiderEating is false when the habitat was built
	/// after the meal ended, in which case it has already left the remains and only the flag is
	/// cleared.
	/// </summary>
	private void Finish(bool lSpiderEating)
	{
		m_IsRunning = false;
		m_FinishPending = false;
		m_IsComplete = true;
		UpdateDisplay();

		if (m_SpiderData.m_IsFeeding)
		{
			m_SpiderData.m_IsFeeding = false;
			if (lSpiderEating && CrateDeliveryController.instance != null)
			{
				CrateDeliveryController.instance.FeedingComplete();
			}
		}
		else if (m_SpiderData.m_IsMolting)
		{
			if (CrateDeliveryController.instance != null)
			{
				CrateDeliveryController.instance.MoltComplete();
			}
		}

		SingletonMonoBehaviour<User>.Instance.SaveSpiderData(m_SpiderData, null);
		HideMenu();
	}

	/// <summary>
	/// Shows the title, the time left as m:ss (h:mm:ss from an hour up) and how far through it is.
	/// </summary>
	private void UpdateDisplay()
	{
		m_Title.text = m_SpiderData.m_TimerText;

		TimeSpan lLeft = TimeSpan.FromSeconds(Mathf.Ceil(Mathf.Max(0f, m_SpiderData.m_TimerCountdown)));
		if (lLeft.TotalHours >= 1)
		{
			m_TimeText.text = string.Format("{0}:{1:00}:{2:00}", (int)lLeft.TotalHours, lLeft.Minutes, lLeft.Seconds);
		}
		else
		{
			m_TimeText.text = string.Format("{0}:{1:00}", lLeft.Minutes, lLeft.Seconds);
		}

		if (m_SpiderData.m_TimerDuration > 0f)
		{
			m_ProgressBar.value = 1f - (m_SpiderData.m_TimerCountdown / m_SpiderData.m_TimerDuration);
		}
	}

	[ContextMenu("ShowTest")]
	private void ShowTest()
	{
		PopupTester.Instance.PopupTest(ShowTestHold);
	}

	public void ShowTestHold()
	{
		StartPopup(30f, "Feeding");
	}
}
