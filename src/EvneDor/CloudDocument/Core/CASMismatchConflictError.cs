using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.CloudDocument.Core {
/// <summary>
/// Represents a conflict caused by a mismatch in the document's check-and-set value.
/// </summary>
public class CASMismatchConflictError : DocumentConflictError {

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		// Because the parent runs first, this $classname replaces the one DocumentConflictError
		// wrote. Document and message are written under the same keys.
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.CloudDocument.Core.CASMismatchConflictError";


		json["Document"] = Document;

		json["message"] = message;
		
	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// DocumentConflictError.Deserialise reads these same keys again afterwards, from the same
		// json.
		Document = (CloudDocument)FuzzNetFullSerialiserBridge.Deserialise(typeof(CloudDocument), SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.Dictionary<string, object>>(json, "Document"));
		message = SafeDeserialisation.GetValueOrDefault<string>(json, "message");
		
		base.Deserialise(json);
	}
}

}
