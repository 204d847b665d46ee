using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.GamingNetworks.Core {

/// <summary>
/// ExistingIdentifier is the anonymous identifier of the user the gaming network account belongs
/// to; null or the session's own identifier when the account was new to the server.
/// </summary>
public class ConnectGameNetworkAccountResponse : FuzzNetResponse {
	#region Serialisation

	public string ExistingIdentifier;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.GamingNetworks.Core.ConnectGameNetworkAccountResponse";

		json["ExistingIdentifier"] = ExistingIdentifier;
	}

	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		ExistingIdentifier = SafeDeserialisation.GetValueOrDefault<string>(json, "ExistingIdentifier");

		base.Deserialise(json);
	}

	#endregion
}

}
