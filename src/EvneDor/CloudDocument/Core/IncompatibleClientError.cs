using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.CloudDocument.Core {
/// <summary>
/// An error that carries only the inherited message, written and read under the "message" key.
/// </summary>
public class IncompatibleClientError : FuzzNetError {

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.CloudDocument.Core.IncompatibleClientError";
		json["message"] = message;
		
	}

	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		message = SafeDeserialisation.GetValueOrDefault<string>(json, "message");
		
		base.Deserialise(json);
	}
	
}

}
