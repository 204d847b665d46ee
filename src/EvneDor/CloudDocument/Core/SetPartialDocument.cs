using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.CloudDocument.Core {

/// <summary>
/// Sets part of the content of a cloud document.
/// </summary>
public class SetPartialDocument : FuzzNetRequest {
	#region Serialisation

	public string Name;
	public long Timestamp;
	public string[] InnerKey;
	public object[] Content;
	public int DataStructureVersion;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.CloudDocument.Core.SetPartialDocument";

		json["Name"] = Name;
		json["Timestamp"] = Timestamp;
		// InnerKey and Content are written as arrays.
		json["InnerKey"] = InnerKey;
		json["Content"] = Content;
		json["DataStructureVersion"] = DataStructureVersion;
		
	}

	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		Name = SafeDeserialisation.GetValueOrDefault<string>(json, "Name");
		Timestamp = SafeDeserialisation.GetValueOrDefault<long>(json, "Timestamp");
		// They come back as List<object>, so they go through SafelyToArray and then ConvertArray
		// to regain their array types.
		InnerKey = EvneDorTools.ConvertArray<string>(SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.List<object>>(json, "InnerKey")));
		// Elements stay as object, and no length check against InnerKey is made here.
		Content = EvneDorTools.ConvertArray<object>(SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.List<object>>(json, "Content")));
		// Cast from long, keeping only the low 32 bits.
		DataStructureVersion = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "DataStructureVersion");

		base.Deserialise(json);
	}

	
	#endregion
}

}
