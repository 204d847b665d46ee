using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.StaticDataAPI.Core {

/// <summary>
/// Gets when a static data document was last changed, without its content.
/// </summary>
public class GetStaticDataTimeStampRequest : FuzzNetRequest {
	#region Serialisation

	/// <summary>
	/// Sent before the full document request, so the whole document is downloaded only when this
	/// stamp is newer than the cached one.
	/// </summary>
	public string DocumentName;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		// This hand-written type tag must be kept equal to the namespace and class name if either
		// is renamed.
		json["$classname"] = "EvneDor.StaticDataAPI.Core.GetStaticDataTimeStampRequest";

		json["DocumentName"] = DocumentName;
	}

	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		DocumentName = SafeDeserialisation.GetValueOrDefault<string>(json, "DocumentName");

		base.Deserialise(json);
	}

	#endregion
}

}
