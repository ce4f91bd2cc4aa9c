// Stand-in for the Unity engine's Social API: one local user, scores kept in memory and ranked by value.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active = new LocalPlatform();

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
	}

	public interface IScore
	{
		string userID { get; }
		long value { get; }
		int rank { get; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }
		IScore[] scores { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		ILeaderboard CreateLeaderboard();
		void LoadScores(ILeaderboard board, Action<bool> callback);
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
	}

	public class LocalPlatform : ISocialPlatform
	{
		class User : ILocalUser
		{
			public string userName { get; set; }
			public string id { get; set; }
		}

		class Score : IScore
		{
			public string userID { get; set; }
			public long value { get; set; }
			public int rank { get; set; }
		}

		class Leaderboard : ILeaderboard
		{
			public string id { get; set; }
			public IScore[] scores { get; set; }
		}

		readonly User user = new User { id = "local", userName = "Player" };
		readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

		public ILocalUser localUser
		{
			get { return user; }
		}

		/// <summary>Keeps the local user's best score on the board.</summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Dictionary<string, long> scores;
			if(!boards.TryGetValue(board, out scores))
				boards[board] = scores = new Dictionary<string, long>();
			long best;
			if(!scores.TryGetValue(user.id, out best) || score > best)
				scores[user.id] = score;
			callback(true);
		}

		public ILeaderboard CreateLeaderboard()
		{
			return new Leaderboard();
		}

		public void LoadScores(ILeaderboard board, Action<bool> callback)
		{
			Dictionary<string, long> scores;
			if(board.id == null || !boards.TryGetValue(board.id, out scores))
			{
				callback(false);
				return;
			}
			int rank = 0;
			((Leaderboard)board).scores = scores.OrderByDescending(s => s.Value)
				.Select(s => (IScore)new Score { userID = s.Key, value = s.Value, rank = ++rank }).ToArray();
			callback(true);
		}

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			callback(userIDs.Where(id => id == user.id).Select(id => (IUserProfile)user).ToArray());
		}
	}
}
