using UnityEngine;

/// <summary>
/// Steps the UISprite on this object through a list of sprite names, forwards or in reverse. It
/// can also be paused and stepped by hand: set frameIndex, then call UpdateSprite.
/// </summary>
[RequireComponent(typeof(UISprite))]
public class RSPSpriteAnimation : MonoBehaviour
{
	[SerializeField] private string[] m_SpriteNames = null;
	[SerializeField] private int m_FramesPerSecond = 30;
	[SerializeField] private bool m_Loop = true;

	/// <summary>
	/// Index into the sprite names of the frame shown; UpdateSprite ignores an index out of range.
	/// </summary>
	public int frameIndex;

	private UISprite m_Sprite;
	private bool m_IsPlaying;
	private float m_Delta;

	public int frames
	{
		get { return m_SpriteNames != null ? m_SpriteNames.Length : 0; }
	}

	/// <summary>
	/// When true, playing steps the frames backwards.
	/// </summary>
	public bool Reverse { get; set; }

	private void Awake()
	{
		m_Sprite = GetComponent<UISprite>();
	}

	private void Update()
	{
		if (!m_IsPlaying || frames == 0 || m_FramesPerSecond <= 0)
		{
			return;
		}

		m_Delta += Time.deltaTime;
		float lRate = 1f / m_FramesPerSecond;

		while (m_IsPlaying && m_Delta >= lRate)
		{
			m_Delta -= lRate;
			Step();
		}
	}

	public void Play()
	{
		m_IsPlaying = true;
		m_Delta = 0f;
	}

	public void Pause()
	{
		m_IsPlaying = false;
	}

	public void UpdateSprite()
	{
		if (frameIndex < 0 || frameIndex >= frames)
		{
			return;
		}

		if (m_Sprite == null)
		{
			m_Sprite = GetComponent<UISprite>();
		}
		m_Sprite.spriteName = m_SpriteNames[frameIndex];
	}

	/// <summary>
	/// Moves one frame in the playing direction; without looping it stops on the last frame reached.
	/// </summary>
	private void Step()
	{
		int lNext = Reverse ? frameIndex - 1 : frameIndex + 1;

		if (lNext >= frames)
		{
			lNext = m_Loop ? 0 : frames - 1;
			m_IsPlaying = m_Loop;
		}
		else if (lNext < 0)
		{
			lNext = m_Loop ? frames - 1 : 0;
			m_IsPlaying = m_Loop;
		}

		frameIndex = lNext;
		UpdateSprite();
	}
}
