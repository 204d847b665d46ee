/// <summary>
/// An advert network as FFAdverts drives it. Each plugin answers availability through the request
/// object (at once or later), caches and shows per space, and reports a shown advert's end with
/// FFAdverts.instance.AdvertComplete.
/// </summary>
public interface IAdvertPlugin
{
	/// <summary>The name matched against the priority lists (case as the server sends it).</summary>
	string GetPriorityName();

	/// <summary>Answers with requestObject.SetResult whether an advert can be shown in that space now.</summary>
	void IsAdAvailable(FFAdverts.AdAvailabilityRequest requestObject);

	/// <summary>Fetches (caches) an advert for the space.</summary>
	void GetAdForSpace(FFAdverts.AdSpaceData space);

	/// <summary>Shows the space's advert.</summary>
	void DisplayAdForSpace(FFAdverts.AdSpaceData space);

	/// <summary>Drops any advert shown or cached for the named space.</summary>
	void RemoveAdFromSpace(string spaceName);

	AdvertSupport GetSupportingFlags();

	/// <summary>Called when FFAdverts lets go of the plugin: unhook from the SDK.</summary>
	void OnPluginRemoved();
}
