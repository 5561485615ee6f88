// The start: builds the boot scene, then runs frames and reads the player's typed commands.
using System;
using UnityEngine;

namespace ValbezoHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Boot.Start();
			Console.WriteLine("[Host] Started. Commands: click PATH | touch X,Y [X,Y ...] | release | key NAME | wait SECONDS | screen | quit");
			string line;
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			{
				if (!Commands.Execute(line))
				{
					break;
				}
			}
			bool gameQuit = Engine.QuitRequested;
			if (!gameQuit)
			{
				// The player closes the game: the scripts get OnApplicationQuit (the game saves), as on a device.
				Application.Quit();
			}
			Engine.Frame();
			if (gameQuit)
			{
				Console.WriteLine("[Host] Application.Quit");
			}
			return 0;
		}
	}
}
