// Stand-in for Scaleform (Autodesk Scaleform for Unity): SFRTT, the component that plays a movie into a render
// texture, the base of the game's ScaleformRenderToTex. CreateRenderMovie creates a movie of the given Movie type on
// the started runtime (named after this object); the movie goes when this component is destroyed. Nothing is drawn.
using System;
using System.Reflection;
using Scaleform.GFx;
using UnityEngine;

namespace Scaleform.UnityInterface
{
    public class SFRTT : MonoBehaviour
    {
        private Movie m_Movie;

        /// <summary>The assembly-qualified name of the Movie class to create.</summary>
        public string MovieClassName;

        public virtual void Start()
        {
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Creates the movie of that type once the camera has started the runtime; false while it has not, or when
        /// the type has no (SFManager, SFMovieCreationParams[, RenderTexture]) constructor or it throws.
        /// </summary>
        public bool CreateRenderMovie(SFCamera camera, Type movieType)
        {
            if (camera == null || SFCamera.SFMgr == null || movieType == null) return false;
            SFMovieCreationParams cp = SFCamera.CreateMovieCreationParams(name, 1);
            ConstructorInfo withTexture = movieType.GetConstructor(new[] { typeof(SFManager), typeof(SFMovieCreationParams), typeof(RenderTexture) });
            ConstructorInfo plain = movieType.GetConstructor(new[] { typeof(SFManager), typeof(SFMovieCreationParams) });
            try
            {
                if (withTexture != null) m_Movie = (Movie)withTexture.Invoke(new object[] { SFCamera.SFMgr, cp, null });
                else if (plain != null) m_Movie = (Movie)plain.Invoke(new object[] { SFCamera.SFMgr, cp });
                else return false;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return false;
            }
            return true;
        }

        private void OnDestroy()
        {
            if (m_Movie != null && m_Movie.SFMgr != null) m_Movie.SFMgr.DestroyMovie(m_Movie);
            m_Movie = null;
        }
    }
}
