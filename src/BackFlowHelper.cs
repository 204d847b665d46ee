/// <summary>
/// Where Back goes from the Scaleform store. The gold store can be opened from the spider store or
/// from another scene (for example when the player runs short of gold in the spider scene); Back
/// then returns to that scene, or to the spider store.
/// </summary>
public static class BackFlowHelper
{
	/// <summary>
	/// Scene to load when leaving the gold store; empty to stay in the main menu.
	/// </summary>
	public static string returnScene = string.Empty;

	/// <summary>
	/// The store was opened for currency (currency button or a shortfall), so it opens on gold.
	/// </summary>
	public static bool didPressCurrencyButton = false;

	/// <summary>
	/// The gold store is the one showing.
	/// </summary>
	public static bool isGoldStore = false;

	/// <summary>
	/// The store panel allows switching between the spider and gold stores.
	/// </summary>
	public static bool canSwapStores = false;

	/// <summary>
	/// Back from the gold store: loads the return scene if there is one, otherwise switches to the
	/// spider store. Back from the spider store does nothing here.
	/// </summary>
	public static void ReturnToPrevious()
	{
		if (!isGoldStore || ScaleformMovie.instance == null)
		{
			return;
		}

		didPressCurrencyButton = false;

		if (!string.IsNullOrEmpty(returnScene))
		{
			string lScene = returnScene;
			returnScene = string.Empty;
			isGoldStore = false;
			ScaleformMovie.instance.LoadLevelByName(lScene, false);
		}
		else
		{
			ScaleformMovie.instance.CallMovieMethod("OpenParchmentStore", "Spiders");
		}
	}
}
