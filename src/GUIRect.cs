/*
 * Draws a textured, tinted and rotatable rect with Unity's immediate-mode GUI. Flipping is done by
 * negating the width or height of the texture coordinates passed to DrawTextureWithTexCoords.
 */
using UnityEngine;

public class GUIRect : FFRect {
    #region public
    public Color color = Color.white;
    public Texture2D texture;
    public float angle;
    #endregion

    #region protected

    protected Rect _uvs;
    protected static Color _prevGUICol;
    #endregion

    #region Constructors
    public GUIRect(float x, float y, float width, float height, Texture2D tex) : base(x, y, width, height) {
        texture = tex;
        _uvs = new Rect(0,1,1,1);
    }

    public GUIRect(Rect rect, Texture2D tex) : base(rect) {
        texture = tex;
        _uvs = new Rect(0, 1, 1, 1);
    }
    #endregion

    /// <summary>
    /// Sets absolute flip states, while FlipHorizontal and FlipVertical toggle the current state.
    /// </summary>
    public void SetFlip(bool horizontal, bool vertical) {
        _uvs.width = (horizontal) ? -1 : 1;
        _uvs.height = (vertical) ? -1 : 1;
    }

    public void FlipHorizontal() {
        _uvs.width *= -1;
    }
    public void FlipVertical() {
        _uvs.height *= -1;
    }

    /// <summary>
    /// Rotates the GUI matrix by angle degrees around the rect's centre. It restores the matrix and
    /// colour afterwards so that later GUI drawing is unaffected.
    /// </summary>
    public virtual void Draw() {
        _prevGUICol = GUI.color;
        Matrix4x4 prevMat = GUI.matrix;

        GUIUtility.RotateAroundPivot(angle, unityRect.center);
        GUI.color = color;

        GUI.DrawTextureWithTexCoords(unityRect, texture, _uvs);

        GUI.matrix = prevMat;
        GUI.color = _prevGUICol;
    }
}
