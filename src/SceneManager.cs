/*
 * Drives the screen flow through the static gameState string: Splash, Menu, Scene, GameOver, Shop,
 * Popup and Share. Each public entry point acts only when the state matches. A screen is shown by
 * activating its panel and firing Show; it is hidden by firing Hide and deactivating its objects
 * after a delay in a coroutine. The class also keeps score, best score and coins in statics and
 * PlayerPrefs, counts runs to pace interstitial ads, and starts each run by calling the wall,
 * character and theme managers in order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SceneManager : MonoBehaviour {

	public static string appStoreLink = "https://store.example/app/fit-in-the-hole"; 

	public static string gameState;    
	public static int score;    
	public static int hiScore;
	public static int session;
	/// <summary>
	/// Run count and seconds since the last ad; LoadGameOverDelay reads both to decide on an
	/// interstitial.
	/// </summary>
	public static int sessionSinceLastAds;
	public static float timeSinceLastAds;
	public static bool leftApp;
	public static bool crossPromoLoaded;
	public static int coin;
	public static bool wentToFBPage;
	public static bool bannerLoaded;

	public Animator splashCanvasAnim;
	public Animator menuCanvasAnim;
	public Animator sceneCanvasAnim;
	public Animator gameOverCanvasAnim;
	public Animator flashCanvasAnim;
	public Animator shopCanvasAnim;
	public Animator menuItemAnim;
	public Animator scoreAddAnim;
	public Animator menuInstructionAnim;
	public Animator popupCanvasAnim;
	public Animator shareBtnAnim;
	public Animator shopBtnAnim;

	public Text menuBestText;
	public Text sceneScoreText;
	public Text gameOverScoreText;
	public Text newBestText;
	public Text iapRestoreText;
	public TextMesh scoreTextMesh;
	public Text sceneCoinText;
	public Text gameOverCoinText;

	public float logoAppearTime;
	public Image flashImg;

	public GameObject[] menuObjs;
	public GameObject[] sceneObjs;
	public GameObject[] gameOverObjs;

	public GameObject btnPlay;
	public GameObject telbetorLogo;
	public RectTransform charPanelRect;
	public RectTransform btnCloseRect;

	public float splashTime;
	public Image splashImg;
	private float timer;

	private bool isTut;

	void Awake(){
		Application.targetFrameRate = 60;
		//fsaa for non-exynos device
		if (SystemInfo.processorCount >= 4 && SystemInfo.graphicsMultiThreaded) {
			QualitySettings.antiAliasing = 2;
		}

		crossPromoLoaded = false;
		bannerLoaded = false;
		gameState = "Splash";
		// Hides the banner every 0.5 s while in Splash or Menu; the loop ends at the first check
		// after leaving those states.
		StartCoroutine (HideBannerDuringMenu (.5f));
		leftApp = false;
		hiScore = PlayerPrefs.GetInt ("HiScore");
		coin = PlayerPrefs.GetInt ("Coin");
		sceneCoinText.text = coin.ToString ();
		gameOverCoinText.text = coin.ToString ();
		session = 0;
		// The first Play press in the menu shows instructions instead of starting a run.
		isTut = true;
	}		

	void Update(){
		// This counts up every frame in every state, so menu and game over time add to the ad
		// timer.
		timeSinceLastAds += Time.deltaTime;
		if (gameState == "Splash") {
			timer += Time.deltaTime;
			// The splash ends after splashTime seconds or as soon as the cross-promo reports
			// loaded, whichever comes first.
			if (timer >= splashTime || crossPromoLoaded) {
				LoadMenu ();
			}
		}
		// A pending delayed hide from the last game over can deactivate the in-game canvas after a
		// new run starts; this turns it back on.
		if (gameState == "Scene" && !sceneCanvasAnim.gameObject.activeSelf) {
			ShowPanel (sceneCanvasAnim);
		}
	}

	public void CrossPromoLoaded(string loaded){
		crossPromoLoaded = true;
		if (PlayerPrefs.GetInt ("RemoveAds") == 0) {
			Managers.adsManager.HideBanner();
		}
	}

	/// <summary>
	/// Starts a run: resets the score (AddScore(0) blanks its text), adds one to both run counters,
	/// fetches ads on the first run, then flashes the screen and rebuilds the level shortly after.
	/// </summary>
	public void Init(int _score){
		score = _score;
		AddScore (0);
		session += 1;
		sessionSinceLastAds += 1;
		leftApp = false;
		iapRestoreText.text = string.Empty;
		if (session == 1) {
			if (PlayerPrefs.GetInt ("RemoveAds") == 0) {
				Managers.adsManager.FetchInterstitialAd ();
			}
			Managers.adsManager.FetchIncentivizedAd ();
		}
		StartCoroutine (FlashScreen (.68f));
		StartCoroutine (InitLate (.068f));
	}

	/// <summary>
	/// Walls are cleaned first. After another 0.168 s come the cube colour (not on the first run),
	/// the character and walls, fetches for any ads not ready, and the next background colour.
	/// </summary>
	IEnumerator InitLate(float delay){
		yield return new WaitForSeconds (delay);
		Managers.wallManager.Clean ();
		yield return new WaitForSeconds (.168f);
		if (session > 1) {
			Managers.themeManager.SetCubeColor ();
		}
		Managers.characterManager.Init ();
		Managers.wallManager.Init ();

		if (PlayerPrefs.GetInt ("RemoveAds") == 0 && !Managers.adsManager.IsInterstitialReady()) {
			Managers.adsManager.FetchInterstitialAd ();
		}
		if (Managers.adsManager.IsIncentivizedReady () == false) {
			Managers.adsManager.FetchIncentivizedAd ();
		}

		Managers.themeManager.ChangeBGColor ();
		Managers.themeManager.SetBGColor ();
		Camera.main.backgroundColor = Managers.themeManager.bgColors [0];
	}
	
	/// <summary>
	/// Fires Appear once on each animator in random order, drawing indexes without replacement from
	/// a shrinking list with delay seconds between them. Animators tagged Hide are skipped but
	/// still take their wait.
	/// </summary>
	IEnumerator RandomShowUp (Animator[] anims, float firstDelay, float delay) {
		List<int> animIndexes = new List<int>();
		for (int i = 0; i < anims.Length; i++) {
			animIndexes.Add (i);
		}
		yield return new WaitForSeconds (firstDelay);
		for (int i = 0; i < anims.Length; i++) {
			int index = Random.Range (0, animIndexes.Count);
			if (anims [animIndexes [index]].tag != "Hide") {
				anims [animIndexes [index]].SetTrigger ("Appear");
			}
			animIndexes.RemoveAt (index);
			yield return new WaitForSeconds (delay);
		}
	}

	/// <summary>
	/// Remembers the current theme before opening the shop; HideShopCanvas applies the selection on
	/// leaving.
	/// </summary>
	public void ShowShopCanvas(){
		if (gameState == "GameOver") {
			ThemeManager.lastTheme = ThemeManager.currentTheme;
			Managers.themeManager.LoadThemeStatus ();
			gameState = "Shop";
			HidePanel (gameOverCanvasAnim, .386f);
			ShowPanel (shopCanvasAnim);
			if (PlayerPrefs.GetInt ("RemoveAds") == 0) {
				Managers.adsManager.HideBanner ();
			}
		}
	}

	public void HideShopCanvas(){
		if (gameState == "Shop") {
			Managers.themeManager.SetTheme ();
			gameState = "GameOver";
			HidePanel (shopCanvasAnim, .386f);
			ShowPanel (gameOverCanvasAnim);
			if (Managers.themeManager.ThemeUnlockable ()) {
				shopBtnAnim.SetTrigger ("Throb");
			} else {
				shopBtnAnim.SetTrigger ("Still");
			}

			if (PlayerPrefs.GetInt ("RemoveAds") == 0) {
				Managers.adsManager.ShowBanner ();
			}
		}
	}

	public void ShowPopupCanvas(){
		if (gameState == "GameOver") {
			gameState = "Popup";

			StartCoroutine (ShowPopupDelay ());
		}
	}

	/// <summary>
	/// The state is already Popup during this 0.486 s wait, so the game-over buttons do nothing
	/// until the popup opens.
	/// </summary>
	IEnumerator ShowPopupDelay(){
		yield return new WaitForSeconds (.486f);
		Managers.soundManager.PlayBonusSound ();
		ShowPanel (popupCanvasAnim);
	}

	public void HideGameOverWhenPopup(){
		HidePanel (gameOverCanvasAnim, .25f);
	}

	public void HidePopupCanvas(){
		if (gameState == "Popup") {
			gameState = "GameOver";
			HidePanel (popupCanvasAnim, .386f);
			ShowPanel (gameOverCanvasAnim);
		}
	}

	public void LoadMenu(){
		if (gameState == "Splash") {
			gameState = "Menu";
			StartCoroutine (ShowMenuItemDelay ());
			HidePanel (splashCanvasAnim, .25f);
			ShowScene (menuCanvasAnim, menuObjs);
		}
	}
	
	IEnumerator HideBannerDuringMenu (float intervalTime) {
		while (gameState == "Menu" || gameState == "Splash") {
			yield return new WaitForSeconds (intervalTime);
			Managers.adsManager.HideBanner ();
		}
	}

	/// <summary>
	/// From GameOver this switches to the share layout and opens sharing. From any other state it
	/// sets GameOver and restores the game-over texts, logo and banner.
	/// </summary>
	public void PopupShare(){
		if (gameState == "GameOver") {		
			StartCoroutine (PopupShareDelay ());
		} else {
			gameState = "GameOver";
			shareBtnAnim.SetTrigger ("Shrink");
			Managers.socialManager.youScoredText.text = Managers.locManager.GetLocalizedString ("You've scored");
			Managers.socialManager.shareText.text = Managers.locManager.GetLocalizedString ("SHARE");
			Managers.socialManager.gameNameText.text = string.Empty;
			newBestText.gameObject.SetActive (true);
			telbetorLogo.SetActive (false);
			if (PlayerPrefs.GetInt ("RemoveAds") == 0) {
				Managers.adsManager.ShowBanner ();
			}
		}
	}

	/// <summary>
	/// The state becomes Share first. The layout then swaps to a title and logo, and Share is
	/// called 0.386 s later, after the Popup trigger has had time to play.
	/// </summary>
	IEnumerator PopupShareDelay(){
		gameState = "Share";
		if (PlayerPrefs.GetInt ("RemoveAds") == 0) {
			Managers.adsManager.HideBanner ();
		}
		newBestText.gameObject.SetActive (false);
		Managers.socialManager.youScoredText.text = string.Empty;
		Managers.socialManager.shareText.text = string.Empty;
		Managers.socialManager.gameNameText.text = "FIT IN THE HOLE";
		telbetorLogo.SetActive (true);
		shareBtnAnim.SetTrigger ("Popup");
		yield return new WaitForSeconds (.386f);
		Managers.socialManager.Share ();
	}

	IEnumerator ShowMenuItemDelay(){
		yield return new WaitForSeconds (.468f);
		menuItemAnim.SetTrigger ("Appear");
	}


	public void LoadSceneFromMenu(){
		if (gameState == "Menu") {
			// isTut is true only for the first press after Awake.
			if (isTut) {
				isTut = false;
				menuInstructionAnim.SetTrigger ("Show");
			} else {
				gameState = "Scene";
				HideScene (menuCanvasAnim, menuObjs, .386f);
				ShowScene (sceneCanvasAnim, sceneObjs);
				Init (0);
			}
		}
	}

	public void LoadSceneFromGameOver(){
		if (gameState == "GameOver") {
			gameState = "Scene";
			HideScene (gameOverCanvasAnim, gameOverObjs, .25f);
			ShowScene (sceneCanvasAnim, sceneObjs);
			Init (0);
		}
	}

	public void LoadGameOver(){
		if (gameState == "Scene") {
			gameState = "GameOver";
			StartCoroutine (LoadGameOverDelay (.286f));
			Managers.characterManager.StopBulletTime ();
		}
	}

	/// <summary>
	/// Same as LoadGameOver but with a 0.168 s delay and no StopBulletTime call.
	/// </summary>
	public void LoadGameOverFast(){
		if (gameState == "Scene") {
			gameState = "GameOver";
			StartCoroutine (LoadGameOverDelay (.168f));
		}
	}

	/// <summary>
	/// Compares the score with the cached best and saves a higher one. For example, score 12
	/// against hiScore 9 stores 12 and shows NEW BEST.
	/// </summary>
	IEnumerator LoadGameOverDelay(float delay){
		yield return new WaitForSeconds (delay);
		if (score > hiScore) {
			hiScore = score;
			PlayerPrefs.SetInt ("HiScore", hiScore);
			SetHiscore (true);
		} else {
			SetHiscore (false);
		}
		Managers.socialManager.shareScoreText.text = score.ToString();
		// The reward offer shows when lastRewardSession mod 5 is 4, e.g. at 4, 9 and 14.
		if (CharacterManager.lastRewardSession % 5 == 4) {
			Managers.adsManager.ShowRewardOffer ();
		} else {
			Managers.adsManager.HideRewardOffer ();
		}
		HideScene (sceneCanvasAnim, sceneObjs, .5f);
		ShowScene (gameOverCanvasAnim, gameOverObjs);
		// An interstitial needs no RemoveAds, at least 5 runs and 16.8 s since the last ad; 5 runs
		// with only 10 s elapsed shows none.
		if (PlayerPrefs.GetInt ("RemoveAds") == 0 && sessionSinceLastAds >= 5 && timeSinceLastAds >= 16.8f) {
			Managers.adsManager.ShowInterstitialAds ();
		}
		if (PlayerPrefs.GetInt ("RemoveAds") == 0) {
			Managers.adsManager.ShowBanner ();
		}
		shareBtnAnim.SetTrigger ("Idle");
		Managers.socialManager.gameNameText.text = string.Empty;
		Managers.socialManager.shareText.text = Managers.locManager.GetLocalizedString ("SHARE");
		Managers.socialManager.youScoredText.text = Managers.locManager.GetLocalizedString ("You've scored");
		if (Managers.themeManager.ThemeUnlockable ()) {
			shopBtnAnim.SetTrigger ("Throb");
		} else {
			shopBtnAnim.SetTrigger ("Still");
		}
	}

	/// <summary>
	/// The flash canvas stays active for delay seconds, then turns off regardless of animation
	/// length.
	/// </summary>
	IEnumerator FlashScreen(float delay){
		flashCanvasAnim.gameObject.SetActive (true);
		flashCanvasAnim.SetTrigger ("Flash");	
		yield return new WaitForSeconds (delay);
		flashCanvasAnim.gameObject.SetActive (false);
	}

	/// <summary>
	/// Re-reads the best from PlayerPrefs for the text. A new best is also reported to the
	/// leaderboard if the user is signed in.
	/// </summary>
	void SetHiscore(bool newBest){
		hiScore = PlayerPrefs.GetInt ("HiScore");
		gameOverScoreText.text = score.ToString ();
		if (newBest) {
			newBestText.text = Managers.locManager.GetLocalizedString ("NEW BEST");
			Managers.gameCenterManager.SendScoreToGC ();
		} else {
			newBestText.text = Managers.locManager.GetLocalizedString ("BEST ") + hiScore.ToString ();
		}
	}
	    
	/// <summary>
	/// A score above zero shows the number, animates and plays a sound; zero or below blanks the
	/// text.
	/// </summary>
	public void AddScore(int add){
		score += add;
		if (score > 0) {
			scoreAddAnim.SetTrigger ("Add");
			scoreTextMesh.text = score.ToString ();
			Managers.soundManager.PlayScoreSound ();
		}else{
			scoreTextMesh.text = string.Empty;
		}
	}

	/// <summary>
	/// Each coin is written to PlayerPrefs at once, so it persists even if the run never reaches
	/// game over.
	/// </summary>
	public void AddCoin(){
		coin += 1;
		PlayerPrefs.SetInt ("Coin", coin);
		sceneCoinText.text = coin.ToString ();
		gameOverCoinText.text = coin.ToString ();
	}

	void ShowPanel(Animator panelAnim){
		panelAnim.gameObject.SetActive (true);
		panelAnim.SetTrigger ("Show");
	}

	/// <summary>
	/// Hide fires now, and the object is deactivated only after delay seconds so the animation can
	/// play.
	/// </summary>
	void HidePanel(Animator panelAnim, float delay){
		panelAnim.SetTrigger ("Hide");
		StartCoroutine (HideObjDelay (panelAnim.gameObject, delay));
	}

	void ShowScene(Animator canvasAnim, GameObject[] objs){
		for (int i = 0; i < objs.Length; i++) {
			objs [i].SetActive (true);
		}
		ShowPanel (canvasAnim);
	}

	/// <summary>
	/// The canvas always hides after 0.5 s; only the scene objects use the given delay.
	/// </summary>
	void HideScene(Animator canvasAnim, GameObject[] objs, float delay){
		HidePanel (canvasAnim, .5f);
		for (int i = 0; i < objs.Length; i++) {
			StartCoroutine (HideObjDelay (objs [i], delay));
		}
	}

	IEnumerator HideObjDelay(GameObject obj, float delay){
		yield return new WaitForSeconds (delay);
		obj.SetActive (false);
	}

	public void MoreGame(){
		if (gameState == "GameOver") {
			Application.OpenURL ("https://store.example/artist/example-studio");
		}
	}

	public void RateUs(){
		Application.OpenURL (appStoreLink);
	}

	public void FollowFacebookWithoutBonus(){
		leftApp = false;
		if (gameState == "GameOver") {
			Application.OpenURL ("fb://page/100000000000001");
			// Started by name so OnApplicationFocus can cancel it with StopCoroutine(string).
			StartCoroutine ("OpenFacebookWeb");
		}
	}

	/// <summary>
	/// While the last lock icon is shown, this marks wentToFBPage and opens the page (only from
	/// Shop); otherwise it calls SelectTheme23.
	/// </summary>
	public void FollowFacebook(){
		if (Managers.themeManager.lockIcons [Managers.themeManager.lockIcons.Length - 1].gameObject.activeSelf) {
			leftApp = false;
			wentToFBPage = true;
			if (gameState == "Shop") {
				Application.OpenURL ("fb://page/100000000000001");
				StartCoroutine ("OpenFacebookWeb");
			}
		} else {
			Managers.themeManager.SelectTheme23 ();
		}
	}
		
	/// <summary>
	/// Opens the web page if no focus change has set leftApp within 3 s.
	/// </summary>
	IEnumerator OpenFacebookWeb(){
		yield return new WaitForSeconds (3f);
		if (!leftApp) {
			Application.OpenURL ("https://social.example/example-games");
		}
	}

	/// <summary>
	/// Any focus change sets leftApp and cancels the web fallback. On regaining focus after
	/// FollowFacebook, the special theme unlocks if its lock icon is still shown.
	/// </summary>
	void OnApplicationFocus(bool focusStatus){
		leftApp = true;
		StopCoroutine ("OpenFacebookWeb");
		//unlock special theme when player go to facebook page
		if (focusStatus && wentToFBPage && Managers.themeManager.lockIcons [ThemeManager.cubeTextures.Length - 1].gameObject.activeSelf) {
			Managers.themeManager.UnlockSpecialTheme ();
		}
	}
}
