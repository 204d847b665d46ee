using GFxValue = Scaleform.GFx.Value;

/// <summary>
/// The Flash main menu object, registered by the movie when the menu scene opens and dropped when
/// another scene loads. Shows the watch-a-video-for-gold button only while a video advert can be
/// shown.
/// </summary>
public class MainMenu
{
	private const string VIDEO_AD_SPACE = "MainMenuVideo";

	public static MainMenu instance { get; private set; }

	private GFxValue m_MenuObject;

	private MainMenu(GFxValue sfObject)
	{
		m_MenuObject = sfObject;
	}

	/// <summary>
	/// Replaces any earlier instance, so the latest menu object is the one driven.
	/// </summary>
	public static void CreateInstance(GFxValue sfObject)
	{
		instance = new MainMenu(sfObject);
	}

	public void Destroy()
	{
		m_MenuObject = null;
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// False hides the button; true shows it once the advert network reports a video ready.
	/// </summary>
	public void TriggerVideoButton(bool allowed)
	{
		if (!allowed || FFAdverts.instance == null)
		{
			SetVideoButtonVisible(false);
			return;
		}

		FFAdverts.instance.TestForAvailability(VIDEO_AD_SPACE, SetVideoButtonVisible);
	}

	private void SetVideoButtonVisible(bool visible)
	{
		// The answer may arrive after the menu has been dropped.
		if (m_MenuObject == null)
		{
			return;
		}
		m_MenuObject.Invoke("SetVideoButtonVisible", visible ? "YES" : "NO");
	}
}
