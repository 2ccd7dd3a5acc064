/*
 * Builds a share message from the current score and store link and passes it to
 * MobileNative.ShareScreenshot.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialManager : MonoBehaviour {
	public Text shareScoreText;
	public Text gameNameText;
	public Text shareText;
	public Text youScoredText;

	private string msg;

	public void Share(){
		msg = "OMG! I scored " + SceneManager.score + " points in #FitInTheHole! Can you beat my score? \n" + SceneManager.appStoreLink;
		MobileNative.ShareScreenshot (msg);
	}
}
