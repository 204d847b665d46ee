/*
 * Runs a daily bonus mini game. Crates are shuffled and hidden, then dropped in one by one, and a
 * tap is accepted once the last one has landed. Picking a crate draws one prize per crate. The
 * picked crate's prize is shown first, and 0.5 s later the other crates react. Each reveal takes a
 * random prize from the remaining list and removes it, and the last one starts the streak
 * multiplier. Prizes are shown on the NGUI daily popup, or on a Flash panel if SetScaleformObject
 * was called before the reveals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyPrizeCrateGame : BaseObject {

	/// <summary>
	/// Viewport y shift added to the position sent to the Flash panel.
	/// </summary>
	private const float UI_OFFSET = -0.05f;
	
	public DailyPrizeCrate[] crates;
	public Camera cam;
	public AnimationCurve crateSlide;
	public Texture logoSticker;
	public FadingMaterial[] materials;
	
	/// <summary>
	/// Prize strings are "type|amount". They pair by index with the thresholds below.
	/// </summary>
	private string[] m_prizeStrings = {"Gold|100", "Gold|80", "Gold|60", "Gold|40", "Gold|20"};
	/// <summary>
	/// Running totals out of 100. They give chances of 10, 15, 25, 25 and 25 percent for the five
	/// prizes.
	/// </summary>
	private int[] m_cumulativeProbabilities = {10, 25, 50, 75, 100};
	/// <summary>
	/// Gold of the chosen crate. It is set during its reveal and multiplied after the last reveal.
	/// </summary>
	private int m_PrizeBaseValue;
	
	/// <summary>
	/// The crate the player tapped. It is static, so OnDestroy clears it.
	/// </summary>
	public static DailyPrizeCrate selectedCrate;
	
	public static DailyPrizeCrateGame instance { get; private set; }
	
	/// <summary>
	/// Crates are raised by this much in CustomStart and lowered by the same amount in _DropCrates,
	/// so they are out of view until dropped.
	/// </summary>
	private Vector3 m_HideOffset = Vector3.up * 100f;
	private bool m_EnableCrateTap = false;
	/// <summary>
	/// Prizes not yet revealed. Each reveal removes one, and an empty list starts the multiplier.
	/// </summary>
	private List<string> m_SelectedPrizes = new List<string>();
	/// <summary>
	/// The Flash prize panel when the game was started from the Flash menus; it then shows the
	/// prizes instead of the NGUI daily popup.
	/// </summary>
	private Scaleform.GFx.Value m_ScaleformObject;
	
	/// <summary>
	/// Call before the reveals start, since a non-null object sends every reveal to the Flash
	/// panel.
	/// </summary>
	public void SetScaleformObject(Scaleform.GFx.Value scaleformObject)
	{
		m_ScaleformObject = scaleformObject;
	}
	
	/// <summary>
	/// Keeps one live instance. A later copy destroys its own GameObject and skips
	/// base.CustomAwake.
	/// </summary>
	protected override void CustomAwake()
	{
		if (instance == null)
		{
			instance = this;
			base.CustomAwake();
		}
		else if (this != instance) 
		{
			Destroy(gameObject);
		}
	}
	
	protected override void CustomStart()
	{
		base.CustomStart();
		
		ForceMaterialReset();
		
		// Shuffle by drawing without replacement. Each slot takes a random entry from the
		// shrinking copy, so every crate appears exactly once.
		List<DailyPrizeCrate> availableCrates = new List<DailyPrizeCrate>(crates);
		for (int i = 0; i < crates.Length; ++i)
		{
			// Range with int bounds excludes the upper value, so the index is always valid.
			int lCrate = UnityEngine.Random.Range(0, availableCrates.Count);
			crates[i] = availableCrates[lCrate];
			availableCrates.RemoveAt(lCrate);
			
			// Offset the crates so they don't show
				crates[i].transform.position += m_HideOffset;
		}
		
		// Dropping is spread over frames, so taps stay off until the coroutine ends.
		StartCoroutine(_DropCrates());
	}
	
	protected override void CustomUpdate()
	{
		base.CustomUpdate();
		
		// Only touches that end this frame count, so a drag or hold selects nothing.
		if (m_EnableCrateTap)
		{	
			for (int i = 0; i < Input.touchCount; ++i)
			{
				if (Input.touches[i].phase == TouchPhase.Ended) 
				{
					CheckForTap(Input.touches[i].position);
	        	}
	        }
		}
	}
	
	private void CheckForTap (Vector3 pos) {
		// RaycastAll returns every collider along the ray, not only the nearest. Each crate found
		// is made selected and told to react.
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);   
		RaycastHit[] hits;
		hits = Physics.RaycastAll(ray);
		for (var i = 0; i < hits.Length; i++) {
			var hit = hits[i];
			DailyPrizeCrate crate = hit.transform.GetComponent<DailyPrizeCrate>();
			if (crate != null)
			{		
				selectedCrate = crate;
				selectedCrate.ReactToTouch();
				
				// Prevent further clicking
				m_EnableCrateTap = false;
			}
		}
	}
	
	/// <summary>
	/// Opens every crate except the selected one after the delay, so the player's pick is seen
	/// first.
	/// </summary>
	private IEnumerator _DelayedCrateOpen(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		for (int i = 0; i < crates.Length; ++i)
		{
			if (crates[i] != selectedCrate)
			{
				crates[i].ReactToTouch();
			}
		}
	}
	
	private IEnumerator _DropCrates()
	{
		// Restores full alpha and the sticker texture before the crates come into view.
		ForceMaterialReset();
		
		for (int i = 0; i < crates.Length; ++i)
		{
			crates[i].Drop();
		
			// Un-offset the crates so they appear
			crates[i].transform.position -= m_HideOffset;
			
			// A random 0.05 to 0.1 s gap between crates staggers the landings.
			yield return new WaitForSeconds(Random.Range(0.05f, 0.1f));
		}
		
		// Taps are only read from here on, so no crate can be picked mid-drop.
		m_EnableCrateTap = true;
	}
	
	
	/// <summary>
	/// Draws one prize per crate, then reveals the selected crate. For example, a roll of 30 fails
	/// the 10 and 25 thresholds and passes 50, so "Gold|60" is added.
	/// </summary>
	public void TriggerPrizeSelection()
	{
		// A new list each call, so prizes from an earlier round are dropped.
		m_SelectedPrizes = new List<string>();
		for (int i = 0; i < crates.Length; ++i)
		{
			float lRand = Random.value * 100f;
			bool lHasFoundPrize = false;
			
			// The flag stops the search at the first threshold above the roll.
			for (int j = 0; j < m_cumulativeProbabilities.Length && !lHasFoundPrize; ++j)
			{
				if (lRand < m_cumulativeProbabilities[j])
				{
					string lPrize = m_prizeStrings[j];
					lHasFoundPrize = true;
					m_SelectedPrizes.Add(lPrize);
					DebugLog ("Prize Selected: " + lPrize);
				}
			}
		}
		
		
		// Reveal the prize for the selected crate
		for (int i = 0; i < crates.Length; ++i)
		{
			if (crates[i] == selectedCrate)
			{
				TriggerPrizeUIForCrate(i);
			}
		}	
		
		// The other crates open 0.5 s after the chosen one is revealed.
		StartCoroutine(_DelayedCrateOpen(0.5f));
	}
		
	
	/// <summary>
	/// Public entry that maps a crate to its index. A crate not in the array does nothing.
	/// </summary>
	public void TriggerPrizeUIForCrate (DailyPrizeCrate crate)
	{
		for (int i = 0; i < crates.Length; ++i)
		{
			if (crates[i] == crate)
			{
				TriggerPrizeUIForCrate(i);
			}
		}		
	}

	/// <summary>
	/// Reveals one crate. The prize shown is random from those left, not bound to the crate.
	/// </summary>
	private void TriggerPrizeUIForCrate (int crateIndex)
	{
		if (m_ScaleformObject != null)
		{
			TriggerPrizeOnScaleform(crateIndex);
			return;
		}
		
		// Check for a prize
		int lId = UnityEngine.Random.Range(0, m_SelectedPrizes.Count);
		Vector2 lPosition = cam.WorldToViewportPoint(crates[crateIndex].transform.position);
		
		GameObject lPrizeText = null;
		
		// The parent's name picks one of the popup's three prize cards. Any other name leaves
		// lPrizeText null.
		switch (crates[crateIndex].transform.parent.name)
		{
			case "DailyPrizeCrate1":
				lPrizeText = SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.Prizes[0];
				break;
			
			case "DailyPrizeCrate2":
				lPrizeText = SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.Prizes[1];
				break;
			
			case "DailyPrizeCrate3":
				lPrizeText = SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.Prizes[2];
				break;
			
			default:
				break;
		}
		
		// Localise the string
		string xx = m_SelectedPrizes[lId].Remove(0, m_SelectedPrizes[lId].IndexOf("|")+1);
		string lTxt = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Gold).Replace("{0}", xx);
		
		// The chosen crate's card shows at full scale, higher up, with the "Chosen" marker. The
		// others show at 0.8 scale, lower, without it.
		if(selectedCrate == crates[crateIndex])
		{
			// Animate + Crate Msg
			lPrizeText.SetActive(true);
			lPrizeText.GetComponent<TweenScale>().from = new Vector3(1,1,1);
			lPrizeText.GetComponent<TweenScale>().ResetToBeginning();
			lPrizeText.GetComponent<TweenScale>().PlayForward();
			lPrizeText.transform.localPosition = new Vector3(lPrizeText.transform.localPosition.x, 13, 0);
			lPrizeText.transform.localScale = new Vector3(1,1,1);
			lPrizeText.transform.FindChild("Chosen").gameObject.SetActive(true);
			lPrizeText.transform.FindChild("Card").FindChild("PrizeText").GetComponent<UILabel>().text = lTxt;
		}
		else
		{
			// Animate + Crate Msg
			lPrizeText.SetActive(true);
			lPrizeText.GetComponent<TweenScale>().from = new Vector3(0.8f,0.8f,1);
			lPrizeText.GetComponent<TweenScale>().ResetToBeginning();
			lPrizeText.GetComponent<TweenScale>().PlayForward();
			lPrizeText.transform.localPosition = new Vector3(lPrizeText.transform.localPosition.x, 5, 0);
			lPrizeText.transform.localScale = new Vector3(0.8f,0.8f,1);
			lPrizeText.transform.FindChild("Chosen").gameObject.SetActive(false);
			lPrizeText.transform.FindChild("Card").FindChild("PrizeText").GetComponent<UILabel>().text = lTxt;
		}
		
		
		string[] xxSplit = m_SelectedPrizes[lId].Split('|');
		
		// Only the chosen crate's gold is announced, rained and kept as the base for the
		// multiplier.
		if(selectedCrate == crates[crateIndex])
		{
			if (xxSplit[0].Equals("Gold"))
			{
				int prize = int.Parse(xxSplit[1]);
				SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.SetDescription(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.YouWonXGold).Replace("{0}", prize.ToString()));
				SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.MakeItRain();
				m_PrizeBaseValue = prize;
				DebugLog("WON GOLD");
			}
		}
		
		m_SelectedPrizes.RemoveAt(lId);
		
		// Moves the crate's parent along crateSlide as the prize appears.
		StartCoroutine(SlideCrate(crateIndex));
		
		// After the last crate is revealed, the kept gold is multiplied.
		if (m_SelectedPrizes.Count == 0 && m_PrizeBaseValue != -1)
		{
			StartCoroutine(ApplyMultiplier(m_PrizeBaseValue));
		}
	}
	
	/// <summary>
	/// Flash version of the reveal: the panel gets "x|y|gold|YES/NO" (viewport position from the
	/// top, raised by UI_OFFSET, and whether this is the chosen crate). The chosen crate's gold
	/// is the base the streak multiplies once every prize is out.
	/// </summary>
	private void TriggerPrizeOnScaleform(int crateIndex)
	{
		int lId = UnityEngine.Random.Range(0, m_SelectedPrizes.Count);
		Vector2 lPosition = cam.WorldToViewportPoint(crates[crateIndex].transform.position);
		string[] lPrize = m_SelectedPrizes[lId].Split('|');
		bool lChosen = selectedCrate == crates[crateIndex];
		
		// Viewport y is flipped to count from the top. For example, (0.5, 0.3) holding "Gold|80"
		// on the chosen crate sends "0.5|0.65|80|YES".
		m_ScaleformObject.Invoke("ShowPrize", lPosition.x + "|" + (1f - lPosition.y + UI_OFFSET) + "|" + lPrize[1] + "|" + (lChosen ? "YES" : "NO"));
		
		if (lChosen && lPrize[0].Equals("Gold"))
		{
			m_PrizeBaseValue = int.Parse(lPrize[1]);
		}
		
		m_SelectedPrizes.RemoveAt(lId);
		
		StartCoroutine(SlideCrate(crateIndex));
		
		if (m_SelectedPrizes.Count == 0 && m_PrizeBaseValue != -1)
		{
			StartCoroutine(ApplyScaleformMultiplier(m_PrizeBaseValue));
		}
	}
	
	/// <summary>
	/// Flash version of the multiplier: the gold times the saved day streak (1 to 7) is credited
	/// and the panel is told the total.
	/// </summary>
	private IEnumerator ApplyScaleformMultiplier(int baseValue)
	{
		// The streak is clamped to 1 to 7. For example, 10 saved days counts as 7 and 0 counts as
		// 1, so 40 gold becomes 280.
		int lStreak = Mathf.Clamp(Player.instance.data.GetInt("successive_days"), 1, 7);
		
		yield return new WaitForSeconds(0.5f);
		
		// The panel is shown the amount AwardSoftCurrency returns, not the raw product.
		int lAwarded = Tapsad.instance.AwardSoftCurrency(baseValue * lStreak, Player.instance.doubleGold);
		m_ScaleformObject.Invoke("ShowPrizeTotal", lAwarded + "|" + lStreak);
		
		if (ScaleformMovie.instance != null)
		{
			ScaleformMovie.instance.SendCurrency();
		}
	}
	
	/// <summary>
	/// Counts the popup's gold text up from the base to base times streak, then pays out. For
	/// example, with base 60 and streak 3 the target is 180, delta 120, step floor(min(24, 10)) =
	/// 10, so 12 ticks of 0.075 s.
	/// </summary>
	private System.Collections.IEnumerator ApplyMultiplier(int baseValue)
	{
		// SetMultiplier keeps this between 1 and 7, so the disc index lStreak - 1 is 0 to 6.
		int lStreak = SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.RewardMultiplier;
		
		int targetValue = baseValue * lStreak;
		
		SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.MultiplierDiscs[lStreak - 1].GetComponent<TweenScale>().enabled = true;
		
		
		int delta = targetValue - baseValue;
		int increment = Mathf.FloorToInt(Mathf.Min(delta / 5.0f, delta / 12.0f));
		
		// A streak of 1 gives no extra gold, so the rain is only replayed for a real multiplier.
		if (lStreak > 1)
		{
			SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.MakeItRain();
		}
		
		bool rainStep = true;
		while (baseValue < targetValue)
		{
			// Min keeps the last step from passing the target.
			baseValue = Mathf.Min(targetValue, baseValue + increment);
			SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.SetDescription(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.YouWonXGold).Replace("{0}", baseValue.ToString()));
			
			if(rainStep)
			{
				rainStep = false;
			}
			else
			{
				rainStep = true;
			}
			
			yield return new WaitForSeconds(0.075f);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("UISounds", "GetCoins", null);

		// Coins are added only after the count has finished and the 0.5 s pause.
		SingletonMonoBehaviour<PlayerDataController>.Instance.AddCoins(targetValue);
		
		// Today's date is saved as the last reward day, and the streak is saved to the cloud.
		SingletonMonoBehaviour<User>.Instance.SetDate(System.DateTime.Today, ref SingletonMonoBehaviour<User>.Instance.m_LastReward, "LastRewardString");
		
		SingletonMonoBehaviour<User>.Instance.SetSettingCloud("RewardMultiplier", SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.RewardMultiplier);
		
		SingletonMonoBehaviour<UI>.Instance.DailyPopup.m_PlayerHasChosen = true;
		
		// The disc pulse set to loop in SetMultiplier now ends after one more play.
		SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.MultiplierDiscs[lStreak - 1].GetComponent<TweenScale>().style = UITweener.Style.Once;
		
		SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.ContinueButton.SetActive(true);
		
	}
		
	
	/// <summary>
	/// Drives the parent's y from crateSlide over one second of frame time. x and z are kept.
	/// </summary>
	private IEnumerator SlideCrate(int crateIndex)
	{
		float t = 0f;
		const float duration = 1f;
		
		while (t < duration)
		{
			t += Time.deltaTime; // Purely graphical, so no fixed time step is needed here
			
			Vector3 tmpPos = crates[crateIndex].transform.parent.position;
			tmpPos.y = crateSlide.Evaluate(t/duration);
			crates[crateIndex].transform.parent.position = tmpPos;
			
			yield return null;
		}
	}
	
	public void Kill()
	{
		Destroy(gameObject);
	}
	
	/// <summary>
	/// The static fields would otherwise keep pointing at a destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		DebugLogWarning("DESTROYING INSTANCE OF DAILY PRIZE CRATE GAME");
		selectedCrate = null;
		if (instance == this)
			instance = null;
	}
	
	private void ForceMaterialReset()
	{
		for (int i = 0; i < materials.Length; ++i)
		{
			materials[i].alpha = 1f;
			
			// Materials whose name contains "sticker" in any case get the logo texture.
			if (materials[i].material.name.ToLower().Contains("sticker"))
			{
				materials[i].material.mainTexture = logoSticker;
			}
		}
	}
	
	
#region Debugging
	public static void DebugLog(string lMessage)
	{
	}
	
	public static void DebugLogWarning(string lMessage)
	{
	}
	
	public static void DebugLogError(string lMessage)
	{
	}
#endregion
}
