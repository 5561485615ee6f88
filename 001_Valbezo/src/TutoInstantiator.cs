/*
 * Picks which tutorial prefab to spawn for the current level when the in-game scene wakes. Later
 * it decides whether the wave starts or the farewell tutorial replaces the current tutorial
 * manager. Awake registers this component with the scene through a static accessor, which is what
 * Instance reads, so other code can reach LaunchWaveOrNextTuto; OnDestroy releases that accessor.
 * The choice depends on the level name from the loading scene manager, the mission variables,
 * flags in the account save and shop ownership of the auto-fire items. A build config variable can
 * switch tutorials off: Awake then spawns nothing, and LaunchWaveOrNextTuto just starts the wave.
 */
using UnityEngine;
using Valbezo;

public class TutoInstantiator : MonoBehaviour
{
	[SerializeField]
	private bool _forceTuto = false;

	[SerializeField]
	private EForcedTuto _forcedNextTuto = EForcedTuto.E_NONE;

	[SerializeField]
	private GameObject _tutoFirstMissionPrefab = null;

	[SerializeField]
	private GameObject _tutoSecondMissionPrefab = null;

	[SerializeField]
	private GameObject _tutoThirdMissionPrefab = null;

	[SerializeField]
	private GameObject _tutoVisibilityAndDestructiblePrefab = null;

	[SerializeField]
	private GameObject _tutoCoverPrefab = null;

	[SerializeField]
	private GameObject _tutoGoodByPrefab = null;

	[SerializeField]
	private GameObject _tutoMachineGunPrefab = null;

	[SerializeField]
	private GameObject _tutoDedeLaBraisePrefab = null;

	[SerializeField]
	private GameObject _tutoAutoFirePrefab = null;



	[System.Serializable]
	private enum EForcedTuto
	{
		E_NONE,
		E_FORCED_TUTO_GOOD_BY,
		E_NO_BASE_TUTO_AND_GOOD_BY_IMPOSSIBLE
	}
	
	/// <summary>
	/// Static because Instance is static. It is set in Awake and cleared in OnDestroy, so Instance
	/// returns null before any Awake and after destruction.
	/// </summary>
	private static InGameScene.InGameSceneAccessor _accessor = null;
	
	private bool BaseTuto(EForcedTuto eForced)
	{
		return eForced != EForcedTuto.E_NO_BASE_TUTO_AND_GOOD_BY_IMPOSSIBLE;
	}

	private bool GoodByTuto(EForcedTuto eForced)
	{
		return eForced == EForcedTuto.E_FORCED_TUTO_GOOD_BY;
	}

	/// <summary>
	/// True only when the build config exists, defines the debug key and holds "true" in any letter
	/// case, such as "TRUE" or "True". A missing key or any other value leaves tutorials on.
	/// </summary>
	private bool TutoDeactivated()
	{
		return BuildConfigVariables.Instance != null
								&& BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.DeactivateTuto")
								&& BuildConfigVariables.Instance.GetVariable("com.valbezo.game.debug.DeactivateTuto").ToLower().CompareTo("true") == 0;
	}

	/// <summary>
	/// Gives back the scene accessor taken in Awake and clears the shared static, so Instance
	/// returns null again.
	/// </summary>
	void OnDestroy()
	{
		_accessor.DismissAccessor();
		_accessor = null;
	}

	public static TutoInstantiator Instance
	{
		// Goes through the scene instance that Awake fills in, instead of returning a reference
		// kept on this class.
		get { return _accessor == null ? null : _accessor.InGameSceneInstance.TutoInstantiatorInstance;}
	}

