/*
 * Plays the game through text commands sent by the Game helper, then checks the static manager
 * fields, the saved PlayerPrefs and the printed output. Most tests begin with Game.New, which
 * gives them an empty saved-data folder. Game.Restart rebuilds the scene on the same folder, so it
 * shows which values are saved. Statics such as WallManager.hardcoreRate and the SoomlaStore flags
 * carry over from one test to the next, so tests that change them put them back in finally blocks.
 * The assembly turns off parallel tests, so no other test sees those changes while they are in
 * place.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GooglePlayGames;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each thing the game does, each played through the example's scene.
/// </summary>
public class PlayTests {
	/// <summary>
	/// A shortcut to the scene manager instance. State such as gameState and score lives in static
	/// SceneManager fields instead.
	/// </summary>
	static SceneManager Scene { get { return Managers.sceneManager; } }

	[Fact]
	public void SplashGivesWayToTheMenuOnTimeOrWhenThePromotionLoads () {
		Game.New ();
		// The splash is still up at 2.4 seconds and has given way at 2.6, so its time limit lies
		// between the two.
		Game.Do ("wait 2.4");
		Assert.Equal ("Splash", SceneManager.gameState);
		Game.Do ("wait 0.2");
		Assert.Equal ("Menu", SceneManager.gameState);
		Assert.True (Scene.menuCanvasAnim.gameObject.activeSelf);

		Game.New ();
		// The promotion-loaded message ends the splash early: after only 0.1 seconds the menu is
		// already showing.
		Game.Do ("sceneManager CrossPromoLoaded loaded", "wait 0.1");
		Assert.Equal ("Menu", SceneManager.gameState);
	}

	[Fact]
	public void FirstPlayShowsTheInstructionsAndTheSecondStartsARun () {
		Game.New ();
		// On a first start, the play command shows the instructions and leaves the state at Menu.
		// Only a second play command starts the run.
		Game.Do ("wait 3", "sceneManager LoadSceneFromMenu");
		Assert.Equal ("Menu", SceneManager.gameState);
		Assert.Equal ("Show", Scene.menuInstructionAnim.trigger);
		Game.Do ("sceneManager LoadSceneFromMenu", "wait 0.3");
		Assert.Equal ("Scene", SceneManager.gameState);
		Assert.True (CharacterManager.alive);
		Assert.NotNull (Game.OnItsWay ());
	}

	[Fact]
	public void RollingIntoTheHoleScoresWhenTheWallPasses () {
		Game.New ();
		Game.StartRun ();
		int p = CharacterManager.currentPattern;
		Game.Do ("right");
		// The roll moves the character to the run's start column plus the pattern's column offset,
		// and to the pattern's row. The transform's z is GameScene.charZ.
		Assert.Equal (CharacterManager.currentStartPos + CharacterManager.simpleCharPos [p, 0], CharacterManager.charPosI);
		Assert.Equal (CharacterManager.simpleCharPos [p, 1], CharacterManager.charPosJ);
		Assert.Equal (new Vector3 (CharacterManager.charPosI, CharacterManager.charPosJ, GameScene.charZ), Managers.characterManager.character.position);
		Assert.Contains (Managers.soundManager.rots, r => r.isPlaying);
		// Three seconds lets the wall pass the character in the hole, which adds one point.
		Game.Do ("wait 3");
		Assert.Equal (1, SceneManager.score);
		Assert.Equal ("Scene", SceneManager.gameState);
	}

	[Fact]
	public void ACoinTakenIsCountedAndSaved () {
		Game.New ();
		Game.StartRun ();
		// The scene report has a row made only of the characters #, B, C and . with a single o
		// among them.
		Assert.Matches ("(?m)^[#BC.]*o[#BC.]*$", GameScene.Report ());
		Game.Do ("right", "wait 3");
		Assert.Equal (1, SceneManager.coin);
		Assert.Equal ("1", Scene.sceneCoinText.text);
		// The coin count comes back after a restart, so it was saved and not just held in memory.
		Game.Restart ();
		Assert.Equal (1, SceneManager.coin);
	}

	[Fact]
	public void AHitEndsTheRunWithTheScoreAndTheBest () {
		Game.New ();
		Game.StartRun ();
		// The first roll scores a point. The roll back to the left leaves the character out of the
		// next hole, and 3.2 seconds later that wall has hit it.
		Game.Do ("right", "wait 3", "left", "wait 3.2");
		Assert.False (CharacterManager.alive);
		// Time runs slower after the hit and only returns to full speed once the game over screen
		// is up.
		Assert.True (Time.timeScale < 1);
		Game.Do (Game.die);
		Assert.Equal ("GameOver", SceneManager.gameState);
		Assert.Equal (1f, Time.timeScale);
		Assert.True (Scene.gameOverCanvasAnim.gameObject.activeSelf);
		Assert.Equal ("1", Scene.gameOverScoreText.text);
		Assert.Equal ("NEW BEST", Scene.newBestText.text);
		Assert.Equal (1, PlayerPrefs.GetInt ("HiScore"));

		// A second run that scores nothing shows the old best of 1 instead of a new best.
		Game.Do (Game.replay, Game.die);
		Assert.Equal ("0", Scene.gameOverScoreText.text);
		Assert.Equal ("BEST 1", Scene.newBestText.text);
	}

	[Fact]
	public void ReplayStartsAFreshRun () {
		Game.New ();
		Game.StartRun ();
		// The replay is followed by 0.3 seconds so the new run is under way before the checks.
		Game.Do ("right", "wait 3", "left", Game.die, Game.replay, "wait 0.3");
		Assert.Equal ("Scene", SceneManager.gameState);
		Assert.Equal (0, SceneManager.score);
		Assert.True (CharacterManager.alive);
		Assert.Equal (1f, Time.timeScale);
		Game.Do ("right", "wait 3");
		Assert.Equal (1, SceneManager.score);
	}

	// A hole that the character can roll to: empty of body, beside the body or on the ground.
	static bool HasRoom (Wall wall) {
		// Tries all 24 cells of the 6 by 4 grid. A cell counts only if the wall has a hole there,
		// no body cube fills it, HaveNearByCube finds support, and it is not where the character
		// already is.
		for (int i = 0; i < 6; i++)
			for (int j = 0; j < 4; j++)
				if (!wall.cols [i, j].gameObject.activeSelf && !Game.Body (i, j) && Managers.characterManager.HaveNearByCube (i, j, true)
					&& (i != CharacterManager.charPosI || j != CharacterManager.charPosJ))
					return true;
		return false;
	}

	[Fact]
	public void WallsGetHarderAndAlwaysLeaveAReachableHole () {
		Game.New ();
		Game.StartRun ();
		int s = CharacterManager.currentStartPos, p = CharacterManager.currentPattern;
		Wall first = Game.OnItsWay ();
		// The first wall's holes are exactly the body cells plus the one cell the pattern sends
		// the character to. Every other cell is solid.
		for (int i = 0; i < 6; i++)
			for (int j = 0; j < 4; j++)
				Assert.Equal (Game.Body (i, j) || (i == s + CharacterManager.simpleCharPos [p, 0] && j == CharacterManager.simpleCharPos [p, 1]), !first.cols [i, j].gameObject.activeSelf);

		WallManager walls = Managers.wallManager;
		float hardcoreRate = WallManager.hardcoreRate;
		// hardcoreRate is static and would stay changed for later tests, so finally puts the saved
		// value back.
		try {
			WallManager.hardcoreRate = 1;
			// Column heights of 3, 2, 2, 3, 0 and 0. The character at column 0, row 3 sits on top
			// of the first column.
			Game.SetBody (3, 2, 2, 3, 0, 0);
			CharacterManager.charPosI = 0;
			CharacterManager.charPosJ = 3;
			// Each case sets a score and a pattern rate. At score 3, with no patterns, walls only
			// have to leave room. At 16, with hardcoreRate 1, walls cover part of the body. At 21,
			// with patternRate 1, a pattern is spawned.
			foreach ((int score, float patternRate, string kind) in new[] { (3, 0f, "room"), (16, 0f, "hardcore"), (21, 1f, "pattern") }) {
				// Walls are random, so each case is built 20 times to catch a layout that breaks
				// the rule.
				for (int k = 0; k < 20; k++) {
					SceneManager.score = score;
					walls.patternRate = patternRate;
					// Clean then Init rebuilds the walls under the score and rates just set.
					walls.Clean ();
					walls.Init ();
					Wall wall = walls.walls.First (w => w.isActive);
					Assert.True (HasRoom (wall), kind);
					Assert.Equal (kind == "pattern", CharacterManager.spawnPattern);
					// c runs over 0 to 23 and maps to column c / 4 and row c % 4. For example, c =
					// 9 is column 2, row 1. The wall covers the body if any body cell is solid on
					// the wall.
					bool bodyCovered = Enumerable.Range (0, 24).Any (c => Game.Body (c / 4, c % 4) && wall.cols [c / 4, c % 4].gameObject.activeSelf);
					Assert.Equal (kind == "hardcore", bodyCovered && !CharacterManager.spawnPattern);
				}
			}
		} finally {
			WallManager.hardcoreRate = hardcoreRate;
		}
	}

	[Fact]
	public void ShopUnlocksWithCoinsAndAppliesTheChosenTheme () {
		Game.New ();
		// 60 coins are written before the restart, so the run loads them from PlayerPrefs.
		PlayerPrefs.SetInt ("Coin", 60);
		Game.Restart ();
		Game.StartRun ();
		Game.Do (Game.die);
		Assert.Equal ("Throb", Scene.shopBtnAnim.trigger);
		Game.Do ("sceneManager ShowShopCanvas", "themeManager SelectTheme03");
		Assert.Equal ("Shop", SceneManager.gameState);
		// Unlocking theme 3 took 60 coins down to 10, so it cost 50.
		Assert.Equal (10, SceneManager.coin);
		Assert.Equal (10, PlayerPrefs.GetInt ("Coin"));
		Assert.Equal (1, PlayerPrefs.GetInt ("UnlockTheme3"));
		Assert.False (Managers.themeManager.lockIcons [3].gameObject.activeSelf);

		// isPlaying is cleared first, so the next check only passes if the failed unlock played
		// the sound.
		Managers.soundManager.wrongTap.isPlaying = false;
		Game.Do ("themeManager SelectTheme04");
		Assert.True (Managers.soundManager.wrongTap.isPlaying);
		Assert.Equal (10, SceneManager.coin);
		Assert.True (Managers.themeManager.lockIcons [4].gameObject.activeSelf);

		// Choosing a theme that is already unlocked applies it and closes the shop back to
		// GameOver.
		Game.Do ("themeManager SelectTheme03");
		Assert.Equal ("GameOver", SceneManager.gameState);
		Assert.NotNull (Managers.themeManager.normalWallMat.mainTexture);
		Assert.Same (ThemeManager.cubeTextures [3], Managers.themeManager.normalWallMat.mainTexture);
		Assert.Equal (3, PlayerPrefs.GetInt ("CurrentTheme"));
		Assert.Equal ("Still", Scene.shopBtnAnim.trigger);
	}

	[Fact]
	public void TheFacebookPageUnlocksTheSpecialTheme () {
		Game.New ();
		Game.StartRun ();
		Game.Do (Game.die, "sceneManager ShowShopCanvas");
		Assert.Contains ("OpenURL fb://page/", Game.Do ("sceneManager FollowFacebook"));
		// With no loss of focus, the web page opens after 3.1 seconds and the theme stays locked.
		Assert.Contains ("OpenURL https://social.example/", Game.Do ("wait 3.1"));
		Assert.True (Managers.themeManager.lockIcons [23].gameObject.activeSelf);

		// If the app loses focus, the web page is not opened. Getting focus back then unlocks
		// theme 23 and makes it the current theme.
		Assert.DoesNotContain ("https://", Game.Do ("sceneManager FollowFacebook", "focus false", "wait 3.1"));
		Game.Do ("focus true");
		Assert.False (Managers.themeManager.lockIcons [23].gameObject.activeSelf);
		Assert.Equal (23, ThemeManager.currentTheme);
		Assert.Equal (1, PlayerPrefs.GetInt ("UnlockTheme23"));
	}

	[Fact]
	public void ShareHandsOnTheScoreWithAScreenshot () {
		Game.New ();
		Game.StartRun ();
		Game.Do ("right", "wait 3", "left", Game.die);
		// The share popup needs 0.5 seconds before the screenshot and the share call show in the
		// output.
		string shared = Game.Do ("sceneManager PopupShare", "wait 0.5");
		Assert.Equal ("Share", SceneManager.gameState);
		Assert.Equal ("FIT IN THE HOLE", Managers.socialManager.gameNameText.text);
		Assert.True (Scene.telbetorLogo.activeSelf);
		Assert.False (Scene.newBestText.gameObject.activeSelf);
		string png = Path.Combine (Application.persistentDataPath, "screenshot.png");
		// The share call prints the screenshot path and the message with the score.
		Assert.Contains ("shareImage(" + png + ", OMG! I scored 1 points", shared);
		Assert.Equal (new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes (png).Take (4));

		// A second PopupShare closes the share view and puts back what the first one hid or
		// changed.
		Game.Do ("sceneManager PopupShare");
		Assert.Equal ("GameOver", SceneManager.gameState);
		Assert.Equal ("SHARE", Managers.socialManager.shareText.text);
		Assert.True (Scene.newBestText.gameObject.activeSelf);
		Assert.False (Scene.telbetorLogo.activeSelf);
	}

	[Fact]
	public void ANewBestIsReportedAndShownOnTheBoard () {
		Game.New ();
		Game.StartRun ();
		// Signed out since the start: the best waits for the sign-in that the board asks for.
		PlayGamesPlatform.Instance.SignOut ();
		// Two waits of three seconds each pass two walls, so the run ends with a score of 2.
		Game.Do ("right", "wait 3", "wait 3", "left", Game.die);
		Assert.Equal ("NEW BEST", Scene.newBestText.text);
		// The board asks for sign-in and then prints the score that was kept back.
		Assert.Contains ("Leaderboard YOUR_LEADERBOARD_ID: best 2", Game.Do ("gameCenterManager ShowGameCenter", "wait 0.1"));
		Assert.True (Social.localUser.authenticated);
	}

	[Fact]
	public void RemoveAdsOnlyWhenPaidAndRestoreReports () {
		Game.New ();
		Game.StartRun ();
		Game.Do (Game.die);
		GameObject banner = Managers.adsManager.banner;
		// The store has not marked the item as paid, so the purchase leaves RemoveAds at 0 and
		// keeps the banner.
		Game.Do ("iapManager PurchaseRemoveAds", "wait 1");
		Assert.Equal (0, PlayerPrefs.GetInt ("RemoveAds"));
		Assert.True (banner.activeSelf);

		Game.Do ("iapManager RestorePurchases");
		Assert.Equal ("Purchases restored", Scene.iapRestoreText.text);
		try {
			SoomlaStore.restoreFails = true;
			Game.Do ("iapManager RestorePurchases");
			Assert.Equal ("Restore failed", Scene.iapRestoreText.text);
			// Only after remove_ads is added to paidItems does the purchase take effect. finally
			// clears the flags so later tests get a normal store.
			SoomlaStore.paidItems.Add ("remove_ads");
			Game.Do ("iapManager PurchaseRemoveAds");
		} finally {
			SoomlaStore.restoreFails = false;
			SoomlaStore.paidItems.Clear ();
		}
		Assert.Equal (1, PlayerPrefs.GetInt ("RemoveAds"));
		Assert.False (banner.activeSelf);
		Assert.False (AdsManager.bannerShown);
		// The banner stays hidden on a later game over too.
		Game.Do (Game.replay, Game.die);
		Assert.False (banner.activeSelf);
	}

	[Fact]
	public void BannerOnGameOverAndAnInterstitialAfterFiveRunsAndTheTime () {
		Game.New ();
		SceneManager.sessionSinceLastAds = 0;
		SceneManager.timeSinceLastAds = 0;
		Game.StartRun ();
		Game.Do (Game.die);
		GameObject banner = Managers.adsManager.banner;
		Assert.True (banner.activeSelf);
		Game.Do ("sceneManager ShowShopCanvas");
		Assert.False (banner.activeSelf);
		Game.Do ("sceneManager HideShopCanvas");
		Assert.True (banner.activeSelf);

		// Each replay and die pair is one more run.
		string printed = Game.Do (Game.replay, Game.die, Game.replay, Game.die, Game.replay, Game.die, Game.replay);
		// The timer is set to 0 before the next death, so the run count alone never brings up an
		// interstitial.
		SceneManager.timeSinceLastAds = 0;
		printed += Game.Do (Game.die, Game.replay);
		Assert.DoesNotContain ("Interstitial", printed);
		// With 16.8 seconds on the timer, the next death shows an interstitial and both counters
		// are reset.
		SceneManager.timeSinceLastAds = 16.8f;
		Assert.Contains ("Interstitial ad shown", Game.Do (Game.die));
		Assert.Equal (0, SceneManager.sessionSinceLastAds);
		Assert.True (SceneManager.timeSinceLastAds < 1);
	}

	[Fact]
	public void TheFifthRunOffersCoinsForARewardedAd () {
		Game.New ();
		Game.StartRun ();
		GameObject offer = Managers.adsManager.rewardOfferBtn;
		// Four deaths with no offer. The fifth death is the first to show it.
		for (int run = 1; run < 5; run++) {
			Game.Do (Game.die);
			Assert.False (offer.activeSelf);
			Game.Do (Game.replay);
		}
		Game.Do (Game.die);
		Assert.True (offer.activeSelf);
		int coins = SceneManager.coin;
		Game.Do ("adsManager ShowIncentivizedAd", "wait 1");
		// Watching the rewarded ad adds 10 coins and opens a popup in place of the game over
		// screen.
		Assert.Equal (coins + 10, SceneManager.coin);
		Assert.Equal ("Popup", SceneManager.gameState);
		Assert.True (Scene.popupCanvasAnim.gameObject.activeSelf);
		Assert.False (Scene.gameOverCanvasAnim.gameObject.activeSelf);
		Assert.False (offer.activeSelf);
		Game.Do ("sceneManager HidePopupCanvas");
		Assert.Equal ("GameOver", SceneManager.gameState);
		Assert.True (Scene.gameOverCanvasAnim.gameObject.activeSelf);
	}

	[Fact]
	public void SoundAndMusicTogglesAreSaved () {
		Game.New ();
		SoundManager sound = Managers.soundManager;
		Game.Do ("soundManager ToggleMusic", "soundManager ToggleSound");
		Assert.Equal (0f, sound.music.volume);
		Assert.Equal (0f, sound.click.volume);
		Assert.Same (sound.musicOffSprite, sound.musicGameOver.sprite);
		Assert.Same (sound.soundOffSprite, sound.soundGameOver.sprite);

		// The sound manager is fetched again after the restart, so the checks read the rebuilt
		// instance.
		Game.Restart ();
		sound = Managers.soundManager;
		Assert.Equal (0f, sound.music.volume);
		Assert.Same (sound.musicOffSprite, sound.musicGameOver.sprite);
		Game.Do ("soundManager ToggleMusic");
		Assert.Equal (1f, sound.music.volume);
		Assert.Same (sound.musicOnSprite, sound.musicGameOver.sprite);
	}

	[Fact]
	public void TextsFollowTheSystemLanguage () {
		Game.New ("fr_FR.UTF-8");
		Assert.Equal ("JOUER", GameObject.Find ("playLabel").GetComponent<UnityEngine.UI.Text> ().text);
		Game.StartRun ();
		Game.Do (Game.die);
		Assert.Equal ("RECORD 0", Scene.newBestText.text);
		Game.New ("es_ES.UTF-8");
		Assert.Equal ("JUGAR", GameObject.Find ("playLabel").GetComponent<UnityEngine.UI.Text> ().text);
		// German has no text of its own, so the label stays in English.
		Game.New ("de_DE.UTF-8");
		Assert.Equal ("PLAY", GameObject.Find ("playLabel").GetComponent<UnityEngine.UI.Text> ().text);
	}

	[Fact]
	public void EachRunGetsANewBackgroundAndTheThemeSetsTheCubeColour () {
		Game.New ();
		ThemeManager theme = Managers.themeManager;
		// Theme 0 colours the cube with its first colour.
		Assert.Equal (theme.cubeColors [0], theme.cubeMeshRenderer.material.GetColor ("_MainColor"));
		Game.StartRun ();
		Game.Do ("wait 1.5");
		Color first = Camera.main.backgroundColor;
		Assert.Equal (first, theme.bgImages [0].color);
		Game.Do (Game.die, Game.replay, "wait 1.5");
		// A replay brings a different background colour. The cube colour stays one of the theme's
		// colours.
		Assert.NotEqual (first, Camera.main.backgroundColor);
		Assert.Contains (theme.cubeMeshRenderer.material.GetColor ("_MainColor"), theme.cubeColors);

		// Saving an unlocked theme 3 as current, then restarting, makes the cube white.
		PlayerPrefs.SetInt ("UnlockTheme3", 1);
		PlayerPrefs.SetInt ("CurrentTheme", 3);
		Game.Restart ();
		Assert.Equal (Managers.themeManager.cubeWhiteColor, Managers.themeManager.cubeMeshRenderer.material.GetColor ("_MainColor"));
	}

	[Fact]
	public void TheLinksOpenTheirAddresses () {
		Game.New ();
		Game.StartRun ();
		Game.Do (Game.die);
		// The last link first tries the app page and then the web page after 3.1 seconds, so four
		// addresses are opened in that order.
		string opened = Game.Do ("sceneManager RateUs", "sceneManager MoreGame", "sceneManager FollowFacebookWithoutBonus", "wait 3.1");
		Assert.Equal (new[] { SceneManager.appStoreLink, "https://store.example/artist/example-studio", "fb://page/100000000000001", "https://social.example/example-games" },
			Regex.Matches (opened, "OpenURL (.*)").Select (m => m.Groups [1].Value.Trim ()));
	}

	[Fact]
	public void ThePromotionIsRequestedOncePerAppRunAndItsMessageHidesTheBanner () {
		Game.New ();
		Game.New ();
		// Game.Log is never cleared, so this single match covers every scene built so far in the
		// test process.
		Assert.Single (Regex.Matches (Game.Log.ToString (), "showPromotion"));
		Game.Do ("adsManager ShowBanner", "sceneManager CrossPromoLoaded loaded");
		Assert.False (Managers.adsManager.banner.activeSelf);
	}

	[Fact]
	public void CreateCharSetAddsEachCharacterOnce () {
		Game.New ();
		LocManager loc = Managers.locManager;
		// CreateCharSet adds each character of inputString that charSet does not already have,
		// keeping their order. From "B" with "ABBA é", it adds A, then the space, then é. The
		// second B and A are skipped, which gives "BA é".
		loc.charSet = "B";
		loc.inputString = "ABBA é";
		Game.Do ("locManager CreateCharSet");
		Assert.Equal ("BA é", loc.charSet);
	}
}
