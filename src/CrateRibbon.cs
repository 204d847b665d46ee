/*
 * Shows the ribbon on the delivery crate and plays its animations. On awake it makes sure an
 * Animation component exists and registers the drop, idle and swell clips. If the bundle forces
 * the ribbon, it uses the broken texture and stays active; otherwise it uses the full texture and
 * deactivates itself. Drop, Idle and Swell do nothing while the object is inactive.
 */
using UnityEngine;
using FuzzNet;

public class CrateRibbon : BaseObject {
	public Material glowFinMaterial;
	public Texture2D fullTexture;
	public Texture2D brokenTexture;
	public AnimationClip dropAnim;
	public AnimationClip idleAnim;
	public AnimationClip swellAnim;
	public bool editorForceOn = false;

	private Animation _anim;

	protected override void CustomAwake() {
		base.CustomAwake();

		Animation animation = GetComponent<Animation>();
		if (animation != null) {
			_anim = animation;
		} else {
			_anim = gameObject.AddComponent<Animation>();
		}
		
		_anim.AddClip(dropAnim, dropAnim.name);
		_anim.AddClip(idleAnim, idleAnim.name);
		_anim.AddClip(swellAnim, swellAnim.name);
		
		if (SingletonMonoBehaviour<GameController>.Instance.m_Bundle != null && SingletonMonoBehaviour<GameController>.Instance.m_Bundle.m_ForceUseRibbon) {
			// This changes the texture on the material itself, so every renderer sharing that
			// material also changes.
			glowFinMaterial.mainTexture = brokenTexture;
			gameObject.SetActive(true);
		} else {
			glowFinMaterial.mainTexture = fullTexture;
			gameObject.SetActive(false);
		}
	}
	
	public void Kill() {
		gameObject.SetActive(false);
	}
	
	public void Drop() {
		if (_anim != null && gameObject.activeInHierarchy) {
			_anim.wrapMode = WrapMode.Once;
			_anim.Play(dropAnim.name);
		}
	}
	
	public void Idle(float blendTime) {
		if (_anim != null && gameObject.activeInHierarchy) {
			if (blendTime > 0.0f) {
				_anim.CrossFade(idleAnim.name, blendTime);
			} else {
				_anim.Play(idleAnim.name);
			}
			// The wrap mode is set after the clip starts, and only on this path.
			_anim.wrapMode = WrapMode.Loop;
		}
	}
	
	public void Stop() {
		_anim.Stop();
	}
	
	public void Swell() {
		if (_anim != null && gameObject.activeInHierarchy) {
			_anim.CrossFade(swellAnim.name);
			_anim.wrapMode = WrapMode.Once;
		}
	}
}
