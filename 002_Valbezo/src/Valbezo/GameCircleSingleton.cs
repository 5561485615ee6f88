/*
 * Starts the Amazon GameCircle service for UserGameCenterGameCircle. The SDK's client is not
 * shipped here, so the service never becomes ready: Initialize answers ErrorFeatureNotSupported at
 * once.
 */
using System;

namespace Valbezo
{
	public class GameCircleSingleton
	{
		private bool _isInitialized = false;

		private GameCircleSingleton()
		{
		}

		private static GameCircleSingleton _instance = null;
		public static GameCircleSingleton Instance
		{
			get { return _instance ?? (_instance = new GameCircleSingleton()); }
		}

		/// <summary>
		/// True once the GameCircle service is ready.
		/// </summary>
		public bool IsInitialized
		{
			get { return _isInitialized; }
		}

		public void Initialize(Action<EUserGameCenterResult> completionCallback)
		{
			ValbezoDebug.LogWarning("[GameCircleSingleton] GameCircle client not available, the service cannot start.");
			if (completionCallback != null)
			{
				completionCallback(EUserGameCenterResult.ErrorFeatureNotSupported);
			}
		}
	}
}
