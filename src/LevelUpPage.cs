/*
 * Drives a staged level-up reward screen from the player's stored level: the level, gold amount
 * and gem count are derived in Init, and the public Setup and Burst methods then reveal each
 * element by enabling its object and playing its tweens. Init must run before any Setup method,
 * because those read the cached level and quantities. The sequence branches twice: SetupGem jumps
 * straight to the share panel when the level is 2 or lower, and SetupNewSpiderUnlock always ends
 * by showing it. AnimationFinished turns true only once the share panel is shown, so callers can
 * poll it to tell when the sequence is done.
 */
using UnityEngine;
using System.Collections;

public class LevelUpPage : MonoBehaviour
{

    [Header("-= Rosette =-")]
    [SerializeField]
    private GameObject m_Rosette;

    [SerializeField]
    private GameObject m_RosetteBurst;

    [Header("-= New Rank =-")]
    [SerializeField]
    private GameObject m_NewRank;

    [SerializeField]
    private GameObject m_NewRankBurst;

    [Header("-= Gold =-")]
    [SerializeField]
    private GameObject m_Gold;

    [SerializeField]
    private GameObject m_GoldBurst;

    [SerializeField]
    private GameObject m_GoldExtras;

    [Header("-= Gem =-")]
    [SerializeField]
    private GameObject m_Gem;

    [SerializeField]
    private GameObject m_GemBurst;

    [SerializeField]
    private GameObject m_GemExtras;

    [Header("-= Spider Unlock =-")]
    [SerializeField]
    private GameObject m_NewSpiderUnlock;

    [SerializeField]
    private GameObject m_NewSpiderUnlockBurst;

    [SerializeField]
    private GameObject m_NewSpiderUnlockExtras;

    [Header("-= Facebook Share =-")]
    [SerializeField]
    private GameObject m_FacebookShare;

    /// <summary>
    /// Cached by Init from the user's stored "Level" value; every threshold check below reads this
    /// copy rather than the live setting.
    /// </summary>
    private int m_Level;
    /// <summary>
    /// Gold reward is 50 per level; for example level 4 gives 200 and level 12 gives 600.
    /// </summary>
    private int m_CoinQuantity;
    /// <summary>
    /// Either 1 (level 3 and above) or 0; it must agree with the level &gt; 2 test in SetupGem.
    /// </summary>
    private int m_GemQuantity;
    /// <summary>
    /// Set false by Init and true only by SetupFacebookShare.
    /// </summary>
    private bool m_AnimationFinished;

    public bool AnimationFinished
    {
        get { return m_AnimationFinished; }
    }

