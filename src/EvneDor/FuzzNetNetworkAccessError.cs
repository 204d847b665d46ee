using System.Collections.Generic;

namespace EvneDor
{
	/// <summary>
	/// Made by the client, not the server: the request got no answer (no connection, or an HTTP
	/// error). message holds the transport error. Sent only with Options.networkErrorAsFuzzNetError.
	/// </summary>
	public class FuzzNetNetworkAccessError : FuzzNetError
	{
		protected override void SerialiseMembers (Dictionary<string, object> json)
		{
			base.SerialiseMembers (json);
		    json["$classname"] = "EvneDor.FuzzNetNetworkAccessError";
		    json["message"] = message;
		}
		
		public FuzzNetNetworkAccessError ()
		{
		}
	}
}
