/*
 * Shows a draggable debug window, toggled with F12, that lists every state of the Animation
 * component on this object with its enabled flag, weight, layer and wrap mode. Update flips the
 * visibility flag. OnGUI draws the window only while it is visible. OnWindow builds the scrolling
 * table on each GUI pass.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class DebugAnimations : MonoBehaviour {
    public Rect position = new Rect(0, 0, 500, 500);
    private bool m_Visible = false;
    private Vector2 m_scroll;
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F12))
            m_Visible = !m_Visible;
    }
    void OnGUI () {
        if(m_Visible)
            position = GUILayout.Window (12345, position, OnWindow, "Animations");
    }
    void OnWindow(int id)
    {
        // The drag handle is a 15 pixel strip along the top, and its large width covers any window
        // width.
        GUI.DragWindow(new Rect(0, 0, 10000, 15));
        if (animation == null) return;
        m_scroll = GUILayout.BeginScrollView (m_scroll);
        GUILayout.BeginHorizontal ();
        GUILayout.Label ("Name");
        GUILayout.Label ("active", GUILayout.Width(50));
        GUILayout.Label ("weight", GUILayout.Width(50));
        GUILayout.Label("layer", GUILayout.Width(50));
        GUILayout.Label ("wrapmode", GUILayout.Width(100));
        GUILayout.EndHorizontal ();
        foreach (AnimationState state in animation) {
            GUILayout.BeginHorizontal ();
            GUILayout.Label (state.name);
            GUILayout.Label (state.enabled+"", GUILayout.Width(50));
            GUILayout.Label (state.weight.ToString("0.00"), GUILayout.Width(50));
            GUILayout.Label (state.layer+"", GUILayout.Width(50));
            GUILayout.Label (state.wrapMode+"", GUILayout.Width(100));
            GUILayout.EndHorizontal ();
        }
        GUILayout.EndScrollView ();
    }
}
