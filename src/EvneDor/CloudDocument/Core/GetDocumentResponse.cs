using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.CloudDocument.Core {
/// <summary>
/// Represents a successful transaction that returned a document
/// </summary>
public class GetDocumentResponse : FuzzNetResponse {
	public CloudDocument Document;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.CloudDocument.Core.GetDocumentResponse";


		json["Document"] = Document;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// The nested Document dictionary is rebuilt through the bridge as a CloudDocument. The
		// cast throws if the bridge returns any other type.
		Document = (CloudDocument)FuzzNetFullSerialiserBridge.Deserialise(typeof(CloudDocument), SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.Dictionary<string, object>>(json, "Document"));


		base.Deserialise(json);
	}
	
}

}
