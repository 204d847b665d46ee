using System.Collections.Generic;
using EvneDor.Store.Core;
using EvneDor.Utility;

namespace EvneDor.Mineria.StoreItems {
/// <summary>
/// Increments the player's coin supply by a specified amount.
/// </summary>
public class CoinRewardPackage : StoreRewardPackage {

	#region Serialisation

	public int Coins;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Mineria.StoreItems.CoinRewardPackage";


		json["Coins"] = Coins;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// Read as long and cast, so 2147483648 would become -2147483648.
		Coins = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "Coins");


		base.Deserialise(json);
	}

	#endregion

	/// <summary>
	/// Key for Coins. SerialiseMembers does not write it.
	/// </summary>
	private int pKey;
	
	public override void Encrypt () {
		// Order matters because the setter encrypts with pKey. Run once per plain amount.
		pKey = StoreDataEncrypter.RandomKey_Int();

		decryptedCoins = Coins;
	}

	/// <summary>
	/// Plain amount, decoded from Coins with the current key.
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
