// Stand-in for Unity's Social API on Game Center: a local user who signs in only on IPhonePlayer; scores and
// achievement progress are kept for the leaderboard and achievement screens to print. Answers come a frame later.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public static class GameCenterPlatform
	{
		public static void ResetAllAchievements(Action<bool> callback)
		{
			Social.achievements.Clear();
			Engine.Later(() => callback(true));
		}

		public static void ShowDefaultAchievementCompletionBanner(bool show) { }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		sealed class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			public void Authenticate(Action<bool> callback)
			{
				bool ok = Application.platform == RuntimePlatform.IPhonePlayer;
				Engine.Later(() =>
				{
					authenticated = ok;
					callback(ok);
				});
			}
		}

		static readonly LocalUser user = new LocalUser();
		internal static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		internal static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok)
				scores[board] = Math.Max(score, scores.TryGetValue(board, out long old) ? old : 0);
			Engine.Later(() => callback(ok));
		}

		public static void ReportProgress(string achievement, double progress, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok)
				achievements[achievement] = progress;
			Engine.Later(() => callback(ok));
		}

		public static void ShowLeaderboardUI() { Debug.Log("Game Center leaderboards: " + string.Join(", ", scores.Select(p => p.Key + " " + p.Value))); }
		public static void ShowAchievementsUI() { Debug.Log("Game Center achievements: " + string.Join(", ", achievements.Select(p => p.Key + " " + p.Value + "%"))); }
	}
}
