// The console start: builds the game's scene in code (no scene files), wakes it and plays it by
// commands read from standard input. The tests build their scene with this same code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds and drives one scene held in static state: Build creates the objects, PlayerLoop.Wake
/// runs their Awake and Start, then each Command advances frames and Report prints what changed.
/// </summary>
public static class GameScene {
	/// <summary>
	/// The z at which the character and its body stand; Report treats a wall whose z is at most
	/// this as still on its way to the character.
	/// </summary>
	public const float charZ = 6;
	/// <summary>
	/// The text last printed for each label, so Report prints only changes; Build clears it, so
	/// after a rebuild every label with text is printed once more.
	/// </summary>
	static Dictionary<Text, string> shownTexts = new Dictionary<Text, string> ();

	public static void Main () {
		Build ();
		PlayerLoop.Wake ();
		// The first report comes before any command and shows the woken scene and every label that
		// starts with text.
		Console.Write (Report ());
		string line;
		// Runs until standard input ends; each line, even a failing or empty one, is followed by a
		// report.
		while ((line = Console.ReadLine ()) != null) {
			try {
				Command (line);
			} catch (Exception e) {
				// Methods reached through reflection (SendMessage) throw their exception wrapped
				// in a TargetInvocationException, so the inner one's message is the one worth
				// printing.
				Console.WriteLine ("error: " + (e.InnerException ?? e).Message);
			}
			Console.Write (Report ());
		}
	}

	/// <summary>
	/// Objects are active unless asked otherwise; inactive ones get no Update but are still found
	/// by name and still get Awake and Start from the stub's player loop.
	/// </summary>
	static GameObject Obj (string name, bool active = true) {
		GameObject g = new GameObject (name);
		g.SetActive (active);
		return g;
	}

	static T Add<T> (string name, bool active = true) where T : Component, new() {
		return Obj (name, active).AddComponent<T> ();
	}

	static Text Label (string name, string text = "") {
		Text label = Add<Text> (name);
		label.text = text;
		return label;
	}

	/// <summary>
	/// Unpacks 0xRRGGBB into opaque channels from 0 to 1; shifts bind tighter than &amp;, so
	/// 0xF25F5C gives r 242/255 ≈ .95, g 95/255 ≈ .37, b 92/255 ≈ .36.
	/// </summary>
	static Color Rgb (int hex) {
		return new Color ((hex >> 16 & 255) / 255f, (hex >> 8 & 255) / 255f, (hex & 255) / 255f);
	}

	/// <summary>
	/// Six columns of four cubes, bottom first, at x = column and y = row.
	/// </summary>
	static Transform[][] Grid (string name, Transform parent, Vector3 origin) {
		// Cubes are named name + column + row, so "wallCube53" is column 5, row 3; the position
		// set is a world one, stored relative to the parent, so the cube then moves with its
		// parent.
		return Enumerable.Range (0, 6).Select (i => Enumerable.Range (0, 4).Select (j => {
			GameObject cube = Obj (name + i + j);
			cube.transform.parent = parent;
			cube.transform.position = origin + new Vector3 (i, j, 0);
			return cube.transform;
		}).ToArray ()).ToArray ();
	}

