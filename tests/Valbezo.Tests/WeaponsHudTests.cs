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
			// A player who owns the rifle and the mortar: a weapon is equipped as it is given, when its gesture has none.
			foreach (string weapon in owned.Concat(new[] { "PowerRifle", "PowerMortar" }))
			{
				Shop.Instance.GetGameItem(weapon).Give(1);
			}
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			Assert.True(RunUntil(() => WaveManager.Instance != null && WaveManager.Instance.SceneIsReady));
			// The map gives a free air support to a player who has none: its popup waits for OK.
			Assert.True(Commands.Click(Gift + "Button_Ok"));
			Engine.Frame();
		}

		const string Gift = "UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupFreeAirSupportGift/";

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
				&& c.transform.position.z < 41f)) != null));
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
				&& c.transform.position.z < 41f)) != null));
			return enemy;
		}

		// Two fingers side by side slide from left of the point to right of it, then lift.
		static void SlideTwoFingersAcross(Vector2 p)
		{
			Commands.Execute(FormattableString.Invariant($"touch {p.x - 80:0},{p.y:0} {p.x - 60:0},{p.y:0}"));
			for (int x = -60; x <= 80; x += 20)
			{
				Commands.Execute(FormattableString.Invariant($"touch {p.x + x:0},{p.y:0} {p.x + x + 20:0},{p.y:0}"));
			}
			Commands.Execute("release");
		}

		[Fact]
		public void ATwoFingerSlideSendsTheNapalmPlaneAlongTheTrail()
		{
			StartMission("PowerNapalm");
			Character enemy = EnemyInShootZone();
			MagazineProperties magazine = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_NAPALM).Magazine.magazineProperties;
			int shells = magazine.currentNbShells;
			Vector2 p = ScreenPoint(enemy);
			SlideTwoFingersAcross(p);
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
			// Each shell hits one of what stands in the zone: held until the enemy is hit.
			Commands.Execute(FormattableString.Invariant($"touch {p.x:0},{p.y:0} {p.x + 10:0},{p.y:0}"));
			Assert.True(RunUntil(() => Hurt(enemy)));
			Assert.True(magazine.currentNbShells < shells);
			Commands.Execute("release");

			// Held beyond the gun's range: no shot, the range ring around the bunker blinks.
			Material ring = UnityEngine.Object.FindObjectOfType<Bunker>().transform.Find("RangeBorderE_RANGE_LONG").GetComponentInChildren<Renderer>().sharedMaterial;
			Color idle = ring.GetColor("_TintColor");
			Assert.True(RunUntil(() => magazine.currentNbShells == magazine.maxShells));
			Vector3 far = Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, 200f));
			Commands.Execute(FormattableString.Invariant($"touch {far.x:0},{far.y:0} {far.x + 10:0},{far.y:0}"));
			Assert.True(RunUntil(() => ring.GetColor("_TintColor") != idle));
			Commands.Wait(2f);
			Assert.Equal(magazine.maxShells, magazine.currentNbShells);
			Commands.Execute("release");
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
			// Lost: the action button retries, the mission loads again.
			string retry = "UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Result(Clone)/Button_Action";
			Assert.True(RunUntil(() => Commands.Find(retry).GetComponent<UIButton>().isEnabled));
			WaveManager lost = WaveManager.Instance;
			Assert.True(Commands.Click(retry));
			Assert.True(RunUntil(() => WaveManager.Instance != null && WaveManager.Instance != lost && WaveManager.Instance.SceneIsReady));
			Assert.Equal("Map_02b", LoadingSceneManager.CurrentLevelName);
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
	
		// Damage dealt to the enemies so far: the kills, and what the live ones have lost.
		static int Wounds()
		{
			return ScoreManager.Instance.NbKilledThisMission * 1000 + UnityEngine.Object.FindObjectsOfType<Character>().Where(c => c.IsAlive)
				.Sum(c => c.hitPointProperties.maxHitPoint - c.hitPointProperties.hitPoint);
		}

		static bool Hurt(Character enemy)
		{
			return enemy.hitPointProperties.hitPoint < enemy.hitPointProperties.maxHitPoint || !enemy.IsAlive;
		}

		[Fact]
		public void TheGrenadeFlamethrowerAndMineDropperBoughtAreSpawnedAndFireAtTheirGestures()
		{
			StartMission("PowerGrenade", "PowerFlamethrower", "PowerMineDropper");
			Assert.IsType<WeaponGrenade>(AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_LONGPRESS));
			Assert.IsType<WeaponFlamethrower>(AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS));
			Assert.IsType<WeaponMinesDroper>(AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE));
			Assert.Single(UnityEngine.Object.FindObjectsOfType<AbstractWeapon>().Where(w => w.Type == AbstractWeapon.EWeapon.E_MINESDROPER));

			// Long press: the grenade is tossed at the enemy.
			Character enemy = EnemyInShootZone();
			MagazineProperties grenades = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_GRENADE).Magazine.magazineProperties;
			int shells = grenades.currentNbShells;
			int wounds = Wounds();
			Vector2 p = ScreenPoint(enemy);
			Commands.Execute(FormattableString.Invariant($"touch {p.x:0},{p.y:0}"));
			Commands.Wait(1.5f);
			Commands.Execute("release");
			Assert.Equal(shells - 1, grenades.currentNbShells);
			Assert.True(RunUntil(() => Wounds() > wounds));

			// Two-finger long press: the flames burn the held zone.
			enemy = EnemyInShootZone();
			MagazineProperties fuel = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_FLAMETHROWER).Magazine.magazineProperties;
			shells = fuel.currentNbShells;
			wounds = Wounds();
			p = ScreenPoint(enemy);
			Commands.Execute(FormattableString.Invariant($"touch {p.x:0},{p.y:0} {p.x + 10:0},{p.y:0}"));
			Commands.Wait(2f);
			Assert.True(fuel.currentNbShells < shells);
			Commands.Execute("release");
			Assert.True(RunUntil(() => Wounds() > wounds));

			// Two-finger slide: the helicopter drops mines along the trail; they go off under the enemies.
			Commands.Wait(2f);
			enemy = EnemyInShootZone();
			MagazineProperties mines = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_MINESDROPER).Magazine.magazineProperties;
			shells = mines.currentNbShells;
			wounds = Wounds();
			p = ScreenPoint(enemy);
			SlideTwoFingersAcross(p);
			Assert.True(RunUntil(() => mines.currentNbShells < shells));
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<Mine>().Any(m => m.WindedUp)));
			Assert.True(RunUntil(() => Wounds() > wounds));
		}
	
		[Fact]
		public void TheBunkersFallPlaysTheCutsceneAndTheRescueCountdownWhichSkipEndsOnTheResult()
		{
			StartMission();
			while (Bunker.Instance.IsAlive)
			{
				Bunker.Instance.Hit(new DamageProperties(AmmoType.E_EXPLOSIVE, 1000, 1000));
			}
			Animation camera = CameraController.Instance.GetComponent<Animation>();
			Assert.True(RunUntil(() => camera.IsPlaying("CutSceneMap_02b")));
			UISprite countdown = Commands.Find("UI Root (HUD)/Camera_HUD/HUD/Button_RescueTeam/Sprite_Fill").GetComponent<UISprite>();
			Commands.Wait(1f);
			Assert.InRange(countdown.fillAmount, 0.1f, 0.95f);
			Assert.True(Commands.Click("UI Root (HUD)/Camera_HUD/HUD/Button_SkipCutscene"));
			Assert.False(camera.isPlaying);
			Assert.True(RunUntil(() => Commands.Find("UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Result(Clone)") != null));
		}
	
		static UISprite[] Arrows(string colour)
		{
			return UnityEngine.Object.FindObjectsOfType<UISprite>().Where(s => s.name.StartsWith("PFB_Icon_" + colour)).ToArray();
		}

		[Fact]
		public void EnemiesOutsideTheViewGetBorderArrowsRedWhenShootingYellowWhenWalking()
		{
			StartMission();
			Assert.True(RunUntil(() => WaveManager.Instance.ActiveEnnemies.Count > 0));
			Assert.Empty(Arrows("Red").Concat(Arrows("Yellow")));
			// The view panned far to the right: the enemies are out to the left.
			for (int x = 640; x <= 1240; x += 30)
			{
				Commands.Execute("touch " + x + ",400");
			}
			Commands.Execute("release");
			Func<Character.ECharacterState, int> count = state => WaveManager.Instance.ActiveEnnemies.Count(e => e.GetComponent<Character>().CharacterState == state);
			Assert.True(RunUntil(() => count(Character.ECharacterState.E_CHARACTER_STATE_GROUND) > 0 && Arrows("Red").Length > 0));
			Assert.InRange(Arrows("Red").Length, 1, count(Character.ECharacterState.E_CHARACTER_STATE_GROUND));
			Assert.InRange(Arrows("Yellow").Length, 0, count(Character.ECharacterState.E_CHARACTER_STATE_WALKING));
			Assert.All(Arrows("Red"), arrow => Assert.True(arrow.transform.position.x < 0f));
		}

		[Fact]
		public void AHelpButtonShowsItsGesturesHelpWhichPausesUntilOk()
		{
			StartMission();
			Assert.True(Commands.Click(Hud + "Button_LongPressHelp"));
			Assert.True(InGameScene.Paused);
			string popup = "UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupHelpLongPress/";
			Assert.NotNull(Commands.Find(popup + "Label_Help" + InputStateMachine.CurrentInputType.ToString().Substring(0, 1) + InputStateMachine.CurrentInputType.ToString().Substring(1).ToLower()));
			Assert.True(RunUntil(() => Commands.Find(popup + "Button_Ok") != null));
			Commands.Click(popup + "Button_Ok");
			Assert.False(InGameScene.Paused);
			Assert.Null(Commands.Find(popup.TrimEnd('/')));
		}

		[Fact]
		public void TheHudSideSettingMovesThePlayableAreaAndTheView()
		{
			StartMission();
			Rect left = InGameInputController.PlayableRect;
			Assert.True(left.x > 0f && left.xMax == Screen.width);
			Assert.Equal(left.x / Screen.width, Camera.main.rect.x, 3);
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Storage, "ScreenControl", "Right");
			WaveManager first = WaveManager.Instance;
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			Assert.True(RunUntil(() => WaveManager.Instance != null && WaveManager.Instance != first && WaveManager.Instance.SceneIsReady));
			Rect right = InGameInputController.PlayableRect;
			Assert.Equal(0f, right.x);
			Assert.Equal(left.width, right.width);
			Assert.Equal(0f, Camera.main.rect.x);
			Assert.Equal(right.width / Screen.width, Camera.main.rect.width, 3);
		}
	
		[Fact]
		public void TheAirSupportButtonOpensTheShopsSupportsAnOwnedOneIsCalledAndItsCrateRepairsTheBunker()
		{
			StartMission();
			int owned = Shop.Instance.GetGameItem(StaticGameData.airSupportFieldRepair).OwnedCount;
			Bunker.Instance.HitLife(new DamageProperties(AmmoType.E_BULLET, 50, 50));
			int damaged = Bunker.Instance.hitPointProperties.hitPoint;
			Assert.InRange(damaged, 1, Bunker.Instance.hitPointProperties.maxHitPoint - 1);
			Assert.True(Commands.Click(Hud + "Button_AirSupport"));
			Assert.True(InGameScene.Paused);
			string item = "UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_AirSupport(Clone)/Item_" + StaticGameData.airSupportFieldRepair + "/Button_Action";
			Assert.True(RunUntil(() => !NavigationManager.IsSwitching && Commands.Find(item) != null));
			Assert.True(Commands.Click(item));
			Assert.Equal(owned - 1, Shop.Instance.GetGameItem(StaticGameData.airSupportFieldRepair).OwnedCount);
			Assert.True(AirSupportManager.Instance.LaunchedOrWaiting);
			Assert.True(RunUntil(() => !InGameScene.Paused));
			Crate crate = null;
			Assert.True(RunUntil(() => (crate = UnityEngine.Object.FindObjectsOfType<Crate>().FirstOrDefault(c => c.IsAlive
				&& c.transform.position.y < 0.5f && c.transform.position.z > 50f)) != null));
			Commands.Wait(0.5f);
			Vector3 p = Camera.main.WorldToScreenPoint(crate.GetComponent<Collider>().bounds.center);
			Tap(new Vector2(p.x, p.y));
			Assert.True(RunUntil(() => Bunker.Instance.hitPointProperties.hitPoint > damaged));
		}
	
		[Fact]
		public void TheWeaponMenuShowsTheWeaponsAndItsBackReturnsToTheRunningMission()
		{
			// The menu opens once the rifle's first upgrade is owned.
			StartMission("PowerRifleDamageImproved");
			Assert.True(Commands.Click(Hud + "Button_WeaponMenu"));
			Assert.True(InGameScene.Paused);
			string panel = "UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Weapons(Clone)/";
			Assert.True(RunUntil(() => !NavigationManager.IsSwitching && Commands.Find(panel + "Item_PowerRifle/Button_Action") != null));
			Assert.True(Commands.Click(panel + "Button_Back"));
			Assert.True(RunUntil(() => !InGameScene.Paused));
			Assert.True(Commands.Find(Hud + "Button_WeaponMenu").GetComponent<UIButton>().isEnabled);
		}

		[Fact]
		public void AirSupportCratesOnTheFieldAreCapped()
		{
			StartMission();
			for (int strike = 0; strike < 3; strike++)
			{
				AirSupportManager.Instance.LaunchAirSupport(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL);
				Assert.True(RunUntil(() => !AirSupportManager.Instance.LaunchedOrWaiting));
				Commands.Wait(3f);
			}
			// Five crates a strike, ten at most on the field (the oldest make room).
			Assert.Equal(10, UnityEngine.Object.FindObjectsOfType<Crate>().Length);
		}
	
		[Fact]
		public void TheShieldButtonSellsTheArmourRepairAndWithoutMoneyItsInAppCoinsAreAnsweredUnpaid()
		{
			StartMission();
			const string Popups = "UI Root (HUD)/Camera_HUD/Anchor_Popup/";
			Bunker.Instance.Hit(new DamageProperties(AmmoType.E_BULLET, 200, 200));
			int shield = Bunker.Instance.shieldPointProperties.hitPoint;
			int money = Shop.Instance.CurrentMoney;
			Assert.True(Commands.Click(Hud + "Button_BunkerShield"));
			Assert.True(InGameScene.Paused);
			// The paid repair (the tutorial's free one is not offered).
			Assert.NotNull(Commands.Find(Popups + "PopupArmorPurchase/Label_InApp"));
			Assert.Null(Commands.Find(Popups + "PopupArmorPurchase/Label_Tuto"));
			Assert.Equal("50", Commands.Find(Popups + "PopupArmorPurchase/Price/Label_Price").GetComponent<UILabel>().text);
			// A new player's money does not pay it: the coins are offered, and the store answers their in-app purchase unpaid.
			Assert.True(money < 50);
			Commands.Click(Popups + "PopupArmorPurchase/Price/Button_Buy");
			Assert.True(Commands.Click(Popups + "PopupDollar/InApp/CoinPackSmall/Button_Buy"));
			Commands.Wait(1f);
			Assert.Equal("The purchase failed.", Commands.Find(Popups + "PopupBuyingInApp/Label_Status").GetComponent<UILabel>().text);
			Assert.Equal(money, Shop.Instance.CurrentMoney);
			Assert.Equal(shield, Bunker.Instance.shieldPointProperties.hitPoint);
			Commands.Click(Popups + "PopupBuyingInApp/Button_Ok");
			Commands.Click(Popups + "PopupDollar/Button_Close");
			// With the money, Buy repairs the armour.
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(50 - money);
			Commands.Click(Popups + "PopupArmorPurchase/Price/Button_Buy");
			Assert.Equal(0, Shop.Instance.CurrentMoney);
			Assert.True(Bunker.Instance.shieldPointProperties.hitPoint > shield);
			Commands.Click(Popups + "PopupArmorPurchase/Button_Ok");
			Assert.False(InGameScene.Paused);
		}
	
		[Fact]
		public void InTheUnloseableFirstTutorialSurrenderAsksToQuitTheGameInstead()
		{
			World.StartToTitle();
			Commands.Click("UIRoot/Camera/Panel_Title/Button_Play");
			Assert.True(RunUntil(() => TutoManager.Instance != null && TutoManager.Instance.MissionIsNotLoosable && !NotificationsManager.DisplayingPopup
				&& Commands.Click(Hud + "Button_Pause")));
			Assert.True(RunUntil(() => !NavigationManager.IsSwitching));
			Assert.True(Commands.Click("UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Pause(Clone)/Button_Surrender"));
			const string Quit = "UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupConfirmExitGame/";
			Assert.Null(Commands.Find("UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupConfirm"));
			Assert.True(Commands.Click(Quit + "Button_No"));
			Assert.Null(Commands.Find(Quit.TrimEnd('/')));
			Assert.False(Engine.QuitRequested);
			Commands.Click("UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Pause(Clone)/Button_Surrender");
			Assert.True(Commands.Click(Quit + "Button_Yes"));
			Assert.True(Engine.QuitRequested);
			Assert.False(WaveManager.Instance.MissionIsFinished);
		}
	
		// The pad's stick pushed left for a moment: how far the cursor moved along x.
		static float StickLeft(Transform cursor)
		{
			float x = cursor.position.x;
			Engine.SetAxis("Horizontal", -0.5f);
			Commands.Wait(0.3f);
			Engine.SetAxis("Horizontal", 0f);
			Engine.Frame();
			return cursor.position.x - x;
		}

		[Fact]
		public void APadsStickMovesTheCursorItsTriggerFiresAndOnMapsSeenFromBehindTheStickIsReversed()
		{
			StartMission();
			Transform cursor = GameObject.FindGameObjectWithTag("Target").transform;
			// The stick is reported: the game switches to the pad (cursor) input.
			StickLeft(cursor);
			Assert.Equal(InputStateMachine.EInputType.PAD, InputStateMachine.CurrentInputType);
			float moved = StickLeft(cursor);
			Assert.NotEqual(0f, moved);
			MagazineProperties magazine = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SIMPLERIFLE).Magazine.magazineProperties;
			int shells = magazine.currentNbShells;
			Engine.PressKey(ControllersInputManager.r1ButtonKeyCode);
			Commands.Wait(0.3f);
			Assert.Equal(shells - 1, magazine.currentNbShells);

			// Map_04a is seen from the other side: the same push moves the cursor the other way.
			WaveManager first = WaveManager.Instance;
			LoadingSceneManager.StartLoadingLevel("Map_04a");
			Assert.True(RunUntil(() => WaveManager.Instance != null && WaveManager.Instance != first && WaveManager.Instance.SceneIsReady));
			cursor = GameObject.FindGameObjectWithTag("Target").transform;
			StickLeft(cursor);
			Assert.True(StickLeft(cursor) * moved < 0f);
		}
	
		[Fact]
		public void AKillStreakShowsTheMultiplierAndPlaysItsSplashOnce()
		{
			StartMission();
			Assert.True(RunUntil(() => WaveManager.Instance.ActiveEnnemies.Count(e => e.GetComponent<Character>().IsAlive) >= 3));
			Assert.Null(Commands.Find(Hud + "Label_Multiplier2"));
			foreach (Character enemy in WaveManager.Instance.ActiveEnnemies.Select(e => e.GetComponent<Character>()).Where(c => c.IsAlive).Take(3).ToArray())
			{
				enemy.Hit(new DamageProperties(AmmoType.E_BULLET, 1000, 1000));
			}
			Engine.Frame();
			Assert.Equal(2, ScoreManager.Instance.CurrentMultiplier);
			Assert.Equal("x2", Commands.Find(Hud + "Label_Multiplier2").GetComponent<UILabel>().text);
			Assert.NotNull(Commands.Find(Hud + "Label_Combo"));
			Assert.NotNull(Commands.Find(Hud + "Sprite_MultiplierSplash2"));
			Assert.True(RunUntil(() => Commands.Find(Hud + "Sprite_MultiplierSplash2") == null));
			Assert.NotNull(Commands.Find(Hud + "Label_Multiplier2"));
		}
	
		[Fact]
		public void AMapThatGivesAnAirSupportGivesItFreeToAPlayerWhoHasNone()
		{
			World.StartToTitle();
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			Assert.True(RunUntil(() => WaveManager.Instance != null && WaveManager.Instance.SceneIsReady));
			Engine.Frame();
			Assert.True(InGameScene.Paused);
			Assert.True(Commands.Find(Gift + "Sprite_AirSupportHealth").GetComponent<UISprite>().enabled);
			Assert.False(Commands.Find(Gift + "Sprite_AirSupportBurn").GetComponent<UISprite>().enabled);
			Assert.Equal(1, Shop.Instance.GetGameItem(StaticGameData.airSupportFieldRepair).OwnedCount);
			Assert.True(Commands.Click(Gift + "Button_Ok"));
			Assert.False(InGameScene.Paused);
			// One owned: the next mission gives none.
			WaveManager first = WaveManager.Instance;
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			Assert.True(RunUntil(() => WaveManager.Instance != null && WaveManager.Instance != first && WaveManager.Instance.SceneIsReady));
			Assert.Null(Commands.Find(Gift.TrimEnd('/')));
			Assert.Equal(1, Shop.Instance.GetGameItem(StaticGameData.airSupportFieldRepair).OwnedCount);
		}
	}
}
