/*
 * Serialises a request with no fields of its own, adding just its full type name under
 * "$classname" to the base members.
 */
using System.Collections.Generic;
namespace EvneDor.Session.Simple {
	public class SimpleSignOut : FuzzNetRequest {
		#region Generated Data
		public SimpleSignOut () {}
		protected override void SerialiseMembers (Dictionary<string, object> json) {
			base.SerialiseMembers (json);
			json["$classname"] = "EvneDor.Session.Simple.SimpleSignOut";
		}
		public override void Deserialise (Dictionary<string, object> json) {
			// Nothing is read here; every field comes from the base class.
			base.Deserialise (json);
		}
		#endregion
	}
}
