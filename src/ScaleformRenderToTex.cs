/*
 * Each frame until it succeeds, Update looks for an SFCamera in the scene and calls
 * CreateRenderMovie with it. It passes the type named by MovieClassName if that type derives from
 * Scaleform.GFx.Movie, and otherwise passes the base Movie type. Once creation returns true,
 * bSucceeded stops further attempts.
 */
using System;
using Scaleform.UnityInterface;
using Scaleform.GFx;
using UnityEngine;

public class ScaleformRenderToTex : SFRTT
{
    /// <summary>
    /// Set only when CreateRenderMovie returns true; until then Update retries every frame.
    /// </summary>
    private bool bSucceeded = false;

    public ScaleformRenderToTex()
    {
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        //Create the movie instance once we've found the root SFCamera instance
        if (!bSucceeded)
        {
            SFCamera oRootSFCamera = FindObjectOfType(typeof(SFCamera)) as SFCamera;
            if (oRootSFCamera == null)
                return;
            if (MovieClassName == null)
                return;
            Type movieType = Type.GetType(MovieClassName);
            Type baseMovieType = Type.GetType(typeof(Scaleform.GFx.Movie).AssemblyQualifiedName);
            if (movieType != null && movieType.IsSubclassOf(baseMovieType))
            {
                if (CreateRenderMovie(oRootSFCamera, movieType))
                    bSucceeded = true;
            }
            else
            {
                if (CreateRenderMovie(oRootSFCamera, baseMovieType))
                    bSucceeded = true;
            }
        }
    }
}
