using System.Collections.Generic;
using System;
using UnityEngine;


// post a message, so that a gameplay event only occurs a few seconds later
public class ValbezoPostMessage : MonoBehaviour 
{
	private static ValbezoPostMessage _instance = null;
	private static ValbezoPostMessage Instance
	{
		get 
		{
			if( _instance == null)
			{
				GameObject go = new GameObject("ValbezoPostMessage");
				_instance = go.AddComponent<ValbezoPostMessage>();
			}
			return _instance;
		}
	}

	Valbezo.PriorityQueue<float, System.Action> _futureMessages = new Valbezo.PriorityQueue<float, System.Action>();
	
	// Update is called once per frame
	void Update () 
	{
		float time = Time.realtimeSinceStartup; 	// we may want to take into consideration time scale. 

		while ( _futureMessages.Count > 0 && _futureMessages.Peek().Key <= time ) 
		{
			_futureMessages.DequeueValue()();
		}


	}

	public static void PostMessage(float delay, Action action)
	{
		if(action == null)
			return;

		Instance._futureMessages.Add( new KeyValuePair<float,System.Action> (Time.realtimeSinceStartup + delay, action) );
	}
}
