/// <summary>
/// Counts launches in the player's saved data while "HasRated" is unset. Once the count reaches
/// runsBeforePrompt and the tutorial is complete, it triggers the custom rate request and resets
/// the count.
/// </summary>
public class RateThisApp
{
    const string COUNTER_NAME = "APP_RUN_COUNT";
    const string RATED_FLAG_NAME = "HAS_RATED_APP";
    const string LAST_PROMPT_TICK = "LAST_RATE_PROMPT";
    public static int runsBeforePrompt = 5;

    public static void OpenOrResume(string appID)
    {
		if (!Player.instance.data.GetBool("HasRated"))
		{
			// Max turns a negative stored count into 0.
			int i = UnityEngine.Mathf.Max(0, Player.instance.data.GetInt(COUNTER_NAME));
			UnityEngine.Debug.Log("Run counter = " + i + "  vs threshold = " + runsBeforePrompt);
			if (i >= runsBeforePrompt && TutorialSystem.isComplete)
			{
				ScaleformMovie.instance.TriggerCustomRateRequest();
				
				i = 0;
				Player.instance.data.SetData(COUNTER_NAME, i);
			}
			else
			{
				i++;
				Player.instance.data.SetData(COUNTER_NAME, i);
			}
		}
    }
}
