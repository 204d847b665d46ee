using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{
    /// <summary>
    /// Contract for acquiring tokens usable with Google Play services. Only one
    /// of these is allowed to be outstanding at a time, because when it
    /// succeeds/fails it raises an event that has no correlation id.
    /// </summary>
    internal interface TokenClient
    {
        /// <summary>
        /// Retrieve the email associated with the signed in account, if the
        /// emailscope has been requested.
        /// </summary>
        /// <returns>The email, or null.</returns>
        string GetEmail();
		/// <summary>
		/// Asynchronous form of GetEmail. The callback receives a CommonStatusCodes value and a
		/// string, so the status should be checked before the string is used. Only one token
		/// request may be outstanding at a time, because completion raises an event with no
		/// correlation id. Overlapping calls could therefore hand a result to the wrong caller.
		/// </summary>
		void GetEmail(System.Action<GooglePlayGames.BasicApi.CommonStatusCodes, string> callback);

		/// <summary>
		/// Retrieve the OAuth 2.0 access token for the signed in user, if the scope
		/// has been requested.
		/// 
		/// This token should not be cached by client code.
		/// 
		/// </summary>
		/// <returns>The current access token, or null.</returns>
		string GetAccessToken();

        /// <summary>
        /// Retrieve the ID token for the signed in account. If one is not already
        /// available, the supplied callback will be invoked once the token becomes
        /// available.
        /// </summary>
        /// <param name="serverClientId">Server client identifier.</param>
        /// <param name="idTokenCallback">Id token callback.</param>
        void GetIdToken(string serverClientId,
            System.Action<string> idTokenCallback);

        /// <summary>
        /// Sets the rationale to be shown when the underlying system asks
        /// the user for consent to reveal sensitive information.  If not set,
        /// a default (english) prompt will be shown.  It is strongly recommended
        /// to set this to a real world usage description for the playersettings
        /// requested (email, friends list)
        /// </summary>
        /// <param name="rationale">The localized user friendly rationale.</param>
        void SetRationale(string rationale);
    }
}
