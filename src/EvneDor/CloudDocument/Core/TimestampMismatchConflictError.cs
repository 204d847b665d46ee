using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.CloudDocument.Core {
/// <summary>
/// Represents a conflict that an mismatch in times causing an out of date change on documents.
/// </summary>
public class TimestampMismatchConflictError : DocumentConflictError {

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		// DocumentConflictError already writes Document and message. Because base runs first, this
		// $classname replaces the parent's.
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.CloudDocument.Core.TimestampMismatchConflictError";


		json["Document"] = Document;

		json["message"] = message;
		
	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// base.Deserialise reads Document and message again from the same keys, so both reads see
		// the same input.
		Document = (CloudDocument)FuzzNetFullSerialiserBridge.Deserialise(typeof(CloudDocument), SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.Dictionary<string, object>>(json, "Document"));
		message = SafeDeserialisation.GetValueOrDefault<string>(json, "message");
		
		base.Deserialise(json);
	}
}

}
