// Stand-in for the UniClipboard plug-in: UniClipboard, the system clipboard. The text set is kept (and printed) and
// read back by GetText.
using UnityEngine;

public class UniClipboard
{
    private static string s_Text = "";

    public static void SetText(string str)
    {
        s_Text = str ?? "";
        Debug.Log("UniClipboard: copied \"" + s_Text + "\"");
    }

    public static string GetText()
    {
        return s_Text;
    }
}
