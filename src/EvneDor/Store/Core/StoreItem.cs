using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.Store.Core {
/// <summary>
/// An item of a store front: what it costs (only the first cost is charged) and what it grants.
/// A consumable item can be bought again; any other is recorded as purchased.
/// </summary>
public class StoreItem : ClientStoreItem {

	#region Serialisation

	public StoreCostPackage[] Costs;
	public StoreRewardPackage[] Rewards;
	public bool Consumable;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Store.Core.StoreItem";


		json["Costs"] = Costs;
		json["Rewards"] = Rewards;
		json["Consumable"] = Consumable;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// The packages are built by their "$classname"; a missing list gives an empty array.
		Costs = EvneDorTools.ConvertArray<StoreCostPackage>(SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.List<object>>(json, "Costs")));
		Rewards = EvneDorTools.ConvertArray<StoreRewardPackage>(SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<System.Collections.Generic.List<object>>(json, "Rewards")));
		Consumable = SafeDeserialisation.GetValueOrDefault<bool>(json, "Consumable");


		base.Deserialise(json);
	}

	#endregion
}

}
