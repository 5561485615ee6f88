/*
 * The third mission, just after the two tutorial missions: once the scene is ready a narrative
 * text shows and the first wave is launched. A won mission ends the map tutorial: the result
 * screen's action saves hasFinishTuto3, then goes back to the main menu.
 */
using UnityEngine;
using Valbezo;

public class TutoThirdMission : TutoManager
{
	[SerializeField]
	NarrativeTextInfo _narrativeTextThirdMission = new NarrativeTextInfo();

	bool _victory;

	public override bool MissionIsNotLoosable{
		get{
			return false;
		}
	}

	public override bool MissionIsATuto{
		get{
			return false;
		}
	}

	protected override void ExtraStart ()
	{
		WaveManager.MissionHasReallyFinishedEvent += MissionHasReallyFinished;
		if (WaveManager.Instance != null && WaveManager.Instance.SceneIsReady) {
			DisplayNarrativeThirdMission ();
		} else {
			WaveManager.SceneIsReadyEvent += SceneIsReady;
		}
	}

	protected override void ExtraDestroy ()
	{
		WaveManager.MissionHasReallyFinishedEvent -= MissionHasReallyFinished;
		WaveManager.SceneIsReadyEvent -= SceneIsReady;
	}

	void SceneIsReady(){
		WaveManager.SceneIsReadyEvent -= SceneIsReady;
		DisplayNarrativeThirdMission ();
	}

	void DisplayNarrativeThirdMission ()
	{
		Wait (.1f, delegate {
			DisplayNarrativeText(_narrativeTextThirdMission, "_narrativeTextThirdMission");
		});
		TutoInstantiator.Instance.LaunchWaveOrNextTuto (true);
	}

	void MissionHasReallyFinished(bool bVictory, WaveManager.MissionDescription missionDescription){
		WaveManager.MissionHasReallyFinishedEvent -= MissionHasReallyFinished;
		_victory = bVictory;
		HideNarrativeText();
	}

	public override void ResultScreenAction() {
		if (_victory) {
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_MISSION, "hasFinishTuto3", true);
			UserSettingsSystem.Instance.Save ();
		}
		LoadingSceneManager.StartLoadingLevel ("MainMenu");
	}
}