	/// <summary>
	/// Every object Managers.Awake finds, each with its script and the fields the scripts read;
	/// Managers is made first so that its Awake runs first.
	/// </summary>
	public static void Build () {
		// Empties the object list and restores the time scale, so a second Build starts from a
		// fresh scene instead of adding to the old one.
		PlayerLoop.Reset ();
		shownTexts.Clear ();
		Add<Managers> ("managers");

		AdsManager ads = Add<AdsManager> ("adsManager");
		// The banner and reward offer begin hidden; AdsManager only toggles them.
		ads.banner = Obj ("banner", false);
		ads.rewardOfferBtn = Obj ("rewardOffer", false);
		ads.rewardCoins = 10;

		Add<GameCenterManager> ("gameCenterManager");
		IAPManager iap = Add<IAPManager> ("iapManager");
		Text restoreText = Label ("iapRestoreText");
		// The restore label's object carries both the Text, handed to SceneManager below, and this
		// Animator.
		iap.restoreTextAnim = restoreText.gameObject.AddComponent<Animator> ();

		SceneManager scene = Add<SceneManager> ("sceneManager");
		scene.splashCanvasAnim = Add<Animator> ("splashCanvas");
		// Only the splash canvas starts active among the canvases.
		scene.menuCanvasAnim = Add<Animator> ("menuCanvas", false);
		scene.sceneCanvasAnim = Add<Animator> ("sceneCanvas", false);
		scene.gameOverCanvasAnim = Add<Animator> ("gameOverCanvas", false);
		scene.flashCanvasAnim = Add<Animator> ("flashCanvas", false);
		scene.shopCanvasAnim = Add<Animator> ("shopCanvas", false);
		scene.popupCanvasAnim = Add<Animator> ("popupCanvas", false);
		scene.menuItemAnim = Add<Animator> ("menuItem");
		scene.scoreAddAnim = Add<Animator> ("scoreAdd");
		scene.menuInstructionAnim = Add<Animator> ("menuInstruction");
		scene.shareBtnAnim = Add<Animator> ("shareButton");
		scene.shopBtnAnim = Add<Animator> ("shopButton");
		scene.iapRestoreText = restoreText;
		scene.gameOverScoreText = Label ("gameOverScoreText");
		scene.newBestText = Label ("newBestText");
		scene.sceneCoinText = Label ("sceneCoinText");
		scene.gameOverCoinText = Label ("gameOverCoinText");
		scene.scoreTextMesh = Add<TextMesh> ("scoreTextMesh");
		scene.menuObjs = new[] { Obj ("menuObjects", false) };
		scene.sceneObjs = new[] { Obj ("sceneObjects", false) };
		scene.gameOverObjs = new[] { Obj ("gameOverObjects", false) };
		scene.telbetorLogo = Obj ("logo", false);
		// At 60 frames per second and time scale 1, "wait 2.5" runs 150 frames, exactly this long.
		scene.splashTime = 2.5f;

		SocialManager social = Add<SocialManager> ("socialManager");
		social.shareScoreText = Label ("shareScoreText");
		social.gameNameText = Label ("gameNameText");
		social.shareText = Label ("shareText");
		social.youScoredText = Label ("youScoredText");

		SoundManager sound = Add<SoundManager> ("soundManager");
		// Each call adds another AudioSource to the sound manager's own object, so every sound is
		// its own component on that one object.
		Func<AudioSource> audio = () => sound.gameObject.AddComponent<AudioSource> ();
		sound.musicOnSprite = new Sprite ();
		sound.musicOffSprite = new Sprite ();
		sound.soundOnSprite = new Sprite ();
		sound.soundOffSprite = new Sprite ();
		sound.musicGameOver = Add<Image> ("musicButton");
		sound.soundGameOver = Add<Image> ("soundButton");
		sound.music = audio ();
		sound.click = audio ();
		sound.die = audio ();
		sound.score = audio ();
		sound.startGame = audio ();
		sound.taps = new[] { audio (), audio () };
		sound.wrongTap = audio ();
		sound.rots = new[] { audio (), audio () };
		sound.bonus = audio ();

		GameObject camera = Obj ("Main Camera");
		// The tag is what Camera.main searches for.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera> ();
		camera.AddComponent<CameraManager> ();

		CharacterManager characters = Add<CharacterManager> ("characterManager");
		// The character manager sits at the origin, so body cube (i, j) lands at world (i, j,
		// charZ), the same grid the character moves on.
		Transform[][] body = Grid ("bodyCube", characters.transform, new Vector3 (0, 0, charZ));
		characters.col0 = body [0];
		characters.col1 = body [1];
		characters.col2 = body [2];
		characters.col3 = body [3];
		characters.col4 = body [4];
		characters.col5 = body [5];
		GameObject character = Obj ("character");
		character.tag = "Character";
		// Boxes overlap when their centres are closer than half the summed sizes on every axis:
		// with .5 here and .5 on a coin, they touch only when the coin is in the character's cell
		// and within .5 in z.
		character.AddComponent<Collider> ().size = Vector3.one * .5f;
		character.transform.position = new Vector3 (0, 0, charZ);
		characters.character = character.transform;
		// Two coins; each uses one Animator as both its anim and its idleAnim.
		characters.coins = Enumerable.Range (0, 2).Select (k => {
			Coin coin = Add<Coin> ("coin" + k);
			coin.anim = coin.idleAnim = coin.gameObject.AddComponent<Animator> ();
			coin.gameObject.AddComponent<Collider> ().size = Vector3.one * .5f;
			coin.gameObject.AddComponent<MeshRenderer> ();
			return coin;
		}).ToArray ();
		// 6 by 4 must match Grid, CharacterManager.Awake and Report, which use those sizes as
		// fixed numbers.
		characters.widthOfTheWall = 6;
		characters.heightOfTheWall = 4;
		characters.maxScoreForSimple = 3;
		characters.normalSpeed = 6;
		characters.useBulletTime = true;
		characters.bulletTimeSpeed = 1;
		// A frame lasts 1/60 s times the time scale, so at .25 the .3 s dieDelay would take 72
		// frames against 18 at scale 1.
		characters.bulletTimeScale = .25f;
		characters.dieDelay = .3f;

		ThemeManager theme = Add<ThemeManager> ("themeManager");
		// The three textures are one shared object.
		theme.particleTexture = theme.lineHTexture = theme.pulseTexture = new Texture2D (256, 256);
		theme.cubeColors = new[] { Rgb (0xF25F5C), Rgb (0xFFE066), Rgb (0x70C1B3), Rgb (0x247BA0), Rgb (0xB388EB) };
		// Lerping 40% toward black keeps 60% of each channel: the red of 0xF25F5C, about .95,
		// becomes about .57.
		theme.cubeAmbientColors = theme.cubeColors.Select (c => Color.Lerp (c, new Color (0, 0, 0), .4f)).ToArray ();
		theme.cubeWhiteColor = new Color (1, 1, 1);
		theme.cubeWhiteAmbientColor = new Color (.8f, .8f, .8f);
		theme.cubeNormalAmbientColor = new Color (.6f, .6f, .6f);
		theme.bgColors = new[] { Rgb (0x2B2D42), Rgb (0x3D5A80), Rgb (0x5C374C), Rgb (0x2D6A4F), Rgb (0x6D597A), Rgb (0x9D4EDD) };
		theme.bgImages = new[] { Add<Image> ("background") };
		theme.colorChangingTime = 1;
		theme.scoreToChangeBGColor = 10;
		theme.pulseMeshRenderers = new[] { Add<MeshRenderer> ("pulse") };
		theme.environmentParticle = Add<ParticleSystem> ("environmentParticle");
		theme.environmentParticle.gameObject.AddComponent<Renderer> ();
		theme.dieParticle = Add<ParticleSystem> ("dieParticle");
		theme.dieParticle.gameObject.AddComponent<Renderer> ();
		theme.cubeMeshRenderer = Add<MeshRenderer> ("cubes");
		theme.lineHMeshRenderer = Add<MeshRenderer> ("lineH");
		// Taken from the coins built above, so the character manager must be built before the
		// theme.
		theme.coinMeshRenderers = characters.coins.Select (c => c.GetComponent<MeshRenderer> ()).ToArray ();
		theme.textureCount = 24;
		theme.specialWallMat = new Material ();
		theme.normalWallMat = new Material ();
		theme.themePrice = 50;
		// There are 24 lock icons and 24 shop icons, matching textureCount.
		theme.lockIcons = Enumerable.Range (0, 24).Select (i => Add<Image> ("lockIcon" + i)).ToArray ();
		theme.shopIcons = Enumerable.Range (0, 24).Select (i => Add<Image> ("shopIcon" + i)).ToArray ();
		// These RectTransforms sit on the shop icons' objects, four to a row and 160 apart: icon 5
		// is column 1, row 1, at (160, -160).
		theme.lockIconRects = theme.shopIcons.Select ((icon, i) => {
			RectTransform rect = icon.gameObject.AddComponent<RectTransform> ();
			rect.anchoredPosition = new Vector2 (i % 4 * 160, -(i / 4) * 160);
			return rect;
		}).ToArray ();
		theme.shopLockSprite = new Sprite ();
		theme.shop0Sprite = new Sprite ();
		theme.indicatorAnim = Add<Animator> ("indicator");
		theme.indicatorRect = theme.indicatorAnim.gameObject.AddComponent<RectTransform> ();

		WallManager walls = Add<WallManager> ("wallManager");
		// Wall cubes are parented to their wall at the origin, so they keep local positions (i, j,
		// 0) and travel with it.
		walls.walls = Enumerable.Range (0, 2).Select (k => {
			Wall wall = Add<Wall> ("wall" + k);
			wall.anim = wall.gameObject.AddComponent<Animator> ();
			Transform[][] cubes = Grid ("wallCube", wall.transform, new Vector3 ());
			wall.col0 = cubes [0];
			wall.col1 = cubes [1];
			wall.col2 = cubes [2];
			wall.col3 = cubes [3];
			wall.col4 = cubes [4];
			wall.col5 = cubes [5];
			// Column i's top cube, row 3, carries an Animator and the CubeWall, so topCubes[i]
			// lines up with the character's column.
			wall.topCubes = cubes.Select (column => {
				column [3].gameObject.AddComponent<Animator> ();
				return column [3].gameObject.AddComponent<CubeWall> ();
			}).ToArray ();
			return wall;
		}).ToArray ();
		// Walls start 18 units before the character, from z -12 to charZ 6.
		walls.startZ = -12;
		walls.scoreToRandom1 = 5;
		walls.randomHoleRate1 = .3f;
		walls.scoreToRandom2 = 10;
		walls.randomHoleRate2 = .3f;
		walls.scoreToRandom3 = 20;
		walls.randomHoleRate3 = .3f;
		walls.scoreToRandom4 = 30;
		walls.randomHoleRate4 = .3f;
		walls.scoreToRandom5 = 40;
		walls.randomHoleRate5 = .3f;
		walls.scoreToHardcore = 15;
		walls.scoreToMoreHardcore = 25;
		// WallManager compares the score with >, so patterns begin at score 21, not 20.
		walls.scoreToPattern = 20;
		walls.patternRate = .3f;

		LocManager loc = Add<LocManager> ("locManager");
		// The text comes from a resource embedded in this assembly as Localization.txt; if it is
		// missing, the stream is null and the StreamReader constructor throws.
		using (StreamReader reader = new StreamReader (typeof(GameScene).Assembly.GetManifestResourceStream ("Localization.txt")))
			loc.textAssets = new TextAsset (reader.ReadToEnd ());
		loc.langCount = 7;
		// These labels start with English text, so the first report prints each of them.
		loc.staticTexts = new[] {
			Label ("playLabel", "PLAY"), Label ("shopLabel", "SHOP"), Label ("instructionLabel", "TAP LEFT OR RIGHT TO ROLL"),
			Label ("removeAdsLabel", "REMOVE ADS"), Label ("restoreLabel", "RESTORE")
		};
	}

