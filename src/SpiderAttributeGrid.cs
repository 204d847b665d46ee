/*
 * Keeps a row of status buttons in step with the current spider's data, re-evaluating it every
 * frame from Update as well as on SetupGrid and UpdateGrid. Each pass reads the current spider
 * from SpiderDataController and the tutorial flag from User. It shows or hides the growth,
 * well-being, mood, screen condition and conditions buttons, sets their fill sprites and warning
 * objects, then repositions the UIGrid so the visible buttons close up. How many growth,
 * well-being and mood buttons are visible decides the AR button's opacity. The three button events
 * open the growth popup, the screen condition popup or the condition screen.
 */
using UnityEngine;

public class SpiderAttributeGrid : MonoBehaviour
{
// Attributes ==================================================================================
    #region Attributes

    [SerializeField] private UIGrid m_Attributes;

    /// <summary>
    /// Needs a child named Button with a child Fill holding a UISprite, because
    /// CheckForAttributeChanges looks that path up by name on every pass.
    /// </summary>
    [SerializeField] private GameObject m_GrowthLevelButton;
    /// <summary>
    /// Every object here is switched on together when experience is exactly 100 and switched off
    /// otherwise.
    /// </summary>
    [SerializeField] private GameObject[] m_GrowthLevelWarnings;

    /// <summary>
    /// Needs a Button/Fill sprite and a SlidingBar child carrying AttributeGridBar, which is set up
    /// while health is low and closed before the button is hidden.
    /// </summary>
    [SerializeField] private GameObject m_WellBeingButton;
    /// <summary>
    /// All switched on while health is under 10, all off from 10 to 49.
    /// </summary>
    [SerializeField] private GameObject[] m_WellBeingWarnings;

    /// <summary>
    /// Needs Button/Icon, Button/Colour and SlidingBar children, all found by name in SetUpMoodIcon
    /// and CheckForAttributeChanges.
    /// </summary>
    [SerializeField] private GameObject m_MoodButton;
    [SerializeField] private GameObject[] m_MoodWarnings;

    /// <summary>
    /// Shown while screen condition is above 50; unlike the three buttons above, it does not add to
    /// the count that sets the AR button's opacity.
    /// </summary>
    [SerializeField] private GameObject m_ScreenCondtionButton;
    /// <summary>
    /// All switched on above 90, all off from 51 to 90.
    /// </summary>
    [SerializeField] private GameObject[] m_ScreenConditionWarnings;

    /// <summary>
    /// Shown only after the tutorial, when floored temperature or humidity falls outside the
    /// species range; it has no fill or warnings.
    /// </summary>
    [SerializeField] private GameObject m_ConditionsButton;

    #endregion

// Unity Methods ===============================================================================
    #region Init

    public void SetupGrid() {
        // Buttons are toggled first so Reposition lays out only the ones that are active now.
        CheckForAttributeChanges();
        m_Attributes.Reposition();
    }
    
    #endregion

// Unity Methods ===============================================================================
    #region Update

    private void Update() {
        // Runs every frame, so a change to the spider's data shows within a frame even if
        // UpdateGrid is never called.
        CheckForAttributeChanges();
        m_Attributes.Reposition();
    }

    /// <summary>
    /// Updates spider's attribute icons.
    /// </summary>
    public void UpdateGrid() {
        CheckForAttributeChanges();
        m_Attributes.Reposition();
    }

    /// <summary>
    /// Checks for attribute changes and toggles the correct attribute buttons.
    /// </summary>
    private void CheckForAttributeChanges() {
        // Counts only the growth, well-being and mood buttons; screen condition and conditions are
        // left out.
        int lShownIconCount = 0;

        // Growth level. Show only below the final life stage, once the tutorial is complete or the exp is full.
        if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage < 3 && SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") ||
           SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage < 3 && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp == 100 && !SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete")) {

            // Because && binds tighter than ||, the condition above reduces to life stage below 3
            // and either tutorial complete or exp exactly 100, so before the tutorial the button
            // appears only at full exp. The fill is exp as a fraction of 100: 40 exp gives 0.4.
            m_GrowthLevelButton.transform.FindChild("Button").FindChild("Fill").GetComponent<UISprite>().fillAmount = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp / 100f;

            // Warning to indicate that spider has reached max exp & can level up.
            if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp == 100) {
                // The warnings need exp of exactly 100; any other value, including one above 100,
                // takes the else branch.
                for(int j = 0; j < m_GrowthLevelWarnings.Length; j++) {
                    m_GrowthLevelWarnings[j].SetActive(true);
                }
            }
            // No warning.
            else {
                for(int k = 0; k < m_GrowthLevelWarnings.Length; k++) {
                    m_GrowthLevelWarnings[k].SetActive(false);
                }
            }

