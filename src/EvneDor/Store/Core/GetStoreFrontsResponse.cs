using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.Store.Core {
/// <summary>
/// The store fronts a client may show.
/// </summary>
public class GetStoreFrontsResponse : FuzzNetResponse {

	#region Serialisation

	public StoreFront[] StoreFronts;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Store.Core.GetStoreFrontsResponse";


		// Stored as the typed array. Deserialise instead reads a list of objects and converts each
		// element into a StoreFront.
		json["StoreFronts"] = StoreFronts;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// A missing or non-list "StoreFronts" value is handed through SafelyToArray and
		// ConvertArray unchecked here.
		StoreFronts = EvneDorTools.ConvertArray<StoreFront>(SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.List<object>>(json, "StoreFronts")));


		base.Deserialise(json);
	}

	#endregion
}

}
