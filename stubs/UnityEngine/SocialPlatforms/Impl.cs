// Stand-in for UnityEngine.SocialPlatforms.Impl: LocalUser and Achievement, the objects the platforms hand out.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        private readonly ISocialPlatform m_Platform;
        private readonly string m_Id;
        private readonly string m_UserName;
        private bool m_Authenticated;

        internal LocalUser(ISocialPlatform platform, string id, string userName)
        {
            m_Platform = platform;
            m_Id = id;
            m_UserName = userName;
        }

        public string id
        {
            get { return m_Id; }
        }

        public string userName
        {
            get { return m_UserName; }
        }

        public bool authenticated
        {
            get { return m_Authenticated; }
        }

        public void Authenticate(Action<bool> callback)
        {
            m_Platform.Authenticate(this, callback);
        }

        internal void SetAuthenticated(bool value)
        {
            m_Authenticated = value;
        }
    }

    public class Achievement : IAchievement
    {
        private readonly string m_Id;

        /// <summary>
        /// Unity's Achievement constructors and percentCompleted setter are public; here they are
        /// internal.
        /// </summary>
        internal Achievement(string id, double percentCompleted)
        {
            m_Id = id;
            this.percentCompleted = percentCompleted;
        }

        public string id
        {
            get { return m_Id; }
        }

        public double percentCompleted { get; internal set; }
    }
}
