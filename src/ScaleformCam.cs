using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Scaleform;

public class ScaleformCam : SFCamera
{
    #region Fields

    public ScaleformMovie movie;
    public string swfPath;
    private bool _initialLoadComplete = false;
    public Camera cam = null;

    #endregion


    #region Public Properties

    //Singleton Pattern
    public static ScaleformCam instance { get; private set; }

    #endregion

    #region Public Methods

    public void Awake()
    {
        Debug.Log("ScaleformCam.Awake() called.");
        // The first camera becomes the persistent instance; duplicates from later scene loads
        // destroy themselves.
        if (instance == null)
        {
            instance = this;
            cam = camera;
            _initialLoadComplete = false;
            DontDestroyOnLoad(gameObject);
        }
        else if (this != instance)
        {
            Destroy(gameObject);
        }
        Debug.Log("ScaleformCam.Awake() complete.");
    }

    public IEnumerator Start()
    {
        //Make sure this is on a fresh scene, if there are any active movies, 
        //it will wait for them to close before reinitializing, meaning nothing will work right and won't display.
        Debug.Log("Scaleform Cam.Start() Called");
        // The license key must be set before base Start initialises the Scaleform manager.
        SF_SetKey("YOUR_SCALEFORM_LICENSE_KEY");
        Debug.Log("SF_SetKey complete");
        base.Start();
        Debug.Log("base.Start() for ScaleformCam complete");
        // With end-of-frame rendering, Start waits on the plugin coroutine before logging
        // completion.
        if (WhenToRender == SFCamera.RenderTime.EndOfFrame)
            yield return StartCoroutine("CallPluginAtEndOfFrame");
        Debug.Log("Scaleform Cam.Start() complete.");
    }

    public void Update()
    {
        base.Update();
    }

    public void InitLoadMovie()
    {
        CreateGameHud();
    }

    private void CreateGameHud()
    {
        // Only one HUD movie exists at a time; calling again while one is loaded does nothing.
        if (movie == null)
        {
            Debug.Log("Scaleform Cam.CreateGameHud() running");
            Scaleform.SFMovieCreationParams movieParams = SFCamera.CreateMovieCreationParams(swfPath, 1);
            movieParams.TheScaleModeType = Scaleform.ScaleModeType.SM_ShowAll;
            movieParams.IsInitFirstFrame = false; //So you don't get a white flash the first frame it plays. Scaleform resets the stage between first frame register and play.
            // Movie depth 5, scaled with ShowAll so the whole stage stays visible and letterboxed
            // on other aspect ratios.
            movieParams.Depth = 5;
            movie = new ScaleformMovie(SFCamera.SFMgr, movieParams, RenderableTexture);
            Debug.Log("Scaleform Cam.CreateGameHud() complete");
        }
    }

    /// <summary>
    /// Destroys the movie and creates a new one. This is typically done when fiddling with components between scenes, or to get rid of any memory leaks in Scaleform.
    /// </summary>
    public void KillAndReset()
    {
        // Requires a loaded movie; the field is cleared so CreateGameHud builds a fresh one.
        movie.SFMgr.DestroyMovie(movie);
        movie = null;
        CreateGameHud();
    }

    /// <summary>
    /// Replaces a texture in this camera's own HUD movie, so that movie must exist.
    /// </summary>
    public void SwapTexture(string textureClass, Texture2D texture)
    {
        SFCamera.SFMgr.ReplaceTexture(movie.GetID(), textureClass, texture);
    }

    public void SwapTexture(GFx.Value targetMovie, string textureClass, Texture2D texture)
    {
        SFCamera.SFMgr.ReplaceTexture(targetMovie.MovieId, textureClass, texture);
    }
    #endregion
}
