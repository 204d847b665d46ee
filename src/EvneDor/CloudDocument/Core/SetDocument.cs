using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.CloudDocument.Core {

/// <summary>
/// Sets the content of a cloud document.
/// </summary>
public class SetDocument : FuzzNetRequest {
	#region Serialisation

	public string Name;
	public long Timestamp;
	public FuzzNetSerialisable Content;
	public int DataStructureVersion;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.CloudDocument.Core.SetDocument";

		json["Name"] = Name;
		json["Timestamp"] = Timestamp;
		// Content is stored as the object itself, not as a dictionary.
		json["Content"] = Content;
		json["DataStructureVersion"] = DataStructureVersion;
		
	}

	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		Name = SafeDeserialisation.GetValueOrDefault<string>(json, "Name");
		// Timestamp stays long end to end, with no narrowing unlike DataStructureVersion.
		Timestamp = SafeDeserialisation.GetValueOrDefault<long>(json, "Timestamp");
		// Content is rebuilt by the bridge as the base type. The cast throws if the bridge returns
		// another type.
		Content = (FuzzNetSerialisable)FuzzNetFullSerialiserBridge.Deserialise(typeof(FuzzNetSerialisable), SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.Dictionary<string, object>>(json, "Content"));
		// Cast from long, keeping only the low 32 bits.
		DataStructureVersion = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "DataStructureVersion");

		base.Deserialise(json);
	}

	
	#endregion
}

}
