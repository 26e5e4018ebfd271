// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (ILocalUser, TimeScope): a local
// Game Center. The local player authenticates; each leaderboard keeps its best (highest) score;
// the leaderboard UI prints the boards.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public enum TimeScope { Today = 0, Week = 1, AllTime = 2 }

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		bool underage { get; }
		void Authenticate(Action<bool> callback);
	}

	class LocalPlayer : ILocalUser
	{
		public bool authenticated { get; private set; }
		public bool underage { get { return false; } }
		public string userName { get { return "LocalPlayer"; } }
		public string id { get { return "0"; } }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			if (callback != null)
				callback(true);
		}
	}

	/// <summary>The boards' best scores, shared by Social and GameCenterPlatform.</summary>
	static class LocalLeaderboards
	{
		internal static readonly LocalPlayer player = new LocalPlayer();
		internal static readonly Dictionary<string, long> best = new Dictionary<string, long>();

		internal static void Show(string board)
		{
			long score;
			if (best.TryGetValue(board, out score))
				Debug.Log("Leaderboard " + board + ": best " + score);
			else
				Debug.Log("Leaderboard " + board + ": no score");
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser { get { return LocalLeaderboards.player; } }

		/// <summary>Keeps the board's best and calls back true; fails (false) before the player authenticates.</summary>
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = LocalLeaderboards.player.authenticated && !string.IsNullOrEmpty(board);
			if (ok)
			{
				long old;
				if (!LocalLeaderboards.best.TryGetValue(board, out old) || score > old)
					LocalLeaderboards.best[board] = score;
				Debug.Log("Social.ReportScore: " + score + " to " + board + " (best " + LocalLeaderboards.best[board] + ")");
			}
			else
				Debug.Log("Social.ReportScore: " + score + " to " + board + " failed: not authenticated");
			if (callback != null)
				callback(ok);
		}

		/// <summary>Prints every board and its best.</summary>
		public static void ShowLeaderboardUI()
		{
			Debug.Log("Social.ShowLeaderboardUI");
			foreach (string board in new List<string>(LocalLeaderboards.best.Keys))
				LocalLeaderboards.Show(board);
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		/// <summary>Prints the board and its best.</summary>
		public static void ShowLeaderboardUI(string leaderboardID, TimeScope timeScope)
		{
			Debug.Log("GameCenterPlatform.ShowLeaderboardUI(" + leaderboardID + ", " + timeScope + ")");
			LocalLeaderboards.Show(leaderboardID);
		}
	}
}
