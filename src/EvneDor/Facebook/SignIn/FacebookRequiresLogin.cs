/*
 * Converts an error that carries only the inherited message text into a dictionary and back,
 * tagged with its full type name under "$classname".
 */
using System.Collections.Generic;
namespace EvneDor.Facebook.SignIn {
	public class FacebookRequiresLogin : FuzzNetError {
		#region Generated Data
		public FacebookRequiresLogin () {}
		protected override void SerialiseMembers (Dictionary<string, object> json) {
			base.SerialiseMembers (json);
			json["$classname"] = "EvneDor.Facebook.SignIn.FacebookRequiresLogin";
			json["message"] = message;
		}
		public override void Deserialise (Dictionary<string, object> json) {
			// A missing "message" key throws KeyNotFoundException here.
			message = (string) json["message"];
			base.Deserialise (json);
		}
		#endregion
	}
}
