/*
 * Simulates the rewards service in memory and answers every request synchronously, using values
 * from build configuration variables. Initialize loads three activity ids, and Connect logs the
 * user in and offers one configured prize. Activities are served in a cycle: each one must be
 * fetched with GetCurrentCarnivalActivity before RequestCurrentCarnivalActivityCompletion succeeds
 * and moves on to the next.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Valbezo
{
    //---------------------------------
    // FakeQuavilorCarnivalDriver
    //---------------------------------
    class FakeQuavilorCarnivalDriver : IQuavilorCarnivalDriver
    {
        /// <summary>
        /// Becomes true on the first Connect and is never reset, not even by MarkPrizesDelivered.
        /// </summary>
        private bool _isLoggedIn = false;
        
        private List<QuavilorCarnivalPrize> _prizes = null;
        private List<QuavilorCarnivalActivity> _activities = null;
        /// <summary>
        /// Index into _activities, starting at 0; it advances only on a successful completion
        /// request.
        /// </summary>
        private int _currentActivityIndex;
        /// <summary>
        /// Enforces the fetch-then-complete order; cleared again after each successful completion.
        /// </summary>
        private bool _currentActivityHasBeenRequested;
        
        //---------------------------------
        //---------------------------------        
        public FakeQuavilorCarnivalDriver()
        {          
        }
        
        private void AddActivityFromBuildConfigVar(string buildConfigName)
        {
            // A missing or empty variable is logged and skipped, so _activities can hold fewer
            // than three entries.
            string activity = BuildConfigVariables.Instance.GetVariable(buildConfigName);
            if(!string.IsNullOrEmpty(activity))
            {
                _activities.Add(new QuavilorCarnivalActivity(activity));
            }
            else
            {
                Debug.LogError("[QuavilorCarnival] Missing build config var: " + buildConfigName);
            }
        }
        
        //---------------------------------
        // Initialize
        //---------------------------------
        public void Initialize(Action onInitComplete)
        {
            // Must run before GetCurrentCarnivalActivity, which indexes this list directly.
            _activities = new List<QuavilorCarnivalActivity>();
            AddActivityFromBuildConfigVar("valbezo.quavilorcarnival.activity.easy");
            AddActivityFromBuildConfigVar("valbezo.quavilorcarnival.activity.medium");
            AddActivityFromBuildConfigVar("valbezo.quavilorcarnival.activity.hard");
            
            if(onInitComplete != null)
            {
                onInitComplete();
            }
        }
        
        //---------------------------------
        //---------------------------------
        public bool IsLoggedIn 
        {   
            get { return _isLoggedIn; }
        }

        //---------------------------------
        //---------------------------------
        public void Connect(Action<EQuavilorCarnivalResult, List<QuavilorCarnivalPrize>> onComplete)
        {
            // Always succeeds, and the prize list is rebuilt on every call, so reconnecting offers
            // the configured prize again.
            _isLoggedIn = true;
            
            // Create a prize:
            _prizes = new List<QuavilorCarnivalPrize>();
            
            string prize = BuildConfigVariables.Instance.GetVariable("valbezo.quavilorcarnival.prize.1");
            if(!string.IsNullOrEmpty(prize))
            {
                // Only the id comes from configuration; the other prize fields stay empty.
                _prizes.Add(new QuavilorCarnivalPrize(prize, string.Empty, string.Empty, string.Empty, string.Empty));
            }
            else
            {
                Debug.LogError("[QuavilorCarnival] Missing build config var: valbezo.quavilorcarnival.prize.1");
            }
            
            if(onComplete != null)
            {
                onComplete(EQuavilorCarnivalResult.Success, _prizes);
            }
        }
        
        //---------------------------------
        //---------------------------------
        public void MarkPrizesDelivered(List<QuavilorCarnivalPrize> prizes, Action<EQuavilorCarnivalResult> onComplete)
        {
            // Drops the list whichever prizes were passed; the next Connect rebuilds it.
            _prizes = null;
            if(onComplete != null)
            {
                onComplete(EQuavilorCarnivalResult.Success);
            }
        }
        
        //---------------------------------
        //---------------------------------
        public void GetCurrentCarnivalActivity(Action<EQuavilorCarnivalResult, QuavilorCarnivalActivity> onComplete)
        {
            // Set even when onComplete is null, so a completion can follow a fetch that had no
            // listener.
            _currentActivityHasBeenRequested = true;
            if(onComplete != null)
            {
                onComplete(EQuavilorCarnivalResult.Success, _activities[_currentActivityIndex]);
            }
        }
        
        //---------------------------------
        //---------------------------------
        public void RequestCurrentCarnivalActivityCompletion(Action<EQuavilorCarnivalResult> onComplete)
        {
            if(onComplete != null)
            {
                // With a null callback nothing changes: the index stays put and the fetch flag
                // stays set.
                if(_currentActivityHasBeenRequested)
                {
                    onComplete(EQuavilorCarnivalResult.Success);
                    // Cycles through the loaded activities. Completing the last one wraps to
                    // index 0, which returns to the first activity.
                    _currentActivityIndex = (_currentActivityIndex + 1) % _activities.Count;
                    _currentActivityHasBeenRequested = false;
                }
                else
                {
                    ValbezoDebug.LogError("[QuavilorCarnival] Trying to complete activity before getting current activity");
                    onComplete(EQuavilorCarnivalResult.Error);
                }
            }
        }
        
        //---------------------------------
        // Show Quavilor Carnival App
        //---------------------------------
        public void ShowCarnivalApp()
        {
            ValbezoDebug.Log("[QuavilorCarnival] Show Carnival App!");
        }
    }
}
