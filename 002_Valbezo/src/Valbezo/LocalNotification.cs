/*
 * Notifications the game schedules for later (e.g. "armor repaired"). There is no system
 * notification centre here: the scheduled notifications are kept in a list and logged, and
 * DeleteAllNotifications empties the list.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
	public class LocalNotification
	{
		private static LocalNotification _instance;

		private List<KeyValuePair<DateTime, string>> _scheduledNotifications = new List<KeyValuePair<DateTime, string>>();

		public static LocalNotification Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new LocalNotification();
				}
				return _instance;
			}
		}

		private LocalNotification()
		{
		}

		public void Initialize(Action callback)
		{
			ValbezoDebug.Log("[LocalNotification] Initialized: notifications are kept in the game's list.");

			if (callback != null)
			{
				callback();
			}
		}

		public void CreateNotification(string title, string body, DateTime fireDate, string iconResName = null, string soundResName = null)
		{
			_scheduledNotifications.Add(new KeyValuePair<DateTime, string>(fireDate, title + ": " + body));
			ValbezoDebug.Log("[LocalNotification] Scheduled for " + fireDate + ": " + title + ": " + body + " (" + _scheduledNotifications.Count + " scheduled)");
		}

		public void DeleteAllNotifications()
		{
			ValbezoDebug.Log("[LocalNotification] Deleting " + _scheduledNotifications.Count + " scheduled notifications.");
			_scheduledNotifications.Clear();
		}
	}
}
