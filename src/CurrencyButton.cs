/*
 * Shows the user's Coins and Gems counts on two labels. Init sets them once, and Update re-reads
 * them from User every frame, so any change shows within a frame.
 */
using UnityEngine;

public class CurrencyButton : MonoBehaviour 
{
    [SerializeField]
    private UILabel m_CoinText;

    [SerializeField]
    private UILabel m_GemText;

	public void Init()
	{
		CoinText(SingletonMonoBehaviour<User>.Instance.GetInt("Coins"));
		GemText(SingletonMonoBehaviour<User>.Instance.GetInt("Gems"));
	}

	void Update()
	{
		CoinText(SingletonMonoBehaviour<User>.Instance.GetInt("Coins"));
		GemText(SingletonMonoBehaviour<User>.Instance.GetInt("Gems"));
	}

    void CoinText(int lAmount)
    {
		m_CoinText.text = lAmount.ToString();
	}

	void GemText(int lAmount)
	{
		m_GemText.text = lAmount.ToString();
	}
}
