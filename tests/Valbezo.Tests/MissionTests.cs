using System;
using System.Linq;
using UnityEngine;
using Valbezo;
using ValbezoHost;
using Xunit;

namespace Valbezo.Tests
{
	// Missions on the host's battlefield, from the program's start.
	public class MissionTests
	{
		const string Result = "UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Result(Clone)/";

		static bool MissionReady()
		{
			return WaveManager.Instance != null && WaveManager.Instance.SceneIsReady;
		}

		static Character[] Enemies()
		{
			return WaveManager.Instance.ActiveEnnemies.Select(go => go.GetComponent<Character>()).Where(c => c.IsAlive).ToArray();
		}

		// The result screen's button, once its counters have run and it can be tapped (a medal won is shown and
		// acknowledged on the way).
		static bool ResultButtonReady(string name)
		{
			PopupMedalBFF medal = UnityEngine.Object.FindObjectOfType<PopupMedalBFF>();
			if (medal != null && medal.transform.Find("Button_Ok").gameObject.activeSelf)
			{
				Commands.Click(Commands.PathOf(medal.transform) + "/Button_Ok");
			}
			GameObject button = Commands.Find(Result + name);
			return button != null && button.GetComponent<UIButton>().isEnabled;
		}

		[Fact]
		public void EnemiesShootTheShieldFirstKillsScoreCratesPayAndTheWinIsSaved()
		{
			World.StartToTitle();
			UnityEngine.Random.seed = 8;
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			Assert.True(World.RunUntil(MissionReady, 10f));
			Bunker bunker = Bunker.Instance;
			Assert.True(World.RunUntil(() => bunker.shieldPointProperties.hitPoint < ShieldManager.maxBunkerShieldHp, 60f));
			Assert.Equal(bunker.hitPointProperties.maxHitPoint, bunker.hitPointProperties.hitPoint);

			int money = Shop.Instance.CurrentMoney, points = 0, dollars = 0;
			Crate.RewardHasBeenEarnedEvent += (crate, type, amount) => dollars += type == CratePattern.ERewardType.REWARD_TYPE_DOLLARS ? amount : 0;
			Assert.True(World.RunUntil(() =>
			{
				foreach (Character enemy in Enemies())
				{
					points += enemy.scoreProperties.numberOfPoint * ScoreManager.Instance.CurrentMultiplier;
					enemy.Hit(new DamageProperties(AmmoType.E_BULLET, 1000, 1000));
				}
				foreach (Crate crate in UnityEngine.Object.FindObjectsOfType<Crate>().Where(c => c.IsAlive))
				{
					crate.Hit(new DamageProperties(AmmoType.E_BULLET, 1, 1));
				}
				return WaveManager.Instance.MissionIsFinished;
			}, 120f));
			Assert.True(dollars > 0);
			Assert.Equal(points, ScoreManager.Instance.NbPoints);
			Assert.Equal(money + dollars, Shop.Instance.CurrentMoney);

			Assert.True(World.RunUntil(() => ResultButtonReady("Button_Action"), 30f));
			Assert.True(ScoreManager.MissionIsWon("Map_02b", WaveManager.EMission.E_MISSION_EASY));
			Assert.Equal(2 * points, ScoreManager.HighScore("Map_02b", WaveManager.EMission.E_MISSION_EASY));
			Assert.Equal(money + dollars + ScoreManager.Instance.NbBonusDollarsEarnedThisMission, Shop.Instance.CurrentMoney);
			Commands.Click(Result + "Button_Action");
			Assert.True(World.RunUntil(() => Commands.Find("UIRoot") != null && WaveManager.Instance == null, 10f));
		}

		[Fact]
		public void TheFirstMissionLostSavesTheShieldWhichRegeneratesWithTime()
		{
			string folder = World.Fresh();
			World.StartToTitle(folder);
			Commands.Click("UIRoot/Camera/Panel_Title/Button_Play");
			Assert.True(World.RunUntil(MissionReady, 10f));
			Assert.Equal("Map_01", LoadingSceneManager.CurrentLevelName);
			Assert.True(World.RunUntil(() => WaveManager.Instance.MissionIsFinished, 300f));
			Assert.False(Bunker.Instance.IsAlive);
			Assert.True(World.RunUntil(() => ResultButtonReady("Button_Navigation"), 30f));
			Commands.Click(Result + "Button_Navigation");
			Assert.True(World.RunUntil(() => Commands.Find("UIRoot") != null && WaveManager.Instance == null, 10f));
			Assert.False(ScoreManager.MissionIsWon("Map_01", WaveManager.EMission.E_MISSION_EASY));
			Assert.Equal(0, ShieldManager.Instance.CurrentShieldHp);

			// 50 minutes later the armour has regained two steps of 75.
			string date;
			UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldDate", out date);
			DateTime saved = DateTime.FromBinary(long.Parse(date)).AddMinutes(-50);
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldDate", saved.ToBinary().ToString());
			UserSettingsSystem.Instance.Save();
			World.StartToTitle(folder);
			Assert.Equal(2 * ShieldManager.healAmount, ShieldManager.Instance.CurrentShieldHp);
		}
	}
}
