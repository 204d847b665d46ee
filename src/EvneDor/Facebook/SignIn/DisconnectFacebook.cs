/*
 * Turns a request carrying one user id into a string-keyed dictionary and back, tagging it with
 * its full type name under the "$classname" key.
 */
using System.Collections.Generic;
namespace EvneDor.Facebook.SignIn {
	public class DisconnectFacebook : FuzzNetRequest {
		#region Generated Data
		public string UserId;
		public DisconnectFacebook () {}
		protected override void SerialiseMembers (Dictionary<string, object> json) {
			base.SerialiseMembers (json);
			json["$classname"] = "EvneDor.Facebook.SignIn.DisconnectFacebook";
			json["UserId"] = UserId;
		}
		public override void Deserialise (Dictionary<string, object> json) {
			// The dictionary indexer throws KeyNotFoundException if "UserId" is absent, and the
			// cast fails on non-string values.
			UserId = (string) json["UserId"];
			base.Deserialise (json);
		}
		#endregion
	}
}
