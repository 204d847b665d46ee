/*
 * Shows a spider's growth stage on a stats panel and lets the player molt it to the next stage or
 * pay gems to skip the remaining growth. Every display method reads the spider data from the
 * SpiderDataController singleton: m_CurrentLifeStage (1 to 3) picks the labels and icons, and
 * m_SpiderExp (0 to 100) drives the percentage text, the animated bar and whether molting is
 * offered. Init fills every label once. UpdateGrowthGUI and SetProgressValue are then called again
 * after data changes, as SpeedGrowSpider does. MoltNowButton advances the stage, starts a timed
 * molt and saves the data.
 */
using System.Collections;
using UnityEngine;

public class GrowthLevel : MonoBehaviour
{
    /// <summary>
    /// Each stage icon must carry a UISprite and a BoxCollider and have children named "Lock" and
    /// "Gem", because GrowthLevelIcons looks all of them up.
    /// </summary>
    [SerializeField] private Transform m_GrowthSpiderling;
    [SerializeField] private Transform m_GrowthJuvenile;
    [SerializeField] private Transform m_GrowthAdult;
    /// <summary>
    /// The icon fill and the progress bar are reset and animated together, so they always show the
    /// same fraction.
    /// </summary>
    [SerializeField] private UISprite m_IconFill;
    [SerializeField] private UIProgressBar m_LevelProgress;
    [SerializeField] private GameObject m_LevelProgressText;
    /// <summary>
    /// These are two alternative versions of the molt button: below the adult stage exactly one is
    /// active, and at the adult stage both are hidden.
    /// </summary>
    [SerializeField] private GameObject m_MoltOn;
    [SerializeField] private GameObject m_MoltOff;

    /// <summary>
    /// Holds the localised stage name. It is written only by SetLevelText, so it stays null until
    /// Init runs and becomes empty for a stage outside 1 to 3.
    /// </summary>
    private string m_Growth;

	/// <summary>
	/// Fills the header and level labels once, which later refreshes do not touch. It zeroes the
	/// bar and fill without animating them; SetProgressValue does the animation.
	/// </summary>
	public void Init()
	{
        SetHeader();
        SetLevelText();
        GrowthLevelIcons();
        LevelProgressText();
        SetMoltNowButton();
        m_LevelProgress.value = 0f;
        m_IconFill.fillAmount = 0f;
	}

    public string GetGrowthLevelText()
    {
        return m_Growth;
    }

    /// <summary>
    /// Refreshes the icons, the percentage text and the molt button. It leaves the stage label and
    /// the progress bar as they are.
    /// </summary>
    public void UpdateGrowthGUI()
    {
        GrowthLevelIcons();
        LevelProgressText();
        SetMoltNowButton();
    }

    public void MoltNowButton()
    {
        // Molting is blocked while the spider is feeding. In that case the else branch below shows
        // a busy alert instead.
        if (!SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding)
        {
            UI.DebugLog("Spider Molting!");
            SingletonMonoBehaviour<GameUI>.Instance.MoltPopup.HideMenu();
            
            // The stage is capped at 3, so pressing this at the adult stage leaves the stage
            // unchanged.
            if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage < 3)
            {
                SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage++;
            }

			// Experience resets only when the new stage is below 3. A spider that molts into the
			// adult stage keeps its experience value.
			if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage < 3)
			{
				SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp = 0;
			}

            // The molt time is StoreIndex squared times half an hour, capped at 24 hours, in
            // seconds. For example, index 4 gives 16 × 0.5 = 8 h = 28800 s, and index 7 gives
            // 24.5, which is capped to 24 h = 86400 s.
            float timer = Mathf.Min(Mathf.Pow(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex, 2) * 0.5f, 24) * 3600;
            