            m_GrowthLevelButton.SetActive(true);
            lShownIconCount++;
        }
        else {
            if(m_GrowthLevelButton.activeSelf) {
                m_GrowthLevelButton.SetActive(false);
            }
        }

        // Well Being. Show only if threshold met.
        if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health < 50) {
            // Shown below 50, with fill as health over 100: health 30 fills 0.3 of the sprite.
            m_WellBeingButton.transform.FindChild("Button").FindChild("Fill").GetComponent<UISprite>().fillAmount = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health / 100f;

            // SetupBar runs on every frame that health stays below 50, not only when it first
            // drops.
            m_WellBeingButton.transform.FindChild("SlidingBar").GetComponent<AttributeGridBar>().SetupBar(AttributeGridBar.BarAttribute.Health);

            // Display warning when threshold met
            if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health < 10) {
                // Below 10 the warnings show; from 10 to 49 the button shows without them.
                for(int i = 0; i < m_WellBeingWarnings.Length; i++) {
                    m_WellBeingWarnings[i].SetActive(true);
                }
            }
            // Hide warning if above threshold.
            else {
                for(int j = 0; j < m_WellBeingWarnings.Length; j++) {
                    m_WellBeingWarnings[j].SetActive(false);
                }
            }

            m_WellBeingButton.SetActive(true);
            lShownIconCount++;
        }
        else {
            // The button is not hidden here. It is deactivated only when AttributeGridBar invokes
            // the callback passed to CloseBar, and this call repeats every frame while health is
            // 50 or more.
            m_WellBeingButton.transform.FindChild("SlidingBar").GetComponent<AttributeGridBar>().CloseBar(delegate() {
                m_WellBeingButton.SetActive(false);
            });
        }

        // Mood. Show only if threshold met.
        if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood < 50) {
            // Mood uses the same 50 and 10 thresholds as health, but SetUpMoodIcon picks its icon
            // sprite and colour instead of setting a fill amount.
            SetUpMoodIcon();

            m_MoodButton.transform.FindChild("SlidingBar").GetComponent<AttributeGridBar>().SetupBar(AttributeGridBar.BarAttribute.Mood);

            // Display warning when threshold met
            if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood < 10) {
                for(int i = 0; i < m_MoodWarnings.Length; i++) {
                    m_MoodWarnings[i].SetActive(true);
                }
            }
            // Hide warning if above threshold.
            else {
                for(int j = 0; j < m_MoodWarnings.Length; j++) {
                    m_MoodWarnings[j].SetActive(false);
                }
            }

            m_MoodButton.SetActive(true);
            lShownIconCount++;
        }
        else {
            // As with well-being, hiding is left to the callback handed to CloseBar.
            m_MoodButton.transform.FindChild("SlidingBar").GetComponent<AttributeGridBar>().CloseBar(delegate() {
                m_MoodButton.SetActive(false);
            });
        }

        // Screen Condition. Show only if threshold met.
        if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition > 50) {
            // Here a higher value is worse, so the button shows above 50 and the warnings above
            // 90: a value of 95 gives a fill of 0.95 with warnings on.
            m_ScreenCondtionButton.transform.FindChild("Button").FindChild("Fill").GetComponent<UISprite>().fillAmount = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition / 100f;

            // Display warning when threshold met
            if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition > 90) {
                for(int i = 0; i < m_ScreenConditionWarnings.Length; i++) {
                    m_ScreenConditionWarnings[i].SetActive(true);
                }
            }
            // Hide warning if below threshold.
            else {
                for(int j = 0; j < m_ScreenConditionWarnings.Length; j++) {
                    m_ScreenConditionWarnings[j].SetActive(false);
                }
            }

            m_ScreenCondtionButton.SetActive(true);
        }
        else {
            m_ScreenCondtionButton.SetActive(false);
        }

        // Conditions. Show only if outside the specified ranges and the tutorial is complete.
        if((Mathf.Floor(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Temp) < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperatureRange[0] ||
           Mathf.Floor(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Temp) > SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperatureRange[1] ||
           Mathf.Floor(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Humidity) < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.humidityRange[0] ||
           Mathf.Floor(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Humidity) > SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.humidityRange[1]) &&
           SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete")) {
            // Values are floored before comparison. Against a range starting at 25, a temperature
            // of 24.9 counts as 24 and is out of range; against an upper bound of 30, a value of
            // 30.9 counts as 30 and is in range. Index 0 of each range is the lower bound and
            // index 1 the upper.
            m_ConditionsButton.SetActive(true);
        }
        else {
            m_ConditionsButton.SetActive(false);
        }

        // Show opacity on AR button if any of the buttons are shown.
        if(lShownIconCount > 0) {
            // false is passed while any counted button is visible, and true when none is.
            SingletonMonoBehaviour<GameUI>.Instance.ARButton.SetOpacity(false);
        }
        else {
            SingletonMonoBehaviour<GameUI>.Instance.ARButton.SetOpacity(true);
        }
    }

    /// <summary>
    /// Sets the mood icon, based on thresholds & mood level.
    /// </summary>
    private void SetUpMoodIcon() {
        // The icon sprite is found once here, while the colour sprite is looked up again inside
        // each branch.
        GameObject lMoodIcon = m_MoodButton.transform.FindChild("Button").FindChild("Icon").gameObject;

        float lLowerThreshold = 33f;
        float lHigherThreshold = 66f;

        // Change background color of the mood button icon, depending on spider's mood.
        if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood <= lLowerThreshold) {
            // Three bands, each with a fixed colour: 33 or below, above 33 up to 66, and above 66.
            // A mood of exactly 33 falls in the first band.
            m_MoodButton.transform.FindChild("Button").FindChild("Colour").GetComponent<UISprite>().color = new Color(0.65f, 0.17f, 0.17f);
        }
        else if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood <= lHigherThreshold && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood > lLowerThreshold) {
            m_MoodButton.transform.FindChild("Button").FindChild("Colour").GetComponent<UISprite>().color = new Color(0.65f, 0.4f, 0.17f);
        }
        else if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood > lHigherThreshold) {
            m_MoodButton.transform.FindChild("Button").FindChild("Colour").GetComponent<UISprite>().color = new Color(0.51f, 0.65f, 0.16f);
        }

        // Dividing by 10 and truncating gives one sprite per ten points. Mood 47 becomes 4.7,
        // index 4, sprite happiness_005; mood 100 becomes index 10, which shares happiness_010
        // with 9. The cast truncates toward zero, so -5 also maps to 0, while -10 or below, or 110
        // or above, falls to the default.
        float lMood = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood / 10f;

        int lIndex = (int)lMood;
        switch(lIndex) {
            case 0:     lMoodIcon.GetComponent<UISprite>().spriteName = "happiness_001"; break;
            case 1:     lMoodIcon.GetComponent<UISprite>().spriteName = "happiness_002"; break;
            case 2:     lMoodIcon.GetComponent<UISprite>().spriteName = "happiness_003"; break;
            case 3:     lMoodIcon.GetComponent<UISprite>().spriteName = "happiness_004"; break;
            case 4:     lMoodIcon.GetComponent<UISprite>().spriteName = "happiness_005"; break;
            case 5:     lMoodIcon.GetComponent<UISprite>().spriteName = "happiness_006"; break;
            case 6:     lMoodIcon.GetComponent<UISprite>().spriteName = "happiness_007"; break;
            case 7:     lMoodIcon.GetComponent<UISprite>().spriteName = "happiness_008"; break;
            case 8:     lMoodIcon.GetComponent<UISprite>().spriteName = "happiness_009"; break;
            case 9:     lMoodIcon.GetComponent<UISprite>().spriteName = "happiness_010"; break;
            case 10:    lMoodIcon.GetComponent<UISprite>().spriteName = "happiness_010"; break;
              default:  lMoodIcon.GetComponent<UISprite>().spriteName = "happiness_010"; break;
        }
    }

    #endregion

// UI Methods ==================================================================================
    #region UI Methods

    /// <summary>
    /// Button event to open the growth level popup.
    /// </summary>
    public void ButtonEvent_GrowthLevel() {
        // Only starts the growth level popup; the grid's own state is not touched.
        SingletonMonoBehaviour<GameUI>.Instance.GrowthLevelPopup.StartPopup();
    }

    /// <summary>
    /// Button event for transitioning from spider game to condition settings.
    /// </summary>
    public void ButtonEvent_Conditions() {
        // The menu bar is closed first, then the condition screen is activated before Init is
        // called on it.
        SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();

        SingletonMonoBehaviour<GameUI>.Instance.ConditionScreen.gameObject.SetActive(true);
        SingletonMonoBehaviour<GameUI>.Instance.ConditionScreen.Init();
    }

    /// <summary>
    /// Button event for transitioning from spider game to screen condition.
    /// </summary>
    public void ButtonEvent_ScreenCondition() {
        SingletonMonoBehaviour<GameUI>.Instance.ScreenConditionPopup.StartPopup();
    }
    
    #endregion
}
