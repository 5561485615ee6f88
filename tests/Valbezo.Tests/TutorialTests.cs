using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Valbezo;
using ValbezoHost;
using Xunit;

namespace Valbezo.Tests
{
	public class TutorialTests
	{
		const string Popups = "UI Root (HUD)/Camera_HUD/Anchor_Popup/";
		const string Brief = "UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Pause(Clone)/Button_Play";
		const string Result = "UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Result(Clone)";
		const string Action = Result + "/Button_Action";

		static Vector2 ScreenPoint(Vector3 world)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			return new Vector2(p.x, p.y);
		}

		static void Touch(Vector2 p)
		{
			Commands.Execute(FormattableString.Invariant($"touch {p.x:0},{p.y:0}"));
		}

		// Plays the mission as a player: OK on each popup once it shows (Play on the brief), the practice targets when
		// asked (a long press for the mortar, a two-finger slide for the napalm), the shaking crate, else the nearest enemy.
		static bool Play(Func<bool> done, float seconds)
		{
			for (float t = 0f; t < seconds; t += 0.3f)
			{
				if (done())
				{
					return true;
				}
				// A popup's OK; the armour repair (Buy, then OK once the shield is full); the brief's Play, or the shield
				// gauge's repair button while Play waits for the armour.
				GameObject ok = new[] { "Button_Ok", "Price/Button_Buy" }.SelectMany(b => UnityEngine.Object.FindObjectsOfType<AbstractValbezoPopup>()
					.Select(p => p.transform.Find(b))).Where(b => b != null && b.gameObject.activeInHierarchy && b.GetComponent<UIButton>().isEnabled)
					.Select(b => b.gameObject).FirstOrDefault() ?? (WaveManager.Instance.SceneIsReady ? Commands.Find(Brief) : null);
				if (ok != null && ok.name == "Button_Play" && !ok.GetComponent<UIButton>().isEnabled)
				{
					ok = Commands.Find(Brief.Replace("Button_Play", "ShieldGauge/Button_ShieldRepair"));
				}
				HittableTarget[] targets = UnityEngine.Object.FindObjectsOfType<HittableTarget>().Where(h => h.IsAlive).ToArray();
				Crate crate = UnityEngine.Object.FindObjectsOfType<Crate>().FirstOrDefault(c => c.IsAlive && c.shouldShake);
				Character enemy = UnityEngine.Object.FindObjectsOfType<Character>().Where(c => c.IsAlive && c.transform.position.z < 150f)
					.OrderBy(c => c.transform.position.z).FirstOrDefault();
				if (ok != null)
				{
					Commands.Click(Commands.PathOf(ok.transform));
				}
				else if (targets.Length > 0)
				{
					Vector2 p = ScreenPoint(targets.Aggregate(Vector3.zero, (sum, h) => sum + h.transform.position) / targets.Length);
					if (TutoManager.Instance is TutoMachineGun)
					{
						// Held with two fingers the gun fires at the zone until a tap on the zone stops it.
						Commands.Execute(FormattableString.Invariant($"touch {p.x:0},{p.y:0} {p.x + 10:0},{p.y:0}"));
						Commands.Wait(3f);
						Commands.Execute("release");
						Touch(p);
					}
					else if (TutoManager.Instance is TutoSecondMission)
					{
						for (int x = -200; x <= 200; x += 25)
						{
							Commands.Execute(FormattableString.Invariant($"touch {p.x + x:0},{p.y:0} {p.x + x + 20:0},{p.y:0}"));
						}
					}
					else
					{
						Touch(p);
						Commands.Wait(1.5f);
					}
					Commands.Execute("release");
				}
				else if (crate != null || enemy != null)
				{
					Touch(ScreenPoint((crate != null ? crate.GetComponent<Collider>() : enemy.GetComponent<Collider>()).bounds.center));
					Commands.Execute("release");
				}
				Commands.Wait(0.3f);
			}
			return done();
		}

