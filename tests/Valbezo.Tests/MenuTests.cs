/*
 * Drives the main menu end to end through the host. Each test writes a usersettings.json into a
 * fresh data folder and boots to the title screen. It then taps UI paths under the camera root and
 * checks labels, component state, the saved file or the printed log. Tap and Back wait one second
 * after each input, so a screen switch has finished before the next check. Other players are made
 * from the Save constant by string replacement; each replaced fragment appears in it once, so each
 * Replace edits one spot.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Valbezo;
using ValbezoHost;
using Xunit;

namespace Valbezo.Tests
{
	public class MenuTests
	{
		/// <summary>
		/// This is the root of most UI paths the helpers look up; Find and Click take paths from
		/// the scene root, as the loading-screen lookup shows.
		/// </summary>
		const string Camera = "UIRoot/Camera/";

		// A player past the age question, the tutorials and today's daily gift, who won the first mission.
		const string Save = "{\"2\":{\"AgeCriteriaMet\":true},\"0\":{\"hasLaunchedGame\":true,\"SplashFirstStart\":false,"
			+ "\"hasFinishTuto1\":true,\"hasFinishTuto2\":true,\"hasFinishTuto3\":true,\"hasFinishTutoUpgrade\":true,"
			+ "\"Map_01E_MISSION_EASY\":true,\"DailyGiftDay1Given\":1,\"DailyGiftStartDate\":\"@Now@\"}}";

		// Starts the program with that save and runs it until the title screen is shown.
		static string StartAtTitle(string save = Save, string folder = null)
		{
			folder = World.Fresh(folder);
			// The save is written before World.StartToTitle boots and reads it; a null save leaves
			// the folder's existing file in place, which the last part of the hint test relies on.
			if (save != null)
			{
				// @Now@ becomes the decimal form of DateTime.Now.ToBinary(), a 64-bit value
				// holding ticks and kind, so the daily gift's start date is the moment of the
				// test.
				File.WriteAllText(Path.Combine(folder, "usersettings.json"), save.Replace("@Now@", DateTime.Now.ToBinary().ToString()));
			}
			return World.StartToTitle(folder);
		}

		static void Run(float seconds)
		{
			Commands.Wait(seconds);
		}

		static void Tap(string path)
		{
			// The path is the assertion message, so a missing button fails here rather than at a
			// later check.
			Assert.True(Commands.Click(Camera + path), path);
			Run(1f);
		}

		static void Back()
		{
			// Escape is the back key; it gets the same one-second wait as a tap.
			Engine.PressKey(KeyCode.Escape);
			Run(1f);
		}

		static string Text(string path)
		{
			// This throws NullReferenceException if the path is not found, since GetComponent is
			// then called on null.
			return Commands.Find(Camera + path).GetComponent<UILabel>().text;
		}

		[Fact]
		public void ScreensSwitchBackReturnsAndBackOnTheTitleQuitsOnYes()
		{
			StartAtTitle();
			Assert.Null(Commands.Find(Camera + "Panel_Title/SocialBar/Button_Facebook"));
			Tap("Panel_Title/Button_Options");
			Assert.NotNull(Commands.Find(Camera + "Panel_Options"));
			Assert.Null(Commands.Find(Camera + "Panel_Title"));
			Tap("Panel_Options/Button_About");
			// About replaces Options, so it takes two Backs to reach the title again: About to
			// Options, then Options to Title.
			Assert.Null(Commands.Find(Camera + "Panel_Options"));
			Back();
			Back();
			Assert.NotNull(Commands.Find(Camera + "Panel_Title"));
			Assert.Null(Commands.Find(Camera + "Panel_Options"));

			// Back on the title opens the exit confirmation instead of quitting. Back on that
			// popup closes it without quitting, and only its Yes button sets QuitRequested.
			Back();
			Assert.Equal("Do you want to quit the game?", Text("Anchor_Popup/PopupConfirmExitGame/Label_Desc"));
			Back();
			Assert.Null(Commands.Find(Camera + "Anchor_Popup/PopupConfirmExitGame"));
			Assert.False(Engine.QuitRequested);
			// The popup is opened again before Yes is tapped.
			Back();
			Tap("Anchor_Popup/PopupConfirmExitGame/Button_Yes");
			Assert.True(Engine.QuitRequested);
		}

		[Fact]
		public void PlayShowsTheMapFromTheSavedWinsTheBriefRefusesHardAndStartLoadsTheMission()
		{
			StartAtTitle();
			Tap("Panel_Title/Button_Play");
			MapMenuScreenBFF map = UnityEngine.Object.FindObjectOfType(typeof(MapMenuScreenBFF)) as MapMenuScreenBFF;
			// The UIMapTileBFF[] result is assigned to UIMapMission[] through array covariance.
			// With only Map_01 won in the save, there are 21 tiles in child order: the first is
			// Finished, the second is the current selection, and the other 19 are Closed.
			UIMapMission[] tiles = map.GetComponentsInChildren<UIMapTileBFF>();
			Assert.Equal(21, tiles.Length);
			Assert.Equal(UIMapMission.EMapTileState.Finished, tiles[0].CurrentState);
			Assert.Equal(UIMapMission.EMapTileState.CurrentSelected, tiles[1].CurrentState);
			Assert.All(tiles.Skip(2), tile => Assert.Equal(UIMapMission.EMapTileState.Closed, tile.CurrentState));
			Assert.Equal("Mission 2", Text("Panel_Map/Anchor_Recap/Panel_Recap/Label_StartMission"));

			// Tapping mission 2's tile opens the brief in place of the map, with no high score
			// yet.
			Tap("Panel_Map/Map_Europe(Clone)/Map_02a");
			Assert.Null(Commands.Find(Camera + "Panel_Map"));
			Assert.Equal("Mission 2", Text("Panel_Brief/Label_MapTitle"));
			Assert.Equal("---", Text("Panel_Brief/Label_HighScore"));
			// Hard is refused for this mission: a popup opens and nextMission stays
			// E_MISSION_EASY.
			Tap("Panel_Brief/Button_Hard");
			Assert.Equal("Hard mode locked", Text("Anchor_Popup/SimpleTextPopup/Label_Title"));
			Assert.Equal(WaveManager.EMission.E_MISSION_EASY, MissionVariables.Instance.nextMission);
			Tap("Anchor_Popup/SimpleTextPopup/Button_Ok");

			// This uses Click without Tap's one-second wait, so the checks run right after the
			// click, while the loading screen is up.
			Assert.True(Commands.Click(Camera + "Panel_Brief/Button_Start"));
			Assert.Equal("Map_02a", LoadingSceneManager.CurrentLevelName);
			Assert.NotNull(Commands.Find("ValbezoGame(Clone)/LoadingSceneManager/LoadingScreen"));
		}

		[Fact]
		public void OptionsVolumeAndControlsSideAreAppliedAndSavedOnLeaving()
		{
			string folder = StartAtTitle();
			Tap("Panel_Title/Button_Options");
			// From the saved default, one tap of music plus gives 0.55 on the camera's
			// AudioSource, compared to three decimals; HudControl switches its label to Right.
			Tap("Panel_Options/Button_MusicPlus");
			Tap("Panel_Options/Button_HudControl");
			Assert.Equal("Right", Text("Panel_Options/Button_HudControl"));
			Assert.Equal(0.55f, Commands.Find(Camera).GetComponent<AudioSource>().volume, 3);
			// There is no explicit Save call: leaving options with Back writes the file, and the
			// test reads the JSON directly for both keys.
			Back();
			string saved = File.ReadAllText(Path.Combine(folder, "usersettings.json"));
			Assert.Contains("\"MusicVolume\":0.55", saved);
			Assert.Contains("\"ScreenControl\":\"Right\"", saved);
		}

		[Fact]
		public void AchievementsMarkTheUnlockedOnesAndTheLeaderboardFillsFromTheDesktopGameCentre()
		{
			World.Fresh();
			// The override is set before the save is written and before Boot.Start, so the game
			// finds it at start.
			BuildConfigVariables.Instance.SetOverrideVariable("valbezo.game.debug.leaderboard000", "E_LEADERBOARD_CAMPAIGN_EASY");
			string folder = Environment.GetEnvironmentVariable("VALBEZO_DATA");
			// The save goes to the folder named by VALBEZO_DATA. It marks E_ACHIEVEMENT_02 as
			// unlocked by inserting that key before hasLaunchedGame.
			File.WriteAllText(Path.Combine(folder, "usersettings.json"), Save.Replace("@Now@", DateTime.Now.ToBinary().ToString()).Replace("\"hasLaunchedGame\"", "\"E_ACHIEVEMENT_02\":true,\"hasLaunchedGame\""));
			Boot.Start();
			Run(2f);
			Tap("Panel_Title/Button_Play");
			Tap("Panel_NavigationBar/Button_Cup");
			UIPanel profile = Commands.Find(Camera + "Panel_Profile").GetComponent<UIPanel>();
			Transform screens = profile.transform.parent;

			// What the profile opens when the game centre has no screens of its own.
			NavigationManager.LaunchSwitchStatic(profile, screens.Find("Panel_Achievements").GetComponent<UIPanel>(), ETransitionType.None);
			Run(0.1f);
			// The last label of each entry holds its state. Of 01 to 03 only 02, the one in the
			// save, reads Unlocked, and 12 such labels means 12 achievements in the grid.
			Assert.Equal(new[] { "Locked", "Unlocked", "Locked" }, new[] { "01", "02", "03" }.Select(n => Commands.Find(Camera + "Panel_Achievements/Grid/Line_1/Achievement_" + n).GetComponentsInChildren<UILabel>().Last().text));
			Assert.Equal(12, Commands.Find(Camera + "Panel_Achievements/Grid").GetComponentsInChildren<UILabel>().Count(l => l.text == "Locked" || l.text == "Unlocked"));
			Back();

			LeaderboardsScreen leaderboards = screens.Find("Panel_Leaderboards").GetComponent<LeaderboardsScreen>();
			// setTitle runs before the switch, so the title label already reads the easy board's
			// name.
			leaderboards.setTitle(ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_EASY);
			NavigationManager.LaunchSwitchStatic(profile, leaderboards.GetComponent<UIPanel>(), ETransitionType.None);
			Run(0.1f);
			Assert.Equal("Easy leaderboard", Text("Panel_Leaderboards/Label_Title"));
			UILabel[] ranks = Commands.Find(Camera + "Panel_Leaderboards/Panel_Sliding/Grid").GetComponentsInChildren<UILabel>().Where(l => l.name == "Label_Rank").ToArray();
			Assert.Equal(10, ranks.Length);
			// Ten rows whose ranks are all different, so no row is repeated.
			Assert.Equal(ranks.Length, ranks.Select(r => r.text).Distinct().Count());
			// The friends page is centred on the player's own row.
			Assert.Contains(Commands.Find(Camera + "Panel_Leaderboards/Panel_Sliding/Grid").GetComponentsInChildren<UILabel>(), l => l.name == "Label_Gamer" && l.text == "Me");
		}

		[Fact]
		public void AboutOpensTheLegalPagesAndTheCreditsRollTheXmlEntries()
		{
			StartAtTitle();
			Tap("Panel_Title/Button_Options");
			Tap("Panel_Options/Button_About");
			// World.Printed captures the output printed during the tap; the EULA button's URL
			// appears there as an OpenURL line.
			Assert.Contains("OpenURL https://publisher.example/eula", World.Printed(() => Tap("Panel_About/Button_Eula")));

			Tap("Panel_About/Button_Credits");
			GameObject scroll = Commands.Find(Camera + "Panel_Credits/Panel_Scroll");
			// The labels come in hierarchy order: the credits titles and entries, then the closing
			// line.
			Assert.Equal(new[] { "Credits", "Development", "The development team", "Publishing", "The publisher", "All trademarks are the property of their respective owners." }, scroll.GetComponentsInChildren<UILabel>().Select(l => l.text));
			float y = scroll.transform.localPosition.y;
			Run(1f);
			// The credits scroll upward, so after one second the panel's local y has grown.
			Assert.True(scroll.transform.localPosition.y > y);
			// Back from the credits returns to About, not to Options.
			Back();
			Assert.NotNull(Commands.Find(Camera + "Panel_About"));
		}

		[Fact]
		public void ATappedTabBecomesTheCurrentOneAndTheOthersTappable()
		{
			StartAtTitle();
			Tap("Panel_Title/Button_Play");
			// Weapons is tapped before Air Support, so after the switch Weapons is the tab that
			// must be tappable again, which the last tap checks.
			Tap("Panel_NavigationBar/Button_Weapons");
			Tap("Panel_NavigationBar/Button_AirSupport");
			Assert.Equal(TabButtonBFF.EButtonState.E_CURRENT, Commands.Find(Camera + "Panel_NavigationBar/Button_AirSupport").GetComponent<TabButtonBFF>().State);
			Assert.Null(Commands.Find(Camera + "Panel_NavigationBar/Button_AirSupport/Label_New"));
			Tap("Panel_NavigationBar/Button_Weapons");
			Assert.NotNull(Commands.Find(Camera + "Panel_Weapons"));
		}

		static bool Hint(string name)
		{
			// A hint counts as shown while its panel TutoMenu/Panel_Tuto_<name> exists under the
			// camera.
			return Commands.Find(Camera + "TutoMenu/Panel_Tuto_" + name) != null;
		}

		[Fact]
		public void TheMenuHintsLeadThroughTheMapAndTheRifleUpgradeUntilDone()
		{
			// After the two tutorial missions, as the game saves them: the map hint, then the brief's; no daily gift meanwhile.
			StartAtTitle("{\"2\":{\"AgeCriteriaMet\":true},\"0\":{\"hasLaunchedGame\":true,\"SplashFirstStart\":false,\"hasFinishTuto1\":true,\"hasFinishTuto2\":true,"
				+ "\"Map_01E_MISSION_EASY\":true,\"Map_02aE_MISSION_EASY\":true}}");
			Tap("Panel_Title/Button_Play");
			Assert.True(Hint("MAP"));
			// While the map hint is up, the Weapons tab is disabled.
			Assert.False(Commands.Find(Camera + "Panel_NavigationBar/Button_Weapons").GetComponent<UIButton>().isEnabled);
			Assert.Null(Commands.Find(Camera + "Anchor_Popup/PopupDailyGift"));
			Tap("Panel_Map/Map_Europe(Clone)/Map_02b");
			Assert.False(Hint("MAP"));
			Assert.True(Hint("BRIEF"));
			// Start clears the brief hint and loads Map_02b.
			Assert.True(Commands.Click(Camera + "Panel_Brief/Button_Start"));
			Assert.False(Hint("BRIEF"));
			Assert.Equal("Map_02b", LoadingSceneManager.CurrentLevelName);

			// Once the map tutorial is over (hasFinishTuto3, saved by the third mission's win): map -> weapons -> rifle upgrade.
			string folder = StartAtTitle(Save.Replace("\"hasFinishTutoUpgrade\":true,", "").Replace("}}", "},\"1\":{\"Dollars\":300,\"PowerRifle\":1}}"));
			Tap("Panel_Title/Button_Play");
			Assert.True(Hint("MAP_TO_WEAPON"));
			Tap("Panel_NavigationBar/Button_Weapons");
			Assert.False(Hint("MAP_TO_WEAPON"));
			Assert.True(Hint("WEAPON_TO_UPGRADE"));
			Tap("Panel_Weapons/Item_PowerRifle/Button_Action");
			Assert.False(Hint("WEAPON_TO_UPGRADE"));
			// Buying the first upgrade ends this chain. Back then shows BACK_TO_MAP with Weapons
			// enabled, and the explicit Save keeps this progress for the restart below.
			Tap("Panel_Upgrade/Upgrade1/Button_Buy");
			Tap("Panel_NavigationBar/Button_Back");
			Assert.True(Hint("BACK_TO_MAP"));
			Assert.True(Commands.Find(Camera + "Panel_NavigationBar/Button_Weapons").GetComponent<UIButton>().isEnabled);
			UserSettingsSystem.Instance.Save();

			// Done: no hint any more.
			StartAtTitle(null, folder);
			Tap("Panel_Title/Button_Play");
			// No UIPanel under TutoMenu means no hint panel is shown at all.
			Assert.False(Commands.Find(Camera + "TutoMenu").GetComponentsInChildren<UIPanel>().Any());
		}

		[Fact]
		public void TheTopBannerShowsMoneyAndRankFreeCoinsHaveNoVideoAndInterstitialsFollowTheMissions()
		{
			// This is the baseline save plus 1234 Dollars, 12 XP and grade index 1.
			StartAtTitle(Save.Replace("}}", "},\"1\":{\"Dollars\":1234}}").Replace("\"hasLaunchedGame\"", "\"totalXp\":12,\"playerLevelIndex\":1,\"hasLaunchedGame\""));
			Tap("Panel_Title/Button_Play");
			Assert.Equal(new[] { "1234", "Private", "12", " / 30" }, new[] { "Money", "Grade", "XpStats", "XpThreshold" }.Select(l => Text("Panel_TopBanner/Label_" + l)));
			// The 12 XP against the 30 threshold gives 12 / 30 = 0.4 as the bar's fill.
			Assert.Equal(0.4f, Commands.Find(Camera + "Panel_TopBanner/Sprite_XpBar").GetComponent<UISprite>().fillAmount, 3);
			// No rewarded video on this platform: the free-coins button is not shown.
			Assert.Null(Commands.Find(Camera + "Panel_TopBanner/Button_FreeCoins"));

			// Back from each mission the interstitial manager decides: every second mission once the tutorials are over.
			string log = World.Printed(() =>
			{
				// Two missions are played and quit. The ad manager logs each return, and only the
				// second, an even count, shows an interstitial.
				for (int i = 0; i < 2; i++)
				{
					Tap("Panel_Map/Anchor_Recap/Panel_Recap/Button_Start");
					Tap("Panel_Brief/Button_Start");
					Run(3f);
					// What the mission HUD's quit and the result screen's menu button call.
					LoadingSceneManager.StartLoadingLevel("MainMenu");
					Run(3f);
					Assert.NotNull(Commands.Find(Camera + "Panel_Map"));
				}
			});
			// Only lines starting with "[Ads] " are kept, without banner lines, and each is
			// trimmed of the carriage return or spaces that Split('\n') leaves.
			string[] ads = log.Split('\n').Where(l => l.StartsWith("[Ads] ") && !l.Contains("Banner")).Select(l => l.Trim()).ToArray();
			Assert.Equal(new[] { "[Ads] Back from in game", "[Ads] Mission is not pair", "[Ads] Back from in game", "[Ads] Show interstitial after end tuto and for pair missions" }, ads);
		}
	}
}