			if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
			{
				// This checks the stage after the increment, so a spiderling molting into a
				// juvenile gets the 25% shorter time: 28800 s becomes 21600 s.
				if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage == 2)
				{
					timer *= 0.75f;
				}
			}
			else
			{
				// Before the tutorial is complete, every molt takes a fixed 30 seconds regardless
				// of the store index.
				timer = 30;
			}
            

            SingletonMonoBehaviour<GameUI>.Instance.TimerPopup.StartPopup(timer, SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Molting));
			
			if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
			{
				// The notification is sent only after the tutorial and is due when the timer ends.
				// Its tag and id (StoreIndex + 100) both come from the store index.
				NotificationHelper.Publish(
                    SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.GoodNews),
                    SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Notification_Molt0).Replace(
                        "{0}", 
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname
                    ),
                    "Molting_" + SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex.ToString(), 
                    System.DateTime.Now.AddSeconds(timer),
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex + 100
				);
			}

            // The goal system may not exist in the scene, so the objective update is skipped when
            // it is absent.
            if (GoalSystem.instance != null)
            {
                GoalSystem.instance.ModifyObjectiveValue("START_MOLT", 1, true, true);
            }

            // The flags are set before SaveSpiderData so that the save runs with the spider
            // already marked as molting and no longer needing to molt.
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_NeedsToMolt = false;
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsMolting = true;
            SingletonMonoBehaviour<User>.Instance.SaveSpiderData(null, null);
            CrateDeliveryController.instance.BeginCrateMolting();

            SingletonMonoBehaviour<GameUI>.Instance.GrowthLevelPopup.HideMenu();
        }
        else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding)
        {
            string message = string.Empty;
            
            if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding)
            {
                message = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.BusyPopup_Feeding).Replace(
                    "{0}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname
                );
            }
            else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsMolting)
            {
                message = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.BusyPopup_Molting).Replace(
                    "{0}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname
                );
            }

            SingletonMonoBehaviour<UI>.Instance.TextAlertPopup.StartPopup(message);
        }
    }

    private void SetHeader()
    {
        // The header is the localised "growth level" text followed by a colon.
        string text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_GrowthLevel) + ":";
        gameObject.transform.FindChild("Header").GetComponent<UILabel>().text = text;
    }

    private void SetLevelText()
    {
        string level = string.Empty;
        string growth = string.Empty;
        
		// A stage outside 1 to 3 leaves both strings empty, so the label becomes blank and
		// GetGrowthLevelText returns "".
		switch (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage)
        {
            case 3: // Adult
                level = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Level) + " 3: ";
                growth = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Adult);
                break;
            case 2: // Juvenile
                level = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Level) + " 2: ";
                growth = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Juvenile);
                break;
            case 1: // Spiderling
                level = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Level) + " 1: ";
                growth = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Spiderling);
                break;
            default:
                break;
        }

        m_Growth = growth;
        gameObject.transform.FindChild("Level").GetComponent<UILabel>().text = level + growth;
    }

	private void GrowthLevelIcons()
	{
        // Stages up to the current one get the "growth_stage" sprite and later ones an empty
        // sprite. The icon for the next stage shows a lock and a gem with its collider enabled
        // while experience is below 100, which offers the gem speed-up.
        switch(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage)
        {
            case 3: //Adult
			m_GrowthAdult.GetComponent<UISprite>().spriteName = "growth_stage";
			m_GrowthJuvenile.GetComponent<UISprite>().spriteName = "growth_stage";
			m_GrowthSpiderling.GetComponent<UISprite>().spriteName = "growth_stage";

            m_GrowthAdult.FindChild("Lock").gameObject.SetActive(false);
            m_GrowthAdult.FindChild("Gem").gameObject.SetActive(false);
            m_GrowthAdult.GetComponent<BoxCollider>().enabled = false;

            m_GrowthJuvenile.FindChild("Lock").gameObject.SetActive(false);
            m_GrowthJuvenile.FindChild("Gem").gameObject.SetActive(false);
            m_GrowthJuvenile.GetComponent<BoxCollider>().enabled = false;
            break;
            
			case 2: //Juvenile
			m_GrowthAdult.GetComponent<UISprite>().spriteName = string.Empty;
			m_GrowthJuvenile.GetComponent<UISprite>().spriteName = "growth_stage";
			m_GrowthSpiderling.GetComponent<UISprite>().spriteName = "growth_stage";

            // Exactly 100 experience means the spider is ready to molt, so the adult icon drops
            // its lock and gem offer.
            if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp != 100)
            {
                m_GrowthAdult.FindChild("Lock").gameObject.SetActive(true);
                m_GrowthAdult.FindChild("Gem").gameObject.SetActive(true);
                m_GrowthAdult.GetComponent<BoxCollider>().enabled = true;
            }
            else
            {
                m_GrowthAdult.FindChild("Lock").gameObject.SetActive(false);
                m_GrowthAdult.FindChild("Gem").gameObject.SetActive(false);
                m_GrowthAdult.GetComponent<BoxCollider>().enabled = false;
            }

            m_GrowthJuvenile.FindChild("Lock").gameObject.SetActive(false);
            m_GrowthJuvenile.FindChild("Gem").gameObject.SetActive(false);
            m_GrowthJuvenile.GetComponent<BoxCollider>().enabled = false;

            break;
            
			case 1: //Spiderling
			m_GrowthAdult.GetComponent<UISprite>().spriteName = string.Empty;
			m_GrowthJuvenile.GetComponent<UISprite>().spriteName = string.Empty;
			m_GrowthSpiderling.GetComponent<UISprite>().spriteName = "growth_stage";

            // At the spiderling stage the adult icon is locked with no gem offer and no collider.
            // Only the juvenile icon, which is one stage ahead, can carry the speed-up.
            m_GrowthAdult.FindChild("Lock").gameObject.SetActive(true);
            m_GrowthAdult.FindChild("Gem").gameObject.SetActive(false);
            m_GrowthAdult.GetComponent<BoxCollider>().enabled = false;
            
                if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp != 100) 
            {
                m_GrowthJuvenile.FindChild("Lock").gameObject.SetActive(true);
                m_GrowthJuvenile.FindChild("Gem").gameObject.SetActive(true);
                m_GrowthJuvenile.GetComponent<BoxCollider>().enabled = true;
            }
            else
            {
                m_GrowthJuvenile.FindChild("Lock").gameObject.SetActive(false);
                m_GrowthJuvenile.FindChild("Gem").gameObject.SetActive(false);
                m_GrowthJuvenile.GetComponent<BoxCollider>().enabled = false;
            }

            break;
            // An unknown stage blanks all three sprites and shows lock and gem on the later two
            // icons, but keeps their colliders off.
            default:
			m_GrowthAdult.GetComponent<UISprite>().spriteName = string.Empty;
			m_GrowthJuvenile.GetComponent<UISprite>().spriteName = string.Empty;
			m_GrowthSpiderling.GetComponent<UISprite>().spriteName = string.Empty;

			m_GrowthAdult.FindChild("Lock").gameObject.SetActive(true);
			m_GrowthAdult.FindChild("Gem").gameObject.SetActive(true);
			m_GrowthAdult.GetComponent<BoxCollider>().enabled = false;

			m_GrowthJuvenile.FindChild("Lock").gameObject.SetActive(true);
			m_GrowthJuvenile.FindChild("Gem").gameObject.SetActive(true);
			m_GrowthJuvenile.GetComponent<BoxCollider>().enabled = false;
            break;
        }
	}

    /// <summary>
    /// Pays gems to set experience straight to 100: 10 gems at the spiderling stage and 25 at the
    /// juvenile stage. Other stages do nothing.
    /// </summary>
    public void SpeedGrowSpider()
    {
        switch(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage)
        {
        case 2:
            // Nothing changes unless GemCheck returns true for the price.
            if (SingletonMonoBehaviour<PlayerDataController>.Instance.GemCheck(25))
            {
                SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp = 100;
                UpdateGrowthGUI();
                // The refresh switches the molt button on and removes the gem offer, then the bar
                // is replayed from zero up to full.
                SetProgressValue();
            }
            break;
        case 1:
            if (SingletonMonoBehaviour<PlayerDataController>.Instance.GemCheck(10))
            {
                SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp = 100;
                UpdateGrowthGUI();
                SetProgressValue();
            }
            break;
        default:
            break;
        }
    }

	/// <summary>
	/// At the adult stage the bar is hidden and no animation starts. Otherwise the bar restarts
	/// from zero each time this is called.
	/// </summary>
	public void SetProgressValue()
	{
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage == 3)
        {
            m_LevelProgress.gameObject.SetActive(false);
            return;
        }

        m_LevelProgress.gameObject.SetActive(true);
		m_LevelProgress.value = 0f;
        m_IconFill.fillAmount = 0f;
		StartCoroutine(IncreaseBar());
	}

    /// <summary>
    /// Adds 0.025 per frame until the bar reaches experience / 100. For example, 50 experience
    /// takes 20 frames to reach 0.5. The target is read again each frame, so a change to experience
    /// during the animation moves the stopping point.
    /// </summary>
    private IEnumerator IncreaseBar()
    {
        while (m_LevelProgress.value < (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp / 100f))
        {
            m_LevelProgress.value += .025f;
            m_IconFill.fillAmount += 0.025f;
            yield return new WaitForEndOfFrame();
        }
    }
    
	private void LevelProgressText()
    {
        // The percentage text is hidden at the adult stage, matching the hidden bar and molt
        // buttons.
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage == 3)
        {
            m_LevelProgressText.SetActive(false);
            return;
        }

        m_LevelProgressText.SetActive(true);

        // Any fraction of experience is dropped before display, so the text never rounds up to
        // 100% early.
        float progress = Mathf.Floor(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp);
        int progressValue = (int)progress;
        string progressText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_LevelProgress) + ": " + progressValue.ToString() + "%";
        m_LevelProgressText.GetComponent<UILabel>().text = progressText;
    }

    private void SetMoltNowButton()
    {
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage == 3)
        {
            m_MoltOn.SetActive(false);
            m_MoltOff.SetActive(false);
            return;
        }

        bool bolEnablePress = false;

        // Both button versions get the same label, so switching between them does not change the
        // text.
        m_MoltOn.transform.FindChild("Text").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_MoltNow);
        m_MoltOff.transform.FindChild("Text").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_MoltNow);
        
        // Molting is offered only at exactly 100 experience, the same value that removes the gem
        // offer in GrowthLevelIcons.
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp == 100) 
        {
            bolEnablePress = true;
        }

        if (bolEnablePress) 
        {
            m_MoltOn.SetActive(true);
            m_MoltOff.SetActive(false);
        }
        else
        {
            m_MoltOn.SetActive(false);
            m_MoltOff.SetActive(true);
            // When molting is not available, any open molt popup is closed too.
            SingletonMonoBehaviour<GameUI>.Instance.MoltPopup.HideMenu();
        }
    }
}
