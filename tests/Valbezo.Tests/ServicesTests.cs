/*
 * Tests the framework's shared services (localised labels, graphics quality, audio volumes,
 * timers, posted messages and tweened effects), each on a fresh world that also reads the shipped
 * Resources folder. The helpers build a label driven by a localisation key, run a job under a
 * given UI culture and restore the old culture afterwards, and read the raw text JSON files.
 * Several tests call Fresh again with the same folder, so that what one run writes into it is read
 * by the next run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using MiniJSON;
using UnityEngine;
using Valbezo;
using Valbezo.Utils;
using ValbezoHost;
using Xunit;

namespace Valbezo.Tests
{
	public class ServicesTests
	{
		// A fresh world that reads the framework's shipped data (BuildConfig, Loc, graphic_config_properties).
		static string Fresh(string folder = null)
		{
			folder = World.Fresh(folder);
			// The shipped Resources folder is added after World.Fresh, so every service started
			// afterwards reads the shipped texts and configuration.
			Engine.AddResourcesFolder(Path.Combine(Boot.Root, "002_Valbezo", "Resources"));
			return folder;
		}

		static UILabel LocalisedLabel(string key)
		{
			UILabel label = new GameObject("Label").AddComponent<UILabel>();
			// The UILabelValbezo component with KeyLoc set is what fills the label's text; the
			// tests read text straight away, with no frame run.
			label.gameObject.AddComponent<UILabelValbezo>().KeyLoc = key;
			return label;
		}

		// Runs job with the machine's UI language (the device language a desktop player reports) set to culture.
		static void InLanguage(string culture, Action job)
		{
			CultureInfo before = CultureInfo.CurrentUICulture;
			// The finally block puts the previous culture back even when an assertion inside job
			// throws, so later tests don't run in this language.
			CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(culture);
			try
			{
				job();
			}
			finally
			{
				CultureInfo.CurrentUICulture = before;
			}
		}

		static Dictionary<string, object> Texts(string suffix)
		{
			string file = Path.Combine(Boot.Root, "002_Valbezo", "Resources", "Loc", "TextData_" + suffix + ".json");
			// Each file holds one top-level key equal to its suffix, and the key-to-text map sits
			// under it; the casts throw if the file has another shape.
			return (Dictionary<string, object>)((Dictionary<string, object>)Json.Deserialize(File.ReadAllText(file)))[suffix];
		}

		[Fact]
		public void LabelsShowTheDeviceLanguageElseEnglishAMissingKeyItsKeyAndLiveVariablesOverride()
		{
			// Fresh runs inside the culture block, so the localisation starts while the machine
			// reports French.
			InLanguage("fr-FR", delegate
			{
				Fresh();
				Assert.Equal("Jouer", LocalisedLabel("Menu_Play").text);
				Assert.Equal("As-tu 13 ans ou plus ?", LocalisedLabel("COPPAPopup_Desc").text);
				// A key that no text file holds comes back as the key itself.
				Assert.Equal("No_Such_Key", LocalisedLabel("No_Such_Key").text);
			});

			// With German the expected text is the English one, the fallback this test checks.
			InLanguage("de-DE", delegate
			{
				Fresh();
				Assert.Equal("Play", LocalisedLabel("Menu_Play").text);
			});

			string folder = Fresh();
			// The live file is written into the save folder, but GetLocalisation still gives the
			// shipped text until LiveVariablesSystem is initialised; after that only the
			// overridden key changes, and Menu_Options keeps its shipped text.
			File.WriteAllText(Path.Combine(folder, "LiveVariables.json"), "{\"Loc\": {\"eng\": {\"Menu_Play\": \"Fight!\"}}}");
			Assert.Equal("Play", ValbezoLocManager.GetLocalisation("Menu_Play"));
			LiveVariablesSystem.Instance.Initialize(null);
			Assert.Equal("Fight!", LocalisedLabel("Menu_Play").text);
			Assert.Equal("Options", LocalisedLabel("Menu_Options").text);
		}

		[Fact]
		public void WithTheMachineInFrenchTheTitleAndTheFirstTutorialAreInFrench()
		{
			InLanguage("fr-FR", delegate
			{
				World.StartToTitle();
				Assert.Equal("Jouer", Commands.Find("UIRoot/Camera/Panel_Title/Button_Play").GetComponentInChildren<UILabel>().text);
				Commands.Click("UIRoot/Camera/Panel_Title/Button_Play");
				Assert.True(World.RunUntil(() => Commands.Find("UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupTutoDefendBunker") != null, 20f));
				Assert.Equal("Défendez le bunker", Commands.Find("UI Root (HUD)/Camera_HUD/Anchor_Popup/PopupTutoDefendBunker/Label_Title").GetComponent<UILabel>().text);
			});
		}

		[Fact]
		public void EveryEnglishTextHasAFrenchOne()
		{
			// Except keeps the English keys that have no French entry, so an empty result means
			// each English key is translated; extra French keys are not checked.
			Assert.Empty(Texts("eng").Keys.Except(Texts("fre").Keys));
		}

		[Fact]
		public void QualityComesFromTheSaveElseTheXmlListElseTheHardwareAndIsAppliedAndSaved()
		{
			// The desktop is in neither list of the shipped XML: computed from the hardware and the screen.
			string folder = Fresh();
			Screen.SetResolution(1920, 1080, true);
			// The expected computed level depends only on the core count: more than one core gives
			// NormalPlusConfig, one core gives LowConfig.
			QualityConfig computed = SystemInfo.processorCount > 1 ? QualityConfig.NormalPlusConfig : QualityConfig.LowConfig;
			Assert.Equal(computed, QualityConfigSystem.Instance.CurrentConfig);
			// The chosen level is also turned on as a global shader keyword, which is the enum
			// name in upper case, e.g. HighConfig gives HIGHCONFIG.
			Assert.True(Shader.IsKeywordEnabled(computed.ToString().ToUpperInvariant()));
			string saved;
			Assert.True(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Options, "QualitySettings", out saved));
			Assert.Equal(computed.ToString(), saved);

			// A list naming this graphics processor wins over the computation.
			string xml = Path.Combine(folder, "graphics.xml");
			// The list maps this machine's own graphics device name to UltraLow, so the entry
			// always matches the running hardware.
			File.WriteAllText(xml, "<config><graphicprocessor><entry key=\"" + SystemInfo.graphicsDeviceName + "\">UltraLow</entry></graphicprocessor></config>");
			Fresh(folder);
			// The override path is set after Fresh, and Initialize then runs the choice again with
			// it; the old computed keyword has to be switched off.
			BuildConfigVariables.Instance.SetOverrideVariable("valbezo.quality.configpath", xml);
			QualityConfigSystem.Instance.Initialize();
			Assert.Equal(QualityConfig.UltraLowConfig, QualityConfigSystem.Instance.CurrentConfig);
			Assert.True(Shader.IsKeywordEnabled("ULTRALOWCONFIG"));
			Assert.False(Shader.IsKeywordEnabled(computed.ToString().ToUpperInvariant()));

			// A saved level wins over the list.
			Fresh(folder);
			BuildConfigVariables.Instance.SetOverrideVariable("valbezo.quality.configpath", xml);
			// The saved value is set before Initialize, and it wins even though the XML list still
			// names UltraLow.
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Options, "QualitySettings", "HighConfig");
			QualityConfigSystem.Instance.Initialize();
			Assert.Equal(QualityConfig.HighConfig, QualityConfigSystem.Instance.CurrentConfig);
			Assert.True(Shader.IsKeywordEnabled("HIGHCONFIG"));
			Assert.False(Shader.IsKeywordEnabled("ULTRALOWCONFIG"));
		}

		[Fact]
		public void SavedVolumesArePlayedAndAChangeIsSavedAndHeardAtOnce()
		{
			string folder = Fresh();
			UserSettingsSystem.Instance.Initialize(null);
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Options, "SoundVolume", 0.4f);
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Options, "MusicVolume", 0.3f);
			// The first run only writes both volumes to the folder; the next Fresh reads them
			// back.
			UserSettingsSystem.Instance.Save();

			Fresh(folder);
			UserSettingsSystem.Instance.Initialize(null);
			GameObject music = new GameObject("Music");
			AudioSource source = music.AddComponent<AudioSource>();
			source.clip = new AudioClip("Music_MainMenu", 120f);
			music.AddComponent<MusicManager>();
			// The music does not play until SystemAudio is initialised and a frame has run.
			Assert.False(source.isPlaying);
			SystemAudio.Initialize(delegate { });
			Assert.Equal(0.4f, NGUITools.soundVolume);
			Engine.Frame();
			Assert.True(source.isPlaying);
			// The saved sound volume (0.4) goes to NGUITools, and the saved music volume (0.3)
			// goes to the music source.
			Assert.Equal(0.3f, source.volume);

			// Both setters take effect at once, without waiting for a frame.
			MusicManager.SetVolume(0.7f);
			SystemAudio.SetSoundVolume(0.9f);
			Assert.Equal(0.7f, source.volume);
			Assert.Equal(0.9f, NGUITools.soundVolume);
			UserSettingsSystem.Instance.Save();

			Fresh(folder);
			UserSettingsSystem.Instance.Initialize(null);
			SystemAudio.Initialize(delegate { });
			float volume;
			Assert.True(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict._CONFIG, "MusicVolume", out volume));
			Assert.Equal(0.7f, volume);
			Assert.Equal(0.9f, SystemAudio.GetSoundVolume());
		}

		[Fact]
		public void TimersAndPostedMessagesFireWhenTheirTimeIsUp()
		{
			Fresh();
			int timerEnds = 0, loopEnds = 0;
			float globalAt = -1f, postedAt = -1f;
			GameplayTimer timer = new GameplayTimer();
			timer.TimerDuration = 1f;
			timer.timerEndedEvent += delegate { timerEnds++; };
			timer.StartTimer();
			GameplayLoopTimer loop = new GameplayLoopTimer();
			loop.TimerDuration = 0.5f;
			loop.timerEndedEvent += delegate { loopEnds++; };
			loop.StartTimer();
			ValbezoGlobalTimeManager.Instance.StartTimer(1f, () => globalAt = Time.time);
			ValbezoPostMessage.PostMessage(0.5f, delegate { postedAt = Time.time; });

			// After 27 frames the 0.5 s loop timer and the posted message have fired, but neither
			// 1 s timer has.
			for (int i = 0; i < 27; i++)
			{
				Engine.Frame();
				// The two gameplay timers move only when Update is called on them after each
				// frame; the global timer and the posted message advance with Engine.Frame alone.
				timer.Update();
				loop.Update();
			}
			Assert.Equal(0, timerEnds);
			Assert.Equal(1, loopEnds);
			Assert.True(globalAt < 0f);
			Assert.InRange(postedAt, 0.5f, 0.54f);

			// Six more frames pass 1 s: the one-shot timer and the global timer fire once, and the
			// loop timer fires for the second time.
			for (int i = 0; i < 6; i++)
			{
				Engine.Frame();
				timer.Update();
				loop.Update();
			}
			Assert.Equal(1, timerEnds);
			Assert.Equal(2, loopEnds);
			Assert.InRange(globalAt, 1f, 1.07f);
		}

		[Fact]
		public void AnEffectWithATweenEndsCallsBackAndCanPlayAgain()
		{
			Fresh();
			SimpleFx fx = null;
			Engine.Build(delegate
			{
				fx = new GameObject("Fx").AddComponent<SimpleFx>();
				TweenAlpha tween = new GameObject("Tween").AddComponent<TweenAlpha>();
				tween.transform.parent = fx.transform;
				tween.duration = 0.5f;
				// _tweenElementAtStart is a private list; its element type is created by
				// reflection (a non-public constructor is allowed) and handed the tween through
				// its _tweens field, so the effect plays a 0.5 s tween.
				FieldInfo list = typeof(SimpleFx).GetField("_tweenElementAtStart", BindingFlags.NonPublic | BindingFlags.Instance);
				object element = Activator.CreateInstance(list.FieldType.GetGenericArguments()[0], true);
				element.GetType().GetField("_tweens").SetValue(element, tween);
				((IList)list.GetValue(fx)).Add(element);
			});
			GameObject ended = null;
			fx.StartFx(go => ended = go);
			// At 0.4 s the 0.5 s tween is still running; after 0.3 s more, at 0.7 s, it has ended
			// and the callback received the effect's own object.
			Engine.Run(0.4f);
			Assert.True(fx.Playing);
			Assert.Null(ended);
			Engine.Run(0.3f);
			Assert.False(fx.Playing);
			Assert.Same(fx.gameObject, ended);

			// ended is reset, so the later assertion proves that the second StartFx called back
			// again.
			ended = null;
			fx.StartFx(go => ended = go);
			Assert.True(fx.Playing);
			Engine.Run(0.7f);
			Assert.Same(fx.gameObject, ended);
		}
	}
}
