/*
 * Controls the runner: it moves the player sideways at a state-driven speed, wraps it across the
 * screen edges, and handles jumps, the shield and wings powers, death and the distance score.
 * Update reads input and sets flags; FixedUpdate applies them to the Rigidbody2D, checks the
 * ground, feeds the animator and starts the game-over sequence. The sensor scripts set dead, call
 * setState and toggle the leg trigger using bJumpState and bFallState, which FixedUpdate derives
 * from vertical velocity. GameController receives distance, power-up stock, game over and result
 * calls, and calls the power and collision methods in turn.
 */
using UnityEngine;

public enum PlayerState
{
	Idle, Walk, Run, Dead, Fly
};

/// <summary>
/// Animator parameter and state names are hashed once so animator calls pass ints instead of
/// strings; the last two hash full state paths.
/// </summary>
public class AnimParams {
    public static int Speed = Animator.StringToHash("Speed");
    public static int Dead = Animator.StringToHash("Dead");
    public static int Damage = Animator.StringToHash("Damage");
    public static int Grounded = Animator.StringToHash("Grounded");
    public static int vSpeed = Animator.StringToHash("vSpeed");
    public static int Fly = Animator.StringToHash("Fly");
    public static int runState = Animator.StringToHash("Base Layer.Run");
    public static int jumpfallState = Animator.StringToHash("Base Layer.JumpOrFall");
}

public class PlayerController : MonoBehaviour {
	
	public float walkSpeed = 1.0f;
	public float runSpeed = 3.0f;
	public PlayerState state;
	public float idleSpeed;
	public Vector2 jumpForce = new Vector2(700.0f, 100.0f);
	public Transform groundCheck;
	public float groundCheckRadi = 0.2f;
	public LayerMask groundMask;		
	/// <summary>
	/// Viewport x limits for the screen wrap: passing 1.1 moves the player to -0.05, passing -0.05
	/// moves it to 1.1, and y is kept.
	/// </summary>
	public float viewPortStartLoopPosition = -0.05f;
	public float viewPortEndLoopPosition = 1.1f;
	public CircleCollider2D bodyCollider;
	public CircleCollider2D legCollider;
	
	[HideInInspector]public bool bJumpState;
	[HideInInspector]public bool bFallState;
	
	private Camera mainCamera;
	private Transform tr;
	
	public bool isSheildEnabled;
	public bool isFlyEnabled;
	
	private float speed;
	private float targetSpeed;
	private Animator anim;
	private Rigidbody2D rb;
	private bool doJump;
	private bool grounded;
	/// <summary>
	/// Set by PlayerSensor before it calls setState(Dead); it blocks input, the powers and coin
	/// pickup.
	/// </summary>
	[HideInInspector]public bool dead;
	private AnimatorStateInfo stateInfo;
	private float gravityScale;
	private GameController gameController;
	private bool groundCheckWithSheild;
	/// <summary>
	/// Starting height; the score is the whole number of units climbed from here.
	/// </summary>
	private float posY;

	/// <summary>
	/// Highest distance reported so far.
	/// </summary>
	private int prevPos;
	
	/// <summary>
	/// Height when flight began; flight ends 50 units away from it.
	/// </summary>
	private float positionWhenWingsClicked;
	private int distanceAfterWings;
	
	private GameObject powerShield;
	private SpriteRenderer playerSpriteRenderer;
	private bool isHudTouched;
	/// <summary>
	/// Set by disableFly so the body collider returns only on landing.
	/// </summary>
	private bool enablecolliderAfterFly;
	
	/// <summary>
	/// Makes sure the death sequence in FixedUpdate starts once.
	/// </summary>
	private bool bShowResultScreen;

	void Start () {
		
		positionWhenWingsClicked = distanceAfterWings = 0;
		
		anim = GetComponent<Animator>();
		playerSpriteRenderer = GetComponent<SpriteRenderer>();
		tr = transform;
		rb = rigidbody2D;
		gravityScale = rb.gravityScale;
		mainCamera = Camera.main;
		gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		setState(PlayerState.Run);
		
		posY = tr.position.y;
	}
	
