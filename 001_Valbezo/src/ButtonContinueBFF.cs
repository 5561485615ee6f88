/*
 * Defines serializable lottery gift name keys and a component that, on first enable, stays active
 * only when MainMenuScreenBFF.fromMissions is set.
 */
using UnityEngine;
using Valbezo;
using System;

[Serializable]
public class LotteryGiftNameLocKey
{
	public string supplies;
	public string fieldRepair;
	public string ammoRecovery;
	public string areaBombing;
	public string incendiaryBombing;
	
	public string dollar;
}

public class ButtonContinueBFF : MonoBehaviour
{	
	/// <summary>
	/// Cleared after the first OnEnable, so every later enable deactivates the object.
	/// </summary>
	bool _bIsVisible = true;
	void OnEnable()
	{
		this.gameObject.SetActive(_bIsVisible && MainMenuScreenBFF.fromMissions);
		_bIsVisible = false;
	}
}
