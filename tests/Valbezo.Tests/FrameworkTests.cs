/*
 * Tests two parts of the game's framework against the host engine: settings values that are saved
 * and then read back after a second World.Fresh, and a stage tree started by a boot-strap
 * component. Each test starts from World.Fresh. The first test passes the folder that call
 * returned to the second World.Fresh, so the reload reads what Save wrote there.
 */
using System.Collections.Generic;
using UnityEngine;
using Valbezo;
using Xunit;

namespace Valbezo.Tests
{
	public class FrameworkTests
	{
		[Fact]
		public void SavedValuesAreReadBackAfterARestartAndSettingsNamesShareOneDictionary()
		{
			string folder = World.Fresh();
			UserSettingsSystem.Instance.Initialize(null);
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict._CONFIG, "MusicVolume", 0.25f);
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_SCOPE_CURRENT_ENV, "totalXp", 1200);
			UserSettingsSystem.Instance.Save();

			World.Fresh(folder);
			float volume;
			int xp;
			// Before Initialize runs again the store reports no MusicVolume, so saved values are
			// reachable only after Initialize has loaded them.
			Assert.False(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Options, "MusicVolume", out volume));
			UserSettingsSystem.Instance.Initialize(null);
			// The value was written under _CONFIG and is read under Options, so both names reach
			// the same dictionary; E_SCOPE_CURRENT_ENV and Optimized do the same for totalXp,
			// while Shop is a separate one.
			Assert.True(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Options, "MusicVolume", out volume));
			Assert.Equal(0.25f, volume);
			Assert.True(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Optimized, "totalXp", out xp));
			Assert.Equal(1200, xp);
			Assert.False(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Shop, "totalXp", out xp));
		}

		[Fact]
		public void BootStrapEntersTheTreeAndGoToStageSwitchesChildren()
		{
			World.Fresh();
			SubStageStageByChildren root = null;
			GameScreenStage a = null, b = null;
			List<string> events = new List<string>();
			Engine.Build(delegate
			{
				GameObject boot = new GameObject("Boot");
				// The boot object stays inactive while its StageBootStrap is added, so the private
				// _rootStage can be set by reflection before Unity runs Awake and OnEnable on
				// activation.
				boot.SetActive(false);
				root = new GameObject("Root").AddComponent<SubStageStageByChildren>();
				a = new GameObject("A").AddComponent<GameScreenStage>();
				b = new GameObject("B").AddComponent<GameScreenStage>();
				a.transform.parent = root.transform;
				b.transform.parent = root.transform;
				StageBootStrap bootStrap = boot.AddComponent<StageBootStrap>();
				typeof(StageBootStrap).GetField("_rootStage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(bootStrap, root);
				boot.SetActive(true);
			});
			// Only A's leave event and B's enter event are watched, so the list records the order
			// of the switch: A is left before B is entered.
			a.onReallyLeaveStageEvent += s => events.Add("leave " + s.name);
			b.onReallyEnterStageEvent += s => events.Add("enter " + s.name);
			Engine.Frame();

			Assert.True(root.StageIsActive);
			Assert.Same(root, a.ParentStage);
			Assert.True(a.StageIsActive);
			Assert.False(b.StageIsActive);

			root.GoToStage("B");
			Assert.False(a.StageIsActive);
			Assert.True(b.StageIsActive);
			Assert.Same(b, root.CurrentStage);
			Assert.Equal(new[] { "leave A", "enter B" }, events);
		}
	}
}