	/// <summary>
	/// Scans the current touches in order and stops at the first one that is over UI, setting
	/// isHudTouched, or has ended, clearing it; with no touches the flag keeps its last value.
	/// </summary>
	private void isTouchOverHud(){
		foreach (Touch touch in Input.touches) {
			if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId))
			{
				//hit hud
				isHudTouched = true;	
				break;
			}
			else if(touch.phase == TouchPhase.Ended){
				isHudTouched = false;
				break;
			}
		}	
	}
		
	void Update () {		
		
		// If the ads back-press call returns true, the key is handled there; otherwise the app
		// quits.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
            if (HeyzapAds.onBackPressed())
                return;
			Application.Quit();
		}	

		if(gameController.isTutorialOn){
			return;
		}
		
		isTouchOverHud();
		
		// A touch on the HUD ends the frame here, so pressing a UI button does not also trigger a
		// jump.
		if(isHudTouched){
			return;	
		}
		
		// Applied to the horizontal velocity in FixedUpdate unless the player is flying.
		speed = targetSpeed;
		
		Vector2 viewPortPos = mainCamera.WorldToViewportPoint(rb.position);
		if(viewPortPos.x > viewPortEndLoopPosition) {
			Vector2 worldPosition = mainCamera.ViewportToWorldPoint(new Vector2(viewPortStartLoopPosition, 0));
			worldPosition.y = rb.position.y;
			rb.position = worldPosition;
		}
		else if(viewPortPos.x < viewPortStartLoopPosition){
			Vector2 worldPosition = mainCamera.ViewportToWorldPoint(new Vector2(viewPortEndLoopPosition, 0));
			worldPosition.y = rb.position.y;
			rb.position = worldPosition;
		}
		
		// A tap jump needs ground, life and no flight; on mobile while flying, or on other
		// platforms, the keyboard branch below runs instead, where X and F start the powers
		// without spending stored stock.
		if(PlatformChecker.isMobilePlatform() && grounded && !dead && !isFlyEnabled)
		{
			if(Input.GetMouseButtonDown(0)){
				Jump();
			}			
		}
		else if(grounded && !dead) {
			if(Input.GetButtonUp("Jump"))
			{
				Jump();
			}
			if(Input.GetKeyUp(KeyCode.X) && !isSheildEnabled){
				enableShield();
			}
			else if(Input.GetKeyUp(KeyCode.F) && !isFlyEnabled) {
				enableFly();
			}
		}
			
		calculateDistanceTravelled();	
		
		if(isFlyEnabled){
			calculateDistanceAfterWingsClicked();
		}
			
	}
	
	/// <summary>
	/// Spends one stored shield only when the player is alive with no power active; the count is
	/// clamped at zero, where the panel is hidden, then shown and saved, so 1 stored leaves 0 and
	/// closes the panel.
	/// </summary>
	public void shieldPowerEnabled(){
		
		if(!dead && !isFlyEnabled && !isSheildEnabled){
			enableShield();
			DatabaseManager.Instance.gameData.playerInfo.totalShield--;
			
			if(DatabaseManager.Instance.gameData.playerInfo.totalShield <= 0) {
				DatabaseManager.Instance.gameData.playerInfo.totalShield = 0;
				gameController.shieldPanel.SetActive(false);
			}			
			gameController.shieldCount.text = DatabaseManager.Instance.gameData.playerInfo.totalShield.ToString();
			
			DatabaseManager.Instance.SaveDatabase();
		}
	}
	
	/// <summary>
	/// Same flow as shieldPowerEnabled, for wings.
	/// </summary>
	public void wingsPowerEnabled(){
		
		if(!dead && !isSheildEnabled && !isFlyEnabled){
			enableFly();
			DatabaseManager.Instance.gameData.playerInfo.totalWings--;
			
			if(DatabaseManager.Instance.gameData.playerInfo.totalWings <= 0) {
				DatabaseManager.Instance.gameData.playerInfo.totalWings = 0;
				gameController.wingsPanel.SetActive(false);				
			}
			gameController.wingsCount.text = DatabaseManager.Instance.gameData.playerInfo.totalWings.ToString();
			
			DatabaseManager.Instance.SaveDatabase();
		}		
	}
	
	/// <summary>
	/// Truncates the climb to whole units and reports only a new maximum: from posY 0, y 7.9
	/// reports 7, and a later drop to 5.2 gives 5, which is not reported.
	/// </summary>
	private void calculateDistanceTravelled(){
		int distance = (int)Mathf.Abs(posY - tr.position.y);
	
		if(distance <= 0){
			distance = 0;	
		}
		
		else if(distance > prevPos) {
			gameController.currDistanceTravelled(distance);
			prevPos = distance;
		}
	}
	
	/// <summary>
	/// Ends flight at 50 whole units from the start height: begun at y 10, flight stops once y
	/// reaches 60.
	/// </summary>
	private void calculateDistanceAfterWingsClicked(){
		
		distanceAfterWings = (int)Mathf.Abs(positionWhenWingsClicked - tr.position.y);
	
		if(distanceAfterWings <= 0){
			distanceAfterWings = 0;	
		}
		else if(distanceAfterWings >= 50) {
			disableFly();	
		}
	}
	
	/// <summary>
	/// Only sets a flag; the force is applied in FixedUpdate so it goes through the physics step.
	/// </summary>
	void Jump()
	{
		anim.SetBool(AnimParams.Grounded, false);
		NinjaAudioControl.control.playJump();
		doJump = true;
	}
	
	void FixedUpdate () {
		
		if(gameController.isTutorialOn){
			return;
		}
		
		isTouchOverHud();		
		
		// Velocity is zeroed first so each jump starts from rest and gets the same push whether
		// the player was rising or falling.
		if(doJump) {
			rb.velocity = Vector2.zero;
			rb.AddForce(jumpForce);
			doJump = false;
		}
		
		// Ground is any groundMask collider within groundCheckRadi of groundCheck; after death the
		// mask holds only BaseGround.
		grounded = Physics2D.OverlapCircle (groundCheck.position, groundCheckRadi, groundMask);
		// Death waits for landing: the game-over sound and Dead animation start now, and the
		// result screen follows one second later.
		if(dead && grounded && !bShowResultScreen) {			
			gameController.doGameOver();
			anim.SetTrigger(AnimParams.Dead);
			bShowResultScreen = true;
			Invoke("showResultScreen", 1.0f);
		}
		
		if(enablecolliderAfterFly && grounded) {
			enablecolliderAfterFly = false;
			setBodyCollision(true);
		}
		
		if(!dead){
			anim.SetBool(AnimParams.Grounded, grounded);
			anim.SetFloat(AnimParams.vSpeed, rb.velocity.y);
		}
		
		// Zero vertical velocity clears both flags; the shield sensors use them to tell rising
		// through a platform from landing on it.
		if(rb.velocity.y < 0.0f){
			bFallState = true;
			bJumpState = false;
		}
		else if(rb.velocity.y > 0.0f){
			bJumpState = true;
			bFallState = false;
		}
		else{
			bJumpState = bFallState = false;
		}
		
		// Flying ignores speed: x gathers the accelerometer tilt each step, y is fixed at 5, and
		// the vector is clamped to length 7, so (6.5, 5), about 8.2 long, becomes about (5.55,
		// 4.27).
		if(!isFlyEnabled){
			rb.velocity = new Vector2(speed, rb.velocity.y);		
		}
		else if(isFlyEnabled){
			float accelX = Input.acceleration.x;			
			rb.velocity = new Vector2 (rb.velocity.x + accelX, 5.0f);			
			rb.velocity = Vector2.ClampMagnitude (rb.velocity, 7.0f);
		}
	}
	
	/// <summary>
	/// Invoked one second after the death landing; shows an interstitial ad, then the result panel.
	/// </summary>
	private void showResultScreen(){
		HeyZapMediation.Instance.showInterstitial();
		gameController.resultScreen();
		
	}
	
	public void enableGroundCheckWithSheild(){
		groundCheckWithSheild = true;
	}
	
	/// <summary>
	/// Sets target speed and the animator Speed for each state; Dead also turns off the body
	/// collider and Player–Ground layer collisions, limits ground checks to BaseGround, and holds
	/// the player with zero world gravity for 0.7 seconds before EnableGravity drops it.
	/// </summary>
	public void setState(PlayerState state){
		this.state = state;
		
		if(state == PlayerState.Idle){
			targetSpeed = idleSpeed;
			anim.SetFloat(AnimParams.Speed, 0.0f);		
		}
		else if(state == PlayerState.Walk) {
			targetSpeed = walkSpeed;
			anim.SetFloat(AnimParams.Speed, 0.12f);			
		}
		else if(state == PlayerState.Run){
			targetSpeed = runSpeed;
			anim.SetFloat(AnimParams.Speed, 0.4f);
		}
		else if(state == PlayerState.Dead){
			setBodyCollision(false);			
			disableLayerCollision();
			
			groundMask = LayerMask.GetMask("BaseGround"); //when dead,player will hit dynamic platform only
			rb.velocity = Vector2.zero;
			DisableGravity();
			Invoke("EnableGravity", 0.7f);
			targetSpeed = 0.0f;
			anim.SetFloat(AnimParams.Speed, 0.0f);
			
			anim.SetTrigger(AnimParams.Damage);
		}	
		else if(state == PlayerState.Fly){
			enableFly();
		}
	}
	
	/// <summary>
	/// The body becomes a trigger so it stops colliding physically, while the leg stays solid to
	/// stand on; the shield visual is created once and placed 0.5 below the player.
	/// </summary>
	public void enableShield(){
		isSheildEnabled = true;
		setBodyTrigger(true);
		setLegTrigger(false);
		
		if(powerShield == null){
			powerShield = Instantiate(Resources.Load("PowerShield", typeof(GameObject))) as GameObject;
			powerShield.transform.parent = transform.root;
			powerShield.transform.position = new Vector3(transform.position.x, transform.position.y - 0.5f, 0.0f);
		}
	}
	
	/// <summary>
	/// The leg trigger stays as the sensors last set it.
	/// </summary>
	public void disableShield(){
		isSheildEnabled = false;
		
		setBodyTrigger(false);
		
		if(powerShield != null){
			Destroy(powerShield);			
		}
	}
	
	/// <summary>
	/// Draws the player at sorting order 6, records the start height for the 50-unit limit, turns
	/// off both colliders and zeroes velocity.
	/// </summary>
	public void enableFly(){
		isFlyEnabled = true;
		
		playerSpriteRenderer.sortingOrder = 6;
		//cache
		positionWhenWingsClicked = tr.position.y;	
		distanceAfterWings = 0;
		
		anim.SetBool(AnimParams.Fly, true);
		
		//disable collider
		DisableCollision();
		rb.velocity = Vector2.zero;
	}
	
	/// <summary>
	/// The leg collider returns at once; the body collider waits for the next grounded FixedUpdate
	/// through enablecolliderAfterFly.
	/// </summary>
	public void disableFly() {
		isFlyEnabled = false;
		
		playerSpriteRenderer.sortingOrder = 4;		
		
		anim.SetBool(AnimParams.Fly, false);
		
		distanceAfterWings = 0;
		
		//enable collider
		setLegCollision(true);
		
		enablecolliderAfterFly = true;
	}
	
	/// <summary>
	/// Physics2D.gravity is world-wide, so this affects every body, not just the player.
	/// </summary>
	void DisableGravity() {
		Physics2D.gravity = new Vector2(0,0);
	}

	/// <summary>
	/// Sets world gravity to -30 rather than restoring an earlier value, and starts the looping
	/// fall sound.
	/// </summary>
	void EnableGravity() {
		NinjaAudioControl.control.playFall();
		Physics2D.gravity = new Vector2(0,-30);
	}
	
	private void DisableCollision(){
		setBodyCollision(false);
		setLegCollision(false);
	}
	
	public void EnableCollision(){
		setBodyCollision(true);
		setLegCollision(true);		
	}
	
	/// <summary>
	/// Layer collision settings belong to the physics engine, not this object, so GameController
	/// turns them back on before leaving the scene.
	/// </summary>
	public void disableLayerCollision(){	
		Physics2D.IgnoreLayerCollision( LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Ground"), true );
	}
	
	public void enableLayerCollision(){		
		Physics2D.IgnoreLayerCollision( LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Ground"), false );
	}
	
	public void setLegCollision(bool _enable){		
		legCollider.enabled = _enable;
	}
	
	public void setBodyCollision(bool _enable){
		bodyCollider.enabled = _enable;
	}
	
	public void setLegTrigger(bool _trigger){		
		legCollider.isTrigger = _trigger;
	}
	
	public void setBodyTrigger(bool _trigger){
		bodyCollider.isTrigger = _trigger;	
	}	
}
