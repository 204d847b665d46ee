using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.CloudDocument.Core {
/// <summary>
/// An error that carries only the inherited message, stored under the "message" key.
/// </summary>
public class NoSuchDocumentError : FuzzNetError {

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.CloudDocument.Core.NoSuchDocumentError";
		json["message"] = message;
		
	}

	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		message = SafeDeserialisation.GetValueOrDefault<string>(json, "message");
		
		base.Deserialise(json);
	}
	
}

}
