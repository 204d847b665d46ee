/*
 * Controls one lockable info tab whose GameObject name selects which unlock flag of the current
 * spider it reads and writes. Init takes the price, finds the "Disc" child and its particle
 * object, then shows either the open or the locked layout. OnPress opens the page when already
 * unlocked, or, when the coin check accepts the price, plays the unlock effects, grants rewards,
 * writes the flag back and updates cloud counters and achievements. Spider data is saved on every
 * press.
 */
using UnityEngine;
using System.Collections;

public class TabUnlocker : MonoBehaviour
{
    [SerializeField]
    private GameObject m_Tab;

    [SerializeField]
    private GenericPage m_Page;

    /// <summary>
    /// Found in Init from the child named "Disc"; it holds the price label, the particle object and
    /// its own "Lock"-tagged children.
    /// </summary>
    private GameObject m_Disc;

    private bool m_IsUnlocked;

    private int m_TabPrice;

    private GameObject m_DParticles;

    public void Init(int lTabPrice)
    {
        // The tab tween is disabled so it does not play on its own; UnlockTab later rewinds and
        // plays it explicitly.
        m_Tab.GetComponent<TweenPosition>().enabled = false;
        m_TabPrice = lTabPrice;
        m_Disc = base.gameObject.transform.FindChild("Disc").gameObject;
        m_DParticles = m_Disc.transform.FindChild("DisneyParticles").gameObject;
        m_Disc.transform.FindChild("Price").gameObject.transform.FindChild("Label").GetComponent<UILabel>().text = m_TabPrice.ToString();
        // Loads m_IsUnlocked from the spider data; if the object's name matches no case, the
        // previous value is kept, which is false on the first Init.
        GetSetBool(true);
        if (m_IsUnlocked)
        {
            OpenDisc();
            UnlockedTab();
        }
        else if (!m_IsUnlocked)
        {
            Locked();
        }
    }

    /// <summary>
    /// With true, copies the flag matching this object's name from the current spider data into
    /// m_IsUnlocked; with false, writes m_IsUnlocked back to that flag. The names handled are
    /// Habitat, Origin, Description, Size and Temperament.
    /// </summary>
    void GetSetBool(bool lGet)
    {
        string lTab = base.gameObject.name;
        if (lGet)
        {
            switch (lTab)
            {
                case "Habitat":
                    m_IsUnlocked = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_HabitatCheck;
                    break;

                case "Origin":
                    m_IsUnlocked = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_OriginCheck;
                    break;

                case "Description":
                    m_IsUnlocked = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_DescriptionCheck;
                    break;

                case "Size":
                    m_IsUnlocked = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SizeCheck;
                    break;

                case "Temperament":
                    m_IsUnlocked = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_TemperamentCheck;
                    break;

                default:
                    break;
            }
        }
        else if (!lGet)
        {
            switch (lTab)
            {
                case "Habitat":
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_HabitatCheck = m_IsUnlocked;
                    break;

                case "Origin":
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_OriginCheck = m_IsUnlocked;
                    break;

                case "Description":
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_DescriptionCheck = m_IsUnlocked;
                    break;

                case "Size":
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SizeCheck = m_IsUnlocked;
                    break;

                case "Temperament":
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_TemperamentCheck = m_IsUnlocked;
                    break;

                default:
                    break;
            }
        }
    }

