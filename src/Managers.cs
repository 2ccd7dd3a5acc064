/*
 * Acts as a service locator. In Awake it finds each manager by its scene object name and stores
 * the component in a static field, so other scripts reach them as Managers.x. Every named object
 * must exist with the matching component, and these fields are only usable after this Awake has
 * run.
 */
using UnityEngine;

public class Managers : MonoBehaviour {
	public static AdsManager adsManager;
	public static GameCenterManager gameCenterManager;
	public static IAPManager iapManager;
	public static SceneManager sceneManager;
	public static SocialManager socialManager;
	public static SoundManager soundManager;
	public static CameraManager cameraManager;
	public static CharacterManager characterManager;
	public static ThemeManager themeManager;
	public static WallManager wallManager;
	public static LocManager locManager;

	void Awake(){
		adsManager = GameObject.Find ("adsManager").GetComponent<AdsManager> ();
		gameCenterManager = GameObject.Find ("gameCenterManager").GetComponent<GameCenterManager> ();
		iapManager = GameObject.Find ("iapManager").GetComponent<IAPManager> ();
		sceneManager = GameObject.Find ("sceneManager").GetComponent<SceneManager> ();
		socialManager = GameObject.Find ("socialManager").GetComponent<SocialManager> ();
		soundManager = GameObject.Find ("soundManager").GetComponent<SoundManager> ();
		// The camera manager is taken from the object named Main Camera, not from one named after
		// the manager.
		cameraManager = GameObject.Find ("Main Camera").GetComponent<CameraManager> ();
		characterManager = GameObject.Find ("characterManager").GetComponent<CharacterManager> ();
		themeManager = GameObject.Find ("themeManager").GetComponent<ThemeManager> ();
		wallManager = GameObject.Find ("wallManager").GetComponent<WallManager> ();
		locManager = GameObject.Find ("locManager").GetComponent<LocManager> ();
	}
}
