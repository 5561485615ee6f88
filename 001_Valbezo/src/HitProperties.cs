/*
 * The look of an enemy as it takes damage: its healthy model while its hit points stay above
 * the threshold ratio, its damaged (destruction) model below. Either model may be missing
 * (Soldier_LowConfig removes the destruction one on low graphics).
 */
using UnityEngine;

[System.Serializable]
public class HitProperties
{
	public GameObject _healthyState;
	public GameObject _destructionState;
	[SerializeField]
	private float _destructionStateThreshold = 0.5f;

	public void MatchState(float hitPointRatio)
	{
		bool destroyed = _destructionState != null && hitPointRatio <= _destructionStateThreshold;
		if (_healthyState != null)
		{
			_healthyState.SetActive(!destroyed);
		}
		if (_destructionState != null)
		{
			_destructionState.SetActive(destroyed);
		}
	}
}
