/*
 * Opens the on-screen keyboard with initialString as its text and reopens it each time the player
 * finishes. The component made by the latest Instantiate call is reachable through Instance.
 */
using UnityEngine;

public class ScaleformInputString : MonoBehaviour {
    private static ScaleformInputString _instance;

    public TouchScreenKeyboard iosKeyboard;
    private bool keyboardOpen = false;

    public ScaleformMovie movie;
    private string stringSoFar = string.Empty;
    public string initialString = string.Empty;

    public static ScaleformInputString Instance
    {
        get { return _instance; }
    }


    public static void Instantiate()
    {
        _instance = new GameObject("ScaleformInputString").AddComponent<ScaleformInputString>();
    }

    public static void Delete()
    {
        // This destroys only the component, leaving the GameObject that Instantiate created.
        Destroy(_instance);
    }

	// Use this for initialization
	void Start () {
        stringSoFar = initialString;
	}
	
	// Update is called once per frame
	void Update () {

        // keyboardOpen makes the keyboard open once per session; when done is set, the flag is
        // cleared so the next frame opens it again.
        if (!keyboardOpen)
        {
            TouchScreenKeyboard.hideInput = true;
            iosKeyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, true, false, false, true);
            keyboardOpen = true;
            iosKeyboard.text = initialString;
        }

        if (iosKeyboard.done)
        {
            keyboardOpen = false;
        }
	}
}
