/*
 * Sets up the daily reward popup and keeps its streak multiplier. Init must run first: it hides
 * the prize cards and continue button, sets the multiplier and its discs, finds the description
 * label used by SetDescription, and puts the coin rain in front of that label with the coin
 * texture. DailyPrizeCrateGame reads Prizes, MultiplierDiscs and RewardMultiplier while revealing
 * and paying out.
 */
using UnityEngine;

public class DailyReward : MonoBehaviour {
	
	[SerializeField]
	private Texture2D m_CoinParticle;
	
	[SerializeField]
	private GameObject m_ContinueButton;
	
	[SerializeField]
	private GameObject[] m_Prizes;
	
	[SerializeField]
	private UISprite[] m_MultiplierDiscs;
	
	private UILabel m_Description;
	
	// Reward multiplier EG 4/7 x (reward)
	private int m_RewardMultiplier = 0;
	
	// GETTERS
	public GameObject ContinueButton { get { return m_ContinueButton; } }
	public GameObject[] Prizes { get { return m_Prizes; } }
	public UISprite[] MultiplierDiscs { get { return m_MultiplierDiscs; } }
	public int RewardMultiplier { get { return m_RewardMultiplier;} }
	
	/// <summary>
	/// True continues the saved streak by one day; false resets it to 1.
	/// </summary>
	public void Init(bool lIncreaseMultiplier)
	{
		foreach (GameObject go in Prizes)
		{
			go.SetActive(false);
		}
		
		ContinueButton.SetActive(false);
		
		SetMultiplier(lIncreaseMultiplier);
		
		// Init dynamic sprites and labels
		m_Description = gameObject.transform.FindChild("Main").gameObject.transform.FindChild("Description").gameObject.GetComponent<UILabel>();
		// Found by the Main/Description path. SetDescription needs this, so it only works after
		// Init.
		m_Description.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.DailyPopup_FreePrize);
		gameObject.transform.FindChild("Main").gameObject.transform.FindChild("Header").gameObject.GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.WelcomeBack);
		gameObject.transform.FindChild("Multiplier").gameObject.transform.FindChild("Text").gameObject.GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.DailyPopup_Multiplier);
		
		SingletonMonoBehaviour<UI>.Instance.CurrencyRain.transform.parent.GetComponent<RenderQueueModifier>().m_Position = RenderQueueModifier.RenderPosition.FRONT;
		SingletonMonoBehaviour<UI>.Instance.CurrencyRain.transform.parent.GetComponent<RenderQueueModifier>().m_Target = m_Description;

		SingletonMonoBehaviour<UI>.Instance.CurrencyRain.GetComponent<Renderer>().material.mainTexture = m_CoinParticle;
		
	}
	
	/// <summary>
	/// The saved value is limited to 0 to 7 before the change. For example, 3 with an increase
	/// becomes 4, 7 stays 7, and any value without an increase becomes 1. So the result is always 1
	/// to 7.
	/// </summary>
	private void SetMultiplier(bool lIncreaseMultiplier)
	{
		int m = Mathf.Max(0, SingletonMonoBehaviour<User>.Instance.GetInt("RewardMultiplier"));
		
		// Clamp the multiplier between 0 and 7
		m = Mathf.Min(m, 7);
		
		// Increase the streak by 1 (If nessessary)
		if (lIncreaseMultiplier && m < 7)
		{
			m++;
		}
		else if (!lIncreaseMultiplier)
		{
			m = 1;
		}
		
		m_RewardMultiplier = m;
		
		// Init Discs
		for (int i = 0; i < m_MultiplierDiscs.Length; ++i)
		{
			// The first m discs show a coin and the rest are grey. For a streak of 4, discs 0 to 3
			// are lit.
			if (i < m)
			{
				m_MultiplierDiscs[i].spriteName = "disc_coin";
			}
			else
			{
				m_MultiplierDiscs[i].spriteName = "disc_coin_grey";
			}
			
			SingletonMonoBehaviour<UI>.Instance.DailyPopup.DailyReward.MultiplierDiscs[i].GetComponent<TweenScale>().style = UITweener.Style.Loop;
			
			// Every disc starts still. ApplyMultiplier enables only the disc at streak minus one.
			m_MultiplierDiscs[i].GetComponent<TweenScale>().ResetToBeginning();
			m_MultiplierDiscs[i].GetComponent<TweenScale>().enabled = false;
		}
	}
    
	public void SetDescription(string lDescription)
	{
        m_Description.text = lDescription;
	}
	
	public void MakeItRain()
	{
		SingletonMonoBehaviour<UI>.Instance.CurrencyRain.Play();
	}
}
