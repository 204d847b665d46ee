/*
 * Holds one Scaleform popup value and pushes the current player settings into it through named
 * calls on the movie. SetScaleformObject stores the popup, then fills either the video-recording
 * fields or the main fields. The Request and Send methods can be called again later to refresh the
 * popup. After ClearOptionsReference every push does nothing, because each method checks the
 * stored popup for null first.
 */
using UnityEngine;
using Scaleform;

public static class OptionsPanel 
{

    private static GFx.Value _sfPopup;
    #region Public Methods

    public static void SetScaleformObject(GFx.Value popup, bool isEverplayVariant)
    {
        _sfPopup = popup;

        if (isEverplayVariant)
        {
            RequestEverplaySettings();
        }
        else
        {
            RequestMainSettings();
        }
    }

    public static void RequestMainSettings()
    {
        if (_sfPopup != null)
        {
            SendFacebook();

            Debug.Log("Slow device detect: " + PhoneOptimizer.isSlowDevice + "    override? " + Player.instance.data.GetInt("QualityOverride"));

            // High quality shows as on exactly when the device is not judged slow, so a
            // QualityOverride of 1 turns it off.
            _sfPopup.Invoke("SetHighQualityState", new object[]{!PhoneOptimizer.isSlowDevice});
            _sfPopup.Invoke("SetChildLockState", Player.instance.data.GetBool("ChildMode"));
            _sfPopup.Invoke("SetEveryplayEnabled", true);
            _sfPopup.Invoke("SetMuteState", Player.instance.data.GetBool("MuteAudio"));            
        }
    }

    public static void RequestEverplaySettings()
    {
        if (_sfPopup != null)
        {
            _sfPopup.Invoke("SetCommentaryState", new object[] { VideoRecording.GetCommentaryState().ToString() });
            _sfPopup.Invoke("SetReplayState", new object[] { VideoRecording.ReplaysEnabled() });
        }
    }

    public static void SendFacebook()
    {
        if (_sfPopup != null)
        {
            _sfPopup.Invoke("SetFacebookStatus", new object[]{Player.instance.data.GetBool("Has_Logged_Facebook"), FFFacebook.IsLoggedIn()});

        }
    }


    public static void ClearOptionsReference()
    {
        _sfPopup = null;
    }




    #endregion
}
