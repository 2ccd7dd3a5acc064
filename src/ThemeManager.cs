/*
 * Applies the visual theme. It assigns textures to the particle, line and pulse materials,
 * restores from PlayerPrefs which shop themes are unlocked, puts the selected theme's texture on
 * the shared wall material, tints the cube, and fades the background between a set of colors. The
 * active state of each lock icon is the in-memory record of a locked theme: purchases turn it off,
 * and SaveThemeStatus writes it back as UnlockTheme keys. Textures and shop sprites are loaded
 * from Resources on first use and cached in static arrays sized by textureCount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ThemeManager : MonoBehaviour {

	public static int currentTheme;
	public static int lastTheme;
	
	public static bool isFirst;

	public static bool justUnlockTheme;

	public static int currentColor;
	public static int lastColor;

	public static Color themeColorNow;
	public static int currentColorList;
	public static List<int> colorList0;
	public static List<int> colorList1;

	public Texture2D particleTexture;
	public Texture2D lineHTexture;
	public Texture2D pulseTexture;
	public Color[] cubeColors;
	public Color[] cubeAmbientColors;
	public Color cubeWhiteColor;
	public Color cubeWhiteAmbientColor;
	public Color cubeNormalAmbientColor;
	public Color[] bgColors;
	public Image[] bgImages;
	public float colorChangingTime;
	public int scoreToChangeBGColor;
	public MeshRenderer[] pulseMeshRenderers;
	public ParticleSystem environmentParticle;
	public ParticleSystem dieParticle;
	public MeshRenderer cubeMeshRenderer;
	public MeshRenderer lineHMeshRenderer;
	public MeshRenderer[] coinMeshRenderers;
	public static Texture2D[] cubeTextures;
	public static Sprite[] shopSprites;
	public int textureCount;
	public Material specialWallMat;
	public Material normalWallMat;

	public int themePrice;
	public Image[] lockIcons;
	public Image[] shopIcons;
	public Sprite shopLockSprite;
	public Sprite shop0Sprite;
	public Animator indicatorAnim;
	public RectTransform indicatorRect;
	public RectTransform[] lockIconRects;


	void Awake () {

		environmentParticle.gameObject.GetComponent<Renderer>().materials[0].mainTexture = particleTexture;
		dieParticle.gameObject.GetComponent<Renderer>().materials[0].mainTexture = particleTexture;
		lineHMeshRenderer.materials[0].mainTexture = lineHTexture;

		for(int i =0;i < pulseMeshRenderers.Length; i++)
		{
			pulseMeshRenderers[i].materials[0].mainTexture = pulseTexture;
		}
		
		// Both caches must exist before LoadThemeStatus runs, because it takes the theme count
		// from cubeTextures.Length and fills shopSprites.
		cubeTextures = new Texture2D[textureCount];
		shopSprites = new Sprite[textureCount];

		for(int i=0; i < textureCount; i++)
		{
			cubeTextures[i] = null;
			shopSprites[i] = null;
		}

		LoadThemeStatus();

		currentColorList = 0;
		colorList0 = new List<int>();
		colorList1 = new List<int>();
		for(int i=0; i<bgColors.Length; i++)
		{
			colorList0.Add(i);
		}

		// -1 matches no theme, so the SetTheme call that follows always applies the saved theme.
		// isFirst, set just below, makes the first SetCubeColor use cubeColors[0].
		lastTheme = -1;
		SetTheme();

		isFirst = true;
		currentColor = 0;
		lastColor = 0;
		themeColorNow = bgColors[currentColor];
		SetBGColor();
		SetCubeColor();

		// The loop runs over the character manager's coin count, so coinMeshRenderers needs at
		// least that many entries; every coin gets the first cube color pair.
		for(int i=0; i<Managers.characterManager.coins.Length; i++)
		{
			coinMeshRenderers[i].material.SetColor("_MainColor", cubeColors[0]);
			coinMeshRenderers[i].material.SetColor("_AmbientColor", cubeAmbientColors[0]);
		}
	}

	public void SetBGColor() {
		for(int i=0; i< bgImages.Length; i++)
		{
			bgImages[i].color = themeColorNow;
		}
	}

	public void ChangeBGColor () {	
		StartCoroutine(ChangeBGColorDelay());	
	}

	/// <summary>
	/// Draws the next color from a two-list bag. It takes a random entry from the active list,
	/// moves it to the other list, and switches lists when the active one empties, so each color is
	/// shown once per pass. Example: with 0, 1, 2 in colorList0, the draws 2, 0, 1 empty that list,
	/// and the next pass draws from colorList1.
	/// </summary>
	IEnumerator ChangeBGColorDelay () {
		lastColor = currentColor;

		int index;

		if(currentColorList == 0)
		{
			index = Random.Range(0, 100) % colorList0.Count;
			currentColor = colorList0[index];
			colorList1.Add(currentColor);
			colorList0.RemoveAt(index);
			if(colorList0.Count == 0)
			{
				currentColorList = 1;
			}
		}
		else
		{
			index = Random.Range(0, 100) % colorList1.Count;
			currentColor = colorList1[index];
			colorList0.Add(currentColor);
			colorList1.RemoveAt(index);
			if(colorList1.Count == 0)
			{
				currentColorList = 0;
			}
		}
		float t = 0;

		// t grows by frame time divided by colorChangingTime, so the fade lasts about
		// colorChangingTime seconds. Only the camera changes on each frame; bgImages get the final
		// color from SetBGColor after the loop.
		while(t <= 1.0f) {

			themeColorNow =  Color.Lerp(bgColors[lastColor], bgColors[currentColor], t);

			Camera.main.backgroundColor = themeColorNow;

			yield return null;  

			t += Time.deltaTime / colorChangingTime;
		}

		SetBGColor();
	}

	//================================SHOP STUFF==============================================
	public bool ThemeUnlockable() {
		//Check if there're some theme remaining.
		bool hasUnpurchasedTheme = false;
		for(int i=1; i<cubeTextures.Length; i++)
		{
			// An unset key reads 0, meaning locked; index 0 is skipped, as it is never saved and
			// LoadThemeStatus always shows it unlocked.
			if(PlayerPrefs.GetInt("UnlockTheme"+i.ToString()) == 0)
			{
				hasUnpurchasedTheme = true;
			}
		}
		if(hasUnpurchasedTheme && SceneManager.coin >= themePrice)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Theme 0 is always shown as unlocked; every other theme follows its UnlockTheme key, and the
	/// shop sprite of an unlocked theme is loaded once. The saved theme is then passed in
	/// negative-index form, so if it is unlocked it is selected with no click sound and no shop
	/// hiding.
	/// </summary>
	public void LoadThemeStatus () {
		currentTheme = PlayerPrefs.GetInt("CurrentTheme");
		justUnlockTheme = true;
		lockIcons[0].gameObject.SetActive(false);
		shopIcons[0].sprite = shop0Sprite;
		for(int i = 1; i < cubeTextures.Length; i++)
		{
			if(PlayerPrefs.GetInt("UnlockTheme"+i.ToString()) == 0)
			{
				lockIcons[i].gameObject.SetActive(true);
				shopIcons[i].sprite = shopLockSprite;
			}
			else
			{
				lockIcons[i].gameObject.SetActive(false);
				if(shopSprites[i] == null)
				{
					shopSprites[i] = LoadSprite("Sprites/"+i.ToString());
				}
				shopIcons[i].sprite = shopSprites[i];
			}
		}
		SelectTheme(currentTheme - 100);
	}
	
	
	private Texture2D LoadTexture(string fileName)
	{   
		Texture2D texture = Resources.Load(fileName, typeof(Texture2D)) as Texture2D;
		Resources.UnloadUnusedAssets();
		return texture;
	}

	private Sprite LoadSprite(string fileName)
	{   
		Texture2D texture = LoadTexture(fileName);
		// Cuts a fixed 256 by 256 region from the texture's lower-left corner with a centered
		// pivot, so the source texture must be at least that large.
		Sprite sprite = Sprite.Create (texture, new Rect (0, 0, 256, 256), new Vector2(0.5f,0.5f));
		Resources.UnloadUnusedAssets();
		return sprite;
	}

	/// <summary>
	/// Writes 0 for each theme whose lock icon is active and 1 otherwise; theme 0 has no key.
	/// </summary>
	public void SaveThemeStatus () {
		for(int i = 1; i < cubeTextures.Length; i++)
		{
			if(lockIcons[i].gameObject.activeSelf)
			{
				PlayerPrefs.SetInt("UnlockTheme"+i.ToString(),0);
			}
			else 
			{
				PlayerPrefs.SetInt("UnlockTheme"+i.ToString(),1);
			}
		}
	}

	public void SetTheme () {	
		// Does work only when the theme has changed; callers force a refresh by setting lastTheme
		// to -1.
		if(currentTheme != lastTheme) {
			PlayerPrefs.SetInt("CurrentTheme", currentTheme);

			// Theme 0 never loads a texture, so its slot stays null and the wall material's main
			// texture is set to null, paired with the white ambient color.
			if(cubeTextures[currentTheme] == null && currentTheme != 0)
			{
				cubeTextures[currentTheme] = LoadTexture("Textures/cubeTexture"+currentTheme.ToString());
			}
			normalWallMat.mainTexture = cubeTextures[currentTheme];

			if(currentTheme == 0)
			{
				normalWallMat.SetColor("_AmbientColor", cubeWhiteAmbientColor);
			}
			else
			{
				normalWallMat.SetColor("_AmbientColor", cubeNormalAmbientColor);
			}
		}
	}
	
	public void SetCubeColor () {
		
		// Themes 0, 8, 9 and the last theme get a random matched pair from cubeColors and
		// cubeAmbientColors; all other themes use white.
		if(currentTheme == 0 || currentTheme == 8 || currentTheme == 9 || currentTheme == cubeTextures.Length-1) {
			int index;

			if(isFirst) {
				index = 0;
			}
			else {
				index = Random.Range(0, cubeColors.Length -1);
			}
			cubeMeshRenderer.materials[0].SetColor("_MainColor", cubeColors[index]);
			cubeMeshRenderer.materials[0].SetColor("_AmbientColor", cubeAmbientColors[index]);
		}
		else {
			cubeMeshRenderer.materials[0].SetColor("_MainColor", cubeWhiteColor);
			cubeMeshRenderer.materials[0].SetColor("_AmbientColor", cubeWhiteAmbientColor);
		}
		isFirst = false;
	}

	private void UnlockNewTheme (int index) {
		//Unlock new texture. Turn off the icon.
		//Can't unlock the special theme.
		if(index != (cubeTextures.Length-1) && SceneManager.coin >= themePrice)
		{
			justUnlockTheme = true;
			SceneManager.coin -= themePrice;
			Managers.sceneManager.sceneCoinText.text = SceneManager.coin.ToString();
			Managers.sceneManager.gameOverCoinText.text = SceneManager.coin.ToString();
			PlayerPrefs.SetInt("Coin", SceneManager.coin);
			currentTheme = index;
			lockIcons[index].gameObject.SetActive(false);
			if(shopSprites[index] == null)
			{
				shopSprites[index] = LoadSprite("Sprites/"+index.ToString());
			}
			shopIcons[index].sprite = shopSprites[index];
			SaveThemeStatus();
			// The lock icon is already hidden here, so SelectTheme takes its select path.
			// justUnlockTheme keeps the shop canvas open, and SelectTheme clears the flag at its
			// end.
			SelectTheme(index);
			Managers.soundManager.PlayClickSound();
		}
		else
		{
			Managers.soundManager.PlayWrongTapSound();
		}
	}

	public void UnlockSpecialTheme () {
		//Unlock new special texture. Turn off the icon.
		currentTheme = cubeTextures.Length-1;
		lockIcons[currentTheme].gameObject.SetActive(false);
		SaveThemeStatus();
		// The lock icon is hidden first, so this call selects the theme rather than trying to buy
		// it.
		SelectTheme(currentTheme);
		//for reset a new special theme;
		lastTheme = -1;
		SetTheme();
	}

	private void SelectTheme (int index) {
		// A negative index is a theme index minus 100, the form that LoadThemeStatus uses. For
		// example, for saved theme 3, index -97 checks lockIcons[3] and sets currentTheme to 3
		// with no click and no shop hiding. An unlocked theme is selected; a locked one is passed
		// to UnlockNewTheme as a purchase.
		if((index >= 0 && !lockIcons[index].gameObject.activeSelf) || (index < 0 && !lockIcons[index +100].gameObject.activeSelf)) {
			//Select a normal Theme
			if(index >= 0)
			{

				indicatorRect.anchoredPosition = lockIconRects[index].anchoredPosition;
				indicatorAnim.SetTrigger("Select");
				currentTheme = index;
				Managers.soundManager.PlayClickSound();
				if(!justUnlockTheme)
				{
					Managers.sceneManager.HideShopCanvas();
				}
			}
			else//Select the special theme
			{
				indicatorRect.anchoredPosition = lockIconRects[index+100].anchoredPosition;
				indicatorAnim.SetTrigger("Select");
				currentTheme = index + 100;
			}
		}
		else {
			//Unlock the theme and let player try the new theme right away
			if(index >= 0)
			{
				UnlockNewTheme(index);
			}
			else
			{
				UnlockNewTheme(index+100);
			}
		}
		justUnlockTheme = false;
	}
	//This function is called from Shop Icons
	public void SelectTheme00 () {
		SelectTheme(0);
	}
	public void SelectTheme01 () {
		SelectTheme(1);
	}
	public void SelectTheme02 () {
		SelectTheme(2);
	}
	public void SelectTheme03 () {
		SelectTheme(3);
	}
	public void SelectTheme04 () {
		SelectTheme(4);
	}
	public void SelectTheme05 () {
		SelectTheme(5);
	}
	public void SelectTheme06 () {
		SelectTheme(6);
	}
	public void SelectTheme07 () {
		SelectTheme(7);
	}
	public void SelectTheme08 () {
		SelectTheme(8);
	}
	public void SelectTheme09 () {
		SelectTheme(9);
	}
	public void SelectTheme10 () {
		SelectTheme(10);
	}
	public void SelectTheme11 () {
		SelectTheme(11);
	}
	public void SelectTheme12 () {
		SelectTheme(12);
	}
	public void SelectTheme13 () {
		SelectTheme(13);
	}
	public void SelectTheme14 () {
		SelectTheme(14);
	}
	public void SelectTheme15 () {
		SelectTheme(15);
	}
	public void SelectTheme16 () {
		SelectTheme(16);
	}
	public void SelectTheme17 () {
		SelectTheme(17);
	}
	public void SelectTheme18 () {
		SelectTheme(18);
	}
	public void SelectTheme19 () {
		SelectTheme(19);
	}
	public void SelectTheme20 () {
		SelectTheme(20);
	}
	public void SelectTheme21 () {
		SelectTheme(21);
	}
	public void SelectTheme22 () {
		SelectTheme(22);
	}
	public void SelectTheme23 () {
		// The highest wrapper passes 23, so once it is wired, lockIcons and lockIconRects need at
		// least 24 entries.
		SelectTheme(23);
	}
}
