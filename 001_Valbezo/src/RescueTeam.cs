/*
 * A scene-wide rescue effect: the SimpleFx on this object plus a timed change of the global fog.
 * Awake registers the instance through the InGameScene accessor so that Instance can return it,
 * and OnDestroy releases the accessor. LaunchFx blends the fog from its current settings to the
 * configured colour and density over _arrivalDuration. StopFx blends it back over _endDuration and
 * restores whether fog was enabled. FogInfo.Update runs every frame and drives both blends from
 * its GameplayTimer.
 */
using UnityEngine;

public class RescueTeam : MonoBehaviour
{
	/// <summary>
	/// The accessor is static, so the last RescueTeam to run Awake is the one registered. It is
	/// null after OnDestroy, and Instance then returns null.
	/// </summary>
	private static InGameScene.InGameSceneAccessor _accessor = null;

    [System.Serializable]
    class FogInfo
    {
        [SerializeField] Color _fogColor = new Color(0, 1, 0, 1);
        [SerializeField] float _fogDensity = 0.005f;
        [SerializeField] float _arrivalDuration = 1f, _endDuration = 1f;

		GameplayTimer _timer = new GameplayTimer();

        bool _arriving = false, _departing = false;
        Color _oldFogColor; float _oldFogDensity; bool _oldFog;
        
        public void Play()
        {
            _oldFog = RenderSettings.fog;
            // When fog was off, the blend starts from black at zero density. Fog is enabled at
            // once but fades in instead of appearing suddenly.
            if (!RenderSettings.fog)
            {
                RenderSettings.fog = true;
                _oldFogColor = Color.black;
                _oldFogDensity = 0;
            }
            else
            {
                _oldFogColor = RenderSettings.fogColor;
                _oldFogDensity = RenderSettings.fogDensity;

            }
            _arriving = true;

			// Stopping before setting the duration restarts the timer from zero, even if another
			// phase was still running.
			_timer.Stop();
			_timer.TimerDuration = _arrivalDuration;
			_timer.StartTimer();
        }

        public void Stop()
        {
            // _arriving is not cleared here. If Stop comes during arrival, both branches run in
            // the same Update, and the departing branch runs second, so its values win.
            _departing = true;

			_timer.Stop();
			_timer.TimerDuration = _endDuration;
			_timer.StartTimer();
        }

        public bool Update()
        {
			_timer.Update();

            if (_arriving)
            {
                if (!_timer.inTimer)
                {
                    RenderSettings.fogColor = _fogColor;
                    RenderSettings.fogDensity = _fogDensity;

                    _arriving = false;
                }
                else
                {
					float timeRatio = _timer.timerRatio;
                    RenderSettings.fogColor = Color.Lerp(_oldFogColor, _fogColor, timeRatio);
                    RenderSettings.fogDensity = Mathf.Lerp(_oldFogDensity, _fogDensity, timeRatio);
                }
            }
            if (_departing)
            {
                if (!_timer.inTimer)
                {
                    // The saved values are restored, including whether fog was enabled at all.
                    RenderSettings.fogColor = _oldFogColor;
                    RenderSettings.fogDensity = _oldFogDensity;
                    RenderSettings.fog = _oldFog;

                    _departing = false;

                    // The return value reports when departure is finished, but RescueTeam.Update
                    // discards it.
                    return false;
                }
                else
                {
					float timeRatio = _timer.timerRatio;
                    RenderSettings.fogColor = Color.Lerp(_fogColor, _oldFogColor, timeRatio);
                    RenderSettings.fogDensity = Mathf.Lerp(_fogDensity, _oldFogDensity, timeRatio);
                }
            }

            return true;
        }
    }

	[SerializeField] FogInfo _fog = new FogInfo();

	bool playing = false;
	bool finishPlaying = false;

	public static RescueTeam Instance
	{
		get {
			return (_accessor == null ? null : _accessor.InGameSceneInstance.RescueTeamInstance);
		}
	}

	void OnDestroy()
	{
		_accessor.DismissAccessor();
		_accessor = null;
	}

	void Awake()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.RescueTeamInstance = this;
	}

	void Update()
	{
        _fog.Update();
	}

	public void LaunchFx()
	{
		// finishPlaying is set by StopFx and cleared only by the StartFx completion callback, so a
		// relaunch is refused until that callback has run.
		if (playing || finishPlaying)
		{
			ValbezoDebug.LogError("[RescueTeam] Already playing fx!");
			return;
		}
		playing = true;
		finishPlaying = false;

        _fog.Play();
        GetComponent<SimpleFx>().StartFx((GameObject p) => { finishPlaying = false; });
		ValbezoDebug.Log("[RescueTeam] Launching fx.");
	}

	public void StopFx()
	{
		playing = false;
		finishPlaying = true;

        _fog.Stop();
        GetComponent<SimpleFx>().StopFx();
        ValbezoDebug.Log("[RescueTeam] Stopping fx.");
	}
}
