/*
 * Routes contact-list and SMS requests from game code to a PhoneUtilsDriver through the lazily
 * created SystemPhoneUtils singleton, and supplies FakePhoneUtilsDriver, which answers every
 * request with fixed success values. SystemPhoneUtils treats a null driver as the feature being
 * off: IsEnable is false and each request reports failure through its callback. Reading contacts
 * always asks the driver for permission first and fetches the list only once permission is
 * granted. The fake driver grants permission after a one-second timer, so that answer arrives
 * later, while its contact and SMS answers are immediate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valbezo
{
    public class FakePhoneUtilsDriver : PhoneUtilsDriver
    {
        public FakePhoneUtilsDriver()
        {
        }

        public void AskContactPermission(Action<bool> callback)
        {
            // The grant is delayed by one second through the global timer, so callers get the
            // answer after this method has returned.
            ValbezoGlobalTimeManager.Instance
                                  .StartTimer(1.0f
                                            , delegate()
                                              {
                                                  if (callback != null)
                                                  {
                                                      callback(true);
                                                  }
                                              });
        }

        public void GetContactList(Action<List<string>> callback)
        {
            if (callback != null)
            {
                // Three fixed entries, in a new list on every call.
                callback(new List<string>(new string[] {"01", "02", "03"}));
            }
        }

        public void FillAndSendSms(string number, string message, Action<bool> callback)
        {
            if (callback != null)
            {
                // Reports the SMS as sent without sending anything.
                callback(true);
            }
        }
    }
}

namespace Valbezo
{
    public class SystemPhoneUtils : ISystem
    {
        private PhoneUtilsDriver _driver;
        private bool _isInit;

        private SystemPhoneUtils()
        {
        }

        private static SystemPhoneUtils _instance = null;
        public static SystemPhoneUtils Instance
        {
            // Created on first access; the private constructor makes this the only way to get an
            // instance.
            get { return _instance ?? (_instance = new SystemPhoneUtils()); }
        }

        public void Initialize(Action callback)
        {
            // The callback runs whether or not a driver exists, so the start-up sequence is not
            // held here.
            if ((_driver != null) && !_isInit)
            {
                _isInit = true;
            }
            if (callback != null) callback();
        }

        public bool IsEnable
        {
            get { return _driver != null; }
        }

        public void GetContactList(Action<List<string>> callback)
        {
            // With no callback there is nobody to receive the list, so no permission request is
            // made.
            if (callback == null) return;

            if (_driver != null)
            {
                // The list is fetched only inside the permission answer; a refusal yields null
                // rather than an empty list.
                _driver.AskContactPermission(delegate(bool res)
                                             {
                                                 if (res)
                                                 {
                                                     _driver.GetContactList(callback);
                                                 }
                                                 else
                                                 {
                                                     callback(null);
                                                 }
                                             });
            }
            else
            {
                // No driver: the answer is null at once, the same as a refusal.
                callback(null);
            }
        }

        public void FillAndSendSms(string number, string message, Action<bool> callback)
        {
            // Without a driver the send is reported as failed; a null callback is allowed on both
            // paths.
            if (_driver != null)
            {
                _driver.FillAndSendSms(number, message, callback);
            }
            else if (callback != null)
            {
                callback(false);
            }
        }
    }
}
