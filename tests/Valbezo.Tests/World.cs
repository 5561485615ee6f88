// Test support: a fresh engine, a fresh save folder and the game's static singletons back to their start values.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine;
using ValbezoHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valbezo.Tests
{
	public static class World
	{
		const string CoppaPopup = "UIRoot/Camera/Anchor_Popup/COPPAPopup/";

		/// Destroys every object, points VALBEZO_DATA at a new empty folder (or the given one) and
		/// resets the statics of the game, NGUI and the host, as a new process would have them.
		public static string Fresh(string dataFolder = null)
		{
			Engine.Reset();
			// The device language (the UI culture) is English whatever the machine's, unless a test sets its own.
			CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en-US");
			UnityEngine.Random.seed = 1;
			dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "valbezo-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataFolder);
			Environment.SetEnvironmentVariable("VALBEZO_DATA", dataFolder);
			foreach (Assembly assembly in new[] { typeof(global::ValbezoDebug).Assembly, typeof(UIPanel).Assembly, typeof(ValbezoHost.Boot).Assembly })
			{
				foreach (Type type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!field.IsLiteral && !field.IsInitOnly)
						{
							field.SetValue(null, null);
						}
					}
					if (type.TypeInitializer != null)
					{
						RuntimeHelpers.RunClassConstructor(type.TypeHandle);
						RunStaticConstructorAgain(type);
					}
				}
			}
			return dataFolder;
		}

		// Runs frames (at most `seconds` of game time) until done() holds.
		public static bool RunUntil(Func<bool> done, float seconds)
		{
			for (int i = 0; i < seconds * 30 && !done(); i++)
			{
				Engine.Frame();
			}
			return done();
		}

		// The start: the age question answered, the title shown.
		public static string StartToTitle(string folder = null)
		{
			folder = Fresh(folder);
			Boot.Start();
			// The age question is asked on the first start only.
			if (RunUntil(() => Commands.Find(CoppaPopup + "Button_Yes") != null || UnityEngine.Object.FindObjectOfType<MainMenuScreenBFF>() != null, 10f)
				&& Commands.Find(CoppaPopup + "Button_Yes") != null)
			{
				Commands.Click(CoppaPopup + "Button_Yes");
			}
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<MainMenuScreenBFF>() != null && !NavigationManager.IsSwitching, 10f));
			return folder;
		}

		// What the program prints (standard output and errors) while run runs.
		public static string Printed(Action run)
		{
			TextWriter output = Console.Out, error = Console.Error;
			StringWriter printed = new StringWriter();
			Console.SetOut(printed);
			Console.SetError(printed);
			try
			{
				run();
			}
			finally
			{
				Console.SetOut(output);
				Console.SetError(error);
			}
			return printed.ToString();
		}

		/// The runtime runs a static constructor once; its body is called again through its code pointer.
		static void RunStaticConstructorAgain(Type type)
		{
			DynamicMethod method = new DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
			ILGenerator il = method.GetILGenerator();
			il.Emit(OpCodes.Ldc_I8, (long)type.TypeInitializer.MethodHandle.GetFunctionPointer());
			il.Emit(OpCodes.Conv_I);
			il.EmitCalli(OpCodes.Calli, CallingConventions.Standard, null, Type.EmptyTypes, null);
			il.Emit(OpCodes.Ret);
			method.Invoke(null, null);
		}
	}
}
