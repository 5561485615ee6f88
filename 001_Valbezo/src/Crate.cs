/*
 * A crate dropped by an enemy or by air support. It cannot be hit while it falls (InitToIdle)
 * nor while immortal; once on the ground (InitToPopping) a hit opens it: it draws a reward from
 * its pattern, tells every listener (ammo refill, bunker heal, dollars, war goody) and goes away.
 */
using System;
using UnityEngine;

public class Crate : Hittable
{
	public static event Action<Crate> ACrateHasBeenHitEvent;
	public static event Action<Crate, CratePattern.ERewardType, int> RewardHasBeenEarnedEvent;

	[SerializeField]
	private GameObject _crateObject = null;
	[SerializeField]
	private float _shakeAngle = 8.0f;
	[SerializeField]
	private float _shakeFrequency = 2.0f;

	public bool shouldShake = true;

	private CratePattern _pattern = null;
	private bool _onTheGround = false;
	private bool _immortal = false;

	public GameObject CrateObject
	{
		get { return _crateObject != null ? _crateObject : gameObject; }
	}

	public void InitToIdle(CratePattern pattern)
	{
		_pattern = pattern;
		_onTheGround = false;
		hitPointProperties.ResetHitPoint();
		CrateObject.transform.localRotation = Quaternion.identity;
	}

	public void InitToPopping()
	{
		_onTheGround = true;
	}

	public void SetImmortal(bool immortal)
	{
		_immortal = immortal;
	}

	public void Deactivate()
	{
		_onTheGround = false;
		AutoDisposablePooledObject auto = GetComponent<AutoDisposablePooledObject>();
		if (auto != null)
		{
			auto.AutoDispose();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if (_onTheGround && shouldShake && _crateObject != null && !InGameScene.Paused)
		{
			float angle = _shakeAngle * Mathf.Sin(Time.time * _shakeFrequency * 2.0f * Mathf.PI);
			_crateObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
		}
	}

	protected override float DamageRatio(DamageProperties damages)
	{
		return (_onTheGround && !_immortal) ? 1.0f : 0.0f;
	}

	public override void SpecificDeath(DamageProperties info)
	{
		CratePattern.Reward reward = _pattern != null ? _pattern.PickReward() : null;
		ValbezoDebug.Log("[Crate] " + name + " opened: " + (reward != null ? reward.rewardType + " x" + reward.amount : "empty"));

		if (ACrateHasBeenHitEvent != null)
		{
			ACrateHasBeenHitEvent(this);
		}
		if (reward != null && RewardHasBeenEarnedEvent != null)
		{
			RewardHasBeenEarnedEvent(this, reward.rewardType, reward.amount);
		}
		Deactivate();
	}
}
