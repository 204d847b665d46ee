using System.Collections.Generic;
using EvneDor.Store.Core;
using EvneDor.Utility;

namespace EvneDor.Mineria.StoreItems {
/// <summary>
/// Determines the cost deduction of a store transaction.
/// <para>
/// Tracks how much it should cost to purchase an item in the store with coins.
/// </para>
/// </summary>
public class CoinPackage : StoreCostPackage {

	#region Serialisation

	public int Coins;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Mineria.StoreItems.CoinPackage";


		json["Coins"] = Coins;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// Numbers arrive as long. The int cast keeps only the low 32 bits, so 2147483648 becomes
		// -2147483648.
		Coins = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "Coins");


		base.Deserialise(json);
	}

	#endregion

	/// <summary>
	/// Key for Coins. SerialiseMembers does not write it.
	/// </summary>
	private int pKey;
	
	public override void Encrypt () {
		// The key must be set before the setter runs, because the setter encrypts with pKey. A
		// second call would encrypt the already encrypted Coins.
		pKey = StoreDataEncrypter.RandomKey_Int();

		decryptedCoins = Coins;
	}

	/// <summary>
	/// Plain amount. After Encrypt, Coins holds the encrypted form.
	/// </summary>
	public int decryptedCoins
	{
		get
		{
			return StoreDataEncrypter.Decrypt(
				Coins,
				this.pKey
			);
		}

		set
		{
			Coins = StoreDataEncrypter.Encrypt(
				value,
				this.pKey
			);
		}
	}
}

}
