// Platform services: the desktop game centre, and the Android plug-ins' replies as their Java side would send them
// (UnitySendMessage to the receiver GameObject), the driver being given a device Java object as on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>
	/// Several tests reach private fields by reflection (Field, OnDevice and the direct GetField
	/// calls), so renaming such a field in the game code breaks them only at run time, not at
	/// compile time.
	/// </summary>
	public class PlatformTests
	{
		const string LEADERBOARD = "Leaderboard_SurvivalScore";

		/// <summary>
		/// Only instance fields that are not public are found; with a misspelt name GetField
		/// returns null and the test fails with a NullReferenceException rather than an assertion.
		/// </summary>
		static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		// A plug-in's Java side on a phone; the cloud save plug-in holds an empty remote save in conflict.
		class Java : AndroidJavaObject
		{
			public Java(string className) : base(className) { }

			/// <summary>
			/// Only retrieveConflictState is answered here, with the UTF-8 bytes of "{}", so a
			/// conflict read gets an empty save; every other call goes to the base object. The cast
			/// through object lets the generic T hold the byte array, and asking for any T but
			/// byte[] throws InvalidCastException.
			/// </summary>
			public override T Call<T>(string methodName, params object[] args)
			{
				return methodName == "retrieveConflictState" ? (T)(object)Encoding.UTF8.GetBytes("{}") : base.Call<T>(methodName, args);
			}
		}

		/// <summary>
		/// The driver must have a private instance field named _javaInstance; the Java object built
		/// for the given class name replaces whatever it held.
		/// </summary>
		static void OnDevice(object driver, string javaClass)
		{
			driver.GetType().GetField("_javaInstance", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(driver, new Java(javaClass));
		}

		static void StartGameCenter()
		{
			// Settings are initialised first because the game centre is started after them in
			// every test here.
			UserSettingsSystem.Instance.Initialize(null);
			EUserGameCenterResult started = EUserGameCenterResult.None;
			// The result is checked right after the call, so this needs the callback to run before
			// Initialize returns; a later callback would leave started at None and fail the
			// assertion.
			UserGameCenter.Instance.Initialize(new GameObject("GameCenter").AddComponent<SystemInitializerGameCenter>(), r => started = r);
			Assert.Equal(EUserGameCenterResult.Success, started);
		}

		[Fact]
		public void AchievementIsUnlockedOnceAndStaysUnlockedAfterARestart()
		{
			// The folder is kept so that World.Fresh(folder) further down reopens the same save.
			string folder = World.Fresh();
			StartGameCenter();
			Assert.False(UserGameCenter.Instance.IsSignedIn());
			EUserGameCenterResult signedIn = EUserGameCenterResult.None;
			UserGameCenter.Instance.SignIn(r => signedIn = r);
			Assert.Equal(EUserGameCenterResult.Success, signedIn);
			Assert.True(UserGameCenter.Instance.HasFeature(EUserGameCenterFeatures.ACHIEVEMENTS_UI) && UserGameCenter.Instance.HasFeature(EUserGameCenterFeatures.Multiple_Leaderboards));
			Assert.False(UserGameCenter.Instance.HasFeature(EUserGameCenterFeatures.Unified_Leaderboards));

			List<string> unlocked = new List<string>();
			UserGameCenter.onAchievementUnlocked += unlocked.Add;
			UserGameCenter.Instance.UnlockAchievements("E_ACHIEVEMENT_02");
			UserGameCenter.Instance.UnlockAchievements("E_ACHIEVEMENT_02");
			// Unlocking the same achievement twice raises onAchievementUnlocked once, so the list
			// holds exactly one name.
			Assert.Equal(new[] { "E_ACHIEVEMENT_02" }, unlocked);
			// Without this save the unlock would not be in the folder that the restart below
			// reads.
			UserSettingsSystem.Instance.Save();

			World.Fresh(folder);
			StartGameCenter();
			Assert.True(UserGameCenter.Instance.IsAchievementUnlocked("E_ACHIEVEMENT_02"));
			Assert.False(UserGameCenter.Instance.IsAchievementUnlocked("E_ACHIEVEMENT_03"));
		}

		[Fact]
		public void SubmittedScoreIsReadBackInASortedPageOfTheAskedSize()
		{
			World.Fresh();
			// The override is set before the game centre starts, under the name that SubmitRanking
			// and ReadRankingPage use below.
			BuildConfigVariables.Instance.SetOverrideVariable("valbezo.game.debug.leaderboard000", LEADERBOARD);
			StartGameCenter();
			EUserGameCenterResult submitted = EUserGameCenterResult.None;
			UserGameCenter.Instance.SubmitRanking(LEADERBOARD, 50500, r => submitted = r);
			Assert.Equal(EUserGameCenterResult.Success, submitted);

			RankingReaderPage page = null;
			UserGameCenter.Instance.ReadRankingPage(LEADERBOARD, new RankingReaderFilter(), 10, (r, p) => page = p);
			Assert.Equal(10, page.PageSize);
			Assert.Equal(100, page.LeaderboardTotalSize);
			RankingRow row, previous = null, me = null;
			// previous takes row's value in the loop's increment, so it is null on the first pass;
			// each later row must rank one below the one before it and have a rating no higher,
			// parsed as long.
			for (int i = 0; i < page.PageSize; i++, previous = row)
			{
				Assert.True(page.GetRow(i, out row));
				if (previous != null)
				{
					Assert.Equal(previous.rank + 1, row.rank);
					Assert.True(long.Parse(previous.rating) >= long.Parse(row.rating));
				}
				if (row.userLinkType == EUserLinkType.Me) me = row;
			}
			// A page of size 10 holds rows 0 to 9, so index 10 is refused.
			Assert.False(page.GetRow(10, out row));
			// me stays null, and this throws, unless the submitted 50500 is among the ten rows of
			// the first page.
			Assert.Equal("50500", me.rating);
		}

		[Fact]
		public void AWonMissionsScoreIsFoundInTheDesktopLeaderboard()
		{
			World.StartToTitle();
			LoadingSceneManager.StartLoadingLevel("Map_02b");
			Assert.True(World.RunUntil(() => WaveManager.Instance != null && WaveManager.Instance.SceneIsReady, 10f));
			ValbezoHost.Commands.Click("UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupFreeAirSupportGift/Button_Ok");
			Assert.True(World.RunUntil(() =>
			{
				// ToArray takes a snapshot first, so the loop does not enumerate the collection
				// while the hits may change it.
				foreach (GameObject enemy in WaveManager.Instance.ActiveEnnemies.ToArray())
				{
					enemy.GetComponent<Character>().Hit(new DamageProperties(AmmoType.E_BULLET, 1000, 1000));
				}
				return ScoreManager.MissionIsWon("Map_02b", WaveManager.EMission.E_MISSION_EASY);
			}, 120f));

			RankingReaderPage page = null;
			UserGameCenter.Instance.ReadRankingPage("E_LEADERBOARD_CAMPAIGN_EASY", new RankingReaderFilter(), 100, (r, p) => page = p);
			RankingRow row = null;
			// The empty loop stops at the first row of the player or at the first index GetRow
			// refuses; in the second case row keeps GetRow's last output, and the assertion below
			// fails.
			for (int i = 0; page.GetRow(i, out row) && row.userLinkType != EUserLinkType.Me; i++)
			{
			}
			Assert.Equal(EUserLinkType.Me, row.userLinkType);
			Assert.Equal(ScoreManager.HighScore("Map_02b", WaveManager.EMission.E_MISSION_EASY).ToString(), row.rating);
		}

		[Fact]
		public void CloudSaveConflictMessageAnswersTheWaitingRequest()
		{
			World.Fresh();
			// Starting from Success shows that the callback ran and changed it to
			// FeatureUnavailable.
			EUserSettingsResult desktop = EUserSettingsResult.Success;
			DistantUserSettingsSystem.Instance.RetrieveAndCacheFromServer(r => desktop = r);
			Assert.Equal(EUserSettingsResult.FeatureUnavailable, desktop);

			// What DistantUserSettingsSystem builds on Android.
			DistantUserSettingsProviderGooglePlay provider = new DistantUserSettingsProviderGooglePlay();
			OnDevice(provider, "com.valbezo.googleplaygameservice.GooglePlayGameServicePlugin");
			// The manager's static field and the provider share one Java object, as they would on
			// a device.
			ValbezoDistantSaveCloudAndroidManager._javaInstance = (AndroidJavaObject)Field(provider, "_javaInstance");
			List<DistantUserSettingsResult> answers = new List<DistantUserSettingsResult>();
			provider.SaveOnServer(UserSettingsSystem.CurrentSave, answers.Add);
			// The save waits for the plug-in's reply, so no answer has come yet.
			Assert.Empty(answers);

			GameObject receiver = GameObject.Find("ValbezoDistantSaveCloudAndroidManager");
			receiver.SendMessage("OnStateConflict", "snapshot-7");
			// The second conflict finds no waiting request: a single answer comes back, carrying
			// the first token.
			receiver.SendMessage("OnStateConflict", "snapshot-8");
			DistantUserSettingsResult answer = Assert.Single(answers);
			Assert.Equal(EUserSettingsResult.Conflicting, answer.result);
			Assert.Equal("snapshot-7", answer.resultToken);
		}

		[Fact]
		public void OfferWallCoinsMessageReachesTheCoinCheckAsOfferData()
		{
			World.Fresh();
			List<OfferData> offers = null;
			Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.SpendCoins, l => offers = l);
			// With no provider, the callback gets an empty list at once.
			Assert.Empty(offers);

			// What Ads builds on Android with the com.valbezo.tapjoy plug-in.
			TapjoyAndroid tapjoy = new TapjoyAndroid();
			OnDevice(tapjoy, "com.valbezo.tapjoy.TapjoyPlugin");
			((List<IAdsOfferProvider>)Field(Ads.Instance, "_offerProviders")).Add(tapjoy);
			offers = null;
			Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.SpendCoins, l => offers = l);
			// With a provider added, the callback waits for that provider's reply and offers stays
			// null.
			Assert.Null(offers);

			GameObject.Find("ValbezoTapjoyAndroidManager").SendMessage("OnOfferwallCoinsReceived", "tapjoy/25");
			OfferData offer = Assert.Single(offers);
			Assert.Equal(25, offer.Amount);
			Assert.Equal(string.Empty, offer.ErrorString);
			Assert.Same(tapjoy, offer.Provider);
			// World.Printed returns what the call wrote, which includes the Java call made with
			// the offer's text.
			Assert.Contains("spendCoins(tapjoy/25)", World.Printed(() => Ads.Instance.SpendRewardCoins(offers)));
		}

		[Fact]
		public void CarnivalConnectHandsOverThePrizesThePluginAdded()
		{
			World.Fresh();
			// Starting from Success shows that the desktop Connect called back with Error.
			EQuavilorCarnivalResult result = EQuavilorCarnivalResult.Success;
			List<QuavilorCarnivalPrize> prizes = null;
			QuavilorCarnivalSystem.Instance.Connect((r, p) => result = r);
			Assert.Equal(EQuavilorCarnivalResult.Error, result);

			// What QuavilorCarnivalSystem keeps on an Android device that has the service.
			object driver = Activator.CreateInstance(typeof(QuavilorCarnivalSystem).Assembly.GetType("Valbezo.QuavilorCarnivalAndroidDriver"));
			OnDevice(driver, "com.valbezo.quavilorcarnival.QuavilorCarnivalPlugin");
			typeof(QuavilorCarnivalSystem).GetField("_driver", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(QuavilorCarnivalSystem.Instance, driver);
			int events = 0;
			QuavilorCarnivalSystem.Instance.OnConnectCompleteEvent += r => events++;
			QuavilorCarnivalSystem.Instance.Connect((r, p) => { result = r; prizes = p; });

			GameObject receiver = GameObject.Find("ValbezoQuavilorCarnivalAndroidManager");
			// The prize arrives before the connection completes and is held until
			// OnConnectComplete hands it to the callback.
			receiver.SendMessage("OnAddPrize", "{\"virtual_prize_id\":\"coins_500\",\"name\":\"500 coins\",\"awarded_at\":\"2014-06-01\"}");
			receiver.SendMessage("OnConnectComplete", "success");
			Assert.Equal(EQuavilorCarnivalResult.Success, result);
			QuavilorCarnivalPrize prize = Assert.Single(prizes);
			Assert.Equal("coins_500", prize.id);
			Assert.Equal("500 coins", prize.name);
			// OnConnectCompleteEvent is raised once, for the single completion message.
			Assert.Equal(1, events);

			EQuavilorCarnivalResult delivered = EQuavilorCarnivalResult.Error;
			QuavilorCarnivalSystem.Instance.MarkPrizesDelivered(prizes, r => delivered = r);
			// MarkPrizesDelivered answers only when this message arrives.
			receiver.SendMessage("OnPrizesMarkDelivered", "success");
			Assert.Equal(EQuavilorCarnivalResult.Success, delivered);
		}

		[Fact]
		public void PushPreferenceIsSavedAndHandedToTheDriver()
		{
			string folder = World.Fresh();
			UserSettingsSystem.Instance.Initialize(null);
			BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.pushnotification", "true");
			SystemPushNotification.Instance.Initialize(() => { });
			// A fresh save starts with notifications disabled.
			Assert.False(SystemPushNotification.Instance.PushNotificationsAreEnabled);
			// On a device whose plug-in accepted the registration.
			OnDevice(Field(SystemPushNotification.Instance, "_driver"), "com.valbezo.pushnotification.GoogleCloudMessagingPlugin");
			typeof(SystemPushNotification).GetField("_correctlyInitialized", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(SystemPushNotification.Instance, true);
			// Setting the property passes the new value to the driver, and the Java call shows in
			// the printed output.
			Assert.Contains("enableNotification(False)", World.Printed(() => SystemPushNotification.Instance.PushNotificationsAreEnabled = false));
			UserSettingsSystem.Instance.Save();

			World.Fresh(folder);
			UserSettingsSystem.Instance.Initialize(null);
			OnDevice(Field(SystemPushNotification.Instance, "_driver"), "com.valbezo.pushnotification.GoogleCloudMessagingPlugin");
			// After the restart on the same folder, Initialize passes the saved false to the
			// driver.
			Assert.Contains("initialize(False)", World.Printed(() => SystemPushNotification.Instance.Initialize(() => { })));
		}
	}
}
