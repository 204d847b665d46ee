/*
 * Copies two optional settings from a dictionary into fields behind read-only properties; a
 * missing key keeps the field's previous value, false or 0 until first set.
 */
using System;
using System.Collections.Generic;

public class GenericDataController : SingletonMonoBehaviour<GenericDataController>
{
    private bool m_ShowAdButton;
    private int m_AdvertGemReward;

    public bool ShowAdButton
    {
        get { return m_ShowAdButton; }
    }

    public int AdvertGemReward
    {
        get { return m_AdvertGemReward; }
    }

    public void SetUpVariables(Dictionary<string, object> lGenericData)
    {
        object lShowAdButtonValue;

        if (lGenericData.TryGetValue("ShowAdButton", out lShowAdButtonValue))
        {
            // A direct unboxing cast, so the stored object must be a bool or this throws.
            m_ShowAdButton = (bool)lShowAdButtonValue;
        }

        object lAdvertGemRewardValue;

        if (lGenericData.TryGetValue("AdvertGemReward", out lAdvertGemRewardValue))
        {
            // Convert accepts other numeric types, so a boxed long 5 still gives 5.
            m_AdvertGemReward = Convert.ToInt32(lAdvertGemRewardValue);
        }
    }
}
