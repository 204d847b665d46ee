// Stand-in for Scaleform (Autodesk Scaleform for Unity): SFManager, the runtime that SFCamera starts. It keeps the
// movies created on it and advances them once a frame: a new movie first registers with the game (the Flash side's
// OnRegisterSWFCallback), then each frame its Update runs. Nothing is drawn; replaced textures are only kept.
using System;
using System.Collections.Generic;
using Scaleform.GFx;
using Scaleform.StandIn;
using UnityEngine;

namespace Scaleform
{
    public class SFManager
    {
        private readonly List<Movie> m_Movies = new List<Movie>();
        private readonly Dictionary<string, Texture2D> m_Textures = new Dictionary<string, Texture2D>();
        private int m_LastFrame = -1;

        /// <summary>Starts the runtime with the licence key as it was given; nothing checks it.</summary>
        internal SFManager(string licenseKey)
        {
            LicenseKey = licenseKey;
        }

        internal string LicenseKey { get; private set; }

        internal void Add(Movie movie)
        {
            m_Movies.Add(movie);
        }

        /// <summary>Unloads the movie: it is no longer advanced, and Flash input no longer reaches it.</summary>
        public void DestroyMovie(Movie movie)
        {
            if (movie == null) return;
            m_Movies.Remove(movie);
            movie.MarkDestroyed();
        }

        /// <summary>Puts the texture in place of the movie's image of that class (kept; nothing is drawn).</summary>
        public void ReplaceTexture(int movieId, string textureClass, Texture2D texture)
        {
            m_Textures[movieId + ":" + textureClass] = texture;
        }

        /// <summary>Advances every movie once per frame: registration first for a new movie, then its Update.</summary>
        internal void Update()
        {
            if (m_LastFrame == Time.frameCount) return;
            m_LastFrame = Time.frameCount;
            foreach (Movie movie in m_Movies.ToArray())
            {
                if (movie.m_Destroyed) continue;
                try
                {
                    if (!movie.m_Registered)
                    {
                        movie.m_Registered = true;
                        FlashInput.Register(movie);
                    }
                    if (!movie.m_Destroyed) movie.Update();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
