/*
 * Marks the player dead on solid contact with Ground, and while a shielded player is rising into
 * ground it makes the leg a trigger so the player passes up through the platform.
 */
using UnityEngine;

public class PlayerSensor : MonoBehaviour {

	public PlayerController playerController;
	
	void OnCollisionEnter2D(Collision2D coll) {
		if( (coll.gameObject.tag == "Ground") && (!playerController.dead) ) {
			NinjaAudioControl.control.playHit();
			playerController.dead = true;
			playerController.setState(PlayerState.Dead);
		}
	}

	void OnTriggerEnter2D(Collider2D other) {
	
		string tag = other.gameObject.tag;
		bool isGround = tag== "Ground"  || tag == "BaseGround";
		if(isGround && playerController.isSheildEnabled && !playerController.legCollider.isTrigger && playerController.bJumpState) {
			playerController.setLegTrigger(true);			
		}
	}
}
