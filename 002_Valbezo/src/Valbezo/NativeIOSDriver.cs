/*
 * Two notification contracts. Local notifications are created from a name, a text, a fire time and
 * resource names, and can all be deleted together. Push notifications are initialized, then
 * switched on or off.
 */
using UnityEngine;
using System;

namespace Valbezo {
	interface LocalNotificationDriver {
		void CreateNotification(string name, string description, DateTime fireDate, string iconResName, string soundResName);
		void DeleteAllNotifications();
		bool CanToggleNotifications { get; }
	}

	interface PushNotificationDriver {

		bool Initialize(bool register);

		bool CanToggleNotifications { get; }

		void EnableNotification(bool enable);

	}

}
