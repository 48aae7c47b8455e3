/*
 * Moves the camera vertically after the player. At start, midCollider is put at the world point of
 * the screen centre and a coroutine eases the camera each frame, by deltaTime times dampTime,
 * toward the target's height plus 3.5. Once following begins, Update locks the camera's y to the
 * target's and keeps midCollider at the screen centre.
 */
using UnityEngine;
using System.Collections;

public class SmoothFollow : MonoBehaviour {
	public Transform target;
	
	private Transform tr;
	private Camera cam;
	private PlayerController playerControllerRef;
	[HideInInspector]public bool camFollow;
	private Vector3 offset = new Vector3(0,3.5f,0);
	public Transform baseGround;
	public Transform midCollider;
	
	/// <summary>
	/// Screen centre in pixels, halved with integer division: 1080 by 1920 gives (540, 960).
	/// </summary>
	private Vector3 screenMid = new Vector3(Screen.width / 2, Screen.height / 2, 0);
	public float dampTime = 5.0f;
 	
	void Start(){
		tr = transform;
		cam = Camera.main;
		playerControllerRef = target.GetComponent<PlayerController>();
		
		midCollider.position = cam.ScreenToWorldPoint(screenMid);
		
		StartCoroutine("positionCamera");
	}
	
	IEnumerator positionCamera() {
		
		Vector3 destinationPos = new Vector3(tr.position.x, target.position.y, tr.position.z) + offset;
		
		while (!Mathf.Approximately(tr.position.y , destinationPos.y)) 
		{	
			destinationPos = new Vector3(tr.position.x, target.position.y, tr.position.z) + offset ;		
			tr.position = Vector3.Lerp(tr.position, destinationPos, Time.deltaTime * dampTime);	
			yield return null;
		}
	}

	void Update () {
		// Following starts once the target reaches midCollider's height, the screen centre.
		camFollow = camFollow || target.position.y >= midCollider.position.y;
		
		if(camFollow){		
			tr.position = new Vector3(tr.position.x, target.position.y, tr.position.z);			
			
			midCollider.position = cam.ScreenToWorldPoint(screenMid);
		}
	}
}
