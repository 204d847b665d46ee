// Stand-in for the Facebook SDK's Facebook.Unity.AccessToken: the signed-in user's id and granted permissions.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        private readonly string m_UserId;
        private readonly List<string> m_Permissions;

        internal AccessToken(string userId, IEnumerable<string> permissions)
        {
            m_UserId = userId;
            m_Permissions = new List<string>(permissions);
        }

        /// <summary>The token of the signed-in user, or null when nobody is logged in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId
        {
            get { return m_UserId; }
        }

        public IEnumerable<string> Permissions
        {
            get { return m_Permissions; }
        }
    }
}
