using UnityEngine;

public class Wall : MonoBehaviour {

	public static bool isPatterned;
	/// <summary>
	/// Holds 6 columns by 4 rows, gathered from the per-column arrays; each colN array needs at
	/// least 4 entries.
	/// </summary>
	public Transform[,] cols;
	public Transform[] col0;
	public Transform[] col1;
	public Transform[] col2;
	public Transform[] col3;
	public Transform[] col4;
	public Transform[] col5;
	public CubeWall[] topCubes;
	public Animator anim;
	//ONLY for determining whether the wall is allowed to clear the line or not
	public bool isActive;

	// Use this for initialization
	void Awake () {
		cols = new Transform[6,4];
		for(int i=0; i<4; i++)
		{
			cols[0,i] = col0[i];
			cols[1,i] = col1[i];
			cols[2,i] = col2[i];
			cols[3,i] = col3[i];
			cols[4,i] = col4[i];
			cols[5,i] = col5[i];
		}
	}

	// Update is called once per frame
	void Update () {
		//First-condition is for game playing state
		if(SceneManager.gameState == "Scene" && isActive)
		{
			//Just make the wall moving
			transform.position += CharacterManager.speed*Vector3.forward*Time.deltaTime;

			//z = 16.7f is in the camera
			if(transform.position.z > 16.8f)
			{
				Deactive();
			}
		}
	}

	public void Deactive () {
		isActive = false;
		anim.SetTrigger("Disappear");
		// Parks the wall at (86, 0, -86), away from the play area, until it is reused.
		transform.position = (Vector3.right + Vector3.back) * 86;
	}

	/// <summary>
	/// Estimates the rotations needed for the character to reach (endX, endY) from (startX,
	/// startY). Each column crossed costs the height step between neighbours, with a minimum of 1.
	/// </summary>
	public int CalculateSteps(int startX, int endX, int startY, int endY) {
		int minSteps = 0;
		int heightStep;
		int direction;
		int i;
		int height;
		if(startX < endX)
		{
			direction = 1;
		}
		else {
			direction = -1;
		}
		i = startX;
		// Compares absolute values; because the indices are non-negative, the loop ends when i
		// reaches endX. It never runs when startX equals endX.
		while(Mathf.Abs(i) != Mathf.Abs(endX))
		{
			heightStep = CharacterManager.heights[i+direction] - CharacterManager.heights[i];
			minSteps += Mathf.Max(1, Mathf.Abs(heightStep));
			i += direction;
		}
		height = startY - CharacterManager.heights[startX];
		// The start and end adjustments add or subtract the height above the column top, depending
		// on whether the neighbouring cube is on the side of travel. The result can be zero or
		// negative.
		if((startX < endX  && startX > 0 && CharacterManager.cols[startX-1, startY].gameObject.activeSelf) || (startX > endX && startX < Managers.characterManager.widthOfTheWall-1 && CharacterManager.cols[startX+1, startY].gameObject.activeSelf))
		{
			minSteps += height;
		}
		else
		{
			minSteps -= height;
		}
		height = endY - CharacterManager.heights[endX];
		// No bounds guard here, unlike the start check; it relies on endX being a neighbour
		// reached from startX's side.
		if((startX < endX && CharacterManager.cols[endX-1, endY].gameObject.activeSelf) || (startX > endX && CharacterManager.cols[endX+1, endY].gameObject.activeSelf))
		{
			minSteps -= height;
		}
		else
		{
			minSteps += height;
		}
		return minSteps;
	}
	//============================================FIT==================================================
	private void DoHardcore () {
		for(int i=0; i<Managers.characterManager.widthOfTheWall; i++)
		{
			for(int j=0; j<Managers.characterManager.heightOfTheWall; j++)
			{
				// Hardcore mode starts from a full wall and opens only the cell chosen in
				// SetRoomHardcore, plus an optional random hole.
				cols[i,j].gameObject.SetActive(true);
			}
		}
		SetRoomHardcore();
		if(SceneManager.score > Managers.wallManager.scoreToMoreHardcore && Random.value < Managers.wallManager.randomHoleRate2)
		{
			MakeARandomHole(false);
		}
	}

