using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.CloudDocument.Core {

/// <summary>
/// Gets the timestamp and time compatibility of a cloud document.
/// </summary>
public class GetTimestamp : FuzzNetRequest {
	#region Serialisation

	public string Name;
	public int DataStructureVersion;

	/// <summary>
	/// Both fields are sent on every request. DataStructureVersion goes out as an int.
	/// </summary>
	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.CloudDocument.Core.GetTimestamp";
		
		json["Name"] = Name;
		json["DataStructureVersion"] = DataStructureVersion;
		
	}

	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		Name = SafeDeserialisation.GetValueOrDefault<string>(json, "Name");
		// Read back as long and cast, so values outside the int range keep only their low 32 bits.
		DataStructureVersion = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "DataStructureVersion");

		base.Deserialise(json);
	}

	
	#endregion
}

}
