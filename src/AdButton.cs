using UnityEngine;

/// <summary>
/// Menu button that offers gems for watching a video advert. It shows only when the server's
/// generic data switches it on and a video is ready; a finished video pays the server's gem reward.
/// </summary>
public class AdButton : MonoBehaviour
{
	/// <summary>
	/// The advert space VelreLorAdverts shows videos from.
	/// </summary>
	private const string VIDEO_AD_SPACE = "MainMenuVideo";
	private const string GEM_SPRITE = "Gems01";

	[SerializeField] private UILabel m_RewardText = null;

	/// <summary>
	/// Hides the button, then shows it again once the advert network reports a video ready.
	/// </summary>
	public void Init()
	{
		gameObject.SetActive(false);

		GenericDataController lGenericData = SingletonMonoBehaviour<GenericDataController>.Instance;
		if (lGenericData == null || !lGenericData.ShowAdButton || lGenericData.AdvertGemReward <= 0 || FFAdverts.instance == null)
		{
			return;
		}

		m_RewardText.text = "+" + lGenericData.AdvertGemReward;
		FFAdverts.instance.TestForAvailability(VIDEO_AD_SPACE, OnAvailabilityKnown);
	}

	private void OnAvailabilityKnown(bool lAvailable)
	{
		// The menu may have closed while the network was asked.
		if (this == null || SingletonMonoBehaviour<MenuUI>.Instance == null || !SingletonMonoBehaviour<MenuUI>.Instance.gameObject.activeSelf)
		{
			return;
		}
		gameObject.SetActive(lAvailable);
	}

	public void ButtonEvent_WatchAdvert()
	{
		// Hidden while the video plays so it cannot be pressed twice.
		gameObject.SetActive(false);
		VelreLorAdverts.DisplayVideoAdvert(OnAdvertFinished);
	}

	/// <summary>
	/// Only a video watched to the end pays; a failure says so. The button is then checked again.
	/// </summary>
	private void OnAdvertFinished(FFAdverts.AdDisplayResult lResult)
	{
		if (lResult == FFAdverts.AdDisplayResult.Complete)
		{
			int lGems = SingletonMonoBehaviour<GenericDataController>.Instance.AdvertGemReward;
			SingletonMonoBehaviour<PlayerDataController>.Instance.AddGems(lGems);
			SingletonMonoBehaviour<UI>.Instance.BoughtPopup.StartPopup(false, lGems, GEM_SPRITE);
		}
		else if (lResult == FFAdverts.AdDisplayResult.Failed)
		{
			SingletonMonoBehaviour<UI>.Instance.TextAlertPopup.StartPopup(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Generic_Unknown));
		}

		if (this != null)
		{
			Init();
		}
	}
}
