/*
 * Runs one play session: it loads saved data, builds the stacked platforms, drives the pause,
 * result and power-up UI, and writes coins, power-up counts and best distance back through
 * DatabaseManager. PlayerController and PlatformControl call into it during the run: platforms ask
 * it to respawn themselves and to show or hide coins, and the player reports distance and triggers
 * game over and the result screen. Start must run first, because the gameData reads in this class
 * depend on loadDataBase having filled it. The shared flag isTutorialOn silences player input and
 * most buttons until the instruction pop-up is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;

public class GameController : MonoBehaviour {

	public Transform baseGround;
	
	[HideInInspector]public bool gamePaused;
	public GameObject pauseButton;
	public GameObject pauseScreenPanel;
	public GameObject resultScreenPanel;
	
	public GameObject shieldPanel;
	public GameObject wingsPanel;
	
	public GameObject instPopUp;
	/// <summary>
	/// While true, PlayerController skips Update and FixedUpdate and the pause and power-up buttons
	/// return at once; only destroyInstPopUp clears it.
	/// </summary>
	[HideInInspector]public bool isTutorialOn;
	
	public Text distanceScore;
	public Text distanceTravelled;
	public Text bestDistance;
	public Text shieldCount;
	public Text wingsCount;
	
	private int currCoinsTaken;
	private int currDistance;

	private PlayerController playerController;
	/// <summary>
	/// Count of platform prefabs loaded by GenerateLevel, named Platform1 up to Platform9.
	/// </summary>
	private int totalPlatforms = 9;
	/// <summary>
	/// Index of the highest platform; GenerateLevel overwrites the initial 1, leaving 8, and each
	/// accepted spawnPlatform moves it one step up.
	/// </summary>
	private int currPlatformId = 1;
	/// <summary>
	/// Latches the first doGameOver call so the fall-end sound plays once per run.
	/// </summary>
	private bool isGameOver;
	
	void Start(){
			
		// Loaded first because every gameData read below depends on it.
		DatabaseManager.Instance.loadDataBase();	
		
		playerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
		if(playerController == null){
			Debug.Log("Player Controller Not Found !!!");
		}
		
		if(pauseButton == null){
			Debug.Log("Pause Button Not Found !!!");	
		}	
		
		if(pauseScreenPanel == null){
			Debug.Log("Pause Screen Not Found !!!");
		}
		else{
			pauseScreenPanel.SetActive(false);	
		}
		
		if(resultScreenPanel == null){
			Debug.Log("Result Screen Not Found !!!");
		}
		else{
			resultScreenPanel.SetActive(false);
		}
		
		if(distanceScore == null){
			Debug.Log("Text Not Found !!!");	
		}
		
		if(distanceTravelled == null){
			Debug.Log("Text Not Found !!!");	
		}
		
		if(bestDistance == null){
			Debug.Log("Text Not Found !!!");	
		}	
	
		if(shieldCount == null){
			Debug.Log("Text Not Found !!!");
		}
		else if(DatabaseManager.Instance.gameData.playerInfo.totalShield <= 0){
			shieldPanel.SetActive(false);
		}
		else{
			shieldPanel.SetActive(true);
			shieldCount.text = DatabaseManager.Instance.gameData.playerInfo.totalShield.ToString();
		}
		
		if(wingsCount == null){
			Debug.Log("Text Not Found !!!");
		}
		else if(DatabaseManager.Instance.gameData.playerInfo.totalWings <= 0){
			wingsPanel.SetActive(false);
		}
		else{
			wingsPanel.SetActive(true);
			wingsCount.text = DatabaseManager.Instance.gameData.playerInfo.totalWings.ToString();
		}
		
		GenerateLevel();
		
		currCoinsTaken = currDistance = 0;
		
		if(DatabaseManager.Instance.gameData.playerInfo.isTutorialMode){
			DatabaseManager.Instance.gameData.playerInfo.isTutorialMode = false; //for Next game to set normal Platform way
			// Saved at once so the cleared flag persists even if this run is quit.
			DatabaseManager.Instance.SaveDatabase();
			
			isTutorialOn = true;
			// The pop-up is created from Resources only when none is assigned in the scene, and
			// its Instructions script is given SLIDE_AUTO.
			if(instPopUp == null){
				instPopUp = Instantiate (Resources.Load("InstructionsPopUp", typeof(GameObject))) as GameObject;
				Instructions instScript = instPopUp.GetComponent<Instructions>();
				instScript.setState(ESlide.SLIDE_AUTO);
			}
		}		
	}
	
	/// <summary>
	/// Ends the tutorial; with no pop-up present it does nothing, so isTutorialOn stays set in that
	/// case.
	/// </summary>
	public void destroyInstPopUp(){
		if(instPopUp != null){
			isTutorialOn = false;
			Destroy(instPopUp);
		}		
	}
		
	/// <summary>
	/// Button handler; the checks for death, active powers and stock are made in
	/// PlayerController.shieldPowerEnabled.
	/// </summary>
	public void useShieldPower(){
		
		if(isTutorialOn){
			return;
		}
		
		if(DatabaseManager.Instance.gameData.playerInfo.isSfxOn){
			SoundManager.Instance.PlaySfxSound(EGameSfx.SND_SFX_CLICK);	
		}	
		
		playerController.shieldPowerEnabled();
	}
	
	public void useWingsPower(){
		
		if(isTutorialOn){
			return;
		}		
		
		if(DatabaseManager.Instance.gameData.playerInfo.isSfxOn){
			SoundManager.Instance.PlaySfxSound(EGameSfx.SND_SFX_CLICK);	
		}	
		
		playerController.wingsPowerEnabled();
	}
	
	public void doGameOver(){			
		if(!isGameOver){
			isGameOver = true;
			NinjaAudioControl.control.playFallEnd();
		}		
	}
		
		
	/// <summary>
	/// Places the nine platforms one above another 2.8 units apart, at y 0, 2.8 and so on up to
	/// 22.4, and registers each with the pool.
	/// </summary>
	public void GenerateLevel(){
		//Add Prefefined Platforms i.e dynamic Objs
		for(int i = 0; i < totalPlatforms; i++){
			GameObject obj = Instantiate(Resources.Load("Platform" + (i + 1), typeof(GameObject))) as GameObject;
			obj.transform.position = new Vector3(0.0f, i * 2.8f, 0.0f);
			currPlatformId = i;
			ObjectPoolManager.Instance.AddObject(obj);
		}
	}
	
	/// <summary>
	/// Moves a recycled platform one slot above the top one, only if the pool accepts the spawn:
	/// the first call after GenerateLevel lifts it to id 9, y 25.2.
	/// </summary>
	public void spawnPlatform(GameObject _obj){
		if(ObjectPoolManager.Instance.SpawnObject(_obj)){
			currPlatformId += 1;
			_obj.transform.position = new Vector3(0.0f, currPlatformId * 2.8f, 0.0f);
		}
	}
	
	public void SpawnCoin(GameObject _obj){
		_obj.SetActive(true);
	}
	
	/// <summary>
	/// A dead player's touch leaves the coin visible; PlatformControl reads that visibility to
	/// decide whether to count it.
	/// </summary>
	public void coinTaken(GameObject coin){
		if(!playerController.dead){
			coin.SetActive(false);
		}		
	}
		
	/// <summary>
	/// Setting Time.timeScale to zero also halts FixedUpdate and Invoke timers; the click sound
	/// plays before sound effects are paused.
	/// </summary>
	public void pauseClicked(){
				
		if(isTutorialOn){
			return;
		}		
		
		if(DatabaseManager.Instance.gameData.playerInfo.isSfxOn){
			SoundManager.Instance.PlaySfxSound(EGameSfx.SND_SFX_CLICK);	
		}		
		
		if(DatabaseManager.Instance.gameData.playerInfo.isMusicOn){
			SoundManager.Instance.PauseBackgroundMusic();	
		}
		
		if(DatabaseManager.Instance.gameData.playerInfo.isSfxOn){
			SoundManager.Instance.PauseSfxSound();	
		}	
		
		gamePaused = true;
		Time.timeScale = 0.0f;
		pauseButton.SetActive(false);
		pauseScreenPanel.SetActive(true);			
	}
	
	/// <summary>
	/// Undoes pauseClicked; unlike pause, it is not blocked by the tutorial.
	/// </summary>
	public void resumeClicked(){
		
		if(DatabaseManager.Instance.gameData.playerInfo.isSfxOn){
			SoundManager.Instance.PlaySfxSound(EGameSfx.SND_SFX_CLICK);	
		}		
		
		if(DatabaseManager.Instance.gameData.playerInfo.isMusicOn){
			SoundManager.Instance.ResumeBackgroundMusic();	
		}
		
		if(DatabaseManager.Instance.gameData.playerInfo.isSfxOn){
			SoundManager.Instance.ResumeSfxSound();	
		}			
		
		gamePaused = false;
		// Resume Time here
		Time.timeScale = 1.0f;		
		pauseButton.SetActive(true);
		pauseScreenPanel.SetActive(false);		
	}
		
	/// <summary>
	/// Time.timeScale is reset because it carries over into the next scene; the colliders and the
	/// Player–Ground layer collision that a death or flight turns off are restored first.
	/// </summary>
	public void homeClicked(){
		
		if(DatabaseManager.Instance.gameData.playerInfo.isSfxOn){
			SoundManager.Instance.PlaySfxSound(EGameSfx.SND_SFX_CLICK);	
		}	
					
		SoundManager.Instance.ResumeAll();
		
		playerController.EnableCollision();
		playerController.enableLayerCollision();
		Time.timeScale = 1.0f;
		Application.LoadLevel("MainMenuScene");		 
	}
	
	/// <summary>
	/// Adds to both the run tally and the saved total and saves on every coin, so collected coins
	/// are kept even if the run is abandoned.
	/// </summary>
	public void setCoinsTaken(int _coins){
		currCoinsTaken += _coins;
		DatabaseManager.Instance.gameData.playerInfo.totalCoins += _coins;
		DatabaseManager.Instance.SaveDatabase();
	}
	
	/// <summary>
	/// PlayerController calls this only with a growing distance, so the shown score never drops.
	/// </summary>
	public void currDistanceTravelled(int _distance){
		currDistance = _distance;
		distanceScore.text = "Score: " + currDistance; 
	}
	
	/// <summary>
	/// The best distance is replaced, saved and reported only when strictly beaten; a tie leaves it
	/// untouched.
	/// </summary>
	public void resultScreen(){
		pauseButton.SetActive(false);
		pauseScreenPanel.SetActive(false);
		resultScreenPanel.SetActive(true);
		
		if(currDistance > DatabaseManager.Instance.gameData.playerInfo.bestDistance){
			DatabaseManager.Instance.gameData.playerInfo.bestDistance = currDistance;
			DatabaseManager.Instance.SaveDatabase();
			
			reportScore(DatabaseManager.Instance.gameData.playerInfo.bestDistance);
		}
		
		distanceTravelled.text = currDistance.ToString();
		bestDistance.text = DatabaseManager.Instance.gameData.playerInfo.bestDistance.ToString();
		
	}
	
	public void reportScore(int _score){
		
		// The callback only logs whether the submission succeeded.
		Social.ReportScore(_score , "LEADERBOARD_ID", (bool successLeaderboardSubmit) => {				
			Debug.Log("Report Score Success " + successLeaderboardSubmit);
		} );
	}
		
	/// <summary>
	/// Signs the user in first; after a successful sign-in it submits the best distance, raising a
	/// negative value to zero, and opens the leaderboard view in the submit callback whatever that
	/// submit returned.
	/// </summary>
	public void leadershipClicked(){
		
		if(DatabaseManager.Instance.gameData.playerInfo.isSfxOn){
			SoundManager.Instance.PlaySfxSound(EGameSfx.SND_SFX_CLICK);	
		}			
		
		Social.localUser.Authenticate( success => {
            if (success) {
				
				int scoreToReport = DatabaseManager.Instance.gameData.playerInfo.bestDistance;			
				
				if(scoreToReport <= 0){
					scoreToReport = 0;
				}
									
				Social.ReportScore( scoreToReport, "LEADERBOARD_ID", (bool successLeaderboardSubmit) => {				
				
						Social.ShowLeaderboardUI();
					} );
			} 
			else {
                Debug.Log("Authentication failed");
            }
        } );
	}
	
	/// <summary>
	/// Reloads the level scene after restoring the colliders and layer collision that a death turns
	/// off.
	/// </summary>
	public void restartClicked(){
		
		if(DatabaseManager.Instance.gameData.playerInfo.isSfxOn){
			SoundManager.Instance.PlaySfxSound(EGameSfx.SND_SFX_CLICK);	
		}		
		
		playerController.EnableCollision();
		playerController.enableLayerCollision();
		Application.LoadLevel("LevelScene");		 
	}
	
	/// <summary>
	/// Same reset as restartClicked, but goes to the main menu.
	/// </summary>
	public void resultHomeClicked(){			
		
		if(DatabaseManager.Instance.gameData.playerInfo.isSfxOn){
			SoundManager.Instance.PlaySfxSound(EGameSfx.SND_SFX_CLICK);	
		}		
		
		playerController.EnableCollision();
		playerController.enableLayerCollision();
		Application.LoadLevel("MainMenuScene");		 
	}		
}
