/*
 * Reward contract: setup, opening the shop, checking for rewards, showing them and granting
 * tokens.
 */
using UnityEngine;

namespace Valbezo
{
	public interface PocketChangeDriver
	{
		void Initialize ();
		void OpenShop();
		bool HasReward();
		void DisplayReward();
		void RewardTokens(int amount);	
	}
}
