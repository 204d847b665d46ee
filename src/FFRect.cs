/*
 * Wraps a Unity Rect with corner accessors and in-place move, resize, scale and overlap helpers
 * that all edit the one public unityRect. Corners treat yMin as top, matching screen space where y
 * grows downward.
 */
using System;
using UnityEngine;

public class FFRect
{
    public Rect unityRect;

    public FFRect(float x, float y, float width, float height)
    {
        unityRect = new Rect(x, y, width, height);
    }
    public FFRect(Rect rect)
    {
        unityRect = rect;
    }

    public Vector2 topLeft
    {
        get
        {
            return new Vector2(unityRect.xMin, unityRect.yMin);
        }
    }

    public Vector2 topRight
    {
        get
        {
            return new Vector2(unityRect.xMax, unityRect.yMin);
        }
    }

    public Vector2 bottomLeft
    {
        get
        {
            return new Vector2(unityRect.xMin, unityRect.yMax);
        }
    }

    public Vector2 bottomRight
    {
        get
        {
            return new Vector2(unityRect.xMax, unityRect.yMax);
        }
    }

    /// <summary>
    /// Puts the rect's middle on the point by moving its origin back by half the size; width and
    /// height stay.
    /// </summary>
    public void CenterOn(float x, float y)
    {
        unityRect.x = x - (unityRect.width * 0.5f);
        unityRect.y = y - (unityRect.height * 0.5f);
    }

    public void CenterOn(Vector2 pos)
    {
        unityRect.x = pos.x - (unityRect.width * 0.5f);
        unityRect.y = pos.y - (unityRect.height * 0.5f);
    }

    public void SetPosition(Vector2 pos)
    {
        unityRect.x = pos.x;
        unityRect.y = pos.y;
    }

    public void SetPosition(float x, float y)
    {
        unityRect.x = x;
        unityRect.y = y;
    }

    public void SetSize(float width, float height)
    {
        // Keeps the xMin/yMin corner fixed and grows or shrinks toward xMax/yMax.
        unityRect.Set(unityRect.xMin, unityRect.yMin, width, height);
    }

    public void SetSize(Vector2 size)
    {
        unityRect.Set(unityRect.xMin, unityRect.yMin, size.x, size.y);
    }

    public void ScaleFromCenter(float scale)
    {
        // Scale alone keeps the top-left corner, so recentering afterwards makes the rect grow
        // evenly. Example: (0,0,10,10) scaled by 2 becomes (0,0,20,20), then centers on (5,5) as
        // (-5,-5,20,20).
        Vector2 oldCenter = unityRect.center;
        Scale(scale);
        CenterOn(oldCenter);
    }

    public void ScaleFromCenter(Vector2 scale)
    {
        Vector2 oldCenter = unityRect.center;
        Scale(scale);
        CenterOn(oldCenter);
    }

    public void Scale(float scale)
    {
        unityRect.Set(unityRect.xMin, unityRect.yMin, unityRect.width * scale, unityRect.height * scale);
    }

    public void Scale(Vector2 scale)
    {
        unityRect.Set(unityRect.xMin, unityRect.yMin, unityRect.width * scale.x, unityRect.height * scale.y);
    }

    public bool Intersects(FFRect rect)
    {
        return Intersects(rect.unityRect);
    }

    /// <summary>
    /// True when the two rects share some area: each starts before the other ends, on both axes.
    /// </summary>
    public bool Intersects(Rect rect)
    {
        // Strict comparisons mean rects that only touch count as apart: x ranges 0..10 and 10..20
        // do not intersect.
        return unityRect.xMin < rect.xMax && rect.xMin < unityRect.xMax &&
            unityRect.yMin < rect.yMax && rect.yMin < unityRect.yMax;
    }
}
