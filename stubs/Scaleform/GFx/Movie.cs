// Stand-in for Scaleform (Autodesk Scaleform for Unity): Scaleform.GFx.Movie, a loaded Flash movie, the base of the
// game's ScaleformMovie. Its manager (SFManager) advances it each frame; on its first advance the movie registers
// with the game as the Flash side does, calling OnRegisterSWFCallback with the movie's root Value.
using System.Collections.Generic;

namespace Scaleform.GFx
{
    public class Movie
    {
        private static int s_NextId = 1;
        private static readonly List<Movie> s_Live = new List<Movie>();

        private readonly int m_Id;
        private readonly string m_Name;
        private readonly Value m_Root;
        private bool m_Focused;
        internal bool m_Registered;
        internal bool m_Destroyed;

        public Movie(SFManager sfmgr, SFMovieCreationParams cp)
        {
            m_Id = s_NextId++;
            m_Name = cp.MovieName;
            m_Root = new Value("root", null, m_Id);
            SFMgr = sfmgr;
            s_Live.Add(this);
            if (sfmgr != null) sfmgr.Add(this);
        }

        /// <summary>The manager that created and advances this movie.</summary>
        public SFManager SFMgr { get; private set; }

        public int GetID()
        {
            return m_Id;
        }

        /// <summary>Gives this movie (or takes from it) the keyboard and input focus.</summary>
        public void SetFocus(bool focus)
        {
            m_Focused = focus;
        }

        /// <summary>Calls the ActionScript function of that name on the movie's root: prints `flash> name(args)`.</summary>
        public void Invoke(string name, params object[] args)
        {
            m_Root.Invoke(name, args);
        }

        /// <summary>Called by the manager once a frame while the movie lives.</summary>
        public virtual void Update()
        {
        }

        /// <summary>The movie's root display object, the Value the Flash side hands over when it registers.</summary>
        internal Value Root { get { return m_Root; } }

        internal string Name { get { return m_Name; } }

        /// <summary>The most recently created movie that is not destroyed, or null.</summary>
        internal static Movie Current
        {
            get { return s_Live.Count == 0 ? null : s_Live[s_Live.Count - 1]; }
        }

        internal void MarkDestroyed()
        {
            m_Destroyed = true;
            s_Live.Remove(this);
        }
    }
}
