using System.Collections.Generic;
using EvneDor.GamingNetworks.Core;

namespace EvneDor
{
	/// <summary>
	/// A netter that signs every request with its session: the SessionId goes in the "sessionid"
	/// header. The session is the user's anonymous identifier, so it follows
	/// AnonymousIdentifierManager when the identity switches.
	/// </summary>
	public class AuthenticatedFuzzNetter : BasicFuzzNetter
	{
		public const string SESSION_HEADER = "sessionid";
		public const string SESSION_HANDLER = "Anonymous";
		
		private FuzzNetSession m_Session;
		
		public AuthenticatedFuzzNetter(List<string> endPointUrls)
			:base(endPointUrls)
		{
		}
		
		public AuthenticatedFuzzNetter(List<string> endPointUrls, BasicFuzzNetter.Options defaultOptions)
			:base(endPointUrls, defaultOptions)
		{
		}
		
		/// <summary>
		/// Null while there is no identifier. A new object whenever the identifier changes, so a
		/// SessionId read earlier can be compared with the current one.
		/// </summary>
		public FuzzNetSession Session
		{
			get
			{
				string lIdentifier = AnonymousIdentifierManager.Identifier;
				if(string.IsNullOrEmpty(lIdentifier))
				{
					return null;
				}
				if(m_Session == null || m_Session.SessionId != lIdentifier)
				{
					m_Session = new FuzzNetSession() { SessionId = lIdentifier, SessionHandler = SESSION_HANDLER };
				}
				return m_Session;
			}
		}
		
		public override void PopulateRequestHeaders(Dictionary<string, string> headers, BasicFuzzNetter.Options options)
		{
			base.PopulateRequestHeaders(headers, options);
			
			FuzzNetSession lSession = Session;
			if(lSession != null)
			{
				headers[SESSION_HEADER] = lSession.SessionId;
			}
		}
	}
}
