/*
 * Drives start-up from Unity's Update while the stage is active. It initializes every
 * SystemInitializer component on the same GameObject in ascending Priority order, then shows the
 * loading stage, collects the next stage's initialization list and runs it.
 * _currentInitializationStep advances by one on each Update in which _withinInitialization is
 * false. Steps below the system count initialize systems, the step equal to the count shows the
 * loading stage, the next one gathers the list, and every later step polls the list entries'
 * Init() within a 50 ms budget per frame. When the list is exhausted the heap is grown, and on the
 * following frames control passes to _nextStage.
 */
using System;
using System.Collections.Generic;
using Valbezo;
using UnityEngine;
using System.Diagnostics;

public class SystemsInitStage : ConcurentStages
{
    [SerializeField]
    private AbstractStage _nextStage;
    [SerializeField]
    private AbstractStage _loadingStage;

    /// <summary>
    /// Set once the gathered list is exhausted; from then on Update only finishes up and hands
    /// over.
    /// </summary>
    private bool _systemsAreInitialized;
    private bool _withinInitialization;

    /// <summary>
    /// Starts at -1 so the first increment in Update selects the first system.
    /// </summary>
    private int _currentInitializationStep = -1;
    /// <summary>
    /// Index of the gathered stage whose Init() is being called.
    /// </summary>
    private int _cursorInInitList;
    /// <summary>
    /// Number of false returns from the current gathered stage; reset when it succeeds and used
    /// only in the loading-times label.
    /// </summary>
    private int _numberOfInitForOneStage;
    private List<AbstractStage> _gatheredInitList = new List<AbstractStage>();

    private List<SystemInitializer> _systems;
    /// <summary>
    /// Splits the hand-over over two frames: one logs the loading times, the next switches stages.
    /// </summary>
    private bool _loadingTimesLogged;

    void Update()
    {
        if (StageIsActive == false)
        {
            return;
        }


        if (_systemsAreInitialized)
        {
            if (_loadingTimesLogged)
            {
                GoToNextStage();
            }
            else
            {
                LogLoadingTimes();
                _loadingTimesLogged = true;
            }
        }
        else if (_withinInitialization == false)
        {
            if (_systems == null)
            {
                // Collected on the first pass only, so just the components present at that moment
                // are included.
                _systems = new List<SystemInitializer>(GetComponents<SystemInitializer>());
                // A negative difference puts x first: for priorities 1 and 5, 1 - 5 = -4, so
                // priority 1 runs first.
                _systems.Sort(delegate(SystemInitializer x, SystemInitializer y)
                              {
                                  return (x.Priority - y.Priority);
                              });
            }

            ++_currentInitializationStep;

            if (_currentInitializationStep < _systems.Count)
            {
                SystemInitializer system = _systems[_currentInitializationStep];
                UnityEngine.Debug.Log("[SystemsInitializationStage] Initialize" + system.Name);
                AddNameInLoadingTimes("Initialize" + system.Name);
                // The completion delegate clears _withinInitialization; the step counter itself
                // moves on in a later Update.
                _withinInitialization = true;
                system.InitSystem(
                          delegate()
                          {
                              _withinInitialization = false;
                          }
                      );
            }
            else if (_currentInitializationStep == _systems.Count)
            {
                ValbezoDebug.Log("[SystemsInitializationStage] Displaying loading stage!");
                AddNameInLoadingTimes("Displaying loading stage");
                if (_loadingStage != null)
                {
                    _loadingStage.EnterStage();
                }
            }
            else if (_currentInitializationStep == (_systems.Count + 1))
            {
                ValbezoDebug.Log("[SystemsInitializationStage] Initialize next stages!");
                AddNameInLoadingTimes("GatherInitializationList");
                // The list is cleared and the cursor reset so the list is built fresh from
                // _nextStage.
                _gatheredInitList.Clear();
                _cursorInInitList = 0;
                _nextStage.GatherInitializationList(this, ref _gatheredInitList);
            }
            else
            {
                Stopwatch stopWatch = Stopwatch.StartNew();
                int count = 0;
                // Time-boxed so that each frame returns to Unity after roughly 50 ms; count
                // records how many Init() calls fit in that frame.
                while (stopWatch.ElapsedMilliseconds < 50 && !_systemsAreInitialized )
                {
                    ++count;
                    // End of the list, including an empty list: the heap is grown once and the
                    // stage is marked done, which also ends the loop.
                    if (_cursorInInitList >= _gatheredInitList.Count)
                    {
                        MakeTheHeapLarger();
                        _systemsAreInitialized = true;
                    }
                    else
                    {
                        AddNameInLoadingTimes("InitStageAtIndex" + _cursorInInitList + " ( " + _gatheredInitList[_cursorInInitList].name + "), InitNumber = " + _numberOfInitForOneStage);
                        // A false return leaves the cursor in place, so the same stage is called
                        // again, in this frame if time remains.
                        if (_gatheredInitList[_cursorInInitList].Init() == true)
                        {
                            ++_cursorInInitList;
                            _numberOfInitForOneStage = 0;
                        }
                        else
                        {
                            ++_numberOfInitForOneStage;
                        }
                    }
                }

                UnityEngine.Debug.Log("[SystemsInitializationStage] Count = " + count);
            }
        }
    }

    private void AddNameInLoadingTimes(string name)
    {

    }

    private void SetTimeInLoadingTimes(float time)
    {

    }

    private void LogLoadingTimes()
    {

    }

    /// <summary>
    /// Leaves the loading stage if there is one, then this stage, before entering _nextStage.
    /// </summary>
    private void GoToNextStage()
    {
        if (_loadingStage != null)
        {
            _loadingStage.LeaveStage();
        }
        LeaveStage();
        _nextStage.EnterStage();
    }

    private void MakeTheHeapLarger()
    {
        // Number of roughly 1 MB blocks to allocate; the default of 0 allocates nothing.
        int platformHeapSizeMultiplier = BuildConfigVariables.Instance.GetVariableAsInteger("valbezo.systems.increasedheapsize", 0);

        // Each block holds 1024 byte arrays of 1024 bytes; a value of 3 allocates about 3 MB,
        // which is unreachable once the method returns.
        var array = new object[platformHeapSizeMultiplier];
        for (var j = 0; j < platformHeapSizeMultiplier; ++j)
        {
            array[j] = new object[1024];

            // 1 ko
            var array2 = (object[])array[j];
            for (int i = 0; i < 1024; i++)
            {
                ((object[])array[j])[i] = new byte[1024];
            }
        }
    }
}
