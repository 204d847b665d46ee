using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.Store.Core {
/// <summary>
/// Determines the cost deduction of a store transaction.
/// <para>
/// The item is paid for with real money, through the platform store product ProductId.
/// </para>
/// </summary>
public class InAppPurchaseCost : StoreCostPackage {

	#region Serialisation

	public string ProductId;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.Store.Core.InAppPurchaseCost";


		json["ProductId"] = ProductId;


	}
	
	
	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		ProductId = SafeDeserialisation.GetValueOrDefault<string>(json, "ProductId");


		base.Deserialise(json);
	}

	#endregion

	/// <summary>
	/// Key for ProductId. It is not written to the json.
	/// </summary>
	private string pKey;
	
	public override void Encrypt () {
		// Set the key before the setter uses it. Calling again would encrypt the already encrypted
		// ProductId.
		pKey = StoreDataEncrypter.RandomKey_String(16);

		decryptedProductId = ProductId;
	}

	/// <summary>
	/// Plain product id. After Encrypt, ProductId holds the encrypted form; before it, this is null.
	/// </summary>
	public string decryptedProductId
	{
		get
		{
			return StoreDataEncrypter.Decrypt(
				ProductId,
				this.pKey
			);
		}

		set
		{
			ProductId = StoreDataEncrypter.Encrypt(
				value,
				this.pKey
			);
		}
	}
}

}
