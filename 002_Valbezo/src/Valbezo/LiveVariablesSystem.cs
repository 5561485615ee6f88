/*
 * The live variables: settings the game can receive from a server. No such server is reachable
 * here, so Initialize loads the copy cached in the persistent data folder (LiveVariables.json), if
 * any, else keeps an empty store; either way the variables are then marked updated, the listeners
 * are told and the callback is called.
 */
using System;
using System.IO;
using UnityEngine;

namespace Valbezo
{
	public class LiveVariablesSystem
	{
		private const string CACHE_FILE_NAME = "LiveVariables.json";

		private static LiveVariablesSystem _instance;

		private global::LiveVariables _liveVariables = new global::LiveVariables();
		private bool _liveVariablesUpdated;

		public event Action OnLiveVariablesUpdated;

		public static LiveVariablesSystem Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new LiveVariablesSystem();
				}
				return _instance;
			}
		}

		private LiveVariablesSystem()
		{
		}

		public global::LiveVariables LiveVariables
		{
			get { return _liveVariables; }
		}

		public bool LiveVariablesUpdated
		{
			get { return _liveVariablesUpdated; }
		}

		public void Initialize(Action callback)
		{
			string cachePath = Path.Combine(Application.persistentDataPath, CACHE_FILE_NAME);
			if (File.Exists(cachePath))
			{
				try
				{
					_liveVariables = new global::LiveVariables(File.ReadAllText(cachePath));
					ValbezoDebug.Log("[LiveVariablesSystem] " + _liveVariables.Count + " live variables loaded from " + cachePath);
				}
				catch (Exception e)
				{
					ValbezoDebug.LogError("[LiveVariablesSystem] Unreadable cached live variables " + cachePath + ": " + e.Message);
					_liveVariables = new global::LiveVariables();
				}
			}
			else
			{
				ValbezoDebug.Log("[LiveVariablesSystem] No live variables server here and no cached copy: the store is empty.");
			}

			_liveVariablesUpdated = true;
			if (OnLiveVariablesUpdated != null)
			{
				OnLiveVariablesUpdated();
			}

			if (callback != null)
			{
				callback();
			}
		}
	}
}
