/*
 * Ends the run when the character hits the wall: the wall blinks, the character is marked dead,
 * and its speed becomes bulletTimeSpeed whether or not bullet time is used.
 */
using UnityEngine;

public class CubeWall : MonoBehaviour {
	public Animator anim;

	void Awake(){
		anim = GetComponent<Animator> ();
	}

	public void StartCollide(){
		anim.SetTrigger ("Blink");
		CharacterManager.alive = false;
		Managers.characterManager.Die ();

		if (Managers.characterManager.useBulletTime) {
			Managers.characterManager.StartBulletTime ();
		}
		CharacterManager.speed = Managers.characterManager.bulletTimeSpeed;
	}
}
