using System.Linq;
using UnityEngine;
using Valbezo;
using ValbezoHost;
using Xunit;

namespace Valbezo.Tests
{
	// The result screen after a mission on the host's battlefield, from the program's start.
	public class ResultTests
	{
		const string Result = "UI Root (HUD)/Camera_HUD/Anchor_Panels/Panel_Result(Clone)/";

		static string Text(string label)
		{
			return Commands.Find(Result + label).GetComponent<UILabel>().text;
		}

		// Loads the map's mission and wins it, each enemy killed as it comes, until the result screen shows.
		static void Win(string map)
		{
			LoadingSceneManager.StartLoadingLevel(map);
			Assert.True(World.RunUntil(() => WaveManager.Instance != null && WaveManager.Instance.SceneIsReady, 10f));
			Assert.True(Commands.Click("UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupFreeAirSupportGift/Button_Ok"));
			Assert.True(World.RunUntil(() =>
			{
				foreach (Character enemy in WaveManager.Instance.ActiveEnnemies.Select(go => go.GetComponent<Character>()).Where(c => c.IsAlive))
				{
					enemy.Hit(new DamageProperties(AmmoType.E_BULLET, 1000, 1000));
				}
				return WaveManager.Instance.MissionIsFinished;
			}, 120f));
			Assert.True(World.RunUntil(() => Commands.Find(Result.TrimEnd('/')) != null, 30f));
		}

		[Fact]
		public void AFirstWinCountsUpShowsTheMedalsTheXpThePromotionAndItsOfferThenTheMenuGoesBackToTheMapSaved()
		{
			string folder = World.Fresh();
			World.StartToTitle(folder);
			UnityEngine.Random.seed = 8;
			// A player past the upgrade tutorial: a promotion also brings an offer.
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_MISSION, "hasFinishTutoUpgrade", true);
			Win("Map_02b");
			ScoreManager score = ScoreManager.Instance;
			int level = ScoreManager.GetCurrentLevelInfo().levelIndex;
			Assert.True(score.HasBeenPromotedThisMission);
			Assert.True(score.IsMedalEarnedThisMission(ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL));

			// The counters count up to the mission's values; each medal won stops them on its popup until OK.
			int medals = 0;
			SimpleTextPopup promotion = null;
			Assert.True(World.RunUntil(() =>
			{
				PopupMedalBFF medal = Object.FindObjectOfType<PopupMedalBFF>();
				if (medal != null && medal.transform.Find("Button_Ok").gameObject.activeSelf)
				{
					medals++;
					Commands.Click(Commands.PathOf(medal.transform) + "/Button_Ok");
				}
				return (promotion = Object.FindObjectOfType<SimpleTextPopup>()) != null;
			}, 60f));
			Assert.Equal(score.NbKilledThisMission.ToString(), Text("Label_EnemiesCount"));
			Assert.Equal(score.NbPoints.ToString(), Text("Label_ScoreCount"));
			Assert.Equal(new[] { ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS, ScoreManager.EMedal.E_MEDAL_SERVICE_STAR, ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL }
				.Count(m => score.IsMedalEarnedThisMission(m)), medals);
			// The XP won shows in the top banner, then the new rank's popup.
			Transform banner = Commands.Find("UI Root (HUD)/Camera_HUD/Anchor_Panels/BannerTop").transform;
			Assert.Equal("+" + score.NbXpEarned, banner.Find("Label_XpWon").GetComponent<UILabel>().text);
			Assert.Equal(ScoreManager.GetCurrentLevelInfo().CurrentXpInLevel.ToString(), banner.Find("Label_XpStats").GetComponent<UILabel>().text);
			Assert.Equal("PopupLevelUp_" + level, promotion.name);
			Commands.Click(Commands.PathOf(promotion.transform) + "/Button_Ok");
			// The offer: an item of the shop at a temporary price, until OK.
			const string Offer = "UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupLevelUpPromo/";
			Assert.NotNull(Commands.Find(Offer + "PromoItem/Price/Button_Buy"));
			Assert.NotEqual("", Commands.Find(Offer + "PromoItem/Price/Label_Price").GetComponent<UILabel>().text);
			Assert.True(Commands.Click(Offer + "Button_Ok"));
			Assert.Null(Commands.Find(Offer.TrimEnd('/')));

			// Won: the action button goes on to the menus, at the map.
			Assert.True(Commands.Click(Result + "Button_Action"));
			Assert.True(World.RunUntil(() => Object.FindObjectOfType<MapMenuScreenBFF>() != null && !NavigationManager.IsSwitching, 10f));
			// What was saved, read by the next start.
			World.StartToTitle(folder);
			Assert.True(ScoreManager.MissionIsWon("Map_02b", WaveManager.EMission.E_MISSION_EASY));
			Assert.True(ScoreManager.HasEarnedMedal("Map_02b", ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL));
			Assert.Equal(level, ScoreManager.GetCurrentLevelInfo().levelIndex);
		}

		[Fact]
		public void AWinOnARaterMapOffersTheRaterWhoseYesOpensTheStorePageAndIsSaved()
		{
			World.StartToTitle();
			Win("Map_06a");
			Assert.True(World.RunUntil(() =>
			{
				foreach (AbstractValbezoPopup popup in Object.FindObjectsOfType<AbstractValbezoPopup>().Where(p => !(p is RaterPopupBFF)))
				{
					Commands.Click(Commands.PathOf(popup.transform) + "/Button_Ok");
				}
				return Object.FindObjectOfType<RaterPopupBFF>() != null;
			}, 60f));
			Assert.Contains("OpenURL https://publisher.example/store", World.Printed(() => Assert.True(Commands.Click(Commands.PathOf(Object.FindObjectOfType<RaterPopupBFF>().transform) + "/Button_Yes"))));
			bool asked;
			Assert.True(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Global, "hasAskedRaterMap_06a", out asked) && asked);
		}
	}
}
