/*
 * Recycles its platform once it falls below the screen, respawns it on top of the stack, and
 * forwards coin pickups to GameController. When the platform's viewport y reaches -0.1 or lower,
 * Update moves baseGround here, hands the object to the pool and schedules spawnPlatform 0.2
 * seconds later.
 */
using UnityEngine;

public class PlatformControl : MonoBehaviour {
	
	public Transform platform;
	public GameObject coin;
	
	private Transform platformParentTr;
	private Camera cam;
	private GameController gameController;
	
	void Awake(){
		cam = Camera.main;        
        platformParentTr = transform;
		gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
	}
	
	void Update(){
	   if(gameObject.activeInHierarchy){
	      if(cam.WorldToViewportPoint(transform.position).y <= -0.1f){
				gameController.baseGround.position = gameObject.transform.position;
				ObjectPoolManager.Instance.RecycleObject(gameObject);
				Invoke("spawnPlatform", 0.2f);
			}
		}
	}
	
	private void spawnPlatform(){
		// Acts only while the object is inactive in the hierarchy.
		if(!gameObject.activeInHierarchy){
			gameController.spawnPlatform(gameObject);
			gameController.SpawnCoin(coin);
		}
	}
	
	public void coinTaken(){
		gameController.coinTaken(coin);
		// Only a coin that was taken, and so hidden, counts: a dead player's touch leaves it shown.
		if(!coin.activeSelf){
			gameController.setCoinsTaken(1);
		}
	}
	
}
