using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Drives the example's scene as a player would; everything printed in the test run is kept.
/// </summary>
static class Game {
	public static StringWriter Log = new StringWriter ();

	[ModuleInitializer]
	internal static void KeepOutput () { Console.SetOut (Log); }

	// A first start: no saved data yet.
	public static void New (string lang = "en_US.UTF-8") {
		Application.persistentDataPath = Path.Combine (Path.GetTempPath (), "game-tests", Guid.NewGuid ().ToString ());
		Restart (lang);
	}

	// The app started again on the same saved data.
	public static void Restart (string lang = "en_US.UTF-8") {
		Environment.SetEnvironmentVariable ("LANG", lang);
		UnityEngine.Random.InitState (1);
		GameScene.Build ();
		PlayerLoop.Wake ();
	}

	// Runs the commands and returns what they printed.
	public static string Do (params string[] commands) {
		int from = Log.GetStringBuilder ().Length;
		foreach (string command in commands)
			GameScene.Command (command);
		return Log.ToString ().Substring (from);
	}

	// From the splash to a run whose first wall is on its way.
	public static void StartRun () { Do ("wait 3", "sceneManager LoadSceneFromMenu", "sceneManager LoadSceneFromMenu", "wait 0.3"); }

	// Long enough for a wall to hit a character that does not move, and for the game over screen.
	public const string die = "wait 5";
	public const string replay = "sceneManager LoadSceneFromGameOver";

	public static Wall OnItsWay () {
		return Managers.wallManager.walls.First (w => w.isActive && w.transform.position.z <= GameScene.charZ);
	}

	public static bool Body (int i, int j) { return CharacterManager.cols [i, j].gameObject.activeSelf; }

	// Stands the body on the given column heights.
	public static void SetBody (params int[] heights) {
		for (int i = 0; i < 6; i++) {
			CharacterManager.heights [i] = heights [i];
			for (int j = 0; j < 4; j++)
				CharacterManager.cols [i, j].gameObject.SetActive (j < heights [i]);
		}
	}
}
