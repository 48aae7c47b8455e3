using UnityEngine;

public enum ESlide {
	SLIDE_AUTO
};

/// <summary>
/// The tutorial popup. In SLIDE_AUTO it shows its slides one after another, slideTime apart, and
/// after the last one ends the tutorial.
/// </summary>
public class Instructions : MonoBehaviour {
	
	public GameObject[] slides;
	public float slideTime = 1.0f;
	
	private ESlide state;
	private int currSlide;
	
	public void setState(ESlide _state){
		state = _state;
		
		if(state == ESlide.SLIDE_AUTO){
			currSlide = 0;
			slides[currSlide].SetActive(true);
			Invoke("nextSlide", slideTime);
		}
	}
	
	private void nextSlide(){
		slides[currSlide].SetActive(false);
		currSlide++;
		
		if(currSlide < slides.Length){
			slides[currSlide].SetActive(true);
			Invoke("nextSlide", slideTime);
		}
		else{
			GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().destroyInstPopUp();
		}
	}
}
