/*
 * Counts a coin when a collider tagged Character enters it during live play, then plays its
 * disappear animation and adds to the shared coin total.
 */
using UnityEngine;

public class Coin : MonoBehaviour {
	
	public Animator anim;
	public Animator idleAnim;
	public bool isActive;

	public void RandomAnim(){
		idleAnim.Play (0, 0, Random.value);
	}

	void OnTriggerEnter(Collider other){
		if (SceneManager.gameState == "Scene") {
			if (CharacterManager.alive) {
				if (isActive) {
					if (other.tag == "Character") {
						Managers.soundManager.PlayTapSound ();
						Managers.sceneManager.AddCoin ();
						anim.SetTrigger ("Disappear");
						// Clearing isActive makes later overlaps do nothing, so each coin counts
						// once.
						isActive = false;
					}
				}
			}
		}
	}
}
