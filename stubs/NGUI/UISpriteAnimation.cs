// Stand-in for NGUI: UISpriteAnimation, which steps the UISprite on its object through the atlas's sprites whose names
// start with its prefix, at its frame rate. There is no atlas data, so the scene says how many frames the atlas holds
// under the prefix (frameCount, named prefix + 0, 1, ...); without frames it only keeps whether it plays.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    [SerializeField] private bool mActive = true;
    [SerializeField] private int mIndex;
    [SerializeField] private string mPrefix = "";
    [SerializeField] private int mFPS = 30;
    [SerializeField] private bool mLoop = true;
    private float mDelta;

    public string namePrefix { get { return mPrefix; } set { mPrefix = value; } }

    /// <summary>Stand-in only: how many frames the atlas holds under the prefix.</summary>
    public int frameCount;

    public void Play()
    {
        mActive = true;
    }

    /// <summary>Goes back to the first frame and plays from there.</summary>
    public void ResetToBeginning()
    {
        mActive = true;
        mIndex = 0;
        mDelta = 0f;
        Show();
    }

    private void Update()
    {
        if (!mActive || frameCount <= 1 || mFPS <= 0) return;
        mDelta += Time.deltaTime;
        float rate = 1f / mFPS;
        while (mDelta >= rate && mActive)
        {
            mDelta -= rate;
            if (++mIndex >= frameCount)
            {
                mIndex = 0;
                mActive = mLoop;
            }
            Show();
        }
    }

    private void Show()
    {
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && frameCount > 0) sprite.spriteName = mPrefix + mIndex;
    }
}
