// Stand-in for the NativeDialogs plug-in: NativeDialogs, the device's native message boxes. Each dialog is printed
// and answered at once through the game's callback: a message box with its first button, a text prompt with the
// default text it was given and its first button.
using System;
using UnityEngine;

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

    private static string FirstButton(string[] buttons)
    {
        return buttons != null && buttons.Length > 0 ? buttons[0] : "";
    }

    private static string ButtonList(string[] buttons)
    {
        return buttons == null ? "" : string.Join("] [", buttons);
    }

    public void ShowMessageBox(string title, string message, string[] buttons, bool showCancel, Action<string> callback)
    {
        string answer = FirstButton(buttons);
        Debug.Log("NativeDialogs: \"" + title + "\": " + message + " [" + ButtonList(buttons) + "] -> " + answer);
        if (callback != null)
        {
            callback(answer);
        }
    }

    public void ShowPromptMessageBox(string title, string defaultText, int maxLength, string[] buttons, bool showCancel, Action<string, string> callback)
    {
        string text = defaultText ?? "";
        if (maxLength > 0 && text.Length > maxLength)
        {
            text = text.Substring(0, maxLength);
        }
        string answer = FirstButton(buttons);
        Debug.Log("NativeDialogs: prompt \"" + title + "\" (max " + maxLength + ") [" + ButtonList(buttons) + "] -> \"" + text + "\", " + answer);
        if (callback != null)
        {
            callback(text, answer);
        }
    }
}