	/// <summary>
	/// left, right: a tap on that half of the screen; wait S: S seconds of frames; focus
	/// true|false; OBJECT METHOD [ARG]: a button press.
	/// </summary>
	public static void Command (string line) {
		// Runs of spaces count as one separator; a blank line does nothing, though Main still
		// reports.
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		switch (words [0]) {
			case "left":
			case "right":
				// On the 720x1280 screen a left tap lands at x 180 and a right one at x 540,
				// either side of CharacterManager's split at 360, both at y 640.
				Input.mousePosition = new Vector3 (Screen.width * (words [0] == "left" ? .25f : .75f), Screen.height / 2, 0);
				// The press lasts exactly one frame, so GetMouseButtonDown is true only during
				// that frame's Update calls.
				Input.mouseDown = true;
				PlayerLoop.Frame ();
				Input.mouseDown = false;
				break;
			case "wait":
				// Rounds seconds to whole 1/60 s frames: "wait 0.3" is 18 frames, "wait 0.01" one,
				// "wait 0" none; the invariant culture keeps "0.5" valid whatever LANG says, and a
				// missing number throws into Main's handler.
				for (int i = (int)Math.Round (float.Parse (words [1], CultureInfo.InvariantCulture) / PlayerLoop.frameTime); i > 0; i--)
					PlayerLoop.Frame ();
				break;
			case "focus":
				// The word is passed as a string and converted to bool for a bool parameter; every
				// object gets it, active or not.
				PlayerLoop.Broadcast ("OnApplicationFocus", words [1]);
				break;
			default:
				// Finds the first object made with that name, active or not; "sceneManager
				// AddCoin", for example, calls AddCoin on each of its scripts, with an optional
				// third word converted to the parameter's type.
				GameObject target = GameObject.Find (words [0]);
				if (target == null || words.Length < 2)
					throw new ArgumentException ("unknown command: " + line);
				target.SendMessage (words [1], words.Length > 2 ? words [2] : null);
				break;
		}
	}

