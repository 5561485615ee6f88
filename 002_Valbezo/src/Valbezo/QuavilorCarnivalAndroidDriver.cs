/*
 * Bridges the game's rewards requests to a Java plugin singleton over JNI and turns the plugin's
 * asynchronous string replies back into C# callbacks. Each public request stores its completion
 * delegate in a field and then calls the plugin. Later, the matching internal On... method parses
 * the reply, invokes the stored delegate once and clears it; it is reached through a companion
 * MonoBehaviour that holds a back reference to this driver. Prizes arrive one at a time through
 * OnAddPrize between Connect and OnConnectComplete, and the list they build is handed over when
 * the connection succeeds. When no Java instance was obtained, every request fails at once with
 * Error.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

namespace Valbezo
{
    //---------------------------------
    // QuavilorCarnivalAndroidDriver
    //---------------------------------
    class QuavilorCarnivalAndroidDriver : IQuavilorCarnivalDriver
    {
        /// <summary>
        /// Stays null if the plugin's static instance call returns null; every member checks it and
        /// falls back to false or an immediate Error.
        /// </summary>
        private AndroidJavaObject _javaInstance = null;
        private GameObject _gameObject = null;
        
        /// <summary>
        /// Recreated empty by each Connect, so prizes from an earlier connection never appear in a
        /// later result list.
        /// </summary>
        private List<QuavilorCarnivalPrize> _unclaimedVirtualPrizes = null;
        
        /// <summary>
        /// One pending delegate per request kind. A second request of the same kind made before the
        /// reply overwrites it, so only the latest caller is answered; GetCurrentCarnivalActivity
        /// fails the earlier caller first.
        /// </summary>
        private Action<EQuavilorCarnivalResult, List<QuavilorCarnivalPrize>> _connectionCallback = null;
        private Action<EQuavilorCarnivalResult> _onMarkPrizesDeliveredComplete = null;
        private Action<EQuavilorCarnivalResult, QuavilorCarnivalActivity> _onGetCurrentCarnivalActivityComplete = null;
        private Action<EQuavilorCarnivalResult> _onRequestCurrentCarnivalActivityCompletionComplete = null;
        
        //---------------------------------
        // Constructor
        //---------------------------------
        public QuavilorCarnivalAndroidDriver()
        {
            // The using block disposes only the class handle; the instance object it returned is
            // kept for the driver's lifetime.
            using(AndroidJavaClass javaClass = new AndroidJavaClass("com.valbezo.quavilorcarnival.QuavilorCarnivalPlugin"))
            {
                _javaInstance = javaClass.CallStatic<AndroidJavaObject>("instance");
            }
            
            // Create GameObject to receive outside calls (Java -> C#)
            _gameObject = new GameObject(_gameObjectName);
            // Keeps the receiver alive across scene loads; without it, replies from Java would
            // have no target and pending callbacks would never run.
            GameObject.DontDestroyOnLoad(_gameObject);
            ValbezoQuavilorCarnivalAndroidManager androidManager = _gameObject.AddComponent<ValbezoQuavilorCarnivalAndroidManager>();
            // The manager forwards incoming messages to this driver through this field, so it is
            // set before any request reaches Java.
            androidManager._driver = this;
        }

        //---------------------------------
        // Initialize
        //---------------------------------
        private static string _gameObjectName = "ValbezoQuavilorCarnivalAndroidManager";
        public void Initialize(Action onInitComplete)
        {
            // Even without a Java instance the callback below still runs, so callers waiting on
            // initialization always proceed.
            if(_javaInstance != null)
            {
                _javaInstance.Call("initialize");
            }
            
            // No callback here, as we don't need it.
            // Just call the callback right now if it's there.
            if(onInitComplete != null)
            {
                onInitComplete();
            }
        }
        
        //---------------------------------
        //---------------------------------
        public bool IsLoggedIn 
        {   
            get
            {
                // Asked of Java on every read; with no Java instance the property reports false
                // instead of throwing.
                return (_javaInstance == null) ? false : _javaInstance.Call<bool>("isAuthenticated");
            }   
        }

        //---------------------------------
        // Query if Quavilor Carnival is available on this device
        //---------------------------------
        public bool IsAvailable
        {   
            get
            {
                // Read once by the system constructor to decide whether this driver is kept at
                // all.
                return (_javaInstance == null) ? false : _javaInstance.Call<bool>("isAvailable"); 
            }
        }
        
        //---------------------------------
        // Connect
        //---------------------------------
        public void Connect(Action<EQuavilorCarnivalResult, List<QuavilorCarnivalPrize>> onComplete)
        {
            if(_javaInstance != null)
            {
                // Reset before the connect call so the list is ready for OnAddPrize calls that
                // arrive while connecting.
                _unclaimedVirtualPrizes = new List<QuavilorCarnivalPrize>();
                _connectionCallback = onComplete;
                _javaInstance.Call("connect");
            }
            else if(onComplete != null)
            {
                // With no plugin, the caller is answered synchronously with Error and no prize
                // list.
                onComplete(EQuavilorCarnivalResult.Error, null);
            }
        }
        
        //---------------------------------
        // This method will be called from Java Plugin
        //---------------------------------
        internal void OnAddPrize(string jsonPrizeData)
        {
            // Fields that are missing from the JSON, or present with a null value, stay as empty
            // strings. Example: {"virtual_prize_id":"p1","name":"Hat"} gives a prize with id p1,
            // name Hat, and empty description, date and message.
            string virtual_prize_id = string.Empty;
            string name = string.Empty;
            string description = string.Empty;
            string awarded_at = string.Empty;
            string message = string.Empty;
            
            // MiniJSON yields a Dictionary only for a JSON object; non-string values such as
            // numbers are turned into text by ToString below.
            Dictionary<string, System.Object> virtualPrizeData = Json.Deserialize(jsonPrizeData) as Dictionary<string, System.Object>;
            System.Object tempData;

            virtualPrizeData.TryGetValue("virtual_prize_id", out tempData);
            if(tempData != null) virtual_prize_id = tempData.ToString();
            
            virtualPrizeData.TryGetValue("name", out tempData);
            if(tempData != null) name = tempData.ToString();
            
            virtualPrizeData.TryGetValue("description", out tempData);
            if(tempData != null) description = tempData.ToString();
            
            virtualPrizeData.TryGetValue("message", out tempData);
            if(tempData != null) message = tempData.ToString();
            
            virtualPrizeData.TryGetValue("awarded_at", out tempData);
            if(tempData != null) awarded_at = tempData.ToString();
            
            QuavilorCarnivalPrize prize = new QuavilorCarnivalPrize(virtual_prize_id, name, description, awarded_at, message);
            // Relies on Connect having created the list; the prize reaches the game only when
            // OnConnectComplete later receives success.
            _unclaimedVirtualPrizes.Add(prize);
        }

        //---------------------------------
        // This method will be called from Java Plugin
        //---------------------------------
        internal void OnConnectComplete(string result)
        {
            // A reply with no waiting caller, such as a repeated one, is logged and dropped.
            if(_connectionCallback == null)
            {
                ValbezoDebug.LogWarning("[QuavilorCarnival] OnConnectComplete. Missing callback...");
                return;
            }       
            
            // Only the exact strings success and error are handled. Any other reply invokes
            // nothing but still clears the callback below, so that caller is never answered.
            if(result == "success")
            {            
                // The caller receives this list instance itself; the next Connect replaces it
                // rather than emptying it.
                _connectionCallback(EQuavilorCarnivalResult.Success, _unclaimedVirtualPrizes);                
            }
            else if(result == "error")
            {
                _connectionCallback(EQuavilorCarnivalResult.Error, null);
            }
            
            // Cleared after use so a repeated reply falls into the missing-callback branch instead
            // of answering twice.
            _connectionCallback = null;
        }
        
        //---------------------------------
        // This method will be called from Java Plugin
        //---------------------------------
        internal void OnPrizesMarkDelivered(string result)
        {
            if(_onMarkPrizesDeliveredComplete == null)
            {
                ValbezoDebug.LogWarning("[QuavilorCarnival] OnPrizesMarkDelivered. Missing callback...");
                return;
            }       
            
            // Uses the same string protocol as OnConnectComplete: an unrecognised reply is
            // dropped, and the callback is still cleared.
            if(result == "success")
            {            
                _onMarkPrizesDeliveredComplete(EQuavilorCarnivalResult.Success);
            }
            else if(result == "error")
            {
                _onMarkPrizesDeliveredComplete(EQuavilorCarnivalResult.Error);
            }
            
            _onMarkPrizesDeliveredComplete = null;
        }
        
        //---------------------------------
        //---------------------------------
        public void MarkPrizesDelivered(List<QuavilorCarnivalPrize> prizes, Action<EQuavilorCarnivalResult> onComplete)
        {
            _onMarkPrizesDeliveredComplete = onComplete;
            
            if(_javaInstance != null)
            {   
                _onMarkPrizesDeliveredComplete = onComplete;
                // The plugin replies later through OnPrizesMarkDelivered.
                _javaInstance.Call("markPrizesDelivered");
            }
            else if(onComplete != null)
            {
                onComplete(EQuavilorCarnivalResult.Error);
            }
        }
        
        //---------------------------------
        // This method will be called from Java Plugin
        //---------------------------------
        internal void OnRequestCurrentActivityComplete(string jsonResult)
        {
            if(_onGetCurrentCarnivalActivityComplete == null)
            {
                ValbezoDebug.LogWarning("[QuavilorCarnival] OnRequestCurrentActivityComplete. Missing callback...");
                return;
            }       
            
            // The literal string error is a sentinel; any other reply is parsed as JSON.
            if(jsonResult == "error")
            {            
                ValbezoDebug.LogError("[QuavilorCarnival] OnRequestCurrentActivityComplete. An error has occurred. Aborting");
                _onGetCurrentCarnivalActivityComplete(EQuavilorCarnivalResult.Error, null);
                
                // Clear callback
                _onGetCurrentCarnivalActivityComplete = null;
                return;
            }
            
            // A reply that is not a JSON object comes back null here and ends in the Error branch
            // below.
            Dictionary<string, System.Object> activityData = Json.Deserialize(jsonResult) as Dictionary<string, System.Object>;
            QuavilorCarnivalActivity currentActivity = null;
            if(activityData != null)
            {
                string activity_slug = string.Empty;
                string message       = string.Empty;
                System.Object tempData;
                
                activityData.TryGetValue("activity_slug", out tempData);
                if(tempData != null) activity_slug = tempData.ToString();
                
                activityData.TryGetValue("message", out tempData);
                if(tempData != null) message = tempData.ToString();
                
                // An activity needs a non-empty activity_slug. For example, {"message":"hi"}
                // parses but still reports Error.
                if(!string.IsNullOrEmpty(activity_slug))
                {
                    currentActivity = new QuavilorCarnivalActivity(activity_slug, message);
                }
            }
            
            if(currentActivity != null)
            {
                ValbezoDebug.Log("[QuavilorCarnival] OnRequestCurrentActivityComplete. Current activity is: " + currentActivity);
                _onGetCurrentCarnivalActivityComplete(EQuavilorCarnivalResult.Success, currentActivity);
            }
            else
            {
                ValbezoDebug.LogError("[QuavilorCarnival] OnRequestCurrentActivityComplete. An error has occurred. Aborting");
                _onGetCurrentCarnivalActivityComplete(EQuavilorCarnivalResult.Error, null);
            }
            
            // Cleared on every path, so each stored caller is answered at most once.
            _onGetCurrentCarnivalActivityComplete = null;
        }
        
        //---------------------------------
        //---------------------------------
        public void GetCurrentCarnivalActivity(Action<EQuavilorCarnivalResult, QuavilorCarnivalActivity> onComplete)
        {
            if(_javaInstance != null)
            {  
                // A request still waiting for its reply is failed with Error before it is
                // replaced; the earlier Java reply, when it arrives, then answers the new caller.
                if(_onGetCurrentCarnivalActivityComplete != null)
                {
                    _onGetCurrentCarnivalActivityComplete(EQuavilorCarnivalResult.Error, null);
                }
                
                _onGetCurrentCarnivalActivityComplete = onComplete;
                _javaInstance.Call("requestCurrentActivity");
            }
            else if(onComplete != null)
            {
                onComplete(EQuavilorCarnivalResult.Error, null);
            }
        }
        
        //---------------------------------
        // This method will be called from Java Plugin
        //---------------------------------
        internal void OnRequestCurrentActivityCompletionComplete(string jsonResult)
        {
            if(_onRequestCurrentCarnivalActivityCompletionComplete == null)
            {
                ValbezoDebug.LogWarning("[QuavilorCarnival] OnRequestCurrentCarnivalActivityCompletionComplete. Missing callback...");
                return;
            }       
            
            // Only the error sentinel counts as failure; any other reply, whatever its content, is
            // reported as Success.
            if(jsonResult == "error")
            {            
                ValbezoDebug.LogError("[QuavilorCarnival] OnRequestCurrentCarnivalActivityCompletionComplete. An error has occurred. Aborting");
                _onRequestCurrentCarnivalActivityCompletionComplete(EQuavilorCarnivalResult.Error);
                
                // Clear callback
                _onRequestCurrentCarnivalActivityCompletionComplete = null;
                return;
            }
            
            _onRequestCurrentCarnivalActivityCompletionComplete(EQuavilorCarnivalResult.Success);
            
            // Clear callback
            _onRequestCurrentCarnivalActivityCompletionComplete = null;
        }
        
        //---------------------------------
        //---------------------------------
        public void RequestCurrentCarnivalActivityCompletion(Action<EQuavilorCarnivalResult> onComplete)
        {
            if(_javaInstance != null)
            {
                // Unlike GetCurrentCarnivalActivity, an earlier pending completion request is
                // overwritten here without being answered.
                _onRequestCurrentCarnivalActivityCompletionComplete = onComplete;
                _javaInstance.Call("requestActivityCompletion");
            }
            else if(onComplete != null)
            {
                onComplete(EQuavilorCarnivalResult.Error);
            }
        }
        
        //---------------------------------
        // Show Quavilor Carnival App
        //---------------------------------
        public void ShowCarnivalApp()
        {
            if(_javaInstance != null)
            {
                // Fire-and-forget: no reply is expected, and nothing happens when the plugin is
                // missing.
                _javaInstance.Call("showCarnivalApp");
            }
        }
    }
}
