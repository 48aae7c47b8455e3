/*
 * Plays the player's sound clips through one AudioSource, reached by other scripts through the
 * static control set in Start. Each play call swaps the clip and restarts the source, so a new
 * sound cuts off the previous one; only the fall clip loops, until another clip replaces it. A
 * call with no source or no clip does nothing.
 */
using UnityEngine;

public class NinjaAudioControl : MonoBehaviour {

	public AudioClip jumpClip;
	public AudioClip hitClip;
	public AudioClip fallClip;
	public AudioClip fallEndClip;
	public AudioClip doubleJumpClip;
	
	public static NinjaAudioControl control;
	
	private AudioSource aSource;
	
	// Use this for initialization
	void Start () {
		control = this;
		aSource = audio; //get audio component
	}
	
	public void playJump() {
		if (aSource != null && jumpClip != null) {
			aSource.loop = false;
			aSource.clip = jumpClip;
			aSource.Play();
		}
	}
	
	public void playHit() {
		if (aSource != null && hitClip != null) {
			aSource.loop = false;
			aSource.clip = hitClip;
			aSource.Play();
		}
	}
	
	public void playFall() {
		if (aSource != null && fallClip != null) {
			aSource.loop = true;
			aSource.clip = fallClip;
			aSource.Play();
		}
	}
	
	public void playFallEnd() {
		if (aSource != null && fallEndClip != null) {
			aSource.loop = false;
			aSource.clip = fallEndClip;
			aSource.Play();
		}
	}
	
	public void playDoubleJump() {
		if (aSource != null && doubleJumpClip != null) {
			aSource.loop = false;
			aSource.clip = doubleJumpClip;
			aSource.Play();
		}
	}
}
