// Stand-in for Everyplay: the Everyplay class (recording, FaceCam, thumbnails, sharing, events). Nothing is recorded:
// each call prints what was asked and keeps the state the callers read back. Everyplay is ready as soon as a
// ReadyForRecording handler is added (told at once); starting a recording reports not ready, stopping reports ready
// again; a permission request is granted; the sharing modal and the web view close at once (WasClosed).
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
    public delegate void ReadyForRecordingDelegate(bool enabled);
    public delegate void WasClosedDelegate();
    public delegate void FaceCamRecordingPermissionDelegate(bool granted);

    public enum FaceCamPreviewOrigin
    {
        TopLeft = 0
    }

    private static ReadyForRecordingDelegate s_ReadyForRecording;
    private static bool s_Recording;
    private static bool s_FaceCamSession;
    private static bool s_FaceCamPermission;
    private static bool s_LowMemoryDevice;
    private static int s_MaxRecordingMinutes;
    private static bool s_FaceCamPreviewVisible;
    private static bool s_FaceCamAudioOnly;
    private static FaceCamPreviewOrigin s_FaceCamPreviewOrigin;
    private static int s_FaceCamPreviewSideWidth;
    private static int s_FaceCamPreviewX;
    private static int s_FaceCamPreviewY;
    private static readonly Dictionary<string, object> s_Metadata = new Dictionary<string, object>();

    /// <summary>Adding a handler tells it at once whether a recording can start now.</summary>
    public static event ReadyForRecordingDelegate ReadyForRecording
    {
        add
        {
            s_ReadyForRecording += value;
            if (value != null)
            {
                value(!s_Recording);
            }
        }
        remove
        {
            s_ReadyForRecording -= value;
        }
    }

    public static event WasClosedDelegate WasClosed;
    public static event FaceCamRecordingPermissionDelegate FaceCamRecordingPermission;

    private static void Print(string message)
    {
        Debug.Log("Everyplay: " + message);
    }

    public static bool IsSupported()
    {
        return true;
    }

    public static bool IsRecordingSupported()
    {
        return true;
    }

    public static void SetLowMemoryDevice(bool state)
    {
        s_LowMemoryDevice = state;
        Print("SetLowMemoryDevice(" + state + ")");
    }

    public static void SetMaxRecordingMinutesLength(int minutes)
    {
        s_MaxRecordingMinutes = minutes;
        Print("SetMaxRecordingMinutesLength(" + minutes + ")");
    }

    public static void StartRecording()
    {
        Print("StartRecording (at most " + s_MaxRecordingMinutes + " min" + (s_LowMemoryDevice ? ", low-memory device" : "") + ")");
        if (s_Recording)
        {
            return;
        }
        s_Recording = true;
        if (s_ReadyForRecording != null)
        {
            s_ReadyForRecording(false);
        }
    }

    public static void StopRecording()
    {
        Print("StopRecording");
        if (!s_Recording)
        {
            return;
        }
        s_Recording = false;
        if (s_ReadyForRecording != null)
        {
            s_ReadyForRecording(true);
        }
    }

    public static bool IsRecording()
    {
        return s_Recording;
    }

    /// <summary>While recording, each thumbnail pool in the scene gets a new (blank) thumbnail.</summary>
    public static void TakeThumbnail()
    {
        Print("TakeThumbnail");
        if (!s_Recording)
        {
            return;
        }
        foreach (EveryplayThumbnailPool pool in Object.FindObjectsOfType<EveryplayThumbnailPool>())
        {
            pool.AddThumbnail();
        }
    }

    public static void SetMetadata(string key, object value)
    {
        s_Metadata[key] = value;
        Print("SetMetadata(" + key + ", " + value + ")");
    }

    public static void ShowSharingModal()
    {
        Print("ShowSharingModal (metadata: " + string.Join(", ", MetadataText()) + ")");
        Close();
    }

    public static void ShowWithPath(string path)
    {
        Print("ShowWithPath(" + path + ")");
        Close();
    }

    private static IEnumerable<string> MetadataText()
    {
        foreach (KeyValuePair<string, object> entry in s_Metadata)
        {
            yield return entry.Key + "=" + entry.Value;
        }
    }

    private static void Close()
    {
        Print("closed");
        if (WasClosed != null)
        {
            WasClosed();
        }
    }

    public static bool FaceCamIsRecordingPermissionGranted()
    {
        return s_FaceCamPermission;
    }

    public static void FaceCamRequestRecordingPermission()
    {
        Print("FaceCamRequestRecordingPermission: granted");
        s_FaceCamPermission = true;
        if (FaceCamRecordingPermission != null)
        {
            FaceCamRecordingPermission(true);
        }
    }

    public static void FaceCamStartSession()
    {
        Print("FaceCamStartSession" + (s_FaceCamAudioOnly ? " (audio only)" : " (preview " + (s_FaceCamPreviewVisible ? "visible" : "hidden")
            + ", " + s_FaceCamPreviewOrigin + ", side " + s_FaceCamPreviewSideWidth + ", at " + s_FaceCamPreviewX + "," + s_FaceCamPreviewY + ")"));
        s_FaceCamSession = true;
    }

    public static void FaceCamStopSession()
    {
        Print("FaceCamStopSession");
        s_FaceCamSession = false;
    }

    public static bool FaceCamIsSessionRunning()
    {
        return s_FaceCamSession;
    }

    public static void FaceCamSetPreviewVisible(bool visible)
    {
        s_FaceCamPreviewVisible = visible;
    }

    public static void FaceCamSetPreviewOrigin(FaceCamPreviewOrigin origin)
    {
        s_FaceCamPreviewOrigin = origin;
    }

    public static void FaceCamSetPreviewSideWidth(int width)
    {
        s_FaceCamPreviewSideWidth = width;
    }

    public static void FaceCamSetPreviewPositionX(int x)
    {
        s_FaceCamPreviewX = x;
    }

    public static void FaceCamSetPreviewPositionY(int y)
    {
        s_FaceCamPreviewY = y;
    }

    public static void FaceCamSetAudioOnly(bool audioOnly)
    {
        s_FaceCamAudioOnly = audioOnly;
    }
}
