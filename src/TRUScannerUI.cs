/*
 * Sets up the scanning screen. On awake it becomes the static instance, replacing any earlier one,
 * turns responses on, and asks the Scaleform UI to show the scanning UI and hide the menu and
 * currency. The back button turns responses off, clears the BackFlowHelper state and loads the
 * main menu.
 */
using UnityEngine;

public class TRUScannerUI : BaseObject
{
	// ===================================================================== //
	// Instance
	// ===================================================================== //
	
	public static TRUScannerUI instance { get; private set; }
	
	// ===================================================================== //
	// Public properties
	// ===================================================================== //
	
	public static bool responseEnabled { get; private set; }
	/// <summary>
	/// Set to true by TRUScanBox when the unlock completes. Nothing in this class resets it.
	/// </summary>
	public static bool didJustUnlockTRUSpider = false;
	// ===================================================================== //
	// MonoBehavior
	// ===================================================================== //
	
	protected override void CustomAwake ()
	{
		base.CustomAwake ();

		// Destroy is deferred until the end of the frame. By then instance already points to this
		// object, so the old object's OnDestroy leaves it alone.
		if (instance != null) {
			// get rid of the previous instance, we need it fresh
			Destroy(instance.gameObject);
			instance = null;
		}
		
		instance = this;
		responseEnabled = true;

		if (ScaleformMovie.instance != null) {
			ScaleformMovie.instance.CallMovieMethod ("ShowTRUScanningUI", string.Empty);
			ScaleformMovie.instance.HideMenuAndCurrency ();
		}
	}

	void OnGUI ()
	{
		var defaultContentColour = GUI.color;
		GUI.color = Color.black;
		// Draws a small black "." label in a 15×20 rectangle at the bottom-left corner on every
		// GUI pass.
		GUI.Label (new Rect (0, Screen.height - 20, 15, 20), ".");
		GUI.color = defaultContentColour;
	}
	
	/// <summary>
	/// Clears the static on destroy, unless a newer instance has already replaced this one.
	/// </summary>
	void OnDestroy ()
	{
		if (instance == this)
			instance = null;
	}

	// ===================================================================== //
	// Methods
	// ===================================================================== //

	public void BackButtonPressed ()
	{
		// responseEnabled stays false until the next scanner UI runs CustomAwake.
		responseEnabled = false;
		
		BackFlowHelper.returnScene = string.Empty;
		BackFlowHelper.didPressCurrencyButton = false;
		BackFlowHelper.isGoldStore = false;
		
		ScaleformMovie.instance.LoadLevelByName ("MainMenu", false);
	}
}
