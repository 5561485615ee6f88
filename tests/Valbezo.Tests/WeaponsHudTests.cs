using System;
using System.Linq;
using UnityEngine;
using Valbezo;
using ValbezoHost;
using Xunit;

namespace Valbezo.Tests
{
	public class WeaponsHudTests
	{
		// Runs frames (at most 20 s) until done.
		static bool RunUntil(Func<bool> done)
		{
			for (int i = 0; i < 600 && !done(); i++)
			{
				Engine.Frame();
			}
			return done();
		}

		// From the program's start: the age question answered, the title shown, then the mission loaded and ready.
		static void StartMission(params string[] owned)
		{
			World.Fresh();
			Boot.Start();
			Assert.True(RunUntil(() => Commands.Find("UIRoot/Camera/Anchor_Popup/COPPAPopup/Button_Yes") != null));
			Commands.Click("UIRoot/Camera/Anchor_Popup/COPPAPopup/Button_Yes");
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<MainMenuScreenBFF>() != null && !NavigationManager.IsSwitching));
			// A player who owns the rifle and the mortar: they are equipped as they are given.
			Shop.Instance.GetGameItem("PowerRifle").Give(1);
			Shop.Instance.GetGameItem("PowerMortar").Give(1);
			foreach (string weapon in owned)
			{
				Shop.Instance.GetGameItem(weapon).Give(1);
			}
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			Assert.True(RunUntil(() => WaveManager.Instance != null && WaveManager.Instance.SceneIsReady));
			Engine.Frame();
		}

		[Fact]
		public void TheLoadoutIsSpawnedAndRegistered()
		{
			StartMission();
			Assert.Equal(AbstractWeapon.EWeapon.E_SIMPLERIFLE, MissionVariables.EquippedTapWeapon);
			Assert.Equal(AbstractWeapon.EWeapon.E_MORTAR, MissionVariables.EquippedLongPressWeapon);
			Assert.IsType<WeaponSimpleRifle>(AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_TAP));
			Assert.IsType<WeaponMortar>(AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_LONGPRESS));
			Assert.Equal(5, AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_MORTAR).Magazine.magazineProperties.currentNbShells);
		}
	

		// The enemy's middle on the screen, as the player sees it through the game camera.
		static Vector2 ScreenPoint(Character enemy)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(enemy.GetComponent<Collider>().bounds.center);
			return new Vector2(p.x, p.y);
		}

		static void Tap(Vector2 point)
		{
			Commands.Execute(FormattableString.Invariant($"touch {point.x:0},{point.y:0}"));
			Commands.Execute("release");
		}

		[Fact]
		public void TapsOnAnEnemyFireTheRifleUntilItDiesAndScores()
		{
			StartMission();
			Character enemy = null;
			Assert.True(RunUntil(() => (enemy = UnityEngine.Object.FindObjectsOfType<Character>().FirstOrDefault(c => c.IsAlive
				&& c.transform.position.z < 150f)) != null));
			MagazineProperties magazine = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SIMPLERIFLE).Magazine.magazineProperties;
			int shells = magazine.currentNbShells;
			Tap(ScreenPoint(enemy));
			Assert.Equal(shells - 1, magazine.currentNbShells);
			for (int i = 0; i < 5 && enemy.IsAlive; i++)
			{
				Commands.Wait(0.3f);
				Tap(ScreenPoint(enemy));
			}
			Commands.Wait(1f);
			Assert.False(enemy.IsAlive);
			Assert.True(ScoreManager.Instance.NbPoints > 0);
		}
	

		const string Hud = "UI Root (HUD)/Camera_HUD/HUD/Panel_Permanent/";

		[Fact]
		public void ALongPressLoadsTheMortarAndTheReleaseShellsTheEnemyAndTheHudCountsIt()
		{
			StartMission();
			UILabel ammo = Commands.Find(Hud + "Slot_Mortar/Label_Ammo").GetComponent<UILabel>();
			Assert.Equal("x5", ammo.text);
			Character enemy = null;
			// One that has reached its shoot zone and stays there.
			Assert.True(RunUntil(() => (enemy = UnityEngine.Object.FindObjectsOfType<Character>().FirstOrDefault(c => c.IsAlive
				&& c.transform.position.z < 45f)) != null));
			Vector2 point = ScreenPoint(enemy);
			Commands.Execute(FormattableString.Invariant($"touch {point.x:0},{point.y:0}"));
			Commands.Wait(1.5f);
			Commands.Execute("release");
			Assert.Equal("x4", ammo.text);
			Assert.True(RunUntil(() => enemy.hitPointProperties.hitPoint < enemy.hitPointProperties.maxHitPoint || !enemy.IsAlive));
		}

		[Fact]
		public void PauseStopsTheMissionAndContinueResumesIt()
		{
			StartMission();
			Assert.True(Commands.Click(Hud + "Button_Pause"));
			Assert.True(InGameScene.Paused);
			Assert.True(RunUntil(() => !NavigationManager.IsSwitching));
			float time = ScoreManager.Instance.MissionTime;
			Commands.Wait(1f);
			Assert.Equal(time, ScoreManager.Instance.MissionTime);
			Assert.Contains("Button_Play", Commands.Screen());
			Assert.True(Commands.Click("UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Pause(Clone)/Button_Play"));
			Assert.True(RunUntil(() => !InGameScene.Paused));
			Commands.Wait(1f);
			Assert.True(ScoreManager.Instance.MissionTime > time);
		}
	

		static Character EnemyInShootZone()
		{
			Character enemy = null;
			Assert.True(RunUntil(() => (enemy = UnityEngine.Object.FindObjectsOfType<Character>().FirstOrDefault(c => c.IsAlive
				&& c.transform.position.z < 45f)) != null));
			return enemy;
		}

		[Fact]
		public void ATwoFingerSlideSendsTheNapalmPlaneAlongTheTrail()
		{
			StartMission("PowerNapalm");
			Character enemy = EnemyInShootZone();
			MagazineProperties magazine = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_NAPALM).Magazine.magazineProperties;
			int shells = magazine.currentNbShells;
			Vector2 p = ScreenPoint(enemy);
			Commands.Execute(FormattableString.Invariant($"touch {p.x - 80:0},{p.y:0} {p.x - 60:0},{p.y:0}"));
			for (int x = -60; x <= 80; x += 20)
			{
				Commands.Execute(FormattableString.Invariant($"touch {p.x + x:0},{p.y:0} {p.x + x + 20:0},{p.y:0}"));
			}
			Commands.Execute("release");
			Assert.True(RunUntil(() => magazine.currentNbShells < shells));
			Assert.True(RunUntil(() => enemy.hitPointProperties.hitPoint < enemy.hitPointProperties.maxHitPoint || !enemy.IsAlive));
		}

		[Fact]
		public void ATwoFingerLongPressFiresTheMachineGunAtTheHeldZone()
		{
			StartMission("PowerMachineGun");
			Character enemy = EnemyInShootZone();
			MagazineProperties magazine = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_MACHINEGUN).Magazine.magazineProperties;
			int shells = magazine.currentNbShells;
			Vector2 p = ScreenPoint(enemy);
			Commands.Execute(FormattableString.Invariant($"touch {p.x:0},{p.y:0} {p.x + 10:0},{p.y:0}"));
			Commands.Wait(2f);
			Assert.True(magazine.currentNbShells < shells);
			Commands.Execute("release");
			Assert.True(RunUntil(() => enemy.hitPointProperties.hitPoint < enemy.hitPointProperties.maxHitPoint || !enemy.IsAlive));
		}
	

		[Fact]
		public void SurrenderAfterConfirmationEndsTheMission()
		{
			StartMission();
			Commands.Click(Hud + "Button_Pause");
			Assert.True(RunUntil(() => !NavigationManager.IsSwitching));
			Assert.True(Commands.Click("UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Pause(Clone)/Button_Surrender"));
			Assert.True(Commands.Click("UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupConfirm/Button_Yes"));
			Assert.True(RunUntil(() => Commands.Find("UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Result(Clone)") != null));
			Assert.False(ScoreManager.MissionIsWon("Map_02b", WaveManager.EMission.E_MISSION_EASY));
		}
	

		[Fact]
		public void AOneFingerDragPansTheCameraAndTheZoomButtonZooms()
		{
			StartMission();
			Transform camera = CameraController.Instance.transform;
			Vector3 start = camera.position;
			for (int x = 640; x >= 440; x -= 20)
			{
				Commands.Execute("touch " + x + ",400");
			}
			Commands.Execute("release");
			Commands.Wait(1f);
			Assert.NotEqual(start.x, camera.position.x);
			Vector3 panned = camera.position;
			Assert.True(Commands.Click(Hud + "Button_Zoom"));
			Commands.Wait(2f);
			Assert.NotEqual(panned, camera.position);
		}
	

		[Fact]
		public void AirSupportDropsCratesAndATapOnOnePaysItsDollars()
		{
			StartMission();
			AirSupportManager.Instance.LaunchAirSupport(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL);
			Crate crate = null;
			Assert.True(RunUntil(() => (crate = UnityEngine.Object.FindObjectsOfType<Crate>().FirstOrDefault(c => c.IsAlive
				&& c.transform.position.y < 0.5f && c.transform.position.z > 50f)) != null));
			Commands.Wait(0.5f);
			Vector3 p = Camera.main.WorldToScreenPoint(crate.GetComponent<Collider>().bounds.center);
			Tap(new Vector2(p.x, p.y));
			Assert.True(RunUntil(() => ScoreManager.Instance.NbDollarsEarnedThisMission >= 50));
			Assert.Equal(ScoreManager.Instance.NbDollarsEarnedThisMission.ToString(), Commands.Find(Hud + "Label_Dollars").GetComponent<UILabel>().text);
		}
	}
}
