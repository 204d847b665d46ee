using System.Collections.Generic;
using EvneDor.Store.Core;
using EvneDor.Utility;

namespace EvneDor.Mineria.StoreItems {
/// <summary>
/// Grants the player a spider wrangler reward of a specified amount.
/// </summary>
public class SpiderWranglerPackage : StoreRewardPackage {

	#region Serialisation

	public int SpiderWrangler;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Mineria.StoreItems.SpiderWranglerPackage";


		json["SpiderWrangler"] = SpiderWrangler;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		// Read as long and cast to int. For example, 2147483648 becomes -2147483648.
		SpiderWrangler = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "SpiderWrangler");


		base.Deserialise(json);
	}

	#endregion

	/// <summary>
	/// Key for SpiderWrangler. SerialiseMembers does not write it.
	/// </summary>
	private int pKey;
	
	public override void Encrypt () {
		// The key must be set before the setter encrypts with it. Calling Encrypt again would
		// encrypt the already encrypted value.
		pKey = StoreDataEncrypter.RandomKey_Int();

		decryptedSpiderWrangler = SpiderWrangler;
	}

	/// <summary>
	/// Plain amount. After Encrypt, SpiderWrangler holds the encrypted form.
	/// </summary>
	public int decryptedSpiderWrangler
	{
		get
		{
			return StoreDataEncrypter.Decrypt(
				SpiderWrangler,
				this.pKey
			);
		}

		set
		{
			SpiderWrangler = StoreDataEncrypter.Encrypt(
				value,
				this.pKey
			);
		}
	}
}

}
