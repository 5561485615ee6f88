/*
 * These xUnit tests drive the game in-process through its HUD and input commands. Each test starts
 * from a fresh world through World.StartToTitle, which gives it a new save folder and reset
 * statics. Most tests then grant items through the Shop, load Map_02b and advance frames until the
 * wave manager is ready. They then send touch, release, click and key commands, and check
 * magazines, hit points, score, pause state and HUD widgets as frames advance. The tests share the
 * game's singletons and must run one at a time, which World.cs declares for the assembly. Each
 * mission test must call StartMission first and clear the gift popup before play, because the
 * popup pauses the game.
 */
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
		// From the program's start: the age question answered, the title shown, then the mission loaded and ready.
		static void StartMission(params string[] owned)
		{
			// StartToTitle resets the engine and every static, so any item given before this call
			// would be lost. The giving must therefore come after it.
			World.StartToTitle();
			// A player who owns the rifle and the mortar: a weapon is equipped as it is given, when its gesture has none.
			foreach (string weapon in owned.Concat(new[] { "PowerRifle", "PowerMortar" }))
			{
				Shop.Instance.GetGameItem(weapon).Give(1);
			}
			// The map is loaded only after the items are given, so the mission starts with them
			// owned.
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			// RunUntil runs 30 frames per second of game time, so 20f allows up to 600 frames.
			// SceneIsReady is read only once Instance is non-null.
			Assert.True(World.RunUntil(() => WaveManager.Instance != null && WaveManager.Instance.SceneIsReady, 20f));
			// The map gives a free air support to a player who has none: its popup waits for OK.
			Assert.True(Commands.Click(Gift + "Button_Ok"));
			// One more frame runs after OK, so the test goes on from a frame in which the popup is
			// already closed.
			Engine.Frame();
		}

		/// <summary>
		/// This is the path of the gift popup's root. The final-phase test also uses it, and trims
		/// the trailing slash to look up the popup object itself.
		/// </summary>
		const string Gift = "UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupFreeAirSupportGift/";
	

		// The enemy's middle on the screen, as the player sees it through the game camera.
		static Vector2 ScreenPoint(Character enemy)
		{
			// The centre of the collider's bounds is projected to screen pixels through the main
			// camera. The depth is dropped on the next line.
			Vector3 p = Camera.main.WorldToScreenPoint(enemy.GetComponent<Collider>().bounds.center);
			return new Vector2(p.x, p.y);
		}

		static void Tap(Vector2 point)
		{
			// The ":0" format rounds to whole pixels under the invariant culture. For example,
			// (640.6, 399.4) becomes "touch 641,399". No frame is run between the touch and the
			// release.
			Commands.Execute(FormattableString.Invariant($"touch {point.x:0},{point.y:0}"));
			Commands.Execute("release");
		}

		[Fact]
		public void TapsOnAnEnemyFireTheRifleUntilItDiesAndScores()
		{
			StartMission();
			Character enemy = null;
			// The lambda assigns the enemy it finds, and the loop stops once a live Character
			// stands closer than z = 150.
			Assert.True(World.RunUntil(() => (enemy = UnityEngine.Object.FindObjectsOfType<Character>().FirstOrDefault(c => c.IsAlive
				&& c.transform.position.z < 150f)) != null, 20f));
			// The magazine properties object is kept and its currentNbShells is read again later,
			// so the assert below sees the value after the tap.
			MagazineProperties magazine = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SIMPLERIFLE).Magazine.magazineProperties;
			int shells = magazine.currentNbShells;
			Tap(ScreenPoint(enemy));
			// A single tap must spend exactly one rifle shell.
			Assert.Equal(shells - 1, magazine.currentNbShells);
			// The test taps up to five more times, 0.3 s apart, and stops early once the enemy
			// dies. It aims again before each tap because the enemy keeps moving.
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
			// A fresh mortar owner starts with five shells, which the label shows as "x5".
			Assert.Equal("x5", ammo.text);
			Character enemy = null;
			// One that has reached its shoot zone and stays there.
			Assert.True(World.RunUntil(() => (enemy = UnityEngine.Object.FindObjectsOfType<Character>().FirstOrDefault(c => c.IsAlive
				&& c.transform.position.z < 41f)) != null, 20f));
			Vector2 point = ScreenPoint(enemy);
			// The test holds one finger on the enemy for 1.5 s with no release in between, so the
			// gesture is a long press rather than a tap.
			Commands.Execute(FormattableString.Invariant($"touch {point.x:0},{point.y:0}"));
			Commands.Wait(1.5f);
			Commands.Execute("release");
			// The label already reads one fewer on the release line, before any frame is awaited.
			Assert.Equal("x4", ammo.text);
			// The check passes once the enemy has lost hit points or has died.
			Assert.True(World.RunUntil(() => enemy.hitPointProperties.hitPoint < enemy.hitPointProperties.maxHitPoint || !enemy.IsAlive, 20f));
		}

		[Fact]
		public void PauseStopsTheMissionAndContinueResumesIt()
		{
			StartMission();
			Assert.True(Commands.Click(Hud + "Button_Pause"));
			Assert.True(InGameScene.Paused);
			// The test waits for the navigation switch to end before it samples MissionTime.
			Assert.True(World.RunUntil(() => !NavigationManager.IsSwitching, 20f));
			float time = ScoreManager.Instance.MissionTime;
			Commands.Wait(1f);
			// The check uses exact equality, so no mission time may pass during the second of
			// pause.
			Assert.Equal(time, ScoreManager.Instance.MissionTime);
			Assert.Contains("Button_Play", Commands.Screen());
			// The pause panel is an instantiated clone, hence "(Clone)" in its path.
			Assert.True(Commands.Click("UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Pause(Clone)/Button_Play"));
			Assert.True(World.RunUntil(() => !InGameScene.Paused, 20f));
			Commands.Wait(1f);
			// Time must advance again once play resumes.
			Assert.True(ScoreManager.Instance.MissionTime > time);
		}
	

		static Character EnemyInShootZone()
		{
			Character enemy = null;
			// This is the same search as the mortar test: the first live Character with z below
			// 41.
			Assert.True(World.RunUntil(() => (enemy = UnityEngine.Object.FindObjectsOfType<Character>().FirstOrDefault(c => c.IsAlive
				&& c.transform.position.z < 41f)) != null, 20f));
			return enemy;
		}

		// Two fingers side by side slide from left of the point to right of it, then lift.
		static void SlideTwoFingersAcross(Vector2 p)
		{
			// The two fingers stay 20 px apart and step 20 px at a time. With p.x = 500, the first
			// touch is at 420 and 440, and the loop (x = -60 to 80, which is 8 steps) ends at 580
			// and 600. That makes 9 touch commands before the release.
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
			// The test only waits for a shell to be spent, because the plane's pass takes frames.
			Assert.True(World.RunUntil(() => magazine.currentNbShells < shells, 20f));
			Assert.True(World.RunUntil(() => enemy.hitPointProperties.hitPoint < enemy.hitPointProperties.maxHitPoint || !enemy.IsAlive, 20f));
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
			Assert.True(World.RunUntil(() => Hurt(enemy), 20f));
			Assert.True(magazine.currentNbShells < shells);
			Commands.Execute("release");

			// Held beyond the gun's range: no shot, the range ring around the bunker blinks.
			Material ring = UnityEngine.Object.FindObjectOfType<Bunker>().transform.Find("RangeBorderE_RANGE_LONG").GetComponentInChildren<Renderer>().sharedMaterial;
			// The tint is recorded before the far press, so any change can be detected afterwards.
			Color idle = ring.GetColor("_TintColor");
			// The test waits until the magazine has refilled to maxShells, so the equality check
			// after the far press shows that no shell was spent.
			Assert.True(World.RunUntil(() => magazine.currentNbShells == magazine.maxShells, 20f));
			// This is the screen point of the world position (0, 0, 200).
			Vector3 far = Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, 200f));
			Commands.Execute(FormattableString.Invariant($"touch {far.x:0},{far.y:0} {far.x + 10:0},{far.y:0}"));
			// The check passes on the first frame whose tint differs from the recorded one.
			Assert.True(World.RunUntil(() => ring.GetColor("_TintColor") != idle, 20f));
			Commands.Wait(2f);
			Assert.Equal(magazine.maxShells, magazine.currentNbShells);
			Commands.Execute("release");
		}

		[Fact]
		public void WithFireControlAZoneLeftOnEmptyGroundHoldsItsFire()
		{
			StartMission("PowerMachineGun", "PowerMachineGunAutoFire");
			Character enemy = EnemyInShootZone();
			MagazineProperties magazine = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_MACHINEGUN).Magazine.magazineProperties;
			// The zone is placed 25 world units along x from the enemy.
			Vector3 empty = Camera.main.WorldToScreenPoint(enemy.transform.position + new Vector3(25f, 0f, 0f));
			Commands.Execute(FormattableString.Invariant($"touch {empty.x:0},{empty.y:0} {empty.x + 10:0},{empty.y:0}"));
			Commands.Wait(1.5f);
			Commands.Execute("release");
			// The shell count is sampled only after the release. Any shot fired later by the fire
			// control would lower it within the 3 s that follow.
			int shells = magazine.currentNbShells;
			Commands.Wait(3f);
			Assert.Equal(shells, magazine.currentNbShells);
		}
	

		[Fact]
		public void AOneFingerDragPansTheCameraAndTheZoomButtonZooms()
		{
			StartMission();
			Transform camera = CameraController.Instance.transform;
			Vector3 start = camera.position;
			// Eleven touches at y = 400 run from x = 640 down to 440, which drags one finger 200
			// px to the left.
			for (int x = 640; x >= 440; x -= 20)
			{
				Commands.Execute("touch " + x + ",400");
			}
			Commands.Execute("release");
			Commands.Wait(1f);
			// Only x is compared, because the drag is horizontal.
			Assert.NotEqual(start.x, camera.position.x);
			Vector3 panned = camera.position;
			Assert.True(Commands.Click(Hud + "Button_Zoom"));
			Commands.Wait(2f);
			// After the zoom button, the whole position must differ from where the pan left the
			// camera.
			Assert.NotEqual(panned, camera.position);
		}
	

		// Damage dealt to the enemies so far: the kills, and what the live ones have lost.
		static int Wounds()
		{
			// Each kill weighs 1000, and the hit points lost by live enemies are added. For
			// example, 2 kills plus one live enemy at 70/100 gives 2000 + 30 = 2030. Callers
			// compare a value taken before an attack with later values.
			return ScoreManager.Instance.NbKilledThisMission * 1000 + UnityEngine.Object.FindObjectsOfType<Character>().Where(c => c.IsAlive)
				.Sum(c => c.hitPointProperties.maxHitPoint - c.hitPointProperties.hitPoint);
		}

		static bool Hurt(Character enemy)
		{
			// A dead enemy counts as hurt whatever its hit points read.
			return enemy.hitPointProperties.hitPoint < enemy.hitPointProperties.maxHitPoint || !enemy.IsAlive;
		}

		[Fact]
		public void TheGrenadeFlamethrowerAndMineDropperBoughtAreSpawnedAndFireAtTheirGestures()
		{
			StartMission("PowerGrenade", "PowerFlamethrower", "PowerMineDropper");
			// Each bought weapon must be the instance registered for its gesture type.
			Assert.IsType<WeaponGrenade>(AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_LONGPRESS));
			Assert.IsType<WeaponFlamethrower>(AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS));
			Assert.IsType<WeaponMinesDroper>(AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE));
			// Exactly one mine dropper object may exist in the scene.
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
			// The grenade shell is spent by the time the release command returns.
			Assert.Equal(shells - 1, grenades.currentNbShells);
			Assert.True(World.RunUntil(() => Wounds() > wounds, 20f));

			// Two-finger long press: the flames burn the held zone.
			enemy = EnemyInShootZone();
			MagazineProperties fuel = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_FLAMETHROWER).Magazine.magazineProperties;
			shells = fuel.currentNbShells;
			wounds = Wounds();
			p = ScreenPoint(enemy);
			Commands.Execute(FormattableString.Invariant($"touch {p.x:0},{p.y:0} {p.x + 10:0},{p.y:0}"));
			Commands.Wait(2f);
			// Fuel is checked while both fingers are still held, before the release.
			Assert.True(fuel.currentNbShells < shells);
			Commands.Execute("release");
			Assert.True(World.RunUntil(() => Wounds() > wounds, 20f));

			// Two-finger slide: the helicopter drops mines along the trail; they go off under the enemies.
			Commands.Wait(2f);
			enemy = EnemyInShootZone();
			MagazineProperties mines = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_MINESDROPER).Magazine.magazineProperties;
			shells = mines.currentNbShells;
			wounds = Wounds();
			p = ScreenPoint(enemy);
			SlideTwoFingersAcross(p);
			Assert.True(World.RunUntil(() => mines.currentNbShells < shells, 20f));
			// At least one dropped mine must report WindedUp.
			Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Mine>().Any(m => m.WindedUp), 20f));
			Assert.True(World.RunUntil(() => Wounds() > wounds, 20f));
		}
	
		static UISprite[] Arrows(string colour)
		{
			// The method matches sprites by name prefix, for example "PFB_Icon_Red".
			return UnityEngine.Object.FindObjectsOfType<UISprite>().Where(s => s.name.StartsWith("PFB_Icon_" + colour)).ToArray();
		}

		[Fact]
		public void EnemiesOutsideTheViewGetBorderArrowsRedWhenShootingYellowWhenWalking()
		{
			StartMission();
			Assert.True(World.RunUntil(() => WaveManager.Instance.ActiveEnnemies.Count > 0, 20f));
			// No arrow of either colour may show before the pan.
			Assert.Empty(Arrows("Red").Concat(Arrows("Yellow")));
			// The view panned far to the right: the enemies are out to the left.
			for (int x = 640; x <= 1240; x += 30)
			{
				Commands.Execute("touch " + x + ",400");
			}
			Commands.Execute("release");
			// This counts the active enemies whose Character is in the given state.
			Func<Character.ECharacterState, int> count = state => WaveManager.Instance.ActiveEnnemies.Count(e => e.GetComponent<Character>().CharacterState == state);
			Assert.True(World.RunUntil(() => count(Character.ECharacterState.E_CHARACTER_STATE_GROUND) > 0 && Arrows("Red").Length > 0, 20f));
			// There must be at least one red arrow and no more red arrows than enemies in the
			// GROUND state.
			Assert.InRange(Arrows("Red").Length, 1, count(Character.ECharacterState.E_CHARACTER_STATE_GROUND));
			// Yellow arrows are bounded by the number of walking enemies, and zero is allowed.
			Assert.InRange(Arrows("Yellow").Length, 0, count(Character.ECharacterState.E_CHARACTER_STATE_WALKING));
			// Each red arrow must lie at a negative world x.
			Assert.All(Arrows("Red"), arrow => Assert.True(arrow.transform.position.x < 0f));
		}

		[Fact]
		public void AHelpButtonShowsItsGesturesHelpWhichPausesUntilOk()
		{
			StartMission();
			Assert.True(Commands.Click(Hud + "Button_LongPressHelp"));
			// The help popup pauses the game as soon as the click returns.
			Assert.True(InGameScene.Paused);
			string popup = "UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupHelpLongPress/";
			// The label name is built from the input type: "PAD" becomes "P" + "ad", giving
			// "Label_HelpPad".
			Assert.NotNull(Commands.Find(popup + "Label_Help" + InputStateMachine.CurrentInputType.ToString().Substring(0, 1) + InputStateMachine.CurrentInputType.ToString().Substring(1).ToLower()));
			Assert.True(World.RunUntil(() => Commands.Find(popup + "Button_Ok") != null, 20f));
			Commands.Click(popup + "Button_Ok");
			Assert.False(InGameScene.Paused);
			// The popup object itself must be gone once OK is clicked.
			Assert.Null(Commands.Find(popup.TrimEnd('/')));
		}

		[Fact]
		public void TheHudSideSettingMovesThePlayableAreaAndTheView()
		{
			StartMission();
			Rect left = InGameInputController.PlayableRect;
			// With the default setting, the playable area starts right of x = 0 and ends at the
			// screen's right edge.
			Assert.True(left.x > 0f && left.xMax == Screen.width);
			// The camera viewport starts at the same fraction of the screen width, checked to 3
			// decimals.
			Assert.Equal(left.x / Screen.width, Camera.main.rect.x, 3);
			// The setting is stored before the reload so the new mission reads it.
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Storage, "ScreenControl", "Right");
			WaveManager first = WaveManager.Instance;
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			// The test waits for a different WaveManager instance, so the old mission's ready flag
			// is not mistaken for the new one.
			Assert.True(World.RunUntil(() => WaveManager.Instance != null && WaveManager.Instance != first && WaveManager.Instance.SceneIsReady, 20f));
			Rect right = InGameInputController.PlayableRect;
			Assert.Equal(0f, right.x);
			Assert.Equal(left.width, right.width);
			Assert.Equal(0f, Camera.main.rect.x);
			// The viewport width matches the playable width as a fraction of the screen.
			Assert.Equal(right.width / Screen.width, Camera.main.rect.width, 3);
		}
	
		[Fact]
		public void TheAirSupportButtonOpensTheShopsSupportsAnOwnedOneIsCalledAndItsCrateRepairsTheBunker()
		{
			StartMission();
			// The test records the repair count the player owns at the start.
			int owned = Shop.Instance.GetGameItem(StaticGameData.airSupportFieldRepair).OwnedCount;
			Bunker.Instance.HitLife(new DamageProperties(AmmoType.E_BULLET, 50, 50));
			int damaged = Bunker.Instance.hitPointProperties.hitPoint;
			// The bunker must be damaged but not destroyed, so a repair can raise its hit points.
			Assert.InRange(damaged, 1, Bunker.Instance.hitPointProperties.maxHitPoint - 1);
			Assert.True(Commands.Click(Hud + "Button_AirSupport"));
			Assert.True(InGameScene.Paused);
			string item = "UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_AirSupport(Clone)/Item_" + StaticGameData.airSupportFieldRepair + "/Button_Action";
			Assert.True(World.RunUntil(() => !NavigationManager.IsSwitching && Commands.Find(item) != null, 20f));
			Assert.True(Commands.Click(item));
			// Calling the support spends exactly one owned unit.
			Assert.Equal(owned - 1, Shop.Instance.GetGameItem(StaticGameData.airSupportFieldRepair).OwnedCount);
			Assert.True(AirSupportManager.Instance.LaunchedOrWaiting);
			Assert.True(World.RunUntil(() => !InGameScene.Paused, 20f));
			Crate crate = null;
			Assert.True(World.RunUntil(() => (crate = UnityEngine.Object.FindObjectsOfType<Crate>().FirstOrDefault(c => c.IsAlive
				&& c.transform.position.y < 0.5f && c.transform.position.z > 50f)) != null, 20f));
			Commands.Wait(0.5f);
			Vector3 p = Camera.main.WorldToScreenPoint(crate.GetComponent<Collider>().bounds.center);
			Tap(new Vector2(p.x, p.y));
			// The check passes once the bunker's hit points exceed the damaged value.
			Assert.True(World.RunUntil(() => Bunker.Instance.hitPointProperties.hitPoint > damaged, 20f));
		}
	
		[Fact]
		public void TheWeaponMenuShowsTheWeaponsAndItsBackReturnsToTheRunningMission()
		{
			// The menu opens once the rifle's first upgrade is owned.
			StartMission("PowerRifleDamageImproved");
			Assert.True(Commands.Click(Hud + "Button_WeaponMenu"));
			Assert.True(InGameScene.Paused);
			string panel = "UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Weapons(Clone)/";
			Assert.True(World.RunUntil(() => !NavigationManager.IsSwitching && Commands.Find(panel + "Item_PowerRifle/Button_Action") != null, 20f));
			Assert.True(Commands.Click(panel + "Button_Back"));
			Assert.True(World.RunUntil(() => !InGameScene.Paused, 20f));
			// After Back, the menu button must still be enabled.
			Assert.True(Commands.Find(Hud + "Button_WeaponMenu").GetComponent<UIButton>().isEnabled);
		}

		[Fact]
		public void AirSupportCratesOnTheFieldAreCapped()
		{
			StartMission();
			for (int strike = 0; strike < 3; strike++)
			{
				AirSupportManager.Instance.LaunchAirSupport(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL);
				// Each strike must finish before the next one is launched.
				Assert.True(World.RunUntil(() => !AirSupportManager.Instance.LaunchedOrWaiting, 20f));
				Commands.Wait(3f);
			}
			// Five crates a strike, ten at most on the field (the oldest make room).
			Assert.Equal(10, UnityEngine.Object.FindObjectsOfType<Crate>().Length);
		}
	
		[Fact]
		public void InTheUnloseableFirstTutorialSurrenderAsksToQuitTheGameInstead()
		{
			// This test does not use StartMission: it plays from the title into the first
			// tutorial.
			World.StartToTitle();
			Commands.Click("UIRoot/Camera/Panel_Title/Button_Play");
			// The click sits inside the condition, so it is retried every frame. It is attempted
			// only once the tutorial is loaded, cannot be lost and shows no popup, and the wait
			// ends when the click succeeds.
			Assert.True(World.RunUntil(() => TutoManager.Instance != null && TutoManager.Instance.MissionIsNotLoosable && !NotificationsManager.DisplayingPopup
				&& Commands.Click(Hud + "Button_Pause"), 20f));
			Assert.True(World.RunUntil(() => !NavigationManager.IsSwitching, 20f));
			Assert.True(Commands.Click("UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Pause(Clone)/Button_Surrender"));
			const string Quit = "UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupConfirmExitGame/";
			// The ordinary confirm popup must not be the one shown.
			Assert.Null(Commands.Find("UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupConfirm"));
			Assert.True(Commands.Click(Quit + "Button_No"));
			Assert.Null(Commands.Find(Quit.TrimEnd('/')));
			// Answering No closes the popup and requests no quit.
			Assert.False(Engine.QuitRequested);
			Commands.Click("UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Pause(Clone)/Button_Surrender");
			Assert.True(Commands.Click(Quit + "Button_Yes"));
			Assert.True(Engine.QuitRequested);
			// Answering Yes requests a quit but does not end the mission.
			Assert.False(WaveManager.Instance.MissionIsFinished);
		}
	
		// The pad's stick pushed left for a moment: how far the cursor moved along x.
		static float StickLeft(Transform cursor)
		{
			// The method returns the signed x distance. A negative value means the cursor moved
			// left.
			float x = cursor.position.x;
			Engine.SetAxis("Horizontal", -0.5f);
			Commands.Wait(0.3f);
			Engine.SetAxis("Horizontal", 0f);
			// One frame runs with the axis back at zero before the position is read.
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
			// The second push measures the movement now that pad input is active.
			float moved = StickLeft(cursor);
			Assert.NotEqual(0f, moved);
			MagazineProperties magazine = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SIMPLERIFLE).Magazine.magazineProperties;
			int shells = magazine.currentNbShells;
			// The R1 key fires the rifle, which must spend exactly one shell.
			Engine.PressKey(ControllersInputManager.r1ButtonKeyCode);
			Commands.Wait(0.3f);
			Assert.Equal(shells - 1, magazine.currentNbShells);

			// Map_04a is seen from the other side: the same push moves the cursor the other way.
			WaveManager first = WaveManager.Instance;
			LoadingSceneManager.StartLoadingLevel("Map_04a");
			Assert.True(World.RunUntil(() => WaveManager.Instance != null && WaveManager.Instance != first && WaveManager.Instance.SceneIsReady, 20f));
			// The cursor is looked up again because the new map has its own Target object.
			cursor = GameObject.FindGameObjectWithTag("Target").transform;
			StickLeft(cursor);
			// A negative product means the two maps move the cursor in opposite directions.
			Assert.True(StickLeft(cursor) * moved < 0f);
		}
	
		[Fact]
		public void AMapThatGivesAnAirSupportGivesItFreeToAPlayerWhoHasNone()
		{
			// This test skips StartMission so it can inspect the gift popup before OK is clicked.
			World.StartToTitle();
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			Assert.True(World.RunUntil(() => WaveManager.Instance != null && WaveManager.Instance.SceneIsReady, 20f));
			// One frame runs so the popup is in place and the game is paused.
			Engine.Frame();
			Assert.True(InGameScene.Paused);
			Assert.True(Commands.Find(Gift + "Sprite_AirSupportHealth").GetComponent<UISprite>().enabled);
			// Of the two gift sprites, only the health one is shown.
			Assert.False(Commands.Find(Gift + "Sprite_AirSupportBurn").GetComponent<UISprite>().enabled);
			// The gift gives exactly one repair.
			Assert.Equal(1, Shop.Instance.GetGameItem(StaticGameData.airSupportFieldRepair).OwnedCount);
			Assert.True(Commands.Click(Gift + "Button_Ok"));
			Assert.False(InGameScene.Paused);
			// One owned: the next mission gives none.
			WaveManager first = WaveManager.Instance;
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			Assert.True(World.RunUntil(() => WaveManager.Instance != null && WaveManager.Instance != first && WaveManager.Instance.SceneIsReady, 20f));
			// On the second load, no gift popup exists and the count stays at one.
			Assert.Null(Commands.Find(Gift.TrimEnd('/')));
			Assert.Equal(1, Shop.Instance.GetGameItem(StaticGameData.airSupportFieldRepair).OwnedCount);
		}
	}
}
