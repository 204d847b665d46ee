/*
 * Draws a horizontal bar as a stretched middle texture between two square caps, tinting it with a
 * given color. The constructor computes every rect once from the initial rect. Draw then restores
 * GUI.color so later GUI drawing is not tinted.
 */
using UnityEngine;

// Displays a texture with a 3 patch model
// right cap is the left cap drawn flipped
public class ThreePatch {
    public Texture2D cap;
    public Texture2D middle;
    private Rect _capLeftRect;
    private Rect _capRightRect;
    private Rect _middleRect;
    private Rect _totalRect;
    private Rect _rightFlipCoords;
    public float xMin {
        get {return _totalRect.xMin;}
    }
    public float xMax {
        get {return _totalRect.xMax;}
    }
    public float yMin {
        get {return _totalRect.yMin;}
    }
    public float yMax {
        get {return _totalRect.yMax;}
    }
    public ThreePatch (Texture2D middleTex, Texture2D capTex, Rect initialRect) {
        _totalRect = initialRect;
        cap = capTex;
        middle = middleTex;
        // Caps are squares whose side is the bar height; for example, a 200x20 rect at x 0 gives
        // caps at x 0 and 180 and a middle 160 wide starting at x 20.
        float capRadius = initialRect.height;
        _middleRect = new Rect(initialRect.xMin + capRadius, initialRect.yMin, initialRect.width - capRadius * 2, initialRect.height);
        _capLeftRect = new Rect(initialRect.xMin, initialRect.yMin, capRadius, capRadius);
        _capRightRect = new Rect(_middleRect.xMax, initialRect.yMin, capRadius, capRadius);
        // Starting at u 1 with width -1 samples the texture right to left, which mirrors it
        // horizontally.
        _rightFlipCoords = new Rect(1f,0f,-1f,1f);
    }
    public void Draw (Color color) {
        Color original = GUI.color;
        GUI.color = color;
        GUI.DrawTexture(_capLeftRect, cap);
        GUI.DrawTexture(_middleRect, middle);
        GUI.DrawTextureWithTexCoords(_capRightRect,cap,_rightFlipCoords);
        GUI.color = original;
    }
}
