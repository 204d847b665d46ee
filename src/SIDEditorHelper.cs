using System;
using UnityEngine;

public class SIDEditorHelper : MonoBehaviour
{
    public SpiderDataBundle target;
    public SIDEditorHelper.TestScene sceneTarget;

    private void Start()
    {
        DateTime time;
        DateTime time2;
        time = new DateTime(2014, 6, 11);
        time2 = DateTime.Now;
        Debug.LogWarning("Init date: " + time.ToString("dd/MM/yyyy H:mm:ss"));
        time = this.GetNearestRepeatableDate(time, time2, RepeatTarget.NearestBefore);
        Debug.LogWarning("Repeat date: " + time.ToString("dd/MM/yyyy H:mm:ss"));
        time = new DateTime(2014, 6, 11);
        Debug.LogWarning("Init date: " + time.ToString("dd/MM/yyyy H:mm:ss"));
        time = this.GetNearestRepeatableDate(time, time2, RepeatTarget.NearestAfter);
        Debug.LogWarning("Repeat date: " + time.ToString("dd/MM/yyyy H:mm:ss"));
        return;
    }

    public DateTime GetNearestRepeatableDate(DateTime repeatableDate, DateTime targetDate, RepeatTarget targetRule)
    {
        if (targetRule == RepeatTarget.NearestBefore)
        {
            TimeSpan span = targetDate - repeatableDate;
            // Moves only in whole weeks, so the result keeps repeatableDate's weekday and time of
            // day. A 10-day gap floors to one week (+7 days); a -3-day gap floors to -1 (-7 days).
            repeatableDate = repeatableDate.AddDays((double)(Mathf.FloorToInt((float)span.TotalDays / 7f) * 7));
            return repeatableDate;
        }
        // Pushing the target a week ahead makes the same floor land after it: a 10-day gap becomes
        // 17, giving +14 days.
        targetDate = targetDate.AddDays(7);
        TimeSpan span2 = targetDate - repeatableDate;
        repeatableDate = repeatableDate.AddDays((double)(Mathf.FloorToInt((float)span2.TotalDays / 7f) * 7));
        return repeatableDate;
    }

    public void Trigger()
    {
        TutorialSystem.instance.SkipTutorial();
        TutorialSystem.isComplete = true;
        // The enum member's name is the scene name, so renaming a member changes which scene
        // loads.
        Application.LoadLevel(this.sceneTarget.ToString());
        return;
    }

    public enum RepeatTarget
    {
        NearestBefore,
        NearestAfter
    }

    public enum TestScene
    {
        SpiderUnlock,
        ARScene
    }
}
