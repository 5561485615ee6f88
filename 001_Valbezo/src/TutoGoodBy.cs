/*
 * Last tutorial step. Once the wave manager reports the scene ready, either at once or later
 * through its ready event, it schedules the goodbye narrative 0.1 s ahead. It then stores the
 * finished flag and launches the wave straight away.
 */
using UnityEngine;
using Valbezo;

public class TutoGoodBy : TutoManager
{
	[SerializeField]
	NarrativeTextInfo _narrativeTextGoodBy = new NarrativeTextInfo();
	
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
		if (WaveManager.Instance != null && WaveManager.Instance.SceneIsReady) {
			DisplayNarrativeGoobBy ();
		} else {
			WaveManager.SceneIsReadyEvent += SceneIsReady;
		}
	}
	
	protected override void ExtraDestroy ()
	{
		WaveManager.SceneIsReadyEvent -= SceneIsReady;
	}

	void SceneIsReady(){
		WaveManager.SceneIsReadyEvent -= SceneIsReady;
		DisplayNarrativeGoobBy ();
	}
	
	void DisplayNarrativeGoobBy ()
	{
		Wait (.1f, delegate {
			DisplayNarrativeText(_narrativeTextGoodBy, "_narrativeTextGoodBy");
		});
		FinishTuto();
	}
	
	void FinishTuto(){
		// Stored as true so the saved mission values record this step as done.
		UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_MISSION, "hasFinishTutoGoodBy", true);
		WaveManager.Instance.LaunchWave ();
	}
}
