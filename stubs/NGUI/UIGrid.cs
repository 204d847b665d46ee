// Stand-in for NGUI: UIGrid, which lays its active children out in cells of cellWidth x cellHeight, in rows
// (Horizontal) or columns (Vertical) of up to maxPerLine cells (0: all in one line), then calls onReposition.
// Setting repositionNow lays it out on its next Update.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public delegate void OnReposition();

    public enum Sorting
    {
        None,
        Alphabetic,
    }

    private enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;
    public Sorting sorting = Sorting.None;
    [SerializeField] private Arrangement mArrangement = Arrangement.Horizontal;

    public OnReposition onReposition;

    private bool mReposition;

    public bool repositionNow
    {
        get { return mReposition; }
        set { mReposition = value; }
    }

    private void Update()
    {
        if (mReposition)
        {
            mReposition = false;
            Reposition();
        }
    }

    /// <summary>The children the grid lays out (the active ones), in the order it lays them out.</summary>
    public List<Transform> GetChildList()
    {
        List<Transform> children = Layout.ActiveChildren(transform);
        if (sorting == Sorting.Alphabetic) children = children.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
        return children;
    }

    /// <summary>Lays the active children out now, first cell at the grid's origin, then calls onReposition.</summary>
    public void Reposition()
    {
        List<Transform> children = GetChildList();

        for (int i = 0; i < children.Count; i++)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i;
            int across = maxPerLine > 0 ? i / maxPerLine : 0;
            int column = mArrangement == Arrangement.Horizontal ? along : across;
            int row = mArrangement == Arrangement.Horizontal ? across : along;
            Vector3 pos = children[i].localPosition;
            children[i].localPosition = new Vector3(cellWidth * column, 0f - cellHeight * row, pos.z);
        }

        if (onReposition != null) onReposition();
    }
}

/// <summary>What UIGrid and UITable share: the children they lay out.</summary>
internal static class Layout
{
    /// <summary>The active children, in their order under the parent.</summary>
    public static List<Transform> ActiveChildren(Transform parent)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.gameObject.activeSelf) list.Add(child);
        }
        return list;
    }
}
