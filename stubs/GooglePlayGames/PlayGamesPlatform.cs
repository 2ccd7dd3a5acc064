// Stand-in for Google Play Games sign-in and leaderboards (GooglePlayGames): sign-in always
// succeeds, its answer coming on the next frame; reported scores are kept per leaderboard, a score
// reported while signed out is dropped, and the leaderboard UI is a printed line. Only a test's own
// call signs out.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {

	public class PlayGamesPlatform : ISocialPlatform, ILocalUser {
		public static PlayGamesPlatform Instance = new PlayGamesPlatform ();
		Dictionary<string, long> best = new Dictionary<string, long> ();

		public static void Activate () { Social.Active = Instance; }

		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get; private set; }

		public void Authenticate (Action<bool> callback) {
			PlayerLoop.NextFrame (() => {
				authenticated = true;
				callback?.Invoke (true);
			});
		}

		public void SignOut () { authenticated = false; }

		public void ReportScore (long score, string board, Action<bool> callback) {
			if (!authenticated) {
				callback?.Invoke (false);
				return;
			}
			best [board] = Math.Max (score, best.GetValueOrDefault (board));
			callback?.Invoke (true);
		}

		public void LoadScores (string board, Action<bool> callback) { callback?.Invoke (best.ContainsKey (board)); }

		public void ShowLeaderboardUI (string board) {
			if (authenticated)
				Console.WriteLine ("Leaderboard " + board + ": best " + best.GetValueOrDefault (board));
		}
	}
}
