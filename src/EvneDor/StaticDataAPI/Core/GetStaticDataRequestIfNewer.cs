using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.StaticDataAPI.Core {

/// <summary>
/// Gets a static data document only if the server holds a newer one than the client's
/// VariationName and TimeStamp; the answer is then a GetStaticDataResponse.
/// </summary>
public class GetStaticDataRequestIfNewer : FuzzNetRequest {
	#region Serialisation

	public string DocumentName;
	public string VariationName;
	public long TimeStamp;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.StaticDataAPI.Core.GetStaticDataRequestIfNewer";

		json["DocumentName"] = DocumentName;
		json["VariationName"] = VariationName;
		json["TimeStamp"] = TimeStamp;
	}

	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		DocumentName = SafeDeserialisation.GetValueOrDefault<string>(json, "DocumentName");
		VariationName = SafeDeserialisation.GetValueOrDefault<string>(json, "VariationName");
		TimeStamp = SafeDeserialisation.GetValueOrDefault<long>(json, "TimeStamp");

		base.Deserialise(json);
	}

	#endregion
}

}
