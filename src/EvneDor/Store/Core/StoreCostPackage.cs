using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.Store.Core {
/// <summary>
/// Determines the cost deduction of a store transaction.
/// </summary>
public class StoreCostPackage : FuzzNetSerialisable {

	#region Serialisation

	/// <summary>
	/// Base runs first, so the $classname each subclass sets after its base call replaces this one.
	/// </summary>
	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Store.Core.StoreCostPackage";
	}

	/// <summary>
	/// This class has no fields of its own; subclasses restore theirs before calling this.
	/// </summary>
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
