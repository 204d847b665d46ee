using UnityEngine;

public class SpiderAttributeData
{
	public const float m_ATTRIBUTE_WARNING_THRESHOLD = 50.0F;
	public const float m_FIRST_FOOD_BOOST = 25.0F;
	public const float m_SECOND_FOOD_BOOST = 50.0F;
	public const float m_THIRD_FOOD_BOOST = 75.0F; 
	public const float m_FEEDING_HAPPINESS_BOOST = 5.0F;
	public const float m_CLEANING_HAPPINESS_BOOST = 20.0F;
	public const float m_INTERACTION_HAPPINESS_BOOST = 2.0F;
	public const float m_REMAINS_CLEAR_HAPPINESS_BOOST = 10.0F;
	
	// XP Boosts
	public const int m_INTERACTION_XP_BOOST = 1;
	public const int m_FEEDING_XP_BOOST = 1;
	
	// Dirt values
	public const float m_DIRT_FROM_EATING = 20.0F;
	
	// Decay values
	public const float m_STANDARD_DECAY_HOURS = 36.0F;
	public const float m_TOTAL_DIRT_HOURS = 16.0F;
	public const float m_HUMIDITY_DECAY_HOURS = 100.0F;
	public const float m_DIRT_DECAY_MINUTE = 0.104166664F;
	
	public SpiderAttributeData(){}
	
	/// <summary>
	/// Returns a per-minute decay rate that grows as the temperature moves away from the range
	/// midpoint. Example: range 20..30, temp 35 gives difference 10, so 100 / (34 * 60) ≈ 0.049.
	/// </summary>
	public static float GetNewDecayMinute(float lTemp, int[] lTempRange)
	{
		float lMidpoint = Mathf.Lerp(lTempRange[0], lTempRange[1], 0.5F);
		float lDifference = Mathf.Abs(lMidpoint - lTemp);
		
		return m_HUMIDITY_DECAY_HOURS / ((m_STANDARD_DECAY_HOURS - (lDifference * 0.2F)) * 60.0F);
	}
	
	/// <summary>
	/// Returns a per-minute humidity decay rate that grows as the temperature moves away from the
	/// range midpoint, faster than GetNewDecayMinute. Example: range 20..30, temp 35 gives
	/// difference 10, so 100 / (26 * 60) ≈ 0.064.
	/// </summary>
	public static float GetHumidityDecayMinute(float lTemp, int[] lTempRange)
	{
		float lDifference = Mathf.Abs(Mathf.Lerp(lTempRange[0], lTempRange[1], 0.5F) - lTemp);
		
		return m_HUMIDITY_DECAY_HOURS / ((m_STANDARD_DECAY_HOURS - lDifference) * 60.0F);
	}
}
