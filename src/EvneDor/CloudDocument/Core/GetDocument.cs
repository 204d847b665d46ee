using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.CloudDocument.Core {

/// <summary>
/// Gets a cloud document.
/// </summary>
public class GetDocument : FuzzNetRequest {
	#region Serialisation

	public string Name;
	public int DataStructureVersion;

	/// <summary>
	/// Sends the name together with the client's DataStructureVersion.
	/// </summary>
	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.CloudDocument.Core.GetDocument";

		json["Name"] = Name;
		json["DataStructureVersion"] = DataStructureVersion;
		
	}

	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		Name = SafeDeserialisation.GetValueOrDefault<string>(json, "Name");
		// The long-to-int cast keeps only the low 32 bits of larger numbers.
		DataStructureVersion = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "DataStructureVersion");

		base.Deserialise(json);
	}

	
	#endregion
}

}
