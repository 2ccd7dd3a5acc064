// The ad network's part here is a stand-in: no ad SDK is named anywhere in the project, so a
// fetched ad is ready at once and a shown ad is a printed line.
using UnityEngine;

public class AdsManager : MonoBehaviour {

	public static bool bannerShown;

	public GameObject banner;
	public GameObject rewardOfferBtn;
	public int rewardCoins;

	private bool interstitialReady;
	private bool incentivizedReady;

	void Start () {
		TelbetorPromo.RequestTelbetorPromo();
	}

	public void ShowBanner () {
		banner.SetActive(true);
		bannerShown = true;
	}

	public void HideBanner () {
		banner.SetActive(false);
		bannerShown = false;
	}

	public void FetchInterstitialAd () {
		interstitialReady = true;
	}

	public bool IsInterstitialReady () {
		return interstitialReady;
	}

	//Showing one starts the counts toward the next interstitial again
	public void ShowInterstitialAds () {
		if(interstitialReady)
		{
			interstitialReady = false;
			Debug.Log("Interstitial ad shown");
			SceneManager.sessionSinceLastAds = 0;
			SceneManager.timeSinceLastAds = 0;
		}
	}

	public void FetchIncentivizedAd () {
		incentivizedReady = true;
	}

	public bool IsIncentivizedReady () {
		return incentivizedReady;
	}

	public void ShowRewardOffer () {
		rewardOfferBtn.SetActive(incentivizedReady);
	}

	public void HideRewardOffer () {
		rewardOfferBtn.SetActive(false);
	}

	/// <summary>
	/// The reward offer button: once the rewarded ad is watched, the reward coins are given and
	/// the bonus popup replaces the game over screen.
	/// </summary>
	public void ShowIncentivizedAd () {
		if(incentivizedReady)
		{
			incentivizedReady = false;
			Debug.Log("Rewarded ad watched");
			for(int i=0; i<rewardCoins; i++)
			{
				Managers.sceneManager.AddCoin();
			}
			HideRewardOffer();
			Managers.sceneManager.HideGameOverWhenPopup();
			Managers.sceneManager.ShowPopupCanvas();
		}
	}
}
