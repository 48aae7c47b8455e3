/*
 * Reports a coin taken to its platform when a collider under a Player-tagged root enters.
 */
using UnityEngine;

public class CoinSensor : MonoBehaviour {
	
	public PlatformControl platformControl;
	
	void OnTriggerEnter2D(Collider2D other) {
		if(other.transform.root.gameObject.tag == "Player") {
			platformControl.coinTaken();
		}
	}
	
}
