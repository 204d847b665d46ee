/*
 * Error replies the server returns in place of a normal response; BasicFuzzNetter stores them on
 * the request's fuzznetError. DownForMaintenanceError adds a back-online time.
 */
using System.Collections.Generic;
using MiniJSON;

namespace EvneDor
{
	public class FuzzNetError : FuzzNetResponse
	{
		public string message;
	
		protected override void SerialiseMembers (Dictionary<string, object> json)
		{
			base.SerialiseMembers (json);
		    json["$classname"] = "EvneDor.FuzzNetError";
		    json["message"] = message;
		}
		
		public override void Deserialise (Dictionary<string, object> json)
		{
			this.message = (string)json["message"];
			base.Deserialise(json);
		}
		
		public FuzzNetError ()
		{
			
		}
	
	}
	
	public class DownForMaintenanceError : FuzzNetError
	{
		public long utcBackOnlineAt;
		
		protected override void SerialiseMembers (Dictionary<string, object> json)
		{
			base.SerialiseMembers (json);
		    // The base call first writes "EvneDor.FuzzNetError"; overwriting it here makes the
		    // reply name this subclass.
		    json["$classname"] = "EvneDor.DownForMaintenanceError";
		    json["utcBackOnlineAt"] = utcBackOnlineAt;
		    json["message"] = message;
		}
		
		public override void Deserialise (Dictionary<string, object> json)
		{
			// MiniJSON parses whole numbers as long, so the direct unbox works; a fractional value
			// would throw InvalidCastException.
			this.utcBackOnlineAt =  (long) json["utcBackOnlineAt"];
			this.message = (string)json["message"];
			base.Deserialise(json);
		}
		
		public DownForMaintenanceError ()
		{
			
		}
	}
}
