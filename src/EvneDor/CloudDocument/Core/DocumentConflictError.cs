using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.CloudDocument.Core {
/// <summary>
/// Represents a conflict between a set request and the document stored on the server.
/// </summary>
public class DocumentConflictError : FuzzNetError {
	/// <summary>
	/// Copy of the server's document that conflicted with the set request.
	/// </summary>
	public CloudDocument Document;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.CloudDocument.Core.DocumentConflictError";


		json["Document"] = Document;

		json["message"] = message;
		
	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// Read before base.Deserialise, following the same order as the other messages here.
		Document = (CloudDocument)FuzzNetFullSerialiserBridge.Deserialise(typeof(CloudDocument), SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.Dictionary<string, object>>(json, "Document"));
		message = SafeDeserialisation.GetValueOrDefault<string>(json, "message");
		
		base.Deserialise(json);
	}
}

}