	private void Awake() 
	{
		// Must happen before other code reads Instance, because the getter follows the reference
		// registered on the next line.
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.TutoInstantiatorInstance = this;

        bool booleanInGameSave = false;
        bool booleanInStore = false;
        string levelName = LoadingSceneManager.CurrentLevelName;

		// Branches are tested top to bottom and the first match wins, so each Awake spawns at most
		// one tutorial prefab. A level that matches nothing, or whose prefab is unassigned, gets
		// no tutorial.
		if (TutoDeactivated())
		{
			ValbezoDebug.Log("[TutoInstantiator] Tuto Deactivated!");
		}
		else if (booleanInGameSave)
		{
			bool tutoRequesteIsAvailable = false;
			if (BaseTuto(_forcedNextTuto))
			{
				// Each level of the base tuto has a different prefab.
				if (levelName == "Map_01" && _tutoFirstMissionPrefab != null)
				{
					Instantiate(_tutoFirstMissionPrefab);
					tutoRequesteIsAvailable = true;
				}
				else if (levelName == "Map_02a" && _tutoSecondMissionPrefab != null)
				{
					Instantiate(_tutoSecondMissionPrefab);
					tutoRequesteIsAvailable = true;
				}
				else if (levelName == "Map_02b" && _tutoThirdMissionPrefab != null)
				{
					Instantiate(_tutoThirdMissionPrefab);
					tutoRequesteIsAvailable = true;
				}
				else if (levelName == "Map_03a" && _tutoVisibilityAndDestructiblePrefab != null)
				{
					Instantiate(_tutoVisibilityAndDestructiblePrefab);
					tutoRequesteIsAvailable = true;
				}
				else if (levelName == "Map_03b" && _tutoMachineGunPrefab != null)
				{
					Instantiate(_tutoMachineGunPrefab);
					tutoRequesteIsAvailable = true;
				}
				else if (levelName == "Map_04b" && _tutoDedeLaBraisePrefab != null)
				{
					Instantiate(_tutoDedeLaBraisePrefab);
					tutoRequesteIsAvailable = true;
				}
				else if (levelName == "Map_05a" && _tutoCoverPrefab != null)
				{
					Instantiate(_tutoCoverPrefab);
					tutoRequesteIsAvailable = true;
				}
				else if (levelName == "Map_05b" && _tutoAutoFirePrefab != null)
				{
					Instantiate(_tutoAutoFirePrefab);
					tutoRequesteIsAvailable = true;
				}
			}

			if (!tutoRequesteIsAvailable && _forcedNextTuto == EForcedTuto.E_FORCED_TUTO_GOOD_BY)
			{
				ValbezoDebug.LogError("[TutoInstantiator] The tuto Goodby is not launched directly in a normal case...");
				Instantiate(_tutoGoodByPrefab);
			}
		}
		else if (MissionVariables.Instance != null && MissionVariables.Instance.nextMission == WaveManager.EMission.E_MISSION_TUTO)
		{
			// This is the special case of the help menu inside.
			if (levelName == "Map_01" && _tutoFirstMissionPrefab != null)
			{
				Instantiate(_tutoFirstMissionPrefab);
			}
			else if (levelName == "Map_02a" && _tutoSecondMissionPrefab != null)
			{
				Instantiate(_tutoSecondMissionPrefab);
			}
			else
			{
				ValbezoDebug.LogError("[TutoInstantiator] Attempting to launch a Tuto mission on " + levelName + "!");
			}
		}
		else if (!(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_ACCOUNT, "hasFinishTuto3", out booleanInStore) && booleanInStore)
					&& levelName == "Map_02b" && _tutoThirdMissionPrefab != null)
		{
			// Just after the base tuto: hasFinishTuto3.
			Instantiate(_tutoThirdMissionPrefab);																												
		}
		else if (!(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_ACCOUNT, "hasFinishTutoVisibilityAndDestructible", out booleanInStore) && booleanInStore)
					&& levelName == "Map_03a" && _tutoVisibilityAndDestructiblePrefab != null)
		{
			// Just after the "destructible" mission: hasFinishTutoVisibilityAndDestructible.
			Instantiate(_tutoVisibilityAndDestructiblePrefab);
		}
		else if (levelName == "Map_03b" && _tutoMachineGunPrefab != null)
		{
			// The machingun tuto is the first onle: Default EquippedWeapon are not the good ones!
			Instantiate(_tutoMachineGunPrefab);
		}
		else if (levelName == "Map_04b" && _tutoDedeLaBraisePrefab != null)
		{
			// DedeLaBraise activate the flamethrower tuto.
			Instantiate(_tutoDedeLaBraisePrefab);
		}
		else if (!(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_ACCOUNT, "hasFinishTutoCover", out booleanInStore) && booleanInStore)
					&& levelName == "Map_05a" && _tutoCoverPrefab != null)
		{
			// Just after the "machingun" mission: hasFinishTutoCover.
			Instantiate(_tutoCoverPrefab);
		}
		else if (!HasUpgradedAutoFire() && levelName == "Map_05b" && _tutoAutoFirePrefab != null)
		{
			// Just after the "flamethrower" mission: hasFinishTutoAutoFire.
			Instantiate(_tutoAutoFirePrefab);
		}
	}

	private bool HasUpgradedAutoFire()
	{
		// AutoFire upgrades are not debloqued at the same time thata why both of them.
		GameItem machineGunAutoFireItem = Shop.Instance.GetGameItem("PowerMachineGunAutoFire");
		GameItem bombsAutoFireItem = Shop.Instance.GetGameItem("PowerFlamethrowerAutoFire");

		// Owning just one of the two items is enough, so owning only the flamethrower auto-fire
		// still returns true.
		return machineGunAutoFireItem.IsOwned || bombsAutoFireItem.IsOwned;
	}

	/// <summary>
	/// Ends the pre-wave phase by either starting the wave through WaveManager or swapping the
	/// current tutorial manager for the farewell tutorial.
	/// </summary>
	public void LaunchWaveOrNextTuto(bool fromBaseTuto)
	{
		bool tutoRequesteIsAvailable = false;
		if (tutoRequesteIsAvailable)
		{
			if (GoodByTuto(_forcedNextTuto))
			{
				Instantiate(_tutoGoodByPrefab);
			}
			else 
			{
				WaveManager.Instance.LaunchWave();
			}
		}
		else 
		{
			 ValbezoDebug.Log("[TutoInstantiator] LaunchWaveOrNextTuto.");
			// With tutorials switched off, the wave starts at once and no save flag is read.
			if (TutoDeactivated())
			{
				ValbezoDebug.Log("[TutoInstantiator] Tuto Deactivated!");
				WaveManager.Instance.LaunchWave();
				return;
			}

			// Event tutos
			bool booleanInStore;
			bool hasFinishTutoVisibilityAndDestructible = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_ACCOUNT, "hasFinishTutoVisibilityAndDestructible", out booleanInStore) && booleanInStore;
			bool hasFinishTutoCover = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_ACCOUNT, "hasFinishTutoCover", out booleanInStore) && booleanInStore;

			bool hasFinishTutoGoodBy = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_ACCOUNT, "hasFinishTutoGoodBy", out booleanInStore) && booleanInStore;
			// The farewell tutorial runs only when the visibility/destructible and cover tutorials
			// are both finished, the farewell tutorial is not, and its prefab is assigned. For
			// example, cover done, visibility done and farewell not done spawns it; any other
			// combination starts the wave.
			if (hasFinishTutoCover && hasFinishTutoVisibilityAndDestructible && !hasFinishTutoGoodBy && _tutoGoodByPrefab != null)
			{
				ValbezoDebug.Log("[TutoInstantiator] Tuto Good By.");
				// DestroyImmediate removes the current TutoManager within this call rather than at
				// the end of the frame. The scene's reference is cleared before the farewell
				// prefab is created, so nothing still reaches the destroyed manager through the
				// scene.
				DestroyImmediate(TutoManager.Instance.gameObject);
				_accessor.InGameSceneInstance.TutoManagerInstance = null;
				Instantiate(_tutoGoodByPrefab);
			}
			else
			{
				ValbezoDebug.Log("[TutoInstantiator] Launching first wave.");
				WaveManager.Instance.LaunchWave();
			}
		}
	}
}
