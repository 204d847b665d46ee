using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.StaticDataAPI.Core {

/// <summary>
/// Gets the latest static data document (sector) of the client's variation.
/// </summary>
public class GetStaticDataRequest : FuzzNetRequest {
	#region Serialisation

	/// <summary>
	/// Name of the document (sector) to fetch. It is sent under the "DocumentName" key and must
	/// match the server's sector name.
	/// </summary>
	public string DocumentName;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		// This hand-written type tag must be kept equal to the namespace and class name if either
		// is renamed.
		json["$classname"] = "EvneDor.StaticDataAPI.Core.GetStaticDataRequest";

		json["DocumentName"] = DocumentName;
	}

	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		DocumentName = SafeDeserialisation.GetValueOrDefault<string>(json, "DocumentName");

		base.Deserialise(json);
	}

	#endregion
}

}
