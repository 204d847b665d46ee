using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.CloudDocument.Core {
/// <summary>
/// Represents a successful transaction that returned a document timestamp
/// </summary>
public class TimestampResponse : FuzzNetResponse {
	public long Timestamp;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.CloudDocument.Core.TimestampResponse";


		json["Timestamp"] = Timestamp;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// Read as long with no narrowing, matching the long Timestamp used by SetDocument and
		// CloudDocument.
		Timestamp = SafeDeserialisation.GetValueOrDefault<long>(json, "Timestamp");


		base.Deserialise(json);
	}
	
}

}
