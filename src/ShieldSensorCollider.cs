/*
 * Ends shielded pass-through of ground: falling into ground makes the leg solid again so the
 * player lands, and leaving ground while still rising also makes it solid and uses up the shield.
 */
using UnityEngine;

public class ShieldSensorCollider : MonoBehaviour {
	
	public PlayerController playerController;
	
	void OnTriggerEnter2D(Collider2D other) {
		string tag = other.gameObject.tag;
		bool isGround = tag== "Ground"  || tag == "BaseGround";
		if(isGround && playerController.isSheildEnabled && playerController.legCollider.isTrigger  && playerController.bFallState) {
			playerController.setLegTrigger(false);
		}
	}
	
	void OnTriggerExit2D(Collider2D other) {
		string tag = other.gameObject.tag;
		bool isGround = tag== "Ground"  || tag == "BaseGround";
		if(isGround && playerController.isSheildEnabled  && playerController.legCollider.isTrigger && playerController.bJumpState) {
			playerController.setLegTrigger(false);
			playerController.disableShield();		
		}
	}
}
