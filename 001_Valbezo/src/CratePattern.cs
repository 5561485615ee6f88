/*
 * Asset describing what a crate may hold: rewards (ammunition, health, dollars, a war goody) with
 * an amount and a weight. A war goody is only drawn while the mission may still give one.
 */
using System.Collections.Generic;
using UnityEngine;

public class CratePattern : ScriptableObject
{
	public enum ERewardType
	{
		REWARD_TYPE_AMMO = 0,
		REWARD_TYPE_HEALTH,
		REWARD_TYPE_WAR_GOODIES,
		REWARD_TYPE_DOLLARS,
		DOLLAR = REWARD_TYPE_DOLLARS,
	}

	[System.Serializable]
	public class Reward
	{
		public ERewardType rewardType = ERewardType.REWARD_TYPE_DOLLARS;
		public int amount = 10;
		public float weight = 1.0f;
	}

	public List<Reward> rewards = new List<Reward>();

	public Reward PickReward()
	{
		bool warGoodyAllowed = WaveManager.Instance != null && WaveManager.Instance.CanGiveAWarGoody;
		float total = 0.0f;
		foreach (Reward reward in rewards)
		{
			if (reward.weight > 0.0f && (warGoodyAllowed || reward.rewardType != ERewardType.REWARD_TYPE_WAR_GOODIES))
			{
				total += reward.weight;
			}
		}
		if (total <= 0.0f)
		{
			return null;
		}
		float pick = Random.Range(0.0f, total);
		Reward picked = null;
		foreach (Reward reward in rewards)
		{
			if (reward.weight > 0.0f && (warGoodyAllowed || reward.rewardType != ERewardType.REWARD_TYPE_WAR_GOODIES))
			{
				picked = reward;
				pick -= reward.weight;
				if (pick < 0.0f)
				{
					break;
				}
			}
		}
		return picked;
	}
}
