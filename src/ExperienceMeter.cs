/*
 * Shows the player's level on a label and progress through that level as a sprite fill, using
 * level and experience from User and XP thresholds from PlayerDataController.
 */
using UnityEngine;

public class ExperienceMeter : MonoBehaviour
{
	[SerializeField] private UILabel m_Level = null;
	[SerializeField] private UISprite m_Experience = null;

	public void LevelUpdate()
	{
		int currentLevel = SingletonMonoBehaviour<User>.Instance.GetInt("Level");
		float currentExperience = SingletonMonoBehaviour<User>.Instance.GetInt("Exp") - ((currentLevel != 30) ? (SingletonMonoBehaviour<PlayerDataController>.Instance.XPTotalForLevel(currentLevel)) : (SingletonMonoBehaviour<PlayerDataController>.Instance.XPTotalForLevel(currentLevel-1)));
		this.m_Level.text =  currentLevel.ToString();
		float degreesPerXP = 360f / SingletonMonoBehaviour<PlayerDataController>.Instance.XPFromPrevLevel(currentLevel + 1);
		float fillDegrees = currentExperience * degreesPerXP;
		// The 360 factors cancel, so the fill is experience into the level divided by
		// XPFromPrevLevel(level + 1); for example, 50 over 200 gives 0.25.
		float fillAmount = fillDegrees / 360f;
		m_Experience.fillAmount = fillAmount;
	}

	public void AnimateLevelIcon()
	{
		m_Level.transform.parent.GetComponent<TweenScale>().PlayForward();
	}
}
