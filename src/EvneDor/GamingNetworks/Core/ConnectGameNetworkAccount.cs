using System.Collections.Generic;
using EvneDor.Utility;

namespace EvneDor.GamingNetworks.Core {

/// <summary>
/// Links the signed-in gaming network account (Google Play Games or Game Center) to the session's
/// user. The answer names the user the account was already linked to, if any.
/// </summary>
public class ConnectGameNetworkAccount : FuzzNetRequest {
	#region Serialisation

	public string Network;
	public string NetworkUserIdentifier;
	public string NetworkImageUrl;
	public string DisplayName;

	protected override void SerialiseMembers (System.Collections.Generic.Dictionary<string, object> json) {
		base.SerialiseMembers(json);

		json["$classname"] = "EvneDor.GamingNetworks.Core.ConnectGameNetworkAccount";

		json["Network"] = Network;
		json["NetworkUserIdentifier"] = NetworkUserIdentifier;
		json["NetworkImageUrl"] = NetworkImageUrl;
		json["DisplayName"] = DisplayName;
	}

	public override void Deserialise (System.Collections.Generic.Dictionary<string, object> json) {
		Network = SafeDeserialisation.GetValueOrDefault<string>(json, "Network");
		NetworkUserIdentifier = SafeDeserialisation.GetValueOrDefault<string>(json, "NetworkUserIdentifier");
		NetworkImageUrl = SafeDeserialisation.GetValueOrDefault<string>(json, "NetworkImageUrl");
		DisplayName = SafeDeserialisation.GetValueOrDefault<string>(json, "DisplayName");

		base.Deserialise(json);
	}

	#endregion
}

}
