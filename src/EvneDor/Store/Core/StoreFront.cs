using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.Store.Core {
/// <summary>
/// A named set of store items, e.g. "MainStore" or "DiscountStore".
/// </summary>
public class StoreFront : FuzzNetObject {

	#region Serialisation

	public string Name;
	public StoreItem[] Items;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Store.Core.StoreFront";


		json["Name"] = Name;
		// Stored as the typed array. Deserialise instead reads a list of objects and converts each
		// element into a StoreItem.
		json["Items"] = Items;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		Name = SafeDeserialisation.GetValueOrDefault<string>(json, "Name");
		// A missing or non-list "Items" value is handed through SafelyToArray and ConvertArray
		// unchecked here.
		Items = EvneDorTools.ConvertArray<StoreItem>(SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.List<object>>(json, "Items")));


		base.Deserialise(json);
	}

	#endregion
}

}
