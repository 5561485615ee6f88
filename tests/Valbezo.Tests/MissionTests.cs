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
		const string Hud = "UI Root (HUD)/Camera_HUD/HUD/";
		const string Popups = "UI Root (HUD)/Camera_HUD/Anchor_Popup/";

		// From the start: the title, then the map's mission loaded as the brief's Start loads it, and ready.
		static void StartMission(string map, params string[] owned)
		{
			World.StartToTitle();
			foreach (string item in owned)
			{
				Shop.Instance.GetGameItem(item).Give(1);
			}
			UnityEngine.Random.seed = 8;
			LoadingSceneManager.StartLoadingLevel(map);
			Assert.True(World.RunUntil(MissionReady, 10f));
			// A map that gives a free air support to a player who has none shows its popup, which waits for OK.
			Commands.Click(Popups + "PopupFreeAirSupportGift/Button_Ok");
		}

		// One frame's shots: every live enemy killed (the points they bring counted), every crate on the ground opened.
		static int KillAllAndOpenCrates()
		{
			int points = 0;
			foreach (Character enemy in Enemies())
			{
				points += enemy.scoreProperties.numberOfPoint * ScoreManager.Instance.CurrentMultiplier;
				enemy.Hit(new DamageProperties(AmmoType.E_BULLET, 1000, 1000));
			}
			foreach (Crate crate in UnityEngine.Object.FindObjectsOfType<Crate>().Where(c => c.IsAlive))
			{
				crate.Hit(new DamageProperties(AmmoType.E_BULLET, 1, 1));
			}
			return points;
		}

		static int Money
		{
			get { return Shop.Instance.CurrentMoney; }
		}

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
			StartMission("Map_02b");
			Bunker bunker = Bunker.Instance;
			Assert.True(World.RunUntil(() => bunker.shieldPointProperties.hitPoint < ShieldManager.maxBunkerShieldHp, 60f));
			Assert.Equal(bunker.hitPointProperties.maxHitPoint, bunker.hitPointProperties.hitPoint);

			int money = Shop.Instance.CurrentMoney, points = 0, dollars = 0;
			Crate.RewardHasBeenEarnedEvent += (crate, type, amount) => dollars += type == CratePattern.ERewardType.REWARD_TYPE_DOLLARS ? amount : 0;
			Assert.True(World.RunUntil(() => (points += KillAllAndOpenCrates()) >= 0 && WaveManager.Instance.MissionIsFinished, 120f));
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
		public void AMissionLostSavesTheShieldWhichRegeneratesWithTime()
		{
			// An armour full since 2 h 10 min: once it is lost, the next repair is a whole 24 minutes away.
			string folder = World.Fresh();
			World.StartToTitle(folder);
			SaveShieldDate(DateTime.Now.AddMinutes(-130));
			World.StartToTitle(folder);
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			Assert.True(World.RunUntil(MissionReady, 10f));
			Commands.Click(Popups + "PopupFreeAirSupportGift/Button_Ok");
			Assert.True(World.RunUntil(() => WaveManager.Instance.MissionIsFinished, 300f));
			Assert.False(Bunker.Instance.IsAlive);
			Assert.True(World.RunUntil(() => ResultButtonReady("Button_Navigation"), 30f));
			Commands.Click(Result + "Button_Navigation");
			Assert.True(World.RunUntil(() => Commands.Find("UIRoot") != null && WaveManager.Instance == null, 10f));
			Assert.False(ScoreManager.MissionIsWon("Map_02b", WaveManager.EMission.E_MISSION_EASY));
			Assert.Equal(0, ShieldManager.Instance.CurrentShieldHp);
			Assert.True(ShieldManager.Instance.TimeBeforeShieldHeal.TotalMinutes > 23);

			// 50 minutes later the armour has regained two steps of 75.
			string date;
			UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldDate", out date);
			SaveShieldDate(DateTime.FromBinary(long.Parse(date)).AddMinutes(-50));
			World.StartToTitle(folder);
			Assert.Equal(2 * ShieldManager.healAmount, ShieldManager.Instance.CurrentShieldHp);
		}

		// The hit points one rifle tap takes off the first enemy in range, in a mission with the given shop items owned.
		static int RifleTapDamage(params string[] owned)
		{
			StartMission("Map_02b", owned.Concat(new[] { "PowerRifle" }).ToArray());
			Character enemy = null;
			Assert.True(World.RunUntil(() => (enemy = Enemies().FirstOrDefault(c => c.transform.position.z < 150f)) != null, 30f));
			Vector3 p = Camera.main.WorldToScreenPoint(enemy.GetComponent<Collider>().bounds.center);
			Commands.Execute(FormattableString.Invariant($"touch {p.x:0},{p.y:0}"));
			Commands.Execute("release");
			Assert.True(World.RunUntil(() => enemy.hitPointProperties.hitPoint < enemy.hitPointProperties.maxHitPoint, 5f));
			return enemy.hitPointProperties.maxHitPoint - Math.Max(0, enemy.hitPointProperties.hitPoint);
		}

		[Fact]
		public void TheRifleDamageUpgradeTakesMoreHitPointsOffTheEnemy()
		{
			int plain = RifleTapDamage();
			Assert.True(RifleTapDamage("PowerRifleDamageImproved") > plain);
		}

		[Fact]
		public void AMissionStartedWithADamagedShieldKeepsTheRepairDateAndAFullOneStoresNow()
		{
			// 300 of 750 saved 50 minutes ago: the title brings it to 450, the next repair 22 minutes away.
			string folder = World.Fresh();
			World.StartToTitle(folder);
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldHp", 300);
			SaveShieldDate(DateTime.Now.AddMinutes(-50));
			World.StartToTitle(folder);
			Assert.Equal(450, ShieldManager.Instance.CurrentShieldHp);
			DateTime date = ShieldManager.Instance._lastBunkerShieldDate;
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			Assert.True(World.RunUntil(MissionReady, 10f));
			Assert.Equal(450, Bunker.Instance.shieldPointProperties.hitPoint);
			Assert.Equal(date, ShieldManager.Instance._lastBunkerShieldDate);

			// A full shield's date is that of the mission's start.
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldHp", ShieldManager.maxBunkerShieldHp);
			SaveShieldDate(DateTime.Now.AddMinutes(-50));
			World.StartToTitle(folder);
			DateTime start = DateTime.Now;
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			Assert.True(World.RunUntil(MissionReady, 10f));
			Assert.True(ShieldManager.Instance._lastBunkerShieldDate >= start);
		}

		static void SaveShieldDate(DateTime date)
		{
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldDate", date.ToBinary().ToString());
			UserSettingsSystem.Instance.Save();
		}

		[Fact]
		public void TheBunkerSwapsStatesHealsFromCratesAndRepairIsOfferedOnlyWhileTheShieldIsDamaged()
		{
			StartMission("Map_02b");
			Bunker bunker = Bunker.Instance;
			GameObject gauge = Commands.Find(Hud + "Panel_Permanent/ShieldGauge");
			Engine.Frame();
			Assert.Equal(1f, gauge.transform.Find("Sprite_Shield").GetComponent<UISprite>().fillAmount);
			Assert.False(gauge.transform.Find("Label_ShieldTimer").GetComponent<UILabel>().enabled);

			// A full shield needs no repair: the purchase is refused.
			Shop.Instance.GetGameItem("Dollars").Give(500);
			Assert.True(Commands.Click(Hud + "Panel_Permanent/ShieldGauge/Button_ShieldRepair"));
			Assert.True(World.RunUntil(() => Commands.Find(Popups + "PopupArmorPurchase/Price/Button_Buy") != null, 2f));
			Commands.Click(Popups + "PopupArmorPurchase/Price/Button_Buy");
			Assert.Equal(500, Money);
			Assert.Equal(ShieldManager.maxBunkerShieldHp, bunker.shieldPointProperties.hitPoint);
			Commands.Click(Popups + "PopupArmorPurchase/Button_Ok");

			// Hits take the shield, then the hit points: half of them left is damaged, a fifth critical.
			bunker.Hit(new DamageProperties(AmmoType.E_BROKEN_BUILDING, 1000, 1000));
			Assert.Equal(0, bunker.shieldPointProperties.hitPoint);
			Assert.Equal(250, bunker.hitPointProperties.hitPoint);
			Assert.True(bunker.transform.Find("Bunker_damaged").gameObject.activeSelf);
			Assert.False(bunker.transform.Find("Bunker_healthy").gameObject.activeSelf);
			bunker.Hit(new DamageProperties(AmmoType.E_BROKEN_BUILDING, 150, 150));
			Assert.True(bunker.transform.Find("Bunker_critical").gameObject.activeSelf);
			Assert.False(bunker.transform.Find("Bunker_damaged").gameObject.activeSelf);
			Engine.Frame();
			Assert.Equal(0f, gauge.transform.Find("Sprite_Shield").GetComponent<UISprite>().fillAmount);
			Assert.True(gauge.transform.Find("Sprite_ShieldWarning").GetComponent<UISprite>().enabled);
			Assert.True(gauge.transform.Find("Label_ShieldTimer").GetComponent<UILabel>().enabled);

			// A damaged shield can be repaired: 50 dollars for 75 points.
			Assert.True(Commands.Click(Hud + "Panel_Permanent/ShieldGauge/Button_ShieldRepair"));
			Assert.True(World.RunUntil(() => Commands.Find(Popups + "PopupArmorPurchase/Price/Button_Buy") != null, 2f));
			Commands.Click(Popups + "PopupArmorPurchase/Price/Button_Buy");
			Assert.Equal(450, Money);
			Assert.Equal(ShieldManager.healAmount, bunker.shieldPointProperties.hitPoint);
			Commands.Click(Popups + "PopupArmorPurchase/Button_Ok");

			// A health crate heals the hit points (the state follows); what overflows goes half to the shield.
			int healed = 0, before = 0;
			Crate.RewardHasBeenEarnedEvent += (crate, type, amount) => healed += type == CratePattern.ERewardType.REWARD_TYPE_HEALTH ? amount : 0;
			Assert.True(World.RunUntil(() =>
			{
				if (healed == 0)
				{
					before = bunker.hitPointProperties.hitPoint;
					KillAllAndOpenCrates();
				}
				return healed > 0;
			}, 120f));
			Assert.Equal(Math.Min(500, before + healed), bunker.hitPointProperties.hitPoint);
			Assert.True(bunker.transform.Find("Bunker_damaged").gameObject.activeSelf);
		}

		[Fact]
		public void AfterTheBunkerFallsAPaidContinueRevivesItAndSurrenderEndsTheMission()
		{
			StartMission("Map_02b");
			Bunker bunker = Bunker.Instance;
			bunker.Hit(new DamageProperties(AmmoType.E_BROKEN_BUILDING, 10000, 10000));
			Assert.True(World.RunUntil(() => Commands.Find(Hud + "Button_RescueTeam") != null, 2f));
			Engine.Frame();
			Assert.True(CameraController.Instance.GetComponent<Animation>().IsPlaying("CutSceneMap_02b"));
			Assert.Equal("150", Commands.Find(Hud + "Button_RescueTeam/Label_Price").GetComponent<UILabel>().text);

			// Without 150 dollars the rescue team is not called.
			Commands.Click(Hud + "Button_RescueTeam");
			Assert.False(bunker.IsAlive);
			Assert.True(WaveManager.Instance.MissionIsFinished);
			Assert.True(Commands.Click(Popups + "PopupDollar/Button_Close"));

			// Paid, it revives the bunker and the mission goes on.
			Shop.Instance.GetGameItem("Dollars").Give(200);
			Commands.Click(Hud + "Button_RescueTeam");
			Assert.Equal(50, Money);
			Assert.Equal(bunker.hitPointProperties.maxHitPoint, bunker.hitPointProperties.hitPoint);
			Assert.False(WaveManager.Instance.MissionIsFinished);
			Assert.Null(Commands.Find(Hud + "Button_RescueTeam"));
			Assert.True(RenderSettings.fog);
			Assert.True(World.RunUntil(() => !RenderSettings.fog, 10f));

			// Surrender ends it, lost.
			Assert.True(Commands.Click(Hud + "Panel_Permanent/Button_Pause"));
			Assert.True(World.RunUntil(() => !NavigationManager.IsSwitching, 2f));
			Assert.True(Commands.Click("UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Pause(Clone)/Button_Surrender"));
			Assert.True(Commands.Click(Popups + "PopupConfirm/Button_Yes"));
			Assert.True(World.RunUntil(() => ResultButtonReady("Button_Action"), 30f));
			Assert.False(ScoreManager.MissionIsWon("Map_02b", WaveManager.EMission.E_MISSION_EASY));
			// Lost: the action button retries, the mission loads again.
			WaveManager lost = WaveManager.Instance;
			Assert.True(Commands.Click(Result + "Button_Action"));
			Assert.True(World.RunUntil(() => WaveManager.Instance != null && WaveManager.Instance != lost && WaveManager.Instance.SceneIsReady, 20f));
		}

		[Fact]
		public void AKillStreakRaisesTheMultiplierAndAWinAfterAContinueEarnsXpMedalsAndTheAchievement()
		{
			StartMission("Map_02b");
			ScoreManager score = ScoreManager.Instance;
			Assert.True(World.RunUntil(() => Enemies().Length >= 4, 30f));

			// Three kills in a row give x2: the fourth is worth double; the streak over, the multiplier falls back.
			Character[] enemies = Enemies();
			foreach (Character enemy in enemies.Take(3))
			{
				enemy.Hit(new DamageProperties(AmmoType.E_BULLET, 1000, 1000));
			}
			Assert.Equal(3 * 10, score.NbPoints);
			Assert.Equal(2, score.CurrentMultiplier);
			Engine.Frame();
			Assert.Equal("x2", Commands.Find(Hud + "Panel_Permanent/Label_Multiplier2").GetComponent<UILabel>().text);
			enemies[3].Hit(new DamageProperties(AmmoType.E_BULLET, 1000, 1000));
			Assert.Equal(3 * 10 + 2 * 10, score.NbPoints);
			Assert.True(World.RunUntil(() => score.CurrentMultiplier == 1, 10f));

			// The bunker falls, the rescue team is paid for, then every wave is beaten.
			Bunker.Instance.Hit(new DamageProperties(AmmoType.E_BROKEN_BUILDING, 10000, 10000));
			Assert.True(World.RunUntil(() => Commands.Find(Hud + "Button_RescueTeam") != null, 2f));
			Shop.Instance.GetGameItem("Dollars").Give(150);
			Commands.Click(Hud + "Button_RescueTeam");
			Assert.True(Bunker.Instance.IsAlive);
			Assert.True(World.RunUntil(() => KillAllAndOpenCrates() >= 0 && WaveManager.Instance.MissionIsFinished, 120f));
			Assert.True(Commands.Find("VictoryFlag/Flag_Normal") != null);
			Assert.True(World.RunUntil(() => ResultButtonReady("Button_Action"), 30f));

			// Saved: the win, its time, the score summed for the leaderboard, XP, the medal for 20 kills, the achievement.
			string easy = "Map_02b" + WaveManager.EMission.E_MISSION_EASY;
			float bestTime;
			int total, killed;
			Assert.True(ScoreManager.MissionIsWon("Map_02b", WaveManager.EMission.E_MISSION_EASY));
			Assert.True(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_SCOPE_CURRENT_ENV, easy + "BestTime", out bestTime) && bestTime > 0f);
			Assert.True(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_SCOPE_CURRENT_ENV, "HighScoreCampaignEasy", out total));
			Assert.Equal(score.NbPoints, total);
			Assert.True(score.NbXpEarned > 0);
			Assert.True(score.HasBeenPromotedThisMission);
			Assert.Equal(1, ScoreManager.LevelIndex);
			Assert.Equal(score.NbKilledThisMission >= 20, ScoreManager.HasEarnedMedal("Map_02b", ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS));
			Assert.False(ScoreManager.HasEarnedMedal("Map_02b", ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL));
			Assert.True(UserGameCenter.Instance.IsAchievementUnlocked(EAchievementsBFF.E_ACHIEVEMENT_04.ToString()));
			// The analytics spy saved the kills it counted.
			Assert.True(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.DEFAULT, "stats_killed100Troopers", out killed));
			Assert.Equal(score.NbKilledThisMission, killed);
		}

		[Fact]
		public void AShotBarrelBlowsUpTheEnemiesBesideItThenBurnsOut()
		{
			StartMission("Map_02b");
			ExplosiveBarrel barrel = UnityEngine.Object.FindObjectOfType<ExplosiveBarrel>();
			Func<Character, float> distance = c => Vector3.Distance(c.transform.position, barrel.transform.position);
			Character near = null;
			Assert.True(World.RunUntil(() => (near = Enemies().FirstOrDefault(c => distance(c) < 6f)) != null, 60f));
			Character[] far = Enemies().Where(c => distance(c) > 20f).ToArray();
			barrel.Hit(new DamageProperties(AmmoType.E_BULLET, 100, 100));
			Assert.True(World.RunUntil(() => !near.IsAlive, 1f));
			Assert.True(far.All(c => c.IsAlive && c.hitPointProperties.hitPoint == c.hitPointProperties.maxHitPoint));
			Assert.True(World.RunUntil(() => barrel == null, 20f));
		}

		[Fact]
		public void TheChickenTheHillTheBigBuildingAndTheMineKeepTheirRules()
		{
			StartMission("Map_02b");

			// A chicken shot scores, its model goes at once, the chicken once its feathers have flown.
			CocotteController chicken = UnityEngine.Object.FindObjectOfType<CocotteController>();
			int points = ScoreManager.Instance.NbPoints;
			chicken.Hit(new DamageProperties(AmmoType.E_BULLET, 10, 10));
			Assert.Equal(points + 5, ScoreManager.Instance.NbPoints);
			Assert.False(chicken.transform.Find("Cocotte_Model").gameObject.activeSelf);
			Assert.True(chicken.gameObject.activeSelf);
			Assert.True(World.RunUntil(() => !chicken.gameObject.activeSelf, 8f));

			// The terrain's height: the hill's top on it, the ground's beside it.
			Assert.Equal(4f, TerrainManager.Instance.SampleHeight(new Vector3(60f, 0f, 120f)), 3);
			Assert.Equal(0f, TerrainManager.Instance.SampleHeight(new Vector3(20f, 0f, 120f)), 3);

			// A box inside the big building collides with it, one beside it does not.
			Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
			Assert.True(BigBuildingCollisionManager.Instance.CheckCollisionWithBigBuilding(axes, new Vector3(-45f, 2f, 140f), new Vector3(4f, 4f, 4f)));
			Assert.False(BigBuildingCollisionManager.Instance.CheckCollisionWithBigBuilding(axes, new Vector3(-20f, 2f, 140f), new Vector3(4f, 4f, 4f)));

			// A wound-up mine blinks and goes off when an enemy comes near it, or at its time.
			Mine mine = UnityEngine.Object.FindObjectOfType<Mine>();
			Material light = mine.GetComponentInChildren<MeshRenderer>().materials[1];
			bool exploded = false;
			mine.WindUpMine(1f, () => exploded = true);
			Engine.Frame();
			float blink = light.GetFloat("_Emission");
			Assert.True(World.RunUntil(() => light.GetFloat("_Emission") != blink, 1f));
			Assert.True(World.RunUntil(() => exploded, 1.5f));
			Character enemy = null;
			Assert.True(World.RunUntil(() => (enemy = Enemies().FirstOrDefault()) != null, 30f));
			exploded = false;
			mine.transform.position = enemy.transform.position;
			mine.WindUpMine(100f, () => exploded = true);
			Assert.True(World.RunUntil(() => exploded, 0.5f));
		}
	}
}
