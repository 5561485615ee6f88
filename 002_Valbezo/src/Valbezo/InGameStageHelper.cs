/*
 * Static pause, resume and exit signals with a shared paused flag. Pause raises its event before
 * setting the flag, and Resume clears it before raising, so handlers see Paused as false in both.
 */
using mutils;
using UnityEngine;

namespace Valbezo
{
	public class InGameStageHelper
	{
		private static bool _paused = false;

		public delegate void func();

		public static event func StartExitEvent;
		public static event func PauseEvent;
		public static event func ResumeEvent;
		
		public static void Pause()
		{
			if(PauseEvent != null)
			{
				PauseEvent();
			}
			_paused = true;
		}
		
		public static void Resume()
		{
			_paused = false;
			if(ResumeEvent != null)
			{
				ResumeEvent();
			}			
		}
		
		public static void StartExit()
		{
			if(StartExitEvent != null)
			{
				StartExitEvent();
			}
		}
		
		public static bool Paused
		{
			get { return _paused; }
			// Setting Paused directly changes the flag without raising either event.
			set { _paused = value; }
		}		
	}
}
