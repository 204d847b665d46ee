using System.Collections.Generic;
using EvneDor.Utility;


namespace EvneDor.CloudDocument.Core {
/// <summary>
/// A cloud document with a name, a long timestamp and free-form content. Unlike the requests, it
/// carries no DataStructureVersion.
/// </summary>
public class CloudDocument : FuzzNetSerialisable {
	#region Serialisation

	public string Name;
	public long Timestamp;
	public System.Collections.Generic.Dictionary<string, object> Content;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.CloudDocument.Core.CloudDocument";

		json["Name"] = Name;
		json["Timestamp"] = Timestamp;
		json["Content"] = Content;
		
	}

	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		Name = SafeDeserialisation.GetValueOrDefault<string>(json, "Name");
		Timestamp = SafeDeserialisation.GetValueOrDefault<long>(json, "Timestamp");
		// Content is a plain dictionary and goes through ConvertDictionary rather than the bridge,
		// so it is not rebuilt as a FuzzNetSerialisable.
		Content = EvneDorTools.ConvertDictionary(SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.Dictionary<string, object>>(json, "Content"));

		base.Deserialise(json);
	}

	
	#endregion
}

}
