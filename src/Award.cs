/*
 * Decides from its object's name and the user's Level whether an award badge is unlocked, and if
 * so shows it that way.
 */
using UnityEngine;

public class Award : MonoBehaviour 
{
	//PRIVATE VARIABLES
	private bool m_Unlocked = false;

	public void Init()
	{		
		if (gameObject.name == "RedAward")
		{
			m_Unlocked = true;
		}
		else if (gameObject.name == "BronzeAward" && User.Instance.GetInt("Level") >= 5)
		{
			m_Unlocked = true;
		}
		else if (gameObject.name == "SilverAward" && User.Instance.GetInt("Level") >= 10)
		{
			m_Unlocked = true;
		}
		else if (gameObject.name == "GoldAward" && User.Instance.GetInt("Level") >= 15)
		{
			m_Unlocked = true;
		}
		
		if (m_Unlocked)
		{
			gameObject.GetComponent<UISprite>().color = new Color(1,1,1);
			foreach(Transform t in gameObject.transform)
			{
				t.gameObject.SetActive(false);
			}
		}
	}
}
