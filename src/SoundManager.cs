/*
 * Holds the game's audio sources and keeps two on/off flags, one for sound effects and one for
 * music, in PlayerPrefs. Awake reads the flags and applies them to every source's volume and to
 * the two toggle button images, then starts the music. A flag is -1 for on and 1 for off.
 * ToggleSound and ToggleMusic flip the sign, then reapply volume, save and refresh the sprites, in
 * that order. The tap and rotation counters are static, so all instances share them, and Awake
 * resets them.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {

	public static int soundOff;
	public static int musicOff;
	public static float soundVolume;
	public static float musicVolume;

	public static int currentTap;
	public static int currentRot;
	public static int lastRot;

	[Header("Sprites -------------------------------")]
	public Sprite musicOnSprite;
	public Sprite musicOffSprite;
	public Sprite soundOnSprite;
	public Sprite soundOffSprite;
	
	[Header("Buttons -------------------------------")]
	public Image musicGameOver;
	public Image soundGameOver;
	
	[Header("AudioClips ----------------------------")]
	public AudioSource music;
	public AudioSource click;
	public AudioSource die;
	public AudioSource score;
	public AudioSource startGame;
	public AudioSource[] taps;
	public AudioSource wrongTap;
	public AudioSource[] rots;
	public AudioSource bonus;

	void Awake () {

		soundOff = PlayerPrefs.GetInt("SoundOff");
		musicOff = PlayerPrefs.GetInt("MusicOff");

		// GetInt returns 0 for a key that was never saved, so a first run starts with both
		// channels on.
		if(soundOff == 0)
		{
			soundOff = -1; //open
		}
		
		if(musicOff == 0)
		{
			musicOff = -1; //open
		}

		currentTap = 0;
		currentRot = 0;
		lastRot = 0;

		UpdateVolume();
		UpdateSprites();
		PlayMusic();
	}
	
	public void PlayMusic () {
		music.Play();
	}
	
	public void PlayClickSound () {
		click.Play();
	}

	public void PlayScoreSound () {
		score.Play();
	}
	
	public void PlayBonusSound () {
		bonus.Play();
	}

	public void PlayDieSound () {
		die.Play();
	}
	
	public void PlayStartGameSound () {
		startGame.Play();
	}
	
	public void PlayWrongTapSound () {
		wrongTap.Play();
	}

	/// <summary>
	/// Plays the current clip and then advances round-robin; taps needs at least one entry, or the
	/// modulo fails.
	/// </summary>
	public void PlayTapSound () {
		taps[currentTap].Play();
		currentTap = (currentTap + 1) %taps.Length;
	}

	/// <summary>
	/// Unlike PlayTapSound, this advances before playing: with three clips, the first calls play
	/// indexes 1, 2, 0.
	/// </summary>
	public void PlayRotSound () {
		currentRot = (currentRot + 1) %rots.Length;
		rots[currentRot].Play();
	}
	
	//========================================================
	public void UpdateVolume () {
		
		// Maps a flag to a volume: -1 gives (1 + 1) * 0.5 = 1.0, and 1 gives 0, which is silence.
		soundVolume = (1 - soundOff) * 0.5f;
		musicVolume = (1 - musicOff) * 0.5f;

		music.volume = musicVolume;
		click.volume = soundVolume;
		startGame.volume = soundVolume;
		die.volume = soundVolume;
		score.volume = soundVolume;
		wrongTap.volume = soundVolume;
		bonus.volume = soundVolume;
		for(int i=0; i< taps.Length; i++)
		{
			taps[i].volume = soundVolume;
		}
		for(int i=0; i< rots.Length; i++)
		{
			rots[i].volume = soundVolume;
		}
	}
	
	//========================================================
	public void ToggleSound () {
		soundOff *= -1;
		UpdateVolume();
		Save();
		UpdateSprites();
	}
	
	public void ToggleMusic () {
		musicOff *= -1;
		UpdateVolume();
		Save();
		UpdateSprites();
	}

	//========================================================
	public void Save () {
		PlayerPrefs.SetInt("SoundOff", soundOff);
		PlayerPrefs.SetInt("MusicOff", musicOff);
	}
	
	//========================================================
	public void UpdateSprites () {
		if(soundOff == 1) {
			soundGameOver.sprite = soundOffSprite;
		}
		
		else {
			soundGameOver.sprite = soundOnSprite;
		}
		
		if(musicOff == 1) {
			musicGameOver.sprite = musicOffSprite;
		}
		
		else {
			musicGameOver.sprite = musicOnSprite;
		}
	}
}
