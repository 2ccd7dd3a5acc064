using UnityEngine;
using System.Collections;

public class CharacterManager : MonoBehaviour {

	public static bool alive;
	public static float speed;
	public static int lastRewardSession;
	/// <summary>
	/// The body: 6 columns by 4 rows, gathered from the per-column arrays like Wall's; a cube is
	/// present when active. heights[i] is column i's cube count.
	/// </summary>
	public static Transform[,] cols;
	public static int[] heights;
	public static int charPosI;
	public static int charPosJ;
	public static int currentPattern;
	public static int currentStartPos;
	//Set by the WallManager before each wall is shaped
	public static bool spawnPattern;
	public static int pattern;
	public static int patPosX;

	/// <summary>
	/// Body shapes, placed at currentStartPos: row p holds the column heights of shape p. No
	/// one-column gap is deeper than one cube, or the character could not reach its bottom.
	/// </summary>
	public static int[,] bodyShapes = {
		{1, 1, 1, 1},
		{2, 1, 1, 2},
		{1, 2, 2, 1},
		{2, 3, 2, 1},
		{3, 2, 2, 3}
	};
	/// <summary>
	/// The cell (x relative to currentStartPos, y) that the first walls open for shape p; one tap
	/// to the right from the start on the leftmost column.
	/// </summary>
	public static int[,] simpleCharPos = {
		{1, 1},
		{1, 1},
		{1, 2},
		{1, 3},
		{1, 2}
	};

	public Transform[] col0;
	public Transform[] col1;
	public Transform[] col2;
	public Transform[] col3;
	public Transform[] col4;
	public Transform[] col5;
	public Transform character;
	public Coin[] coins;
	public int widthOfTheWall;
	public int heightOfTheWall;
	public int maxScoreForSimple;
	public float normalSpeed;
	public bool useBulletTime;
	public float bulletTimeSpeed;
	public float bulletTimeScale;
	public float dieDelay;

	void Awake () {
		cols = new Transform[6,4];
		heights = new int[6];
		for(int i=0; i<4; i++)
		{
			cols[0,i] = col0[i];
			cols[1,i] = col1[i];
			cols[2,i] = col2[i];
			cols[3,i] = col3[i];
			cols[4,i] = col4[i];
			cols[5,i] = col5[i];
		}
		//Init adds one before each run, so the first run counts 0 and the reward offer comes on the 5th
		lastRewardSession = -1;
	}

	public void Init () {
		alive = true;
		speed = normalSpeed;
		Time.timeScale = 1;
		lastRewardSession += 1;
		currentPattern = Random.Range(0, bodyShapes.GetLength(0));
		currentStartPos = Random.Range(0, widthOfTheWall - bodyShapes.GetLength(1) + 1);
		for(int i=0; i<widthOfTheWall; i++)
		{
			int shapeColumn = i - currentStartPos;
			heights[i] = (shapeColumn >= 0 && shapeColumn < bodyShapes.GetLength(1)) ? bodyShapes[currentPattern, shapeColumn] : 0;
			for(int j=0; j<heightOfTheWall; j++)
			{
				cols[i,j].gameObject.SetActive(j < heights[i]);
			}
		}
		charPosI = currentStartPos;
		charPosJ = heights[charPosI];
		MoveCharacter();
		FreeCoins();
		Managers.soundManager.PlayStartGameSound();
	}

	public void FreeCoins () {
		for(int i=0; i<coins.Length; i++)
		{
			coins[i].isActive = false;
			coins[i].transform.parent = null;
			coins[i].transform.position = (Vector3.right + Vector3.back) * 86;
		}
	}

	void Update () {
		if(SceneManager.gameState == "Scene" && alive && Input.GetMouseButtonDown(0))
		{
			//The left half of the screen rolls left, the right half rolls right
			Roll(Input.mousePosition.x < Screen.width / 2 ? -1 : 1);
		}
	}

	private bool InWall (int i) {
		return i >= 0 && i < widthOfTheWall;
	}

	/// <summary>
	/// Rolls one step around the body's outline, dir 1 to the right and -1 to the left: climb the
	/// next column when it is higher, else go down beside the column behind, else step or fall
	/// over the edge to the next column.
	/// </summary>
	private void Roll (int dir) {
		int next = charPosI + dir;
		int back = charPosI - dir;
		if(InWall(next) && heights[next] > charPosJ)
		{
			if(charPosJ + 1 >= heights[next])
			{
				charPosI = next;
			}
			charPosJ += 1;
		}
		else if(InWall(back) && charPosJ > heights[charPosI] && heights[back] > charPosJ)
		{
			charPosJ -= 1;
		}
		else if(InWall(next))
		{
			if(heights[next] != charPosJ)
			{
				charPosJ -= 1;
			}
			charPosI = next;
		}
		else
		{
			Managers.soundManager.PlayWrongTapSound();
			return;
		}
		Managers.soundManager.PlayRotSound();
		MoveCharacter();
	}

	private void MoveCharacter () {
		character.position = new Vector3(charPosI, charPosJ, character.position.z);
	}

	public int TotalHeight () {
		int total = 0;
		for(int i=0; i<widthOfTheWall; i++)
		{
			total += heights[i];
		}
		return total;
	}

	//Wall's HaveNearByHole mirrored on the body: a body cube left, right or below, or the ground
	public bool HaveNearByCube (int i, int j, bool groundCount) {
		return j == 0 && groundCount || (i > 0 && cols[i-1,j].gameObject.activeSelf || i < widthOfTheWall - 1 && cols[i+1,j].gameObject.activeSelf || j > 0 && cols[i,j-1].gameObject.activeSelf);
	}

	public void Die () {
		Managers.soundManager.PlayDieSound();
		Managers.themeManager.dieParticle.transform.position = character.position;
		Managers.themeManager.dieParticle.Play();
		StartCoroutine(DieDelay());
	}

	IEnumerator DieDelay () {
		yield return new WaitForSeconds(dieDelay);
		if(useBulletTime)
		{
			Managers.sceneManager.LoadGameOver();
		}
		else
		{
			Managers.sceneManager.LoadGameOverFast();
		}
	}

	public void StartBulletTime () {
		Time.timeScale = bulletTimeScale;
	}

	public void StopBulletTime () {
		Time.timeScale = 1;
	}
}