	/// <summary>
	/// The state line, each UI text that changed, and while a wall is on its way its grid, top row
	/// first: C character, B body, o coin, . hole, # wall cube.
	/// </summary>
	public static string Report () {
		StringBuilder report = new StringBuilder ();
		report.AppendLine ("state=" + SceneManager.gameState + " score=" + SceneManager.score + " coin=" + SceneManager.coin + " best=" + SceneManager.hiScore);
		// Goes through labels in object creation order; each is recorded after the check, so a
		// label prints again only when its text changes once more.
		foreach (Text text in GameObject.all.SelectMany (g => g.components.OfType<Text> ())) {
			// An unseen label defaults to "", so labels that are still empty stay out of the
			// report.
			if (text.text != shownTexts.GetValueOrDefault (text, "")) {
				report.AppendLine (text.gameObject.name + ": " + text.text);
			}
			shownTexts [text] = text.text;
		}
		// Takes the first wall in array order that is active and has not yet passed the character;
		// with none, no grid is printed.
		Wall wall = Managers.wallManager.walls.FirstOrDefault (w => w.isActive && w.transform.position.z <= charZ);
		for (int j = 3; wall != null && j >= 0; j--) {
			for (int i = 0; i < 6; i++) {
				// A coin counts when it rides this wall at local cell (i, j); the exact float
				// compare holds because PlaceCoin sets whole-number positions.
				bool coin = Managers.characterManager.coins.Any (c => c.isActive && c.transform.parent == wall.transform && c.transform.localPosition.x == i && c.transform.localPosition.y == j);
				// Earlier cases win: the character's cell shows C even over a wall cube, and a
				// body cube hides a coin or wall cube in its cell.
				report.Append (i == CharacterManager.charPosI && j == CharacterManager.charPosJ ? 'C' : CharacterManager.cols [i, j].gameObject.activeSelf ? 'B'
					: coin ? 'o' : wall.cols [i, j].gameObject.activeSelf ? '#' : '.');
			}
			report.AppendLine ();
		}
		return report.ToString ();
	}
}
