using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.StaticDataAPI.Core {

/// <summary>
/// When a static data document was last changed, and the variation the server holds.
/// </summary>
public class GetStaticDataTimeStampResponse : FuzzNetResponse {
	#region Serialisation

	/// <summary>
	/// Only a value strictly greater than the cached document's TimeStamp makes the cache fetch the
	/// full document.
	/// </summary>
	public long TimeStamp;
	/// <summary>
	/// A mismatch with the client's known variation only logs a warning. The timestamp is still
	/// used.
	/// </summary>
	public string VariationName;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.StaticDataAPI.Core.GetStaticDataTimeStampResponse";

		json["TimeStamp"] = TimeStamp;
		json["VariationName"] = VariationName;
	}

	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		TimeStamp = SafeDeserialisation.GetValueOrDefault<long>(json, "TimeStamp");
		VariationName = SafeDeserialisation.GetValueOrDefault<string>(json, "VariationName");

		base.Deserialise(json);
	}

	#endregion
}

}
