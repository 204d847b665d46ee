using UnityEngine;

/// <summary>
/// A specialisation of the crawling food.  Worms do a weird wiggle and add
/// a spinning up and over instead of just sliding backwards.  They also look
/// prettier than regular crawling food
/// </summary>
public class WormFood : CrawlingFood
{
	#region Unity Functions
	
	/// <summary>
	/// Called once per frame to control Worm rotation.
	/// </summary>
	protected override void CustomUpdate()
	{
		base.CustomUpdate();
		
		//Control any rotations here
		if (!isAlive &&
		    _rotTimer < _rotDuration)
		{
			_rotTimer += Time.deltaTime;
			float lProg = _rotTimer / _rotDuration;
			
			transform.localEulerAngles = Vector3.Lerp(_rotOnDeath, _deathRot, lProg);
			
			// Snaps to the exact end angle, since the last frame can step past the interpolation
			// end.
			if (lProg >= 1f)
			{
				transform.localEulerAngles = _deathRot;
			}
		}
	}
	
	/// <summary>
    /// Monobehaviour call to reset any frame based transforms for the caterpillar only.
    /// </summary>
    protected override void CustomLateUpdate()
    {
		base.CustomLateUpdate();
		
		//Special case for the caterpillar variant: turn it around on the Y axis while moving.
		if (_moving &&
		    caterpillarAlternative)
		{
			// Applied in LateUpdate so the flip sits on top of whatever the animation set that
			// frame.
			transform.localEulerAngles += Vector3.up * 180f;
		}
	}
	
	#endregion
	
	#region Utility Functions

	/// <summary>
	/// Called when the worm is captured by the player.
	/// </summary>
	protected override void OnCapture()
	{
		base.OnCapture();

		m_InitRotation = transform.rotation;
		m_InitPosition = transform.position;
		
		//The death rotations
		_rotOnDeath = transform.localEulerAngles;
		// The death pose is the capture pose rolled 90 degrees about the local Z axis.
		_deathRot = _rotOnDeath + Vector3.forward * 90f;
		
		// Resetting the timer restarts the roll that CustomUpdate plays once the worm is no longer
		// alive.
		_rotTimer = 0f;
	}
	#endregion

	#region Member Variables
	
	public bool caterpillarAlternative = false;
	
	private Vector3 _deathRot;
	private Vector3 _rotOnDeath;
	private float _rotTimer;
	private float _rotDuration = 0.5f;
	
	#endregion
}
