using System.Collections.Generic;
using EvneDor.Store.Core;
using EvneDor.Utility;

namespace EvneDor.Mineria.StoreItems {
/// <summary>
/// Increments the player's gem supply by a specified amount.
/// </summary>
public class GemRewardPackage : StoreRewardPackage {

	#region Serialisation

	public int Gems;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Mineria.StoreItems.GemRewardPackage";


		json["Gems"] = Gems;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// Read as long and cast to int, keeping only the low 32 bits of larger values.
		Gems = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "Gems");


		base.Deserialise(json);
	}

	#endregion

	/// <summary>
	/// Key for Gems. It is not written to the json.
	/// </summary>
	private int pKey;
	
	public override void Encrypt () {
		// The key must exist before the setter runs. A repeat call encrypts the encrypted value.
		pKey = StoreDataEncrypter.RandomKey_Int();

		decryptedGems = Gems;
	}

	/// <summary>
	/// Plain amount, decoded from Gems with the current key.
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
