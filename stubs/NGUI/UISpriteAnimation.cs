// Stand-in for NGUI: UISpriteAnimation, which steps the UISprite on its object through the frames of an atlas. There
// is no atlas data, so there are no frames to show: it only keeps whether it plays and the frame it is at.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    [SerializeField] private bool mActive = true;
    [SerializeField] private int mIndex;

    public void Play()
    {
        mActive = true;
    }

    /// <summary>Goes back to the first frame and plays from there.</summary>
    public void ResetToBeginning()
    {
        mActive = true;
        mIndex = 0;
    }
}
