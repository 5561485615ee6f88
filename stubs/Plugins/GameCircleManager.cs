// Stand-in for the Amazon GameCircle SDK's GameCircleManager receiver: the service's answers arrive on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameCircleManager : MonoBehaviour
{
	private static GameCircleManager _instance;

	private readonly List<Action> _pendingAnswers = new List<Action>();

	internal static void Answer(Action answer)
	{
		if (_instance == null)
		{
			GameObject receiver = new GameObject("GameCircleManager");
			DontDestroyOnLoad(receiver);
			_instance = receiver.AddComponent<GameCircleManager>();
		}
		_instance._pendingAnswers.Add(answer);
	}

	private void Update()
	{
		Action[] answers = _pendingAnswers.ToArray();
		_pendingAnswers.Clear();
		foreach (Action answer in answers)
		{
			answer();
		}
	}
}
