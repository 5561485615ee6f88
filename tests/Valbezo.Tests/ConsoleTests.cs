using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Valbezo;
using Xunit;

namespace Valbezo.Tests
{
	public class ConsoleTests
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		/// The start-up's step 22 (SystemsInitializationStage.InitializeDebugConsole) with a DebugConsole prefab
		/// that references the shipped command JSON; then one frame.
		static SystemsInitializationStage StartUp()
		{
			ValbezoHost.Boot.Start();
			DebugConsole prefab = Engine.CreatePrefab(() => new GameObject("DebugConsole").AddComponent<DebugConsole>());
			typeof(DebugConsole).GetField("_listConsoleCommandsJson", Private).SetValue(prefab, new List<TextAsset> { Resources.Load<TextAsset>("DebugConsole/Commands") });
			GameObject go = new GameObject("SystemsInitialization");
			go.SetActive(false);
			SystemsInitializationStage stage = go.AddComponent<SystemsInitializationStage>();
			typeof(SystemsInitializationStage).GetField("_debugConsole", Private).SetValue(stage, prefab);
			typeof(SystemsInitializationStage).GetMethod("InitializeDebugConsole", Private).Invoke(stage, null);
			Engine.Frame();
			return stage;
		}

		/// Turns the console's controller input on and shows the console (toggle button).
		static DebugConsole Open()
		{
			DebugConsole console = Object.FindObjectOfType<DebugConsole>();
			console.usingController = true;
			Press("DebugConsoleToggle");
			return console;
		}

		/// An input-manager button pressed and released once the console's input delay has passed.
		static void Press(string button)
		{
			Engine.Run(0.2f);
			Engine.PressButton(button);
			Engine.Frame();
			Engine.Frame();
		}

		/// Moves the highlight down to the button with this label (the console lists it) and validates it.
		static void Choose(DebugConsole console, string label)
		{
			int index = ((IList)typeof(DebugConsole).GetField("_currentList", Private).GetValue(console)).IndexOf(label);
			Assert.True(index >= 0, label + " is not offered");
			for (int i = 0; i < index; i++)
			{
				Engine.Run(0.2f);
				Engine.SetAxis("DebugConsoleVertical", 1f);
				Engine.Frame();
				Engine.SetAxis("DebugConsoleVertical", 0f);
			}
			Press("DebugConsoleValidate");
		}

		[Fact]
		public void TheShippedConfigurationCreatesNoConsole()
		{
			World.Fresh();
			StartUp();

			Assert.False(DebugConsoleSystem.Instance.IsEnable);
			Assert.Null(Object.FindObjectOfType<DebugConsole>());
		}

		[Fact]
		public void WithTheSwitchOnGameCenterCommandsReachTheService()
		{
			World.Fresh();
			ValbezoHost.Boot.Start();
			BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.displayConsole", "true");
			SystemsInitializationStage stage = StartUp();
			UserGameCenter.Instance.Initialize(stage, null);
			DebugConsole console = Open();

			Choose(console, "GameCenter");
			Choose(console, "SignIn");
			Assert.True(UserGameCenter.Instance.IsSignedIn());
			Choose(console, "GameCenter");
			Choose(console, "SignOut");
			Assert.False(UserGameCenter.Instance.IsSignedIn());
		}

		[Fact]
		public void WithTheSwitchOnCheatsChangeTheSavedGradeAndMoney()
		{
			string folder = World.Fresh();
			ValbezoHost.Boot.Start();
			BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.displayConsole", "true");
			UserSettingsSystem.Instance.Initialize(null);
			int money = Shop.Instance.CurrentMoney;
			StartUp();
			DebugConsole console = Open();

			Choose(console, "Cheats");
			Choose(console, "SetGrade");
			Choose(console, "5");
			Choose(console, "Cheats");
			Choose(console, "FreeMoney");
			Choose(console, "1000");
			UserSettingsSystem.Instance.Save();

			World.Fresh(folder);
			ValbezoHost.Boot.Start();
			UserSettingsSystem.Instance.Initialize(null);
			int grade;
			Assert.True(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Optimized, "playerLevelIndex", out grade));
			Assert.Equal(5, grade);
			Assert.Equal(money + 1000, Shop.Instance.CurrentMoney);
		}
	}
}
