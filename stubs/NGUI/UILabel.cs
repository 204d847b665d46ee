// Stand-in for NGUI: UILabel. It keeps its text; each change of the text is printed as
// "label <object path>: <text>", the path being the names of its object and its ancestors from the root.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] private string mText = "";

    public string text
    {
        get { return mText; }
        set
        {
            string newText = value ?? "";
            // Setting the text it already shows changes nothing (scripts set labels every frame).
            if (newText == mText) return;
            mText = newText;
            Debug.Log("label " + ObjectPath() + ": " + mText);
        }
    }

    private string ObjectPath()
    {
        List<string> names = new List<string>();
        for (Transform t = transform; t != null; t = t.parent) names.Insert(0, t.name);
        return string.Join("/", names);
    }
}
