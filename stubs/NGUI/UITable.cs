// Stand-in for NGUI: UITable, which lays its active children out in a table of up to `columns` columns (0: one row),
// each column as wide and each row as tall as its largest child (a child's size is its widget's size), then calls
// onReposition. Setting repositionNow lays it out on its next Update.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
    public delegate void OnReposition();

    [SerializeField] private int mColumns = 1;
    [SerializeField] private Vector2 mPadding = Vector2.zero;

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

    /// <summary>Lays the active children out now, the table's top-left corner at its origin, then calls
    /// onReposition.</summary>
    public void Reposition()
    {
        List<Transform> children = Layout.ActiveChildren(transform);
        int count = children.Count;
        int columns = mColumns > 0 ? Mathf.Min(mColumns, Mathf.Max(count, 1)) : Mathf.Max(count, 1);
        int rows = (count + columns - 1) / columns;
        float[] widths = new float[columns];
        float[] heights = new float[Mathf.Max(rows, 1)];
        Vector2[] sizes = new Vector2[count];

        for (int i = 0; i < count; i++)
        {
            UIWidget w = children[i].GetComponent<UIWidget>();
            Vector3 scale = children[i].localScale;
            sizes[i] = w == null ? Vector2.zero : new Vector2(w.width * Mathf.Abs(scale.x), w.height * Mathf.Abs(scale.y));
            widths[i % columns] = Mathf.Max(widths[i % columns], sizes[i].x);
            heights[i / columns] = Mathf.Max(heights[i / columns], sizes[i].y);
        }

        for (int i = 0; i < count; i++)
        {
            int column = i % columns, row = i / columns;
            float x = mPadding.x, y = mPadding.y;
            for (int c = 0; c < column; c++) x += widths[c] + 2f * mPadding.x;
            for (int r = 0; r < row; r++) y += heights[r] + 2f * mPadding.y;
            // A widget's position is its centre.
            Vector3 pos = children[i].localPosition;
            children[i].localPosition = new Vector3(x + 0.5f * sizes[i].x, 0f - (y + 0.5f * sizes[i].y), pos.z);
        }

        if (onReposition != null) onReposition();
    }
}
