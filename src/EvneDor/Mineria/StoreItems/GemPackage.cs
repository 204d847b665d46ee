using System.Collections.Generic;
using EvneDor.Store.Core;
using EvneDor.Utility;

namespace EvneDor.Mineria.StoreItems {
/// <summary>
/// Determines the cost deduction of a store transaction.
/// <para>
/// Tracks how much it should cost to purchase an item in the store with gems.
/// </para>
/// </summary>
public class GemPackage : StoreCostPackage {

	#region Serialisation

	public int Gems;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Mineria.StoreItems.GemPackage";


		json["Gems"] = Gems;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// Read as long and cast to int, so values outside the int range keep only their low 32
		// bits.
		Gems = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "Gems");


		base.Deserialise(json);
	}

	#endregion

	/// <summary>
	/// Key for Gems. It is not written to the json.
	/// </summary>
	private int pKey;
	
	public override void Encrypt () {
		// Set the key before the setter uses it. Calling again would encrypt the already encrypted
		// Gems.
		pKey = StoreDataEncrypter.RandomKey_Int();

		decryptedGems = Gems;
	}

	/// <summary>
	/// Plain amount. After Encrypt, Gems holds the encrypted form.
	/// </summary>
	public int decryptedGems
	{
		get
		{
			return StoreDataEncrypter.Decrypt(
				Gems,
				this.pKey
			);
		}

		set
		{
			Gems = StoreDataEncrypter.Encrypt(
				value,
				this.pKey
			);
		}
	}
}

}