		[Fact]
		public void TheFirstTutorialRunsItsChainToTheResultSavesItsFlagAndLoadsTheSecond()
		{
			string folder = World.Fresh();
			World.StartToTitle(folder);
			Commands.Click("UIRoot/Camera/Panel_Title/Button_Play");
			Assert.True(World.RunUntil(() => Commands.Find(Popups + "PopupTutoDefendBunker") != null, 20f));
			HittableTarget[] targets = UnityEngine.Object.FindObjectOfType<TutoFirstMission>().GetComponentsInChildren<HittableTarget>(true);
			// The first narrative text shows in the HUD once the first popup is closed.
			Assert.True(Play(() => UnityEngine.Object.FindObjectOfType<NarrativeText>() != null, 10f));
			string printed = World.Printed(() => Assert.True(Play(() => Commands.Find(Action) != null && Commands.Find(Action).GetComponent<UIButton>().isEnabled, 300f)));
			// The practice ended with every target down, and the victory came after the last step.
			Assert.Equal(3, targets.Count(target => !target.IsAlive));
			Assert.DoesNotContain("[TutoFirstMission] Should not be here", printed);
			Commands.Click(Action);
			Assert.True(World.RunUntil(() => TutoManager.Instance is TutoSecondMission, 20f));
			Assert.Equal("Map_02a", LoadingSceneManager.CurrentLevelName);
			Assert.True(Shop.Instance.GetGameItem("PowerNapalm").IsOwned);
			// A new start reads the saved flag: the second tutorial, not the first, is next.
			World.StartToTitle(folder);
			Assert.False(TutoManager.ShouldLaunchTutoMission1);
			Assert.True(TutoManager.ShouldLaunchTutoMission2);
		}

