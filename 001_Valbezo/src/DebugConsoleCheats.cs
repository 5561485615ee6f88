/*
 * Debug console module under the Cheats category whose commands change game or save state directly
 * from their arguments. Each command takes an object array whose entries are read as strings.
 * levelList feeds both the level-name suggestions and the mission completion flags.
 */
using System.Collections.Generic;
using System.Linq;
using Valbezo;
using UnityEngine;

public class DebugConsoleCheats : MonoBehaviour, IDebugConsoleModule 
{
	string[] levelList = {	"Map_02a", 
							"Map_02b", 
							"Map_03a", 
							"Map_03b", 
							"Map_05b", 
							"Map_06a", 
							"Map_06b", 
							"Map_07a", 
							"Map_07b",
							"Map_08a", 
							"Map_08b", 
							"Map_09a", 
							"Map_09b", 
							"Map_10a", 
							"Map_10b", 
							"Map_10c" };

	#region Module

	//is this module always relevant (even if not in the right scene)
	public bool RelevantAsCategory()
	{
		return true;
	}

	public string NameAsCategory{get{return "Cheats";}}

	public List<string> GetCommands()
	{
		return new List<string>();
	}

	#endregion

	public void FinishMission(object[] args)
	{
		// Only the exact string Victory wins; any other value ends the mission as lost.
		string res = (string)args[0];

		if(res == "Victory")
		{
			WaveManager.Instance.HandleVictoryOrGameOverDebug(true);
		}
		else
		{
			WaveManager.Instance.HandleVictoryOrGameOverDebug(false);
		}
	}

	public void GoToLevel(object[] args)
	{
		string level = (string)args[0];
		string diff = (string)args[1];

		// An empty level name does nothing. The difficulty maps Elite to hard, Tuto to tutorial
		// and anything else to easy before loading.
		if (level != string.Empty)
		{
			if (diff == "Elite")
				MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_HARD;
			else if (diff == "Tuto")
				MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_TUTO;
			else
				MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_EASY;
			LoadingSceneManager.StartLoadingLevel(level);
		}
	}

	public List<string> GoToLevelParams(List<string> chosenArguments)
	{
		// Suggests level names only for the first argument; later arguments get no suggestions.
		if(chosenArguments.Count == 0)
		{
			List<string> result = levelList.ToList();
			
			return result;
		}

		return new List<string>();
	}

	public void SetGrade(object[] args)
	{
		string arg = (string)args[0];
		// int.Parse throws on a non-numeric grade; the grade is stored with total XP reset to 0.
		int param = int.Parse(arg);

		UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Local, "playerLevelIndex", param);
		UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Local, "totalXp", 0);
	}

	public void FreeMoney(object[] args)
	{
		if (args.Length <= 0)
		{
			ValbezoDebug.LogError("Not enough args");
			return;
		}

		string moneyName = Shop.Instance.MoneyName;
		Shop shop = Shop.Instance;
		ShopEntry entry = shop.GetShopEntry(moneyName);
		// Parsed as long but cast to int unchecked, so 4294967297 gives 1.
		long? money = long.Parse(args[0].ToString());
		int parsedmoney = (int)money.Value;
		bool result = entry.Give(parsedmoney);
		ValbezoDebug.Log("Shop.FreeMoney() returned: " + result+" for "+money.Value);
	}

	public void UpgradeAllWeapons(object[] args)
	{
		foreach (AbstractWeapon.EWeapon eWeapon in AbstractWeapon.GetNonNullWeapons())
		{
			AbstractWeapon weapon = AbstractWeapon.GetInstance(eWeapon);
			if(weapon != null)
			{
				foreach (AbstractWeapon.UpgradeInfo u in AbstractWeapon.weaponInfoByWeaponType[(int)eWeapon])
				{
					weapon.Upgrade(u.eUpgrade);
				}
			}
		}
	}

	public void GiveAllGoodies(object[] args)
	{
		WarGoodiesManager.Instance.GiveAllWarGoodies();
	}

	public void SetAllMissionFinished(object[] args)
	{
		foreach(string level in levelList)
		{
			// Keys join the level name and the enum name, e.g. Map_02a with E_MISSION_EASY gives
			// Map_02aE_MISSION_EASY; all three difficulties are set to true.
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Local, level+WaveManager.EMission.E_MISSION_TUTO, true);
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Local, level+WaveManager.EMission.E_MISSION_EASY, true);
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Local, level+WaveManager.EMission.E_MISSION_HARD, true);
		}
	}
}
