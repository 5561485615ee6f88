/*
 * Keeps the player's push-notification preference and passes it to a PushNotificationDriver, which
 * the singleton constructor sets to a GoogleCloudMessaging driver; FakePushNotificationDriver
 * accepts everything and leaves toggling to a build variable. Initialize reads the stored
 * "EnablePushNotifications" option, defaulting to enabled when nothing is stored, and registers
 * the driver with that value. Changes made through PushNotificationsAreEnabled are written back to
 * user settings and forwarded to the driver, but only after a successful Initialize and when the
 * driver allows toggling. UserSettingsSystem.CurrentSave is read here, so it has to be usable when
 * Initialize runs.
 */
using UnityEngine;

namespace Valbezo
{
    public class FakePushNotificationDriver : PushNotificationDriver
    {
        public FakePushNotificationDriver()
        {
        }

        public bool Initialize(bool register)
        {
            return true;
        }

        public void EnableNotification(bool enable)
        {
        }

        public bool CanToggleNotifications
        {
            get { return (BuildConfigVariables.Instance.GetVariableAsBool("com.valbezo.pushnotification")); }
        }
    }
}

namespace Valbezo
{
    public class SystemPushNotification : ISystem
    {
        private PushNotificationDriver _driver;
        /// <summary>
        /// Holds the result of the driver's Initialize; IsEnable requires it to be true.
        /// </summary>
        private bool _correctlyInitialized = false;

        /// <summary>
        /// Starts true, so a missing stored value means notifications are on.
        /// </summary>
        private bool _notificationsAreEnabled = true;

        private SystemPushNotification()
        {
            _driver = new GoogleCloudMessaging();
        }

        private static SystemPushNotification _instance = null;

        public static SystemPushNotification Instance
        {
            get { return _instance ?? (_instance = new SystemPushNotification()); }
        }

        public void Initialize(System.Action callback)
        {
            // The out argument is assigned by the call even when nothing is stored, so true is set
            // again explicitly in that case.
            if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Options, "EnablePushNotifications", out _notificationsAreEnabled))
            {
                _notificationsAreEnabled = true;
            }

            if (_driver != null)
            {
                _correctlyInitialized = _driver.Initialize(_notificationsAreEnabled);
            }
            // The callback runs whether or not a driver exists, so the start-up sequence is not
            // held here.
            callback();
        }

        public bool IsEnable
        {
            get { return _driver != null && _correctlyInitialized; }
        }

        public bool PushNotificationsAreEnabled
        {
            get { return (IsEnable && _notificationsAreEnabled); }
            set
            {
                if (IsEnable && _driver.CanToggleNotifications)
                {
                    // Setting the current value again writes nothing and does not touch the
                    // driver.
                    if (value != _notificationsAreEnabled)
                    {
                        _notificationsAreEnabled = value;
                        UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Options, "EnablePushNotifications", _notificationsAreEnabled);
                        _driver.EnableNotification(_notificationsAreEnabled);
                    }
                }
                else
                {
                    ValbezoDebug.LogWarning("[SystemPushNotification] Attempting to " + (value ? "enable" : "disable") + " notifications but the driver can't handle it.");
                }
            }
        }

        public bool CanTogglePushNotifications
        {
            // IsEnable is checked first, so _driver is not dereferenced when it is null.
            get { return (IsEnable && _driver.CanToggleNotifications); }
        }
    }
}