	public void FitTheShape () {
		if(CharacterManager.spawnPattern)
		{
			//Make pattern for hard levels.
			MakePattern(CharacterManager.pattern, CharacterManager.patPosX, 0);
		}
		else
		{
			isPatterned = false;
			//Higher then the scoreToHardcore and Character's height is higher then wall's height for safe
			if(SceneManager.score > Managers.wallManager.scoreToHardcore && Random.value < WallManager.hardcoreRate && Managers.characterManager.TotalHeight() > 6) {
				DoHardcore();
			}
			else if(!isPatterned) { //Easy-Normal levels
				//Make edge for normal levels
				FitShapeNormally();
			}
		}
	}

	private void FitShapeNormally () {
		for(int i=0; i<Managers.characterManager.widthOfTheWall; i++)
		{
			for(int j=0; j<Managers.characterManager.heightOfTheWall; j++)
			{
				//Set Colider
				//If this wall block has the cubes of Shape  block.
				cols[i,j].gameObject.SetActive(!CharacterManager.cols[i,j].gameObject.activeSelf);
			}
		}
		//Make a big hole for helplessly level at startgame
		if(SceneManager.score < Managers.characterManager.maxScoreForSimple)
		{
			// At low scores, one fixed extra cell per simple pattern is opened, offset by
			// currentStartPos.
			cols[CharacterManager.currentStartPos + CharacterManager.simpleCharPos[CharacterManager.currentPattern,0], CharacterManager.simpleCharPos[CharacterManager.currentPattern,1]].gameObject.SetActive(false);
		}
		else
		{
			SetRoomForCharacter();
		}
		
		// The five thresholds are independent rolls, so a wall can gain up to five extra holes.
		if(SceneManager.score > Managers.wallManager.scoreToRandom1 && Random.value < Managers.wallManager.randomHoleRate1)
		{
			MakeARandomHole(false);
		}
		
		if(SceneManager.score > Managers.wallManager.scoreToRandom2 && Random.value < Managers.wallManager.randomHoleRate2)
		{
			MakeARandomHole(false);
		}
		
		if(SceneManager.score > Managers.wallManager.scoreToRandom3 && Random.value < Managers.wallManager.randomHoleRate3)
		{
			MakeARandomHole(false);
		}
		
		if(SceneManager.score > Managers.wallManager.scoreToRandom4 && Random.value < Managers.wallManager.randomHoleRate4)
		{
			MakeARandomHole(false);
		}
		
		if(SceneManager.score > Managers.wallManager.scoreToRandom5 && Random.value < Managers.wallManager.randomHoleRate5)
		{
			MakeARandomHole(false);
		}
	}


	//pat is the patten's ID, startX, startY is the position of [0,0] cube
	private void MakePattern (int pat, int startX, int startY) {

		//Open all cubes first
		for(int i=0; i < Managers.characterManager.widthOfTheWall; i ++)
		{
			for(int j=0; j < Managers.characterManager.heightOfTheWall; j ++)
			{
				cols[i,j].gameObject.SetActive(true);
			}
		}

		for(int i=0; i < WallManager.patternCubeCounts[pat]; i++) {
			// holePatterns stores x,y pairs flattened per pattern; patternCubeCounts[pat] says how
			// many pairs to read.
			cols[WallManager.holePatterns[pat,i*2] + startX, WallManager.holePatterns[pat,i*2 + 1] + startY].gameObject.SetActive(false);
		}
	}

