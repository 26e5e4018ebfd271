// Stand-in for UnityEngine.iOS local notifications (LocalNotification, NotificationServices):
// scheduled notifications are kept in a list and printed; none is ever delivered.
using System;
using System.Collections.Generic;

namespace UnityEngine.iOS
{
	[Flags]
	public enum CalendarUnit
	{
		Era = 2,
		Year = 4,
		Month = 8,
		Day = 16,
		Hour = 32,
		Minute = 64,
		Second = 128,
		Week = 256,
		Weekday = 512,
		WeekdayOrdinal = 1024,
		Quarter = 2048
	}

	[Flags]
	public enum NotificationType
	{
		None = 0,
		Badge = 1,
		Sound = 2,
		Alert = 4
	}

	public sealed class LocalNotification
	{
		public static string defaultSoundName { get { return "default"; } }

		public DateTime fireDate;
		public string alertBody;
		public string alertAction;
		public CalendarUnit repeatInterval;
		public string soundName;
		public int applicationIconBadgeNumber;
		public bool hasAction = true;

		public override string ToString()
		{
			return "\"" + alertBody + "\" at " + fireDate.ToString("yyyy-MM-dd HH:mm:ss") + (repeatInterval != 0 ? " every " + repeatInterval : "");
		}
	}

	public static class NotificationServices
	{
		static readonly List<LocalNotification> scheduled = new List<LocalNotification>();

		/// <summary>
		/// Holds exactly the types last requested; on iOS it reports what the user allowed, which
		/// may be fewer.
		/// </summary>
		public static NotificationType enabledNotificationTypes { get; private set; }

		public static LocalNotification[] scheduledLocalNotifications { get { return scheduled.ToArray(); } }
		/// <summary>
		/// Unity's count of received notifications; fixed at 0 here, as none is ever delivered.
		/// </summary>
		public static int localNotificationCount { get { return 0; } }

		public static void RegisterForNotifications(NotificationType notificationTypes)
		{
			enabledNotificationTypes = notificationTypes;
			Debug.Log("NotificationServices.RegisterForNotifications(" + notificationTypes + ")");
		}

		public static void ScheduleLocalNotification(LocalNotification notification)
		{
			scheduled.Add(notification);
			Debug.Log("NotificationServices.ScheduleLocalNotification: " + notification);
		}

		public static void CancelLocalNotification(LocalNotification notification)
		{
			scheduled.Remove(notification);
		}

		public static void CancelAllLocalNotifications()
		{
			scheduled.Clear();
			Debug.Log("NotificationServices.CancelAllLocalNotifications");
		}
	}
}
