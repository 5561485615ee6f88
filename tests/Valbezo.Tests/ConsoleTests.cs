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

		/// The first start of the host's boot scene in a developer build (the console switch turned on): the age question
		/// answered, until its console is created from the scene's prefab.
		static DebugConsole StartWithConsole()
		{
			const string Yes = "UIRoot/Camera/Anchor_Popup/COPPAPopup/Button_Yes";
			ValbezoHost.Boot.Start();
			BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.displayConsole", "true");
			Assert.True(World.RunUntil(() => ValbezoHost.Commands.Find(Yes) != null, 10f));
			ValbezoHost.Commands.Click(Yes);
			Assert.True(World.RunUntil(() => Object.FindObjectOfType<DebugConsole>() != null, 20f));
			return Object.FindObjectOfType<DebugConsole>();
		}

		/// A tap (the host's touch, then release) on the console's button with this label: at 1280x720 the list is in
		/// columns of eight buttons from the top left (413 x 69, 79 apart); screen points have y from the bottom.
		static void Tap(DebugConsole console, string label)
		{
			int index = ((IList)typeof(DebugConsole).GetField("_currentList", Private).GetValue(console)).IndexOf(label);
			Assert.True(index >= 0, label + " is not offered");
			ValbezoHost.Commands.Execute(System.FormattableString.Invariant($"touch {216 + 423 * (index / 8)},{720 - 44 - 79 * (index % 8)}"));
			ValbezoHost.Commands.Execute("release");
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
			World.StartToTitle();

			Assert.False(DebugConsoleSystem.Instance.IsEnable);
			Assert.Null(Object.FindObjectOfType<DebugConsole>());
		}

		[Fact]
		public void WithTheSwitchOnGameCenterCommandsReachTheService()
		{
			World.Fresh();
			StartWithConsole();
			DebugConsole console = Open();

			Choose(console, "GameCenter");
			Choose(console, "SignIn");
			Assert.True(UserGameCenter.Instance.IsSignedIn());
			Choose(console, "GameCenter");
			Choose(console, "SignOut");
			Assert.False(UserGameCenter.Instance.IsSignedIn());
		}

		[Fact]
		public void WithTheSwitchOnCheatsPressedOnTheConsoleButtonsChangeTheSavedGradeAndMoney()
		{
			string folder = World.Fresh();
			DebugConsole console = StartWithConsole();
			int money = Shop.Instance.CurrentMoney;
			// The Debug button at the bottom right shows the console.
			ValbezoHost.Commands.Execute("touch 1235,44");
			ValbezoHost.Commands.Execute("release");

			foreach (string label in new[] { "Cheats", "SetGrade", "5", "Cheats", "FreeMoney", "1000" })
			{
				Tap(console, label);
			}
			UserSettingsSystem.Instance.Save();

			World.StartToTitle(folder);
			int grade;
			Assert.True(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Optimized, "playerLevelIndex", out grade));
			Assert.Equal(5, grade);
			Assert.Equal(money + 1000, Shop.Instance.CurrentMoney);
		}
	}
}