	//MakeHole isSolution means that we need to find the road for the Character when we make hole at the final time. The hole at final time need to be closer to the Character. When we limit the distance of the Character and the hole, we need to fit the isSolution = true
	private void MakeARandomHole (bool isSolution) {
		WallManager.onlyFitX.Clear();
		WallManager.onlyFitY.Clear();
		for(int i=0; i < Managers.characterManager.widthOfTheWall; i++)
		{
			for(int j=0; j < Managers.characterManager.heightOfTheWall; j++)
			{
				//If the position has cube block,and the block belong to the Characters's cubes
				if(cols[i,j].gameObject.activeSelf && (i != CharacterManager.charPosI || j != CharacterManager.charPosJ))
				{
					// Unless it is the final hole, cells next to the character's cubes are
					// skipped, so the extra hole cannot hand the player an unintended fit.
					if(isSolution || !Managers.characterManager.HaveNearByCube(i,j,true))
					{
						if(HaveNearByHole(i,j,false))
						{
							WallManager.onlyFitX.Add(i);
							WallManager.onlyFitY.Add(j);
						}
					}
				}
			}   
		}
		// Does nothing when no cell qualifies.
		if(WallManager.onlyFitX.Count > 0)
		{
			int index = Random.Range(0,100) % WallManager.onlyFitX.Count;
			cols[WallManager.onlyFitX[index], WallManager.onlyFitY[index]].gameObject.SetActive(false);
		}
	}

	
	
	private int FindLeftRoom (int index) {
		if(index > 0 && CharacterManager.heights[index] > 0)
		{
			for(int i=0; i < CharacterManager.heights[index]; i++)
			{
				if(!CharacterManager.cols[index-1, i].gameObject.activeSelf)
				{
					// Returns the lowest empty cell in the neighbouring column below this column's
					// top, skipping the character's position; -1 means none.
					if(!(index-1 == CharacterManager.charPosI && i == CharacterManager.charPosJ))
					{
						return i;
					}
				}
			}
		}
		return -1;
	}
	
	private int FindRightRoom (int index) {
		if(index < Managers.characterManager.widthOfTheWall-1 && CharacterManager.heights[index] > 0)
		{
			for(int i=0; i < CharacterManager.heights[index]; i++)
			{           
				if(!CharacterManager.cols[index+1, i].gameObject.activeSelf)
				{
					if(!(index+1 == CharacterManager.charPosI && i == CharacterManager.charPosJ))
					{
						return i;
					}
				}
			}
		}
		return -1;
	}
	
	private bool CanPupOnTop (int index) {
		if(index != CharacterManager.charPosI || CharacterManager.heights[index] != CharacterManager.charPosJ)
		{
			return true;
		}
		return false;
	}
	//---------------------------------------------------------------------
	//For normal levels
	private void SetRoomForCharacter () {
		int index = 0;
		int steps = 0;
		WallManager.maxMinStepX = new System.Collections.Generic.List<int>();
		WallManager.onlyMaxStepX = new System.Collections.Generic.List<int>();
		WallManager.onlyFitX = new System.Collections.Generic.List<int>();
		
		WallManager.maxMinStepY = new System.Collections.Generic.List<int>();
		WallManager.onlyMaxStepY = new System.Collections.Generic.List<int>();
		WallManager.onlyFitY = new System.Collections.Generic.List<int>();

		for(int i=0; i < Managers.characterManager.widthOfTheWall; i++)
		{
			for(int j=0; j < Managers.characterManager.heightOfTheWall; j++)
			{
				if(cols[i,j].gameObject.activeSelf && HaveNearByHole(i,j,true))
				{
					//For avoiding
					if(i != CharacterManager.charPosI || j != CharacterManager.charPosJ)
					{
						WallManager.onlyFitX.Add(i);
						WallManager.onlyFitY.Add(j);

						//Calculate the min turns that character need for reaching to the cube
						steps = CalculateSteps(CharacterManager.charPosI, i,
						                       CharacterManager.charPosJ, j);

						// Candidates are split into three tiers: steps within [minStep, maxStep],
						// steps up to maxStep only, and any reachable cell. The first non-empty
						// tier is used.
						if(steps <= WallManager.maxStep)
						{
							WallManager.onlyMaxStepX.Add(i);
							WallManager.onlyMaxStepY.Add(j);

							if(steps >= WallManager.minStep)
							{
								WallManager.maxMinStepX.Add(i);
								WallManager.maxMinStepY.Add(j);
							}
						}
					}
				}
			}
		}
		
		if(WallManager.maxMinStepX.Count > 0)
		{
			index = Random.Range(0,100) % WallManager.maxMinStepX.Count;
			cols[WallManager.maxMinStepX[index], WallManager.maxMinStepY[index]].gameObject.SetActive(false);
		}
		else if(WallManager.onlyMaxStepX.Count > 0)
		{
			index = Random.Range(0,100) % WallManager.onlyMaxStepX.Count;
			cols[WallManager.onlyMaxStepX[index], WallManager.onlyMaxStepY[index]].gameObject.SetActive(false);
		}
		else
		{
			// If onlyFitX is empty, Count is 0 and this modulo throws.
			index = Random.Range(0,100) % WallManager.onlyFitX.Count;
			cols[WallManager.onlyFitX[index], WallManager.onlyFitY[index]].gameObject.SetActive(false);
		}
	}
	
