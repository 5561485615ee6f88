// The host's part of the boot scene: Resources folders, scene builders and the first objects.
using System;
using System.IO;
using UnityEngine;

namespace ValbezoHost
{
	public static class Boot
	{
		/// The checkout's root: the folder holding 001_Valbezo and 002_Valbezo.
		public static string Root
		{
			get
			{
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				{
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					{
						if (Directory.Exists(Path.Combine(d.FullName, "001_Valbezo")))
						{
							return d.FullName;
						}
					}
				}
				throw new DirectoryNotFoundException("001_Valbezo not found above " + Directory.GetCurrentDirectory());
			}
		}

		/// Points Resources at the project's data folders, registers the scenes, loads the first one
		/// (MainMenu, which boots the stage tree) and runs the first frame.
		public static void Start()
		{
			Engine.AddResourcesFolder(Path.Combine(Root, "001_Valbezo", "Resources"));
			Engine.AddResourcesFolder(Path.Combine(Root, "002_Valbezo", "Resources"));
			MainMenuScene.CreatePrefabs();
			Engine.RegisterScene("MainMenu", MainMenuScene.Build);
			BattlefieldScene.Register();
			Engine.StartScene("MainMenu");
			Engine.Frame();
		}
	}
}
