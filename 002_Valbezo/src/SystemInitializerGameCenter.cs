/*
 * Start-up step that passes itself to the game center initialization as the source of achievement
 * and leaderboard names, and finishes whatever result comes back.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerGameCenter : SystemInitializer, IUserGameCenterConfig {
	
	/// <summary>
	/// These fields are serialized, so names set in the inspector replace the defaults below; the
	/// properties return the arrays themselves, not copies.
	/// </summary>
	[SerializeField]
	private string[] _achievementsNames = new string[] {
		"achievement_kill_100_stuff",
		"E_ACHIEVEMENT_02", "E_ACHIEVEMENT_03", "E_ACHIEVEMENT_04", "E_ACHIEVEMENT_05",
		"E_ACHIEVEMENT_06", "E_ACHIEVEMENT_07", "E_ACHIEVEMENT_08", "E_ACHIEVEMENT_09",
		"E_ACHIEVEMENT_10", "E_ACHIEVEMENT_11", "E_ACHIEVEMENT_12" };
	[SerializeField]
	private string[] _leaderboardNames = new string[] {
		"Leaderboard_SurvivalScore"
	};
	
	public string[] Achievements {
		get{
			return _achievementsNames;	
		}
	}
    public string[] Leaderboards {
		get{
			return _leaderboardNames;	
		}
	}
	public override string Name{
		get{
			return "GameCenter";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		UserGameCenter.Instance.Initialize( this, 
		delegate( EUserGameCenterResult EUserGameCenterResult ) {
			finishCallback.Invoke();
		});
	}
}