    public void OnPress()
    {
        if (m_IsUnlocked)
        {
            m_Page.TabPress();
        }
        else if (!m_IsUnlocked && SingletonMonoBehaviour<PlayerDataController>.Instance.CoinCheck(m_TabPrice))
        {
            Unlocked();
            // Must be set before GetSetBool(false) below, which stores this value into the spider
            // data.
            m_IsUnlocked = true;

            m_DParticles.SetActive(true);
            m_DParticles.GetComponent<UISpriteAnimation>().ResetToBeginning();
            StartCoroutine(DeactivateParticleObject());

            // The 40 XP reward is granted only once the tutorial is complete.
            if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
            {
                SingletonMonoBehaviour<PlayerDataController>.Instance.AddPlayerXP(40, false);
            }

            // Advances the completion objective keyed by the current spider's species, for example
            // "COMPLETE_" plus the species name.
            GoalSystem.instance.ModifyObjectiveValue("COMPLETE_" + SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species, 1, true, true);
            
            if (RSPCore.useAnalytics)
            {
                // record a metrics event
                System.Collections.Generic.Dictionary<string, string> attribs = new System.Collections.Generic.Dictionary<string, string>();
                attribs.Add( "Info", this.gameObject.name );
                attribs.Add( "Spider", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species );                
                SpidersMetrics.LogEventWithParameters( "Spider Info Unlocked", attribs );
            }

            GetSetBool(false);

            //UPDATE CLOUD
            int lNewAttributeValue = SingletonMonoBehaviour<User>.Instance.IncrementSettingCloud("InfoPagesBought", 1);

            //CHECK FOR ANY ACHIEVEMENTS
            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.Info_10, lNewAttributeValue);
            // The running count of bought info pages is passed to each info achievement, each with
            // its own target.
            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.Info_25, lNewAttributeValue);
            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.Info_50, lNewAttributeValue);
        }

        // Runs on every press, including when the tab was already open or the price was not
        // accepted.
        SingletonMonoBehaviour<User>.Instance.SaveSpiderData();
    }

    void Unlocked()
    {
        OpenDisc();
        UnlockTab();
    }

    /// <summary>
    /// Hides the particle object once its sprite animation reaches the frame named "burst_11",
    /// checked at the end of each frame.
    /// </summary>
    IEnumerator DeactivateParticleObject()
    {
        while (m_DParticles.GetComponent<UISprite>().spriteName != "burst_11")
        {
            yield return new WaitForEndOfFrame();
        }

        m_DParticles.SetActive(false);
    }

    void OpenDisc()
    {
        // Iterating a Transform visits only direct children, so only "Lock"-tagged objects one
        // level below this object and one level below the disc are hidden.
        foreach (Transform child in base.gameObject.transform)
        {
            if (child.tag == "Lock")
            {
                child.gameObject.SetActive(false);
            }
        }

        foreach (Transform child in m_Disc.transform)
        {
            if (child.tag == "Lock")
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    void UnlockTab()
    {
        m_Tab.GetComponent<TweenPosition>().ResetToBeginning();
        m_Tab.GetComponent<TweenPosition>().PlayForward();

        // The icon is reset to depth 0 and shown before the slide-in starts.
        m_Tab.transform.FindChild("Icon").GetComponent<UISprite>().depth = 0;
        m_Tab.transform.FindChild("Icon").gameObject.SetActive(true);

        // The button is enabled only when the slide finishes; the callback then clears the list so
        // repeated unlocks do not stack callbacks.
        m_Tab.GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(delegate
        {
            m_Tab.transform.FindChild("CardTabBG").GetComponent<UIButton>().enabled = true;
            m_Tab.GetComponent<TweenPosition>().onFinished.Clear();
        }));
    }

    /// <summary>
    /// Places an already-unlocked tab directly at y = 0 without animation; z is set to 0 as well.
    /// </summary>
    void UnlockedTab()
    {
        m_Tab.transform.localPosition = new Vector3(m_Tab.transform.localPosition.x, 0, 0);
        m_Tab.transform.FindChild("Icon").gameObject.SetActive(true);
        m_Tab.transform.FindChild("CardTabBG").GetComponent<UIButton>().enabled = true;
    }

    void Locked()
    {
        CloseDisc();
        LockTab();
    }

    /// <summary>
    /// Mirror of OpenDisc: shows the "Lock"-tagged direct children of this object and of the disc.
    /// </summary>
    void CloseDisc()
    {
        foreach (Transform child in base.gameObject.transform)
        {
            if (child.tag == "Lock")
            {
                child.gameObject.SetActive(true);
            }
        }

        foreach (Transform child in m_Disc.transform)
        {
            if (child.tag == "Lock")
            {
                child.gameObject.SetActive(true);
            }
        }
    }

    void LockTab()
    {
        // A locked tab sits 50 units lower at y = -50 with its button disabled and its icon
        // hidden.
        m_Tab.transform.localPosition = new Vector3(m_Tab.transform.localPosition.x, -50, 0);
        m_Tab.transform.FindChild("CardTabBG").GetComponent<UIButton>().enabled = false;
        m_Tab.transform.FindChild("Icon").gameObject.SetActive(false);
    }
}