		// The second tutorial's chain (the brief left after the free armour repair, the napalm practice, the four crates one
		// by one, the last wave) is won; the result's Action saves its flag and goes back to the main menu.
		[Fact]
		public void TheSecondTutorialRunsItsChainThroughItsResultToTheMenu()
		{
			string folder = World.Fresh();
			World.StartToTitle(folder);
			// As the first tutorial leaves the player: its flag, the napalm.
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_MISSION, "hasFinishTuto1", true);
			Shop.Instance.GetGameItem("PowerNapalm").Give(1);
			Commands.Click("UIRoot/Camera/Panel_Title/Button_Play");
			Assert.True(World.RunUntil(() => TutoManager.Instance is TutoSecondMission, 20f));
			Assert.True(Play(() => Commands.Find(Action) != null && Commands.Find(Action).GetComponent<UIButton>().isEnabled, 300f));
			AirSupportManager air = AirSupportManager.Instance;
			Assert.All(new[] { air.droppedTutoHealthCrate, air.droppedTutoDollarCrate, air.droppedTutoAmmoCrate, air.droppedTutoGoldenCrate },
				crate => Assert.False(crate.GetComponent<Crate>().IsAlive));
			Commands.Click(Action);
			Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectOfType<MapMenuScreenBFF>() != null, 20f));
			Assert.Equal("MainMenu", LoadingSceneManager.CurrentLevelName);
			// The tutorial left with its mission: the in-game scene's exit is over.
			Assert.False(InGameScene.IsExitingInGame);
			World.StartToTitle(folder);
			Assert.False(TutoManager.ShouldLaunchTutoMission2);
		}

		// From the save the game writes after the two tutorial missions, the map's mission 3 runs its tutorial (a narrative
		// text, the waves); won, it ends the map tutorial: the flag is saved and the map's Weapons tab opens the weapons.
		[Fact]
		public void TheThirdMissionWonEndsTheMapTutorial()
		{
			string folder = World.Fresh();
			File.WriteAllText(Path.Combine(folder, "usersettings.json"), "{\"2\":{\"AgeCriteriaMet\":true},\"0\":{\"hasLaunchedGame\":true,"
				+ "\"SplashFirstStart\":false,\"EquippedDoubleFingerSlideWeapon\":0,\"EquippedDoubleLongPressWeapon\":9,\"EquippedLongPressWeapon\":3,"
				+ "\"EquippedTapWeapon\":2,\"Map_01E_MISSION_EASY\":true,\"Map_02aE_MISSION_EASY\":true,\"hasFinishTuto1\":true,\"hasFinishTuto2\":true},"
				+ "\"1\":{\"PowerRifle\":1,\"PowerMortar\":1,\"PowerNapalm\":1,\"AirSupportFieldRepair\":2,\"Dollars\":141}}");
			World.StartToTitle(folder);
			Assert.True(TutoManager.ShouldDisplayTutoMap);
			foreach (string button in new[] { "Panel_Title/Button_Play", "Panel_Map/Map_Europe(Clone)/Map_02b", "Panel_Brief/Button_Start" })
			{
				Assert.True(Commands.Click("UIRoot/Camera/" + button), button);
				Commands.Wait(1f);
			}
			Assert.True(World.RunUntil(() => TutoManager.Instance is TutoThirdMission && UnityEngine.Object.FindObjectOfType<NarrativeText>() != null, 20f));
			Assert.True(Play(() => Commands.Find(Action) != null && Commands.Find(Action).GetComponent<UIButton>().isEnabled, 300f));
			Assert.True(ScoreManager.MissionIsWon("Map_02b", WaveManager.EMission.E_MISSION_EASY));
			Commands.Click(Action);
			Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectOfType<MapMenuScreenBFF>() != null && !NavigationManager.IsSwitching, 20f));
			Assert.True(Commands.Click("UIRoot/Camera/Panel_NavigationBar/Button_Weapons"));
			Assert.True(World.RunUntil(() => Commands.Find("UIRoot/Camera/Panel_Weapons") != null, 5f));
			World.StartToTitle(folder);
			Assert.False(TutoManager.ShouldDisplayTutoMap);
		}

		// Loads the level for that mission, as the map's brief does, and gives the tutorial it runs (null: none).
		static Type TutoOn(string level, WaveManager.EMission mission = WaveManager.EMission.E_MISSION_EASY)
		{
			WaveManager before = WaveManager.Instance;
			MissionVariables.Instance.nextMission = mission;
			LoadingSceneManager.StartLoadingLevel(level);
			Assert.True(World.RunUntil(() => WaveManager.Instance != null && WaveManager.Instance != before && WaveManager.Instance.SceneIsReady, 30f));
			return TutoManager.Instance == null ? null : TutoManager.Instance.GetType();
		}

		[Fact]
		public void TheInstantiatorPicksTheTutorialByLevelMissionAndSavedFlags()
		{
			World.StartToTitle();
			Assert.Equal(typeof(TutoFirstMission), TutoOn("Map_01", WaveManager.EMission.E_MISSION_TUTO));
			Assert.Equal(typeof(TutoSecondMission), TutoOn("Map_02a", WaveManager.EMission.E_MISSION_TUTO));
			Assert.Null(TutoOn("Map_01"));
			Assert.Equal(typeof(TutoMachineGun), TutoOn("Map_03b"));
			Assert.Equal(typeof(TutoDedeLaBraise), TutoOn("Map_04b"));
			Assert.Equal(typeof(TutoCover), TutoOn("Map_05a"));
			Assert.Equal(typeof(TutoAutoFire), TutoOn("Map_05b"));
			// Once done (the flag as TutoCover writes it) or owned, they are not shown again.
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.CURRENT_ENV, "hasFinishTutoCover", true);
			Assert.Null(TutoOn("Map_05a"));
			Shop.Instance.GetGameItem("PowerMachineGunAutoFire").Give(1);
			Assert.Null(TutoOn("Map_05b"));
		}

		// The tutorials of later maps run their chain, then hand over to the waves. Map_03a's runs once: it saves its flag
		// and launches the first wave; the cover one saves its flag too, and with both done (where TutoInstantiator reads
		// them) it hands over to the good-bye tutorial, which saves its own before the first wave.
		[Fact]
		public void TheLaterTutorialsRunTheirChainsThenLaunchTheWavesOrTheGoodBye()
		{
			World.StartToTitle();
			Shop.Instance.GetGameItem("PowerRifle").Give(1);
			Shop.Instance.GetGameItem("PowerMortar").Give(1);
			Assert.Equal(typeof(TutoVisibilityAndDestructible), TutoOn("Map_03a"));
			Assert.True(WaveManager.Instance.FirstWaveHasBeenLaunched);
			Assert.Null(TutoOn("Map_03a"));
			foreach (string map in new[] { "Map_03b", "Map_04b", "Map_05a", "Map_05b" })
			{
				TutoOn(map);
				Assert.False(WaveManager.Instance.FirstWaveHasBeenLaunched);
				Assert.True(Play(() => WaveManager.Instance.FirstWaveHasBeenLaunched, 60f), map);
				Assert.Equal(map == "Map_05a", TutoManager.Instance is TutoGoodBy);
				// DedeLaBraise announces its napalm once the wave after the second emptied one comes.
				Assert.True(map != "Map_04b" || Play(() => Commands.Find(Popups + "PopupTutoAirSupportIncoming") != null, 200f));
			}
			bool coverDone, goodByDone;
			Assert.True(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_ACCOUNT, "hasFinishTutoCover", out coverDone) && coverDone);
			Assert.True(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_ACCOUNT, "hasFinishTutoGoodBy", out goodByDone) && goodByDone);
		}
	}
}
