using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.StaticDataAPI.Core {

/// <summary>
/// A static data document: its content, the variation it belongs to and when it was last changed.
/// </summary>
public class GetStaticDataResponse : FuzzNetResponse {
	#region Serialisation

	public System.Collections.Generic.Dictionary<string, object> StaticData;
	public string VariationName;
	/// <summary>
	/// The cache compares this with the server's stamp. A fresh response holds 0, so any positive
	/// server stamp counts as newer.
	/// </summary>
	public long TimeStamp;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		// This hand-written type tag must be kept equal to the namespace and class name if either
		// is renamed.
		json["$classname"] = "EvneDor.StaticDataAPI.Core.GetStaticDataResponse";

		json["StaticData"] = StaticData;
		json["VariationName"] = VariationName;
		json["TimeStamp"] = TimeStamp;
	}

	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		StaticData = EvneDorTools.ConvertDictionary(SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.Dictionary<string, object>>(json, "StaticData"));
		VariationName = SafeDeserialisation.GetValueOrDefault<string>(json, "VariationName");
		TimeStamp = SafeDeserialisation.GetValueOrDefault<long>(json, "TimeStamp");

		base.Deserialise(json);
	}

	#endregion
}

}
