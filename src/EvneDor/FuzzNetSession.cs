/*
 * A response holding a session ID and handler name, written and read under "SessionId" and
 * "SessionHandler".
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace EvneDor
{
	public class FuzzNetSession : FuzzNetResponse
	{
		public string SessionId;
	
		public string SessionHandler;
		
		protected override void SerialiseMembers (Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
            json["$classname"] = "EvneDor.FuzzNetSession";
            json["SessionId"] = SessionId;
            json["SessionHandler"] = SessionHandler;
		}
		
		public override void Deserialise (Dictionary<string, object> json)
		{
			// Both keys are required; a missing one throws KeyNotFoundException.
			this.SessionId = (string)json["SessionId"];
			this.SessionHandler = (string)json["SessionHandler"];
			base.Deserialise(json);
		}
		
		public FuzzNetSession ()
		{
		}
	}
}
