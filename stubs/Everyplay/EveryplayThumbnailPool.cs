// Stand-in for Everyplay: EveryplayThumbnailPool, the component that holds the thumbnails taken while recording.
// Each thumbnail Everyplay takes is a blank texture (nothing is recorded) with the screen's aspect; the pool keeps
// the latest few, oldest replaced first.
using System.Collections.Generic;
using UnityEngine;

public class EveryplayThumbnailPool : MonoBehaviour
{
    private const int ThumbnailCount = 4;
    private const int ThumbnailWidth = 128;

    private readonly List<Texture2D> m_Thumbnails = new List<Texture2D>();
    private int m_Next;

    public Texture2D[] thumbnailTextures
    {
        get { return m_Thumbnails.ToArray(); }
    }

    internal void AddThumbnail()
    {
        int height = Screen.width > 0 ? Mathf.Max(1, ThumbnailWidth * Screen.height / Screen.width) : ThumbnailWidth;
        Texture2D thumbnail = new Texture2D(ThumbnailWidth, height);
        thumbnail.name = "EveryplayThumbnail" + m_Next;
        if (m_Thumbnails.Count < ThumbnailCount)
        {
            m_Thumbnails.Add(thumbnail);
        }
        else
        {
            m_Thumbnails[m_Next % ThumbnailCount] = thumbnail;
        }
        m_Next++;
    }
}
