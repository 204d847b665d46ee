/*
 * Wraps Everyplay video recording in a single object that persists across scenes. Awake keeps the
 * first instance and subscribes it to Everyplay's ready, closed and facecam-permission events.
 * StartRecording checks the replay setting and the readiness flag that OnReadyForRecording sets,
 * then starts recording, asks for microphone permission first, or retries every half second.
 * StopRecording ends the capture and can raise a Scaleform sharing popup. The player's answer
 * comes back through PopupResponse, which either opens Everyplay's sharing modal or goes to the
 * close path. That close path hides the thumbnail, closes the popup and leaves AR.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class VideoRecording : MonoBehaviour {

    /// <summary>
    /// Disabled is -1, so Off, Audio and Video are 0, 1 and 2, the same numbers SetCommentaryMode
    /// stores.
    /// </summary>
    public enum CommentaryMode { Disabled=-1, Off, Audio, Video }
    public const string RECORD_REPLAYS = "RecordReplays";
    public const string COMMENTARY_STATE = "CommentaryState";
    public static VideoRecording instance { get; private set; }

    public bool readyToRecord { get; private set; }
    public bool recording { get; private set; }

    public GameObject eplayHudCam;

    private EveryplayThumbnailPool _thumbnailPool;
    private Scaleform.GFx.Value _sfObject;

    private Texture2D _previewTex = null;
    
    void Awake()
    {
        // Only the first instance subscribes to Everyplay events, so each callback reaches one
        // object; later copies destroy their own game object.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);

            readyToRecord = false;
            recording = false;

            Everyplay.ReadyForRecording += OnReadyForRecording;
            Everyplay.WasClosed += _ShareDialogClosed;
            Everyplay.FaceCamRecordingPermission += _CheckForRecordingPermission;

            Everyplay.SetLowMemoryDevice(true);
            // Caps each recording at two minutes.
            Everyplay.SetMaxRecordingMinutesLength(2);

            _thumbnailPool = GetComponent<EveryplayThumbnailPool>();
        }
        else if (this != instance)
            Destroy(gameObject);
    }

    void OnDestroy()
    {
        Debug.LogWarning("Destroying VideoRecording object");
        if (this == instance)
            instance = null;
    }

    #region ### STATIC METHODS ###
    public static bool ReplaysEnabled() { return Player.instance.data.GetBool(RECORD_REPLAYS); }

    public static CommentaryMode GetCommentaryState() { return CommentaryMode.Disabled; }
    public static void SetCommentaryMode(CommentaryMode mode)
    {
        // Disabled and any value outside the enum match no case, so nothing is stored;
        // SetCommentaryMode(5) casts to 5 and changes nothing.
        switch (mode)
        {
            case CommentaryMode.Off:
                Player.instance.data.SetData(COMMENTARY_STATE, 0);
                break;
            case CommentaryMode.Audio:
                Player.instance.data.SetData(COMMENTARY_STATE, 1);
                break;
            case CommentaryMode.Video:
                Player.instance.data.SetData(COMMENTARY_STATE, 2);
                break;
        }
    }
    /// <summary>
    /// Enum.Parse is case-sensitive and accepts a name such as "Audio" or a numeric string; an
    /// unknown name throws ArgumentException.
    /// </summary>
    public static void SetCommentaryMode(string mode) { SetCommentaryMode((CommentaryMode)Enum.Parse(typeof(CommentaryMode), mode)); }
    public static void SetCommentaryMode(int mode) { SetCommentaryMode((CommentaryMode)mode); }
    #endregion

    #region ### PUBLIC METHODS ###
    /// <summary>
    /// readyToRecord becomes true only when Everyplay reports enabled and both support checks pass;
    /// enabled false on a supported device leaves the flag as it was.
    /// </summary>
    public void OnReadyForRecording(bool enabled)
    {
        Debug.LogWarning("Everplay reports ready to record: " + enabled);

        if (!Everyplay.IsSupported() || !Everyplay.IsRecordingSupported())
        {
            readyToRecord = false;
            Debug.LogWarning("Everplay not supported.");        
        }
        else if (enabled)
            readyToRecord = true;
    }

    public void StartRecording()
    {
        if (!ReplaysEnabled() || !VideoRecording.instance.readyToRecord)
            return;

        Debug.LogWarning("Attempting to start recording with everplay");

        bool startRecording = true;
        CommentaryMode cMode = VideoRecording.GetCommentaryState();

        Debug.Log("Commentary mode set to: " + cMode.ToString());
        if (cMode == CommentaryMode.Audio || cMode == CommentaryMode.Video)
        {
            Debug.LogWarning("Commentary on, check for permissions");
            if (!Everyplay.FaceCamIsRecordingPermissionGranted())
            {
                Debug.LogWarning("Does not have permissions, requesting permissions now.");
                Everyplay.FaceCamRequestRecordingPermission();
                startRecording = false;
            }
            else
                _StartRecordingWithCommentary();
        }

        // Any miss here other than "already recording", such as the permission-pending case,
        // schedules another attempt in 0.5 s, and that attempt runs this check again.
        if (startRecording && readyToRecord && !recording)
        {
            Debug.LogWarning("Started Everplay Recording");
            recording = true;
            Everyplay.StartRecording();
            StartCoroutine(_TakeAtLeastOneScreenshot());
        }
        else if (!recording)
        {
            Debug.LogWarning("Failed to start recording, retrying in 0.5 seconds...");
            StartCoroutine(_RetryStartRecording());
        }
    }

    private void _StartRecordingWithCommentary()
    {
        CommentaryMode cMode = VideoRecording.GetCommentaryState();

        Debug.LogWarning("Commentary is active setup based on commentary type.");
        if (cMode == CommentaryMode.Video)
        {
            Debug.LogWarning("Commentary set to video: Setting up video facecam settings.");
            Everyplay.FaceCamSetPreviewVisible(true);
            Everyplay.FaceCamSetPreviewOrigin(Everyplay.FaceCamPreviewOrigin.TopLeft);

            // Sizes the facecam preview from screen height: at 1080 px, sideWidth is 129, Y is
            // floor(270 − 64.5) = 205 and X is 12, so the preview sits near the top-left.
            int sideWidth = Mathf.FloorToInt(Screen.height * 0.12f);

            Everyplay.FaceCamSetPreviewSideWidth(sideWidth);
            Everyplay.FaceCamSetPreviewPositionY(Mathf.FloorToInt(Screen.height * 0.25f - sideWidth * 0.5f));
            Everyplay.FaceCamSetPreviewPositionX(Mathf.FloorToInt(sideWidth * 0.1f));
        }
        else
        {
            Debug.LogWarning("Commentary set to audio only: Setting up audio only recording.");
            Everyplay.FaceCamSetAudioOnly(true);
            // eplayHudCam is turned off again in StopRecording.
            eplayHudCam.SetActive(true);
        }

        Debug.LogWarning("Starting commentary recording.");
        Everyplay.FaceCamStartSession();
        Everyplay.StartRecording();
        StartCoroutine(_TakeAtLeastOneScreenshot());
    }

    /// <summary>
    /// Polls every 0.1 s until Everyplay reports that it is recording, then takes one thumbnail;
    /// the loop continues for as long as recording has not begun.
    /// </summary>
    private IEnumerator _TakeAtLeastOneScreenshot()
    {
        while (!Everyplay.IsRecording())
            yield return new WaitForSeconds(0.1f);

        Everyplay.TakeThumbnail();
    }

    private IEnumerator _RetryStartRecording()
    {
        yield return new WaitForSeconds(0.5f);

        StartRecording();
    }

    /// <summary>
    /// Callback for FaceCamRequestRecordingPermission; on a grant it starts the commentary
    /// recording directly, without going through StartRecording.
    /// </summary>
    private void _CheckForRecordingPermission(bool granted)
    {
        if (granted)
        {
            Debug.LogWarning("Microphone access was granted");
            _StartRecordingWithCommentary();
        }
        else
            Debug.LogWarning("Microphone access was DENIED");
    }

    public void StopRecording(bool triggerSharingUI = true)
    {
        // Does nothing unless this object set recording; the facecam session is stopped before the
        // recording.
        if (recording)
        {
            Debug.LogWarning("Stopping Everplay Recording");

            if (Everyplay.FaceCamIsSessionRunning())
                Everyplay.FaceCamStopSession();
            Everyplay.StopRecording();

            recording = false;

            // The user's answer to this popup comes back through PopupResponse.
            if (triggerSharingUI)
                ScaleformMovie.instance.TriggerEverplayPopup();

            eplayHudCam.SetActive(false);
        }
    }

    /// <summary>
    /// Kept so _ShareDialogClosed can invoke "Close" on the popup.
    /// </summary>
    public void SetPopupObject(Scaleform.GFx.Value popupObject) { _sfObject = popupObject; }
    
    public void PopupResponse(bool response)
    {
        // Tags the video with the active species and opens Everyplay's sharing modal; when that
        // modal closes, the WasClosed event runs _ShareDialogClosed.
        if(response)
        {
            Everyplay.SetMetadata("Species", Util.CamelCaseSplitToString(SpiderInfoDatabase.activeSpiderSpecies));
            Everyplay.ShowSharingModal();
        }
        else
        {
            _ShareDialogClosed();
        }
    }

    public void ShowThumbnail()
    {
        Debug.LogWarning("VideoRecording.instance.ShowThumbnailCalled()");
        // _CycleThumbs reaches the spawned preview through PhotoPreview.instance.
        PhotoPreview p = (PhotoPreview)Instantiate(Resources.Load("EverplayThumbnail", typeof(PhotoPreview)));

        StartCoroutine(_CycleThumbs());
    }

    private IEnumerator _CycleThumbs()
    {
        // index is local, so each run shows the first pooled thumbnail and then ends after one
        // frame.
        int index = 0;

        Debug.Log("Setting thumbnail to thumbnail index: " + index);
        _previewTex = _thumbnailPool.thumbnailTextures[index];

        if (++index == _thumbnailPool.thumbnailTextures.Length - 1)
            index = 0;

        PhotoPreview.instance.SetPhoto(_previewTex);
        PhotoPreview.instance.SetVisible(true);

        yield return null;
    }

    public void HideThumbnail()
    {
        StopCoroutine("_CycleThumbs");
        // Destroying the preview's game object removes the thumbnail spawned by ShowThumbnail.
        if (PhotoPreview.instance != null)
            Destroy(PhotoPreview.instance.gameObject);
    }
    #endregion

    #region ### PRIVATE METHODS ###
    /// <summary>
    /// Shared close path for a declined popup and for Everyplay's WasClosed event; it hides the
    /// thumbnail, closes the popup if one was set, and exits AR when the current scene is AR.
    /// </summary>
    private void _ShareDialogClosed()
    {
        HideThumbnail();

        if (_sfObject != null)
            _sfObject.Invoke("Close");

        if (RSPCore.currentScene == RSPCore.CurrentScene.AR)
            ScaleformMovie.instance.LeaveAR();
    }
    #endregion

}
