using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The rules the runs rest on: rolling around the body, and the body shapes that the walls'
/// holes are chosen for.
/// </summary>
public class RuleTests {
	// A run whose walls stand still, so that taps can be tried at leisure.
	static void StillRun () {
		Game.New ();
		Game.StartRun ();
		CharacterManager.speed = 0;
	}

	static (int, int) Roll (int x, int y, string side) {
		CharacterManager.charPosI = x;
		CharacterManager.charPosJ = y;
		Game.Do (side);
		return (CharacterManager.charPosI, CharacterManager.charPosJ);
	}

	[Fact]
	public void RollingClimbsGoesDownStepsFallsAndStopsAtTheEdge () {
		StillRun ();
		Game.SetBody (0, 3, 1, 1, 0, 0);
		foreach ((int x, int y, string side, int toX, int toY) in new[] {
			(0, 0, "right", 0, 1),  // climbs beside a higher column
			(0, 2, "right", 1, 3),  // climbs onto its top
			(2, 2, "right", 2, 1),  // goes down beside the column behind
			(2, 1, "right", 3, 1),  // steps onto a column as high
			(3, 1, "right", 4, 0),  // falls over the edge
			(4, 0, "left", 3, 1),   // the left side mirrors the right
			(5, 0, "right", 5, 0),  // nothing beyond the wall's edge
		}) {
			Managers.soundManager.wrongTap.isPlaying = false;
			Assert.Equal ((toX, toY), Roll (x, y, side));
			Assert.Equal (toX == x && toY == y, Managers.soundManager.wrongTap.isPlaying);
		}
	}

	[Fact]
	public void EveryCellAWallMayOpenCanBeRolledToOnEveryShape () {
		StillRun ();
		int[,] shapes = CharacterManager.bodyShapes;
		int width = shapes.GetLength (1);
		Assert.Contains (Enumerable.Range (0, shapes.GetLength (0)), p => Enumerable.Range (0, width).Sum (i => shapes [p, i]) > 6);
		for (int p = 0; p < shapes.GetLength (0); p++) {
			for (int s = 0; s + width <= 6; s++) {
				Game.SetBody (Enumerable.Range (0, 6).Select (i => i >= s && i < s + width ? shapes [p, i - s] : 0).ToArray ());
				HashSet<(int, int)> reached = new HashSet<(int, int)> { (s, shapes [p, 0]) };
				Queue<(int, int)> next = new Queue<(int, int)> (reached);
				while (next.Count > 0) {
					(int x, int y) = next.Dequeue ();
					foreach (string side in new[] { "left", "right" })
						if (reached.Add (Roll (x, y, side)))
							next.Enqueue ((CharacterManager.charPosI, CharacterManager.charPosJ));
				}
				Assert.Contains ((s + CharacterManager.simpleCharPos [p, 0], CharacterManager.simpleCharPos [p, 1]), reached);
				for (int i = 0; i < 6; i++)
					for (int j = 0; j < 4; j++)
						Assert.Equal (!Game.Body (i, j) && Managers.characterManager.HaveNearByCube (i, j, true), reached.Contains ((i, j)));
			}
		}
	}
}
