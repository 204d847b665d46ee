using UnityEngine;
using System;
using Object = UnityEngine.Object;

/// <summary>
/// Screen cleaner wipes the visor clean with a simple animation.
/// 
/// We actually use the animation data to apply to our cleaning circle-wipe, which is procedurally drawn onto the
/// texture with a squishy ring, we're essentially physically drawing a circle.
/// </summary>
public class ScreenCleaner : BaseObject
{
	/// <summary>
	/// True from PlayWipeAnimation until Activate or Deactivate.
	/// </summary>
	public static bool isPlayingCleanAnim			{ get; private set; }
	public static ScreenCleaner instance			{ get; private set; }

	private const float STEP_SCALAR_CONTORL = 1.2f;
	private System.Collections.Generic.List<Vector3> _wipePositions;
	private int _wipeIdx = 0;
	private Vector3 _lerpingPos;
	private Animation _anim;
	private float _scaleForWipe = 9f;
	private float _normalScale = 0.05f;
	private float _scaleSpan = 2f;
	private float _cBrushScale;
	private bool _ignorePaint = false;
	private float _deltaMove;

	protected override void CustomAwake() 
	{
		base.CustomAwake();

		// The last instance to wake wins. OnDestroy clears it unconditionally.
		instance = this;
		_anim = GetComponent<Animation>();
	}

	protected override void CustomUpdate()
	{
		base.CustomUpdate();

		if( _anim != null && _anim.isPlaying )
		{
			Vector3 tPos = transform.localPosition;
			// Maps animated local x and z in -5..5 onto texture coordinates 1..0. For example x =
			// -5 gives 1.0, and 0 gives 0.5.
			tPos.x *= -0.1f;
			tPos.x += 0.5f;
			tPos.z *= -0.1f;
			tPos.z += 0.5f;
			DirtyGlass.Instance.m_Painter.PaintToTexture( tPos.x, tPos.z );
		}
	}

	private void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Activate outside wipe animation view, ready to be cleaned.
	/// </summary>
	public void Activate()
	{
		isPlayingCleanAnim = false; 
		gameObject.SetActive( true );
		_ResetLists();
		_ignorePaint = true;
	}
	/// <summary>
	/// Deactivate wipe animation view
	/// </summary>
	public void Deactivate()
	{
		isPlayingCleanAnim = false;
		gameObject.SetActive( false );
	}
	/// <summary>
	/// Resets all cleaning textures.
	/// From time to time we change spider models, we need to clear out the texture drawing information else other spiders have only partial cleaning.
	/// called by dirty glass at start-up and ends of games.
	/// </summary>
	public void ResetAllEffected()
	{
		DirtyGlass.Instance.m_Painter.ClearTexture( Color.black );
	}
	/// <summary>
	/// Plays the wipe animation.
	/// </summary>
	public void PlayWipeAnimation()
	{
		if(_anim != null )
		{
			// A four-times brush is used for the wipe. _OnAnimFinish restores the normal size.
			DirtyGlass.Instance.m_Painter.SetBrushSize( DirtyGlass.Instance.GetBrushSize() * 4f );
			isPlayingCleanAnim = true;
			_anim.Play();
			transform.position = Vector3.right*200f;		// Send us off camera, so we're hidden until we need to draw
		}
		else
		{
			// With no Animation component the wipe finishes at once.
			_OnAnimFinish();
		}
	}
	/// <summary>
	/// Initialise lists used by the cleaning code.
	/// This could be refactored a little to be more of a static class.
	/// </summary>
	private void _ResetLists()
	{
		if( _wipePositions == null )
		{
			_wipePositions = new System.Collections.Generic.List<Vector3>();
		}
		else
		{
			_wipePositions.Clear ();
		}
	}
	/// <summary>
	/// Wipe complete, called from outside of clean circle wipe animation, on comletion.
	/// </summary>
	private void _OnAnimFinish()
	{
		Debug.Log("Wipe complete.");
		// WipeCleanComplete runs before the mask is cleared and the brush restored.
		DirtyGlass.Instance.WipeCleanComplete();
		ResetAllEffected();
		Deactivate();
		DirtyGlass.Instance.m_Painter.SetBrushSize( DirtyGlass.Instance.GetBrushSize() );
	}
}
