/*
 * The mission after the third one: once the scene is ready a narrative text tells of enemies out
 * of sight and of buildings that can be destroyed, the tutorial is stored as done and saved, and
 * the first wave (or the next tutorial) is launched.
 */
using UnityEngine;
using Valbezo;

public class TutoVisibilityAndDestructible : TutoManager
{
	[SerializeField]
	NarrativeTextInfo _narrativeTextVisibilityAndDestructible = new NarrativeTextInfo();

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
			DisplayNarrativeVisibilityAndDestructible ();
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
		DisplayNarrativeVisibilityAndDestructible ();
	}

	void DisplayNarrativeVisibilityAndDestructible ()
	{
		Wait (.1f, delegate {
			DisplayNarrativeText(_narrativeTextVisibilityAndDestructible, "_narrativeTextVisibilityAndDestructible");
		});
		FinishTuto();
	}

	void FinishTuto(){
		UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ACCOUNT, "hasFinishTutoVisibilityAndDestructible", true);
		UserSettingsSystem.Instance.Save ();
		TutoInstantiator.Instance.LaunchWaveOrNextTuto (true);
	}
}
