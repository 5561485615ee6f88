/*
 * Singleton entry point that game code uses for the rewards service; on first access it decides
 * whether the feature is on and which driver serves it. The constructor checks the platform plugin
 * flag and then the Android driver's availability, and leaves the driver null if either check
 * fails. Each public call then forwards to the driver. With no driver it logs a warning and
 * answers the callback synchronously, with Error or with plain completion for Initialize, so
 * callers always get a reply. Connect also raises OnConnectCompleteEvent after the caller's own
 * callback.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
    //---------------------------------
    // EQuavilorCarnivalResult
    //---------------------------------
    public enum EQuavilorCarnivalResult
    {
        /// <summary>
        /// Error is the first member and so has the value 0; a default-initialized result reads as
        /// Error.
        /// </summary>
        Error,
        Cancel,
        Success
    }
    
    //---------------------------------
    // QuavilorCarnivalSystem
    //---------------------------------
    public class QuavilorCarnivalSystem
    {
        /// <summary>
        /// Null whenever the feature is disabled or unavailable; the methods below branch on this
        /// rather than on _enabled.
        /// </summary>
        IQuavilorCarnivalDriver _driver = null;
        
        //---------------------------------
        // Constructor
        //---------------------------------
        private static QuavilorCarnivalSystem _instance = null;
        /// <summary>
        /// Starts true so the constructor's checks can only switch it off; once false, it stays
        /// false for the singleton's lifetime.
        /// </summary>
        private bool _enabled = true;
        
        private QuavilorCarnivalSystem()
        {
            if(_enabled)
            {
                // When the plugin is disabled for this platform, the remaining checks are skipped,
                // so no Java objects or receiver GameObject are created.
                _enabled = PlatformBridge.Instance.IsPluginEnabled("com.valbezo.quavilorcarnival");          
            }
            
            if(_enabled)
            {
                // On Android we can check if it's available on this device
                QuavilorCarnivalAndroidDriver driver = new QuavilorCarnivalAndroidDriver();
                // The driver, along with its persistent receiver GameObject, is built before
                // availability is known; if unavailable, it is not kept in _driver.
                if(driver.IsAvailable)
                {                
                    _driver = driver;                
                }
                else
                {
                    ValbezoDebug.Log("[QuavilorCarnival] Quavilor Carnival is not available on this device.");
                    _enabled = false;
                }
            }
            else
            {
                ValbezoDebug.Log("[QuavilorCarnival] Quavilor Carnival has been disabled or is not available on this platform.");
                _driver = null;
                _enabled = false;
            }
        }

        //---------------------------------
        // Instance management
        //--------------------------------- 
        public static QuavilorCarnivalSystem Instance
        {
            get
            {
                if(_instance == null)
                {
                    // The first read triggers construction, and with it the plugin check, the
                    // availability check and the Android driver setup.
                    _instance = new QuavilorCarnivalSystem();
                }
                return _instance;
            }
        }

        //---------------------------------
        // OnConnectComplete
        //---------------------------------
        public event Action<EQuavilorCarnivalResult> OnConnectCompleteEvent;
        
        //---------------------------------
        //---------------------------------
        internal IQuavilorCarnivalDriver Driver 
        { 
            // Exposes the chosen driver to code in the same assembly; null when the feature is
            // off.
            get { return _driver; }
        }
        
        //---------------------------------
        //---------------------------------
        public bool IsEnabled
        { 
            // Fixed after construction; false both for a disabled plugin and for a device without
            // the service.
            get { return _enabled; }
        }
        
        //---------------------------------
        //---------------------------------
        public bool IsLoggedIn 
        {   
            get 
            {   
                if(_driver != null)
                {
                    return _driver.IsLoggedIn;
                }
                
                ValbezoDebug.LogWarning("[QuavilorCarnival][IsLogged] Could not find QuavilorCarnival Driver.");
                // Reports false rather than throwing when there is no driver.
                return false;
            }   
        }
        
        //---------------------------------
        // Initialize
        //---------------------------------
        public void Initialize(Action initCompleted)
        {
            if(_driver != null)
            {
                _driver.Initialize(initCompleted);
            }
            else
            {
                ValbezoDebug.LogWarning("[QuavilorCarnival][Initialize] Could not find QuavilorCarnival Driver or QuavilorCarnival has been disabled.");

                if(initCompleted != null)
                {
                    // Called synchronously so start-up sequences that wait on initialization
                    // continue even with the feature off.
                    initCompleted();
                }                
            }
        }

        //---------------------------------
        //---------------------------------
        public void Connect(Action<EQuavilorCarnivalResult, List<QuavilorCarnivalPrize>> onComplete)
        {
            // Wraps the caller's callback so the event fires after it on every path, including the
            // no-driver Error below; event listeners get only the result, not the prize list.
            Action<EQuavilorCarnivalResult, List<QuavilorCarnivalPrize>> callback = (EQuavilorCarnivalResult result, List<QuavilorCarnivalPrize> prizes) => 
            {
                if(onComplete != null)
                {
                    onComplete(result, prizes);
                }
                
                if(OnConnectCompleteEvent != null)
                {
                    OnConnectCompleteEvent(result);
                }
                return;
            };
            
            if(_driver != null)
            {
                _driver.Connect(callback);
            }
            else
            {
                ValbezoDebug.LogWarning("[QuavilorCarnival][Connect] Could not find QuavilorCarnival Driver or QuavilorCarnival has been disabled.");
                // Goes through the wrapper so event listeners also learn of the failure.
                callback(EQuavilorCarnivalResult.Error, null);
            }
        }
        
        //---------------------------------
        //---------------------------------
        public void MarkPrizesDelivered(List<QuavilorCarnivalPrize> prizes, Action<EQuavilorCarnivalResult> onComplete)
        {
            if(_driver != null)
            {
                // Forwarded unchanged; unlike Connect, no event is raised for this or the other
                // requests.
                _driver.MarkPrizesDelivered(prizes, onComplete);
            }
            else
            {
                ValbezoDebug.LogWarning("[QuavilorCarnival][MarkPrizesDelivered] Could not find QuavilorCarnival Driver or QuavilorCarnival has been disabled.");
                if(onComplete != null)
                {
                    onComplete(EQuavilorCarnivalResult.Error);
                }
            }
        }
        
        //---------------------------------
        //---------------------------------
        public void GetCurrentCarnivalActivity(Action<EQuavilorCarnivalResult, QuavilorCarnivalActivity> onComplete)
        {
            if(_driver != null)
            {
                _driver.GetCurrentCarnivalActivity(onComplete);
            }
            else
            {
                ValbezoDebug.LogWarning("[QuavilorCarnival][GetCurrentCarnivalActivity] Could not find QuavilorCarnival Driver or QuavilorCarnival has been disabled.");
                if(onComplete != null)
                {
                    onComplete(EQuavilorCarnivalResult.Error, null);
                }
            }
        }
        
        //---------------------------------
        //---------------------------------
        public void RequestCurrentCarnivalActivityCompletion(Action<EQuavilorCarnivalResult> onComplete)
        {
            if(_driver != null)
            {
                _driver.RequestCurrentCarnivalActivityCompletion(onComplete);
            }
            else
            {
                ValbezoDebug.LogWarning("[QuavilorCarnival][RequestCurrentCarnivalActivityCompletion] Could not find QuavilorCarnival Driver or QuavilorCarnival has been disabled.");
                if(onComplete != null)
                {
                    onComplete(EQuavilorCarnivalResult.Error);
                }
            }
        }
        
        //---------------------------------
        // Show Quavilor Carnival App
        //---------------------------------
        public void ShowCarnivalApp()
        {
            if(_driver != null)
            {
                _driver.ShowCarnivalApp();
            }
            else
            {
                // ShowCarnivalApp has no callback, so a missing driver only produces this warning.
                ValbezoDebug.LogWarning("[QuavilorCarnival][ShowCarnivalApp] Could not find QuavilorCarnival Driver or QuavilorCarnival has been disabled.");
            }
        }
    }
}
