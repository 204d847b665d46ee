// Stand-in for the NativeDialogs plug-in: NativeDialogs, the device's native message boxes. Each dialog is printed
// and waits for the user's answer (the start's answer line, StandIn.Dialogs), which goes to the game's callback: a
// message box gets the button pressed, a text prompt the button and the text typed (capped at its length).
using System;
using UnityEngine;
using UnityEngine.StandIn;

public class NativeDialogs
{
    private static NativeDialogs s_Instance;

    public static NativeDialogs Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new NativeDialogs();
            }
            return s_Instance;
        }
    }

    private static string ButtonList(string[] buttons)
    {
        return buttons == null ? "" : string.Join("] [", buttons);
    }

    public void ShowMessageBox(string title, string message, string[] buttons, bool showCancel, Action<string> callback)
    {
        Dialogs.Open("NativeDialogs: \"" + title + "\": " + message + " [" + ButtonList(buttons) + "]", words =>
        {
            if (callback != null) callback(words.Length > 0 ? words[0] : "");
        });
    }

    public void ShowPromptMessageBox(string title, string defaultText, int maxLength, string[] buttons, bool showCancel, Action<string, string> callback)
    {
        Dialogs.Open("NativeDialogs: prompt \"" + title + "\" (max " + maxLength + ") [" + ButtonList(buttons) + "]", words =>
        {
            string text = words.Length > 1 ? string.Join(" ", words, 1, words.Length - 1) : defaultText ?? "";
            if (maxLength > 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
            if (callback != null) callback(text, words.Length > 0 ? words[0] : "");
        });
    }
}
