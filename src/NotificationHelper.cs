using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Local notifications. Each one has a tag (the iOS identifier) and an Android id; scheduling
/// replaces any pending notification with the same id. The device side here keeps the schedule and
/// prints what is scheduled and cancelled. On iOS nothing is scheduled until the player has agreed
/// (User key WantsNotifications, set by NotificationAcceptPopup).
/// </summary>
public static class NotificationHelper
{
	public class ScheduledNotification
	{
		public string title;
		public string message;
		public string tag;
		public DateTime fireTime;
		public int androidId;
	}

	/// <summary>
	/// A care reminder fires when the attribute is expected to fall to this level (out of 100).
	/// </summary>
	private const float m_REMINDER_LEVEL = 30f;
	/// <summary>
	/// The soonest a care reminder fires, in minutes.
	/// </summary>
	private const int m_MIN_REMINDER_MINUTES = 30;

	private static Dictionary<int, ScheduledNotification> m_Scheduled = new Dictionary<int, ScheduledNotification>();
	private static bool m_RegisteredIOS = false;

	/// <summary>
	/// The notifications waiting to fire, by Android id.
	/// </summary>
	public static IEnumerable<ScheduledNotification> Scheduled
	{
		get { return m_Scheduled.Values; }
	}

	public static void Publish(string lTitle, string lMessage, string lTag, DateTime lFireTime, int lAndroidId)
	{
		if (!_Allowed())
		{
			Debug.Log("[Notification] not scheduled (notifications not accepted): " + lTag);
			return;
		}

		m_Scheduled[lAndroidId] = new ScheduledNotification
		{
			title = lTitle,
			message = lMessage,
			tag = lTag,
			fireTime = lFireTime,
			androidId = lAndroidId
		};
		Debug.Log("[Notification] scheduled #" + lAndroidId + " \"" + lTag + "\" at " + lFireTime.ToString("yyyy-MM-dd HH:mm") + ": " + lTitle + " - " + lMessage);
	}

	public static void CancelNotification(string lTag, int lAndroidId)
	{
		ScheduledNotification lExisting;
		if (m_Scheduled.TryGetValue(lAndroidId, out lExisting))
		{
			m_Scheduled.Remove(lAndroidId);
			Debug.Log("[Notification] cancelled #" + lAndroidId + " \"" + lExisting.tag + "\"");
		}
		else
		{
			// Nothing pending with this id; a tag of another id is left alone.
			Debug.Log("[Notification] cancel #" + lAndroidId + " \"" + lTag + "\": none pending");
		}
	}

	/// <summary>
	/// Asks iOS for permission to show notifications (other platforms need none).
	/// </summary>
	public static void RegisterForNotificationsIOS()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer && !m_RegisteredIOS)
		{
			m_RegisteredIOS = true;
			Debug.Log("[Notification] registered for iOS notifications");
		}
	}

	/// <summary>
	/// Schedules the care reminder for a spider: feeding when its health will run low first,
	/// cheering up when its mood will. The reminder replaces the spider's previous one (tag
	/// m_NotificationID, Android id m_StoreIndex).
	/// </summary>
	public static void SetSpiderNotification(SpiderData lSpider, SpiderInfo lInfo)
	{
		SpiderDataController lController = SingletonMonoBehaviour<SpiderDataController>.Instance;
		float lDecayPerMinute = SpiderAttributeData.GetNewDecayMinute(lSpider.m_Temp, lInfo.temperatureRange);

		int lHealthMinutes = lController.GetDecayTimeLeft(lSpider.m_Health - m_REMINDER_LEVEL, lDecayPerMinute);
		int lMoodMinutes = lController.GetDecayTimeLeft(lSpider.m_Mood - m_REMINDER_LEVEL, lDecayPerMinute);
		bool lFeed = lHealthMinutes <= lMoodMinutes;
		int lMinutes = Mathf.Max(m_MIN_REMINDER_MINUTES, lFeed ? lHealthMinutes : lMoodMinutes);

		LocalisationManager lText = SingletonMonoBehaviour<LocalisationManager>.Instance;
		int lVariant = UnityEngine.Random.Range(0, 5);
		string lTitle = lText.GetLocalisation(lFeed ? LocalisationEnum.Notification_HeaderFeed : LocalisationEnum.Notification_HeaderCheerUp);
		string lMessage = lText.GetLocalisation((lFeed ? "Notification_Hungry" : "Notification_Happy") + lVariant);
		string lName = string.IsNullOrEmpty(lSpider.m_SpiderNickname) ? lText.GetLocalisation(lInfo.species + "_shortName") : lSpider.m_SpiderNickname;

		lSpider.m_NotificationID = "SpiderCare_" + lSpider.m_StoreIndex;
		Publish(lTitle, lMessage.Replace("{0}", lName), lSpider.m_NotificationID, DateTime.Now.AddMinutes(lMinutes), lSpider.m_StoreIndex);
	}

	private static bool _Allowed()
	{
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			return true;
		}
		return SingletonMonoBehaviour<User>.Instance != null && SingletonMonoBehaviour<User>.Instance.GetBool(User.m_WantsNotifications);
	}
}
