using System.Collections.Generic;
using EvneDor.Store.Core;
using EvneDor.Utility;

namespace EvneDor.Mineria.StoreItems {
/// <summary>
/// Grants the player a gold doubler reward of a specified amount.
/// </summary>
public class GoldDoublerPackage : StoreRewardPackage {

	#region Serialisation

	public int GoldDoubler;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Mineria.StoreItems.GoldDoublerPackage";


		json["GoldDoubler"] = GoldDoubler;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// Read as long and cast to int, so values beyond the int range keep only their low 32
		// bits.
		GoldDoubler = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "GoldDoubler");


		base.Deserialise(json);
	}

	#endregion

	/// <summary>
	/// Key for GoldDoubler. SerialiseMembers does not write it.
	/// </summary>
	private int pKey;
	
	public override void Encrypt () {
		// Set the key first, because the setter encrypts with pKey. A second call would encrypt
		// the already encrypted value.
		pKey = StoreDataEncrypter.RandomKey_Int();

		decryptedGoldDoubler = GoldDoubler;
	}

	/// <summary>
	/// Plain amount. After Encrypt, GoldDoubler holds the encrypted form.
	/// </summary>
	public int decryptedGoldDoubler
	{
		get
		{
			return StoreDataEncrypter.Decrypt(
				GoldDoubler,
				this.pKey
			);
		}

		set
		{
			GoldDoubler = StoreDataEncrypter.Encrypt(
				value,
				this.pKey
			);
		}
	}
}

}
