/*
 * Wraps a ribbon's Animation with drop, idle loop and swell clips. Awake gets or adds the
 * component, registers the three clips under their own names and sets the glow fin to the broken
 * texture. Drop, Idle and Swell do nothing while the object is inactive in the hierarchy.
 */
using UnityEngine;

public class DailyPrizeRibbon : BaseObject {
	
	// Materials
	public Material glowFinMaterial;
	
	// Textures
	public Texture2D fullTexture;
	public Texture2D brokenTexture;
	
	// Animations
	public AnimationClip dropAnim;
	public AnimationClip idleAnim;
	public AnimationClip swellAnim;
	
	public bool editorForceOn = false;

	private Animation _anim;
	
	protected override void CustomAwake() 
	{
		base.CustomAwake();
		
		Animation lAnim = GetComponent<Animation>();
		
		if (lAnim != null)
		{
			_anim = lAnim;
		}
		else
		{
			_anim = gameObject.AddComponent<Animation>() as Animation;
		}
		
		// The clips are played later by name, so each is registered under its asset name.
		_anim.AddClip(dropAnim, dropAnim.name);
		_anim.AddClip(idleAnim, idleAnim.name);
		_anim.AddClip(swellAnim, swellAnim.name);
		
		glowFinMaterial.mainTexture = brokenTexture;
		
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Only deactivates. The object and its Animation stay for reuse.
	/// </summary>
	public void Kill()
	{
		gameObject.SetActive(false);
	}
	
	public void Drop()
	{
		if (_anim != null && gameObject.activeInHierarchy) 
		{
			_anim.wrapMode = WrapMode.Once;
			_anim.Play(dropAnim.name);
		}
	}
	
	/// <summary>
	/// A positive blend time crossfades into the idle clip; zero or less cuts to it. Either way it
	/// then loops.
	/// </summary>
	public void Idle(float blendTime)
	{
		if (_anim != null && gameObject.activeInHierarchy) 
		{
			if (blendTime > 0.0f)
			{
				_anim.CrossFade(idleAnim.name, blendTime);
			} 
			else
			{
				_anim.Play(idleAnim.name);
			}
			
			_anim.wrapMode = WrapMode.Loop;
		}
	}
	
	public void Stop()
	{
		_anim.Stop();
	}
	
	public void Swell()
	{
		if (_anim != null && gameObject.activeInHierarchy) 
		{
			_anim.CrossFade(swellAnim.name);
			_anim.wrapMode = WrapMode.Once;
		}
	}
}
