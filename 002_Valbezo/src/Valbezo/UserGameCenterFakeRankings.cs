/*
 * A made-up leaderboard for the debug game centre: generated players plus the local player (Me,
 * starting at 0), kept sorted best score first.
 */
using System.Collections.Generic;

namespace Valbezo
{
	public class UserGameCenterFakeRankings
	{
		public class User
		{
			public long score;
			public EUserLinkType type;
			public string name;
		}

		private const int FRIEND_EVERY = 4;
		private const int SCORE_STEP = 1000;

		private List<User> _leaderboardScores = new List<User>();
		private User _me;

		/// <summary>
		/// userCount players in all, the local player included. The others get decreasing scores
		/// with some spread, and every fourth of them is a friend.
		/// </summary>
		public UserGameCenterFakeRankings(int userCount)
		{
			System.Random random = new System.Random(userCount);
			for (int i = 1; i < userCount; i++)
			{
				User user = new User();
				user.type = (i % FRIEND_EVERY == 0) ? EUserLinkType.Friend : EUserLinkType.Other;
				user.name = (user.type == EUserLinkType.Friend ? "Friend" : "Player") + i.ToString("000");
				user.score = (long)(userCount - i) * SCORE_STEP + random.Next(SCORE_STEP);
				_leaderboardScores.Add(user);
			}

			_me = new User();
			_me.type = EUserLinkType.Me;
			_me.name = "Me";
			_me.score = 0;
			Place(_me);
		}

		public List<User> LeaderboardScores
		{
			get { return _leaderboardScores; }
		}

		/// <summary>
		/// Keeps the local player's best score (ERankingAggregation.Max) and moves them to their
		/// new rank, after the players who already had the same score.
		/// </summary>
		public void SubmitUserScore(long score)
		{
			if (score <= _me.score)
			{
				ValbezoDebug.Log("[UserGameCenterFakeRankings] Score " + score + " does not beat " + _me.score + ", kept.");
				return;
			}

			_leaderboardScores.Remove(_me);
			_me.score = score;
			Place(_me);
			ValbezoDebug.Log("[UserGameCenterFakeRankings] Score " + score + " is the player's best: rank " + (_leaderboardScores.IndexOf(_me) + 1) + " of " + _leaderboardScores.Count + ".");
		}

		void Place(User user)
		{
			int index = 0;
			while (index < _leaderboardScores.Count && _leaderboardScores[index].score >= user.score)
			{
				index++;
			}
			_leaderboardScores.Insert(index, user);
		}
	}
}