    public void Init()
    {
        // The level is read once here and reused; the coin line below reads the same setting again
        // rather than using this field.
        m_Level = SingletonMonoBehaviour<User>.Instance.GetInt("Level");
        m_CoinQuantity = SingletonMonoBehaviour<User>.Instance.GetInt("Level") * 50;
        m_GemQuantity = m_Level > 2 ? 1 : 0;
        m_AnimationFinished = false;

        // Header labels are found by child name, so the prefab must contain children called
        // "Level" and "GratsText" with UILabel components.
        base.gameObject.transform.FindChild("Level").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Level) + " " + m_Level.ToString();
        base.gameObject.transform.FindChild("GratsText").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Congratulations) + "!";

        // Tweens are rewound before the objects are hidden so a reopened page replays every
        // animation from its start instead of from where it last stopped.
        ResetTweens();

        // Everything starts hidden; the burst objects for rosette, gold, gem and spider are not
        // touched here and are hidden by their own coroutines.
        m_Rosette.SetActive(false);
        m_NewRank.SetActive(false);
        m_NewRankBurst.SetActive(false);
        m_Gold.SetActive(false);
        m_GoldExtras.SetActive(false);
        m_Gem.SetActive(false);
        m_GemExtras.SetActive(false);
        m_NewSpiderUnlock.SetActive(false);
        m_NewSpiderUnlockExtras.SetActive(false);
        m_FacebookShare.SetActive(false);
    }

    public void SetupRosette()
    {
        // Picks the rosette colour by level band: below 5 red, 5–9 bronze, 10–14 silver, 15 and up
        // gold; for example level 7 shows bronze.
        if (m_Level < 5)
        {
            m_Rosette.GetComponent<UISprite>().spriteName = "Rosette_Red";
        }
        else if (m_Level >= 5 && m_Level < 10)
        {
            m_Rosette.GetComponent<UISprite>().spriteName = "Rosette_Bronze";
        }
        else if (m_Level >= 10 && m_Level < 15)
        {
            m_Rosette.GetComponent<UISprite>().spriteName = "Rosette_Silver";
        }
        else if (m_Level >= 15)
        {
            m_Rosette.GetComponent<UISprite>().spriteName = "Rosette_Gold";
        }

        m_Rosette.SetActive(true);
        m_Rosette.GetComponent<TweenScale>().PlayForward();
        m_Rosette.GetComponent<TweenAlpha>().PlayForward();
        m_Rosette.GetComponent<TweenPosition>().PlayForward();
    }

    /// <summary>
    /// The rank name is looked up by a key built from the level, so level 6 reads the "Rank_Level6"
    /// localisation entry.
    /// </summary>
    public void SetupNewRank()
    {
        m_NewRank.GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.LevelUp_NewRank).ToUpper() + ": " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Rank_Level" + m_Level.ToString());

        m_NewRank.SetActive(true);
        m_NewRankBurst.SetActive(true);

        m_NewRank.GetComponent<TweenAlpha>().PlayForward();
        m_NewRankBurst.GetComponent<TweenPosition>().PlayForward();
    }

    public void SetupGold()
    {
        // The new-rank burst is hidden here as the gold stage starts, since no coroutine turns it
        // off.
        m_NewRankBurst.SetActive(false);

        m_Gold.SetActive(true);
        m_Gold.GetComponent<TweenScale>().PlayForward();
        m_Gold.GetComponent<TweenAlpha>().PlayForward();
    }

    public void SetupGoldExtras()
    {
        // The localised gold string carries a "{0}" placeholder that is replaced with the coin
        // amount, giving e.g. "+" followed by the text with 200 in place.
        m_GoldExtras.transform.FindChild("Text").GetComponent<UILabel>().text = "+" + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Gold).Replace("{0}", m_CoinQuantity.ToString());
        m_GoldExtras.SetActive(true);
    }

    public void SetupGem()
    {
        // Same threshold as m_GemQuantity in Init: levels 1 and 2 get no gem and skip straight to
        // the final share stage.
        if (m_Level > 2)
        {
            m_Gem.SetActive(true);
            m_Gem.GetComponent<TweenScale>().PlayForward();
            m_Gem.GetComponent<TweenAlpha>().PlayForward();
        }
        else
        {
            this.SetupFacebookShare();
        }
    }

    public void SetupGemExtras()
    {
        // Chooses the singular or plural localised text by the gem count.
        if (m_GemQuantity == 1)
        {
            m_GemExtras.transform.FindChild("Text").GetComponent<UILabel>().text = "+" + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Gem).Replace("{0}", m_GemQuantity.ToString());
        }
        else
        {
            m_GemExtras.transform.FindChild("Text").GetComponent<UILabel>().text = "+" + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Gems).Replace("{0}", m_GemQuantity.ToString());
        }

        m_GemExtras.SetActive(true);
    }

    public void SetupNewSpiderUnlock()
    {
        // Shows the unlock panel for the first spider whose required XP level equals the new level
        // and whose matching data entry, at the same index, is still locked; at most one match is
        // shown because of the break.
        for (int i = 0; i < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfoList.Count; i++)
        {
            if (m_Level == SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfoList[i].xpLevel &&
                SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_IsLocked)
            {
                m_NewSpiderUnlock.SetActive(true);
                m_NewSpiderUnlock.GetComponent<TweenScale>().PlayForward();
                m_NewSpiderUnlock.GetComponent<TweenAlpha>().PlayForward();

                break;
            }
        }

        // Reached whether or not a spider matched, so the sequence always finishes here.
        this.SetupFacebookShare();
    }

    public void SetupNewSpiderUnlockExtras()
    {
        m_NewSpiderUnlockExtras.transform.FindChild("Text").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.LevelUp_SpiderUnlock);
        m_NewSpiderUnlockExtras.SetActive(true);
    }

    public void SetupFacebookShare()
    {
        m_FacebookShare.transform.FindChild("Text").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Share);
        m_FacebookShare.SetActive(true);
        // Marks the sequence complete; this is the only place the flag becomes true.
        m_AnimationFinished = true;
    }

    public void RosetteBurst()
    {
        // Each burst method plays its own numbered impact sound, then restarts the burst sprite
        // animation from frame one and starts a coroutine to hide it.
        SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("UISounds", "LevelUpImpact1", null);

        m_RosetteBurst.SetActive(true);
        m_RosetteBurst.GetComponent<UISpriteAnimation>().ResetToBeginning();
        StartCoroutine(DeactivateRosetteBurst());
    }

    IEnumerator DeactivateRosetteBurst()
    {
        // Polls once per frame until the animated sprite shows the frame named "burst_11", then
        // hides the object; the three coroutines below work the same way for their own bursts.
        while (m_RosetteBurst.GetComponent<UISprite>().spriteName != "burst_11")
        {
            yield return new WaitForEndOfFrame();
        }

        m_RosetteBurst.SetActive(false);
    }

    public void GoldBurst()
    {
        SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("UISounds", "LevelUpImpact2", null);

        m_GoldBurst.SetActive(true);
        m_GoldBurst.GetComponent<UISpriteAnimation>().ResetToBeginning();
        StartCoroutine(DeactivateGoldBurst());
    }

    IEnumerator DeactivateGoldBurst()
    {
        while (m_GoldBurst.GetComponent<UISprite>().spriteName != "burst_11")
        {
            yield return new WaitForEndOfFrame();
        }

        m_GoldBurst.SetActive(false);
    }

    public void GemBurst()
    {
        SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("UISounds", "LevelUpImpact3", null);

        m_GemBurst.SetActive(true);
        m_GemBurst.GetComponent<UISpriteAnimation>().ResetToBeginning();
        StartCoroutine(DeactivateGemBurst());
    }

    IEnumerator DeactivateGemBurst()
    {
        while (m_GemBurst.GetComponent<UISprite>().spriteName != "burst_11")
        {
            yield return new WaitForEndOfFrame();
        }

        m_GemBurst.SetActive(false);
    }

    public void NewSpiderBurst()
    {
        SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("UISounds", "LevelUpImpact4", null);

        m_NewSpiderUnlockBurst.SetActive(true);
        m_NewSpiderUnlockBurst.GetComponent<UISpriteAnimation>().ResetToBeginning();
        StartCoroutine(DeactivateNewSpiderUnlockBurst());
    }

    IEnumerator DeactivateNewSpiderUnlockBurst()
    {
        while (m_NewSpiderUnlockBurst.GetComponent<UISprite>().spriteName != "burst_11")
        {
            yield return new WaitForEndOfFrame();
        }

        m_NewSpiderUnlockBurst.SetActive(false);
    }

    /// <summary>
    /// Rewinds every tween that the Setup methods play forward, so each PlayForward starts from the
    /// beginning on the next run.
    /// </summary>
    public void ResetTweens()
    {
        m_Rosette.GetComponent<TweenScale>().ResetToBeginning();
        m_Rosette.GetComponent<TweenAlpha>().ResetToBeginning();
        m_Rosette.GetComponent<TweenPosition>().ResetToBeginning();

        m_NewRank.GetComponent<TweenAlpha>().ResetToBeginning();

        m_NewRankBurst.GetComponent<TweenPosition>().ResetToBeginning();

        m_Gold.GetComponent<TweenScale>().ResetToBeginning();
        m_Gold.GetComponent<TweenAlpha>().ResetToBeginning();

        m_Gem.GetComponent<TweenScale>().ResetToBeginning();
        m_Gem.GetComponent<TweenAlpha>().ResetToBeginning();

        m_NewSpiderUnlock.GetComponent<TweenScale>().ResetToBeginning();
        m_NewSpiderUnlock.GetComponent<TweenAlpha>().ResetToBeginning();
    }

    /// <summary>
    /// Hands the share request to the static posting helper; nothing on this page changes.
    /// </summary>
    public void ShareButton()
    {
        VelreLorFacebook.PostAboutLevelUp();
    }
}