	//Speed up the levels after the health-score.
	private void SetRoomHardcore () {
		int index = 0;
		int steps = 0;
		WallManager.maxMinStepX = new System.Collections.Generic.List<int>();
		WallManager.onlyMaxStepX = new System.Collections.Generic.List<int>();
		WallManager.onlyFitX = new System.Collections.Generic.List<int>();
		
		WallManager.maxMinStepY = new System.Collections.Generic.List<int>();
		WallManager.onlyMaxStepY = new System.Collections.Generic.List<int>();
		WallManager.onlyFitY = new System.Collections.Generic.List<int>();

		for(int i=0; i < Managers.characterManager.widthOfTheWall; i++)
		{
			for(int j=0; j < Managers.characterManager.heightOfTheWall; j++)
			{
				//If the Character has no cube at this position but has a cube near by, the Character can reach there.
				if(!CharacterManager.cols[i,j].gameObject.activeSelf && Managers.characterManager.HaveNearByCube(i,j,false))
				{
					//For avoiding 
					if(i != CharacterManager.charPosI || j != CharacterManager.charPosJ)
					{
						WallManager.onlyFitX.Add(i);
						WallManager.onlyFitY.Add(j);
						//Calculate the min turns that character need for reaching to the cube
						steps = CalculateSteps(CharacterManager.charPosI, i,
						                       CharacterManager.charPosJ, j);

						if(steps <= WallManager.maxStep)
						{
							WallManager.onlyMaxStepX.Add(i);
							WallManager.onlyMaxStepY.Add(j);

							if(steps >= WallManager.minStep)
							{
								WallManager.maxMinStepX.Add(i);
								WallManager.maxMinStepY.Add(j);
							}
						}

					}

				}
			}
		}

		if(WallManager.maxMinStepX.Count > 0)
		{
			index = Random.Range(0,100) % WallManager.maxMinStepX.Count;
			cols[WallManager.maxMinStepX[index], WallManager.maxMinStepY[index]].gameObject.SetActive(false);
		}
		else if(WallManager.onlyMaxStepX.Count > 0)
		{
			index = Random.Range(0,100) % WallManager.onlyMaxStepX.Count;
			cols[WallManager.onlyMaxStepX[index], WallManager.onlyMaxStepY[index]].gameObject.SetActive(false);
		}
		else
		{
			index = Random.Range(0,100) % WallManager.onlyFitX.Count;
			cols[WallManager.onlyFitX[index], WallManager.onlyFitY[index]].gameObject.SetActive(false);
		}
	}
	//
	private bool HaveNearByHole (int i, int j, bool groundCount) {
		//Check if the wall have one hole near by
		if(j == 0 && groundCount || (i > 0 && !cols[i-1,j].gameObject.activeSelf || i < Managers.characterManager.widthOfTheWall - 1 && !cols[i+1,j].gameObject.activeSelf || j > 0 && !cols[i,j-1].gameObject.activeSelf))
		{
			return true;
		}
		return false;
	}
}
