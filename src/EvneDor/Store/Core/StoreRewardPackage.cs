using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.Store.Core {
/// <summary>
/// Determines the reward granted by a store transaction.
/// </summary>
public class StoreRewardPackage : FuzzNetSerialisable {

	#region Serialisation

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Store.Core.StoreRewardPackage";
	}

	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		base.Deserialise(json);
	}

	#endregion

	/// <summary>
	/// IMPORTANT: EVERY DERIVED CLASS MUST IMPLEMENT THIS FUNCTION
	/// <para>
	/// This function is called right before sending values to the server. It is how one member will decide to encrypt its value to prevent decompilation app hackers.
	/// </para>
	/// </summary>
	public virtual void Encrypt () {}

}

}
