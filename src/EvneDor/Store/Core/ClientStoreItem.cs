using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.Store.Core {
/// <summary>
/// The part of a store item the client shows and records purchases by: its id and name.
/// </summary>
public class ClientStoreItem : FuzzNetObject {

	#region Serialisation

	public int ItemId;
	public string Name;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Store.Core.ClientStoreItem";


		json["ItemId"] = ItemId;
		json["Name"] = Name;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// Numbers arrive as long.
		ItemId = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "ItemId");
		Name = SafeDeserialisation.GetValueOrDefault<string>(json, "Name");


		base.Deserialise(json);
	}

	#endregion
}

}
