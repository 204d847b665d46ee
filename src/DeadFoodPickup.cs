/*
 * Leftover food debris that the player taps to clean up. On awake it spawns a FoodDust particle
 * system under the MainGame object and shrinks itself for life stages 1 and 2. On start it plays
 * the dust and swaps in species-specific premium materials where they exist. Collecting removes it
 * from the spider's debris list, emits a gold pickup, adds one coin, advances the clearing goals
 * and destroys it.
 */
using UnityEngine;

public class DeadFoodPickup : TouchableObject {
	
	public string id;
	
	private ParticleSystem _particles;
	
	#region Startup
	
	protected override void CustomAwake() {
		base.CustomAwake();		
		
		_particles = Instantiate(Resources.Load("FoodDust", typeof(ParticleSystem))) as ParticleSystem;
		_particles.transform.parent = GameObject.FindWithTag("MainGame").transform;
		if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData != null) {
			// size the dust to the spider, and scale myself so its more visible
			switch (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage) {
			case 1:
				// Stage 1 scales to 0.7 and stage 2 to 0.85; every other stage keeps full size.
				transform.localScale *= 0.7f;
				break;
			case 2:
				transform.localScale *= 0.85f;
				break;
			default:
				
				break;
			}
		}
	}
	
	protected override void CustomStart() {
		base.CustomStart();
		_PlayParticles();
		
		if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData != null) {
			string spiderCode = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species;
			MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
			SkinnedMeshRenderer[] sMeshs = GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (MeshRenderer rend in renderers) {
				rend.sharedMaterials = _ReplaceMats(rend.sharedMaterials, spiderCode);
			}
			foreach (SkinnedMeshRenderer rend in sMeshs) {
				rend.sharedMaterials = _ReplaceMats(rend.sharedMaterials, spiderCode);
			}
		}
	}
	
	// we get materials for regular food by default. this function overrides that.
	private Material[] _ReplaceMats(Material[] original, string spider) {
		// For each slot, loads Food2/PremiumMaterials/<species>/<material name> and keeps the
		// original where none is found. A species with no folder leaves every material unchanged.
		Material[] replacements = new Material[original.Length];
		for (int i = 0; i < original.Length; i++) {
			Material mat = Resources.Load("Food2/PremiumMaterials/"+spider+"/"+original[i].name, typeof(Material)) as Material;
			if (mat != null) {
				replacements[i] = mat;
			}
			else {
				replacements[i] = original[i];
			}
		}
		return replacements;
	}
	
	#endregion
	
	public override void ReactToTouch(RaycastHit touch, Ray sourceRay) 
	{
		// During the tutorial, a tap collects only when the current tutorial step lists cleanFood,
		// and then it also hides the tutorial. Other taps are ignored until the tutorial is
		// complete.
		if(!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") 
			&& SingletonMonoBehaviour<TutorialUI>.Instance.GetButtonTags().Contains("cleanFood") ) 
		{
			SingletonMonoBehaviour<UI>.Instance.TutorialPopup.ResetRightHand();
			SingletonMonoBehaviour<UI>.Instance.TutorialPopup.HideTutorial();
			base.ReactToTouch(touch, sourceRay);
			Collect();
		} 
		else if(SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete")) 
		{
			base.ReactToTouch(touch, sourceRay);
			Collect();
		}
	}
	
	#region Pickup stuff
	public void Collect() 
	{
		Debug.Log("Picking up food debris.");
		_PlayParticles();
		
		if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData != null) {
			SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.RemoveFoodDebris(this);
		}
		
		// eject a coin
		if (PickupEmitter.instance != null) {
			PickupEmitter.instance.EmitSingle(transform.position + Vector3.up * 0.1f, Pickup.PickupType.Gold);
			SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("UISounds", "GetCoins");
		}
		
		SingletonMonoBehaviour<PlayerDataController>.Instance.AddCoins(1);
		
		if (GoalSystem.instance != null) {
			GoalSystem.instance.ModifyObjectiveValue("CLEAR_FOOD", 1);
			// The goal name drops "Dead" from the object name; for example, DeadCricket becomes
			// CLEAR_Cricket.
			GoalSystem.instance.ModifyObjectiveValue("CLEAR_"+this.name.Replace("Dead", string.Empty), 1);
			Debug.Log("debris name is " + this.name.Replace("Dead", string.Empty));
		}
		Destroy(this.gameObject);
		// The particles outlive the debris by 1.5 seconds so the collect dust can finish playing.
		Destroy(_particles, 1.5f);
	}
	
	private void _PlayParticles() {
		if (_particles != null) {
			// The dust lives under MainGame, so it is moved to the debris before each play.
			_particles.transform.position = transform.position;
			_particles.Simulate(0.01f);
			_particles.Play();
		}
	}
	
	#endregion
}
