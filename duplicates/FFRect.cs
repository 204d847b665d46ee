/*
 * Wraps a Unity Rect in a mutable object whose methods move, resize and scale it in place, and
 * which reports its corners and overlap with other rects. The corner properties pair yMin with
 * "top", so y is taken to grow downward. The scaling methods build on each other: ScaleFromCenter
 * saves the centre, calls Scale, then calls CenterOn to put the centre back.
 */
using UnityEngine;

public class FFRect {
    public Rect unityRect;

    #region properties
    public Vector2 topLeft {
        get { return new Vector2(unityRect.xMin, unityRect.yMin); }
    }
    public Vector2 topRight {
        get { return new Vector2(unityRect.xMax, unityRect.yMin); }
    }
    public Vector2 bottomLeft {
        get { return new Vector2(unityRect.xMin, unityRect.yMax); }
    }
    public Vector2 bottomRight {
        get { return new Vector2(unityRect.xMax, unityRect.yMax); }
    }
    #endregion

    public FFRect(float x, float y, float width, float height) {
        unityRect = new Rect(x, y, width, height);
    }

    public FFRect(Rect rect) {
        unityRect = rect;
    }

    /// <summary>
    /// Places the rect so its centre lands on the point; the size stays the same.
    /// </summary>
    public void CenterOn(float x, float y) {
        unityRect.x = x - unityRect.width * 0.5f;
        unityRect.y = y - unityRect.height * 0.5f;
    }
    public void CenterOn(Vector2 pos) {
        unityRect.x = pos.x - unityRect.width * 0.5f;
        unityRect.y = pos.y - unityRect.height * 0.5f;
    }

    public void SetPosition(Vector2 pos) {
        unityRect.x = pos.x;
        unityRect.y = pos.y;
    }
    public void SetPosition(float x, float y) {
        unityRect.x = x;
        unityRect.y = y;
    }

    /// <summary>
    /// Keeps the top-left corner fixed and changes only the width and height.
    /// </summary>
    public void SetSize(float width, float height) {
        unityRect.Set(unityRect.xMin, unityRect.yMin, width, height);
    }
    public void SetSize(Vector2 size) {
        unityRect.Set(unityRect.xMin, unityRect.yMin, size.x, size.y);
    }

    /// <summary>
    /// Example: a 10x10 rect at (0,0) has its centre at (5,5); scaling by 2 gives 20x20, and
    /// re-centring on (5,5) moves it to (-5,-5).
    /// </summary>
    public void ScaleFromCenter(float scale) {
        Vector2 center = unityRect.center;
        Scale(scale);
        CenterOn(center);
    }
    public void ScaleFromCenter(Vector2 scale) {
        Vector2 center = unityRect.center;
        Scale(scale);
        CenterOn(center);
    }

    /// <summary>
    /// Grows or shrinks around the top-left corner, because xMin and yMin are passed back
    /// unchanged.
    /// </summary>
    public void Scale(float scale) {
        unityRect.Set(unityRect.xMin, unityRect.yMin, unityRect.width*scale, unityRect.height*scale);
    }
    public void Scale(Vector2 scale) {
        unityRect.Set(unityRect.xMin, unityRect.yMin, unityRect.width*scale.x, unityRect.height*scale.y);
    }

    public bool Intersects(FFRect rect) {
        return Intersects(rect.unityRect);
    }
    /// <summary>
    /// True when the two rects share some area: each starts before the other ends, on both axes.
    /// </summary>
    public bool Intersects(Rect rect) {
        // The comparisons are strict, so rects that only share an edge do not count as overlapping
        // (one xMax of 10 against the other's xMin of 10 gives false).
        return (unityRect.xMin < rect.xMax && rect.xMin < unityRect.xMax
            && unityRect.yMin < rect.yMax && rect.yMin < unityRect.yMax);
    }
}
