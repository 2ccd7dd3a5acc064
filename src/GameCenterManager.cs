using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using System.Collections;

/// <summary>
/// Connects to Google Play Games and reports the stored high score to one leaderboard.
/// </summary>
public class GameCenterManager : MonoBehaviour {

    /// <summary>
    /// ID to insert your leaderboard id
    /// </summary>
    public static string leaderboardID = "YOUR_LEADERBOARD_ID";
	/// <summary>
	/// Activate must run before any Social call below so Social routes to Play Games.
	/// </summary>
	void Awake () {
		PlayGamesPlatform.Activate ();
	}

	void Start(){
		if (!Social.localUser.authenticated) {
			Social.localUser.Authenticate (null);
		}		
	}
	
	/// <summary>
	/// Prompts sign-in only when signed out; on success ProcessAuthentication reports the stored
	/// high score.
	/// </summary>
	public void AuthenticateUser(){
		if (!Social.localUser.authenticated) {
			Social.localUser.Authenticate ((bool success) => {	ProcessAuthentication(success);});
		}
	}

	/// <summary>
	/// Leaderboard access is only allowed on the game over screen; the score is sent before the UI
	/// opens. Signed out, both wait for the sign-in's answer.
	/// </summary>
	public void ShowGameCenter(){
		if (SceneManager.gameState == "GameOver") {
			if (!Social.localUser.authenticated) {
				Social.localUser.Authenticate ((bool success) => { if (success) ShowGameCenter (); });
				return;
			}
			Social.ReportScore (PlayerPrefs.GetInt("HiScore"), leaderboardID, null);
			PlayGamesPlatform.Instance.LoadScores (leaderboardID, null);
			PlayGamesPlatform.Instance.ShowLeaderboardUI (leaderboardID);
		}
	}

	IEnumerator ShowLeaderboard(){
		yield return new WaitForSeconds (1f);
		if (Social.localUser.authenticated) {
			PlayGamesPlatform.Instance.ShowLeaderboardUI (leaderboardID);
		}
	}

	void ProcessAuthentication (bool success) {
		if (success) {
			Social.ReportScore (PlayerPrefs.GetInt("HiScore"), leaderboardID, null);
		}
	}

	void ProcessAchievement (IAchievement[] achievements){
	}

	public void ReportAchievements(){
	}

	/// <summary>
	/// Sends nothing while signed out, so a new best made offline reaches the leaderboard only
	/// after a later report.
	/// </summary>
	public void SendScoreToGC(){
		if (Social.localUser.authenticated) {
			Social.ReportScore (PlayerPrefs.GetInt("HiScore"), leaderboardID, null);
		}
	}

	
	private void LoadScoreCallback(bool result)
	{
		if (result) {
		}
	}

}
