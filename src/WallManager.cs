using UnityEngine;
using System.Collections.Generic;

public class WallManager : MonoBehaviour {

	public static float hardcoreRate = .3f;
	//The step range that SetRoomForCharacter prefers for the room it opens
	public static int maxStep = 3;
	public static int minStep = 2;
	/// <summary>
	/// Hole patterns as x,y pairs from the pattern's [0,0]; patternCubeCounts[p] says how many
	/// pairs pattern p has.
	/// </summary>
	public static int[,] holePatterns = {
		{0,0, 0,1, 0,2, 0,3},
		{0,1, 1,1, 2,1, 0,0},
		{0,0, 1,1, 2,2, 3,3},
		{0,2, 1,2, 1,3, 2,2}
	};
	public static int[] patternCubeCounts = {4, 3, 4, 4};
	public static List<int> maxMinStepX = new List<int>();
	public static List<int> maxMinStepY = new List<int>();
	public static List<int> onlyMaxStepX = new List<int>();
	public static List<int> onlyMaxStepY = new List<int>();
	public static List<int> onlyFitX = new List<int>();
	public static List<int> onlyFitY = new List<int>();

	public Wall[] walls;
	public float startZ;
	public int scoreToHardcore;
	public int scoreToMoreHardcore;
	public int scoreToPattern;
	public float patternRate;
	public int scoreToRandom1;
	public int scoreToRandom2;
	public int scoreToRandom3;
	public int scoreToRandom4;
	public int scoreToRandom5;
	public float randomHoleRate1;
	public float randomHoleRate2;
	public float randomHoleRate3;
	public float randomHoleRate4;
	public float randomHoleRate5;

	//The wall on its way to the character
	private Wall launchedWall;

	public void Clean () {
		for(int i=0; i<walls.Length; i++)
		{
			walls[i].Deactive();
		}
		launchedWall = null;
		Managers.characterManager.FreeCoins();
	}

	public void Init () {
		LaunchWall();
	}

	void Update () {
		if(SceneManager.gameState == "Scene" && CharacterManager.alive && launchedWall != null && launchedWall.transform.position.z >= Managers.characterManager.character.position.z)
		{
			if(!launchedWall.cols[CharacterManager.charPosI, CharacterManager.charPosJ].gameObject.activeSelf)
			{
				Managers.sceneManager.AddScore(1);
				LaunchWall();
			}
			else
			{
				launchedWall.topCubes[CharacterManager.charPosI].StartCollide();
			}
		}
	}

	//An empty cell beside the body or on the ground: the character can roll there
	private bool Reachable (int i, int j) {
		return !CharacterManager.cols[i,j].gameObject.activeSelf && Managers.characterManager.HaveNearByCube(i,j,true);
	}

	//The pattern fits the wall at x and opens a reachable cell other than the character's own
	private bool PatternOpensRoom (int pat, int x) {
		bool room = false;
		for(int k=0; k<patternCubeCounts[pat]; k++)
		{
			int i = holePatterns[pat,k*2] + x;
			int j = holePatterns[pat,k*2 + 1];
			if(i >= Managers.characterManager.widthOfTheWall)
			{
				return false;
			}
			if((i != CharacterManager.charPosI || j != CharacterManager.charPosJ) && Reachable(i,j))
			{
				room = true;
			}
		}
		return room;
	}

	private void LaunchWall () {
		for(int i=0; i<walls.Length; i++)
		{
			if(!walls[i].isActive)
			{
				launchedWall = walls[i];
			}
		}
		launchedWall.transform.position = Vector3.forward * startZ;

		CharacterManager.spawnPattern = false;
		if(SceneManager.score > scoreToPattern && Random.value < patternRate)
		{
			// Each fitting (pattern, x) replaces the pick with chance 1/found, so all are equally likely.
			int found = 0;
			for(int pat=0; pat<patternCubeCounts.Length; pat++)
			{
				for(int x=0; x<Managers.characterManager.widthOfTheWall; x++)
				{
					if(PatternOpensRoom(pat, x) && Random.Range(0, ++found) == 0)
					{
						CharacterManager.spawnPattern = true;
						CharacterManager.pattern = pat;
						CharacterManager.patPosX = x;
					}
				}
			}
		}
		launchedWall.isActive = true;
		launchedWall.FitTheShape();
		PlaceCoin();
	}

	//A free coin rides in a hole that the character can reach
	private void PlaceCoin () {
		Coin coin = null;
		for(int i=0; i<Managers.characterManager.coins.Length; i++)
		{
			Coin c = Managers.characterManager.coins[i];
			if(!c.isActive || c.transform.parent == launchedWall.transform)
			{
				coin = c;
			}
		}
		if(coin == null)
		{
			return;
		}
		coin.isActive = false;
		int found = 0;
		for(int i=0; i<Managers.characterManager.widthOfTheWall; i++)
		{
			for(int j=0; j<Managers.characterManager.heightOfTheWall; j++)
			{
				if(!launchedWall.cols[i,j].gameObject.activeSelf && Reachable(i,j) && Random.Range(0, ++found) == 0)
				{
					coin.transform.parent = launchedWall.transform;
					coin.transform.localPosition = new Vector3(i, j, 0);
					coin.isActive = true;
				}
			}
		}
		if(coin.isActive)
		{
			coin.RandomAnim();
		}
	}
}
