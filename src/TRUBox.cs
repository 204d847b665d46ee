/*
 * Drives a box that the player opens. While it is closed, each frame places a Scaleform "anywhere
 * hand" marker over the box. OpenBox plays the box's Animation once from the swelling state and
 * marks it open, and the next update hides the marker. _SwapToOpenBox then swaps the swelling
 * model for the open box and stump, with leaves. The static showingHand flag is shared by every
 * TRUBox, so the hide call goes out once until some closed box sets the flag again.
 */
using UnityEngine;
using Scaleform.GFx;

public class TRUBox : BaseObject
{
    #region ### CONST VARS ###
    private const string ANIM_NAME = "TRUBoxEvents";
    #endregion

    #region ### INSPECTOR VARS ###
    public GameObject openBoxObject;
    public GameObject swellingBoxObject;
    public GameObject stump;
    public ParticleSystem leafParticles;
    #endregion

    #region ### PUBLIC VARS ###
    /// <summary>
    /// Static, so one value covers all boxes; a closed box sets it true each frame, and an open box
    /// clears it and hides the hand only when it is set.
    /// </summary>
    public static bool showingHand = true;

    public bool open { get; private set; }
    #endregion

    #region ### PRIVATE VARS ###
    private Animation _anim;
    #endregion

    #region ### CUSTOM FUNCTIONS ###
    protected override void CustomAwake()
    {
        base.CustomAwake();

        open = false;

        _anim = GetComponent<Animation>();

        if (openBoxObject == null || swellingBoxObject == null || stump == null)
            Debug.LogError("TRU-ERROR: Box and Stump game objects must be linked in the inspector for the TRUBox");

        // Start state: only the swelling model is shown; _SwapToOpenBox later shows the open box
        // and stump.
        swellingBoxObject.SetActive(true);
        openBoxObject.SetActive(false);
        stump.SetActive(false);
    }
    
    protected override void CustomUpdate()
    {
        base.CustomUpdate();
        
        if(ScaleformMovie.instance != null)
        {
            if(!open)
            {
                showingHand = true;
                // Viewport coordinates run 0–1 with the origin at bottom-left, so y is flipped for
                // the movie; a box at (0.3, 0.8) sends "0.3|0.2".
                Vector3 ndcPos = Camera.main.WorldToViewportPoint(_transform.position);
                ScaleformMovie.instance.ShowAnywhereHand(ndcPos.x + "|" + (1 - ndcPos.y));
            }
            else
            {
                if(showingHand)
                {
                    showingHand = false;
                    ScaleformMovie.instance.HideAnywhereHand();
                }
            }
        }
    }
    #endregion

    #region ### PUBLIC FUNCTIONS ###
    public void OpenBox()
    {
        // A box opens only once; later calls return before the animation is touched.
        if (open)
            return;

        if (_anim.isPlaying)
            _anim.Stop();

        swellingBoxObject.SetActive(true);
        openBoxObject.SetActive(false);
        stump.SetActive(false);

        // The collider stays disabled after opening, since nothing shown turns it back on.
        collider.enabled = false;

        open = true;
        // WrapMode.Once plays the animation a single time instead of looping.
        _anim.wrapMode = WrapMode.Once;
        _anim.Play();
        UISoundPlayer.PlaySound("Crate_Swell");
    }
    #endregion

    #region ### PRIVATE FUNCTIONS ###
    private void _SwapToOpenBox()
    {
        UISoundPlayer.PlaySound("Crate_Explode");

        swellingBoxObject.SetActive(false);
        openBoxObject.SetActive(true);
        stump.SetActive(true);

        if (leafParticles != null)
            leafParticles.Play();
    }
    #endregion
}
