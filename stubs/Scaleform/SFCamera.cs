// Stand-in for Scaleform (Autodesk Scaleform for Unity): SFCamera, the component that starts the Scaleform runtime,
// the base of the game's ScaleformCam. Start starts the manager (SFMgr) with the licence key given to SF_SetKey, as it
// is, and then has the game's camera create its movie (InitLoadMovie): the game's code decides which movie. Update
// advances the movies. Nothing is drawn.
using System.Collections;
using Scaleform;
using UnityEngine;

public class SFCamera : MonoBehaviour
{
    public enum RenderTime
    {
        EndOfFrame
    }

    private string m_LicenseKey;

    /// <summary>When the movies are drawn in the frame.</summary>
    public RenderTime WhenToRender = RenderTime.EndOfFrame;

    /// <summary>The runtime that the first started camera created; null until then.</summary>
    public static SFManager SFMgr { get; private set; }

    /// <summary>The texture the movies draw into, or null for the screen.</summary>
    public RenderTexture RenderableTexture { get; set; }

    /// <summary>Hands the licence key over to the runtime as it is; nothing checks it.</summary>
    public void SF_SetKey(string key)
    {
        m_LicenseKey = key;
    }

    /// <summary>Creation settings for a movie from that SWF, at that depth, filling the screen.</summary>
    public static SFMovieCreationParams CreateMovieCreationParams(string swfName, int depth)
    {
        return new SFMovieCreationParams(swfName, depth, 0, 0, Screen.width, Screen.height, System.IntPtr.Zero, 0, true,
            new Color32(0, 0, 0, 0));
    }

    public void Start()
    {
        if (SFMgr == null) SFMgr = new SFManager(m_LicenseKey);
        SendMessage("InitLoadMovie", SendMessageOptions.DontRequireReceiver);
    }

    public void Update()
    {
        if (SFMgr != null) SFMgr.Update();
    }

    /// <summary>Draws the movies at the end of the frame (nothing to draw here), then ends.</summary>
    private IEnumerator CallPluginAtEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
    }
}
