// The start: does the host's part that the engine does in the real game. It builds LevelScene and
// its prefabs, runs one frame a typed line, turns the words into input, button clicks and
// physics contacts, and prints what the level shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds the scene objects that Run and Status reach; BuildLevel sets these fields again after
/// every reload, so they always point at the current scene.
/// </summary>
public static class Host {
	public static GameObject player;
	public static PlayerController playerController;
	public static GameController gameController;
	public static Camera camera;
	/// <summary>
	/// Child of the player that receives the enter and exit contacts.
	/// </summary>
	static GameObject shieldSensor;
	/// <summary>
	/// Maps each typed button word to the object that must be active in the hierarchy for the click
	/// to count, and to the handler it calls.
	/// </summary>
	static Dictionary<string, (GameObject shown, Action click)> buttons;

	static void Main(string[] args) {
		// Makes number text in code that passes no culture use '.' on any machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Start(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "level-save"));
		string line;
		// Stops at the end of input or once Run reports that the level was left.
		while ((line = Console.ReadLine()) != null && Run(line)) { }
	}

	/// <summary>A new run of the program with its save in saveFolder: the level is loaded and its first frame run.</summary>
	public static void Start(string saveFolder) {
		// Clears objects, timers and settings from an earlier Start in the same process before
		// anything is built.
		Engine.Reset();
		Directory.CreateDirectory(saveFolder);
		// DatabaseManager builds its save path from this on every load and save, so it is set
		// before the first frame.
		Application.persistentDataPath = saveFolder;
		BuildLevel();
		// The first frame runs Awake and Start of every active behaviour in the new scene.
		Run("wait 1");
	}

	/// <summary>The object's layer is the one named as its tag, if there is one.</summary>
	static GameObject Make(string name, float x, float y, GameObject parent = null, string tag = "Untagged") {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, y, 0);
		go.tag = tag;
		// NameToLayer gives -1 for a tag that is not a layer name, such as "Coin" or "Untagged",
		// so that object gets layer 0; "Ground" gives 8 and "Player" gives 10.
		go.layer = Math.Max(0, LayerMask.NameToLayer(tag));
		return go;
	}

	static Text Label(string name, GameObject parent) { return Make(name, 0, 0, parent).AddComponent<Text>(); }

	static AudioClip Clip(string name) { return new AudioClip { name = name }; }

	/// <summary>Builds the scene and registers the prefabs that Resources.Load asks for. Art is blank.</summary>
	public static void BuildLevel() {
		// Nine platform prefabs, each with a child coin whose sensor points back at that
		// platform's PlatformControl.
		for (int i = 1; i <= 9; i++) {
			GameObject platform = Make("Platform" + i, 0, 0, null, "Ground");
			platform.AddComponent<BoxCollider2D>().size = new Vector2(8, 0.5f);
			GameObject coin = Make("Coin", 0, 1, platform, "Coin");
			coin.AddComponent<CircleCollider2D>().isTrigger = true;
			PlatformControl control = platform.AddComponent<PlatformControl>();
			control.platform = platform.transform;
			control.coin = coin;
			coin.AddComponent<CoinSensor>().platformControl = control;
			// Register takes the platform and its coin out of the scene, so they appear only
			// through Instantiate.
			Resources.Register("Platform" + i, platform);
		}
		Resources.Register("PowerShield", Make("PowerShield", 0, 0, null, "PowerShield"));
		GameObject popUp = Make("InstructionsPopUp", 0, 0, null, "Tutorial");
		popUp.AddComponent<Instructions>().slides = Enumerable.Range(1, 3).Select(i => Make("Slide" + i, 0, 0, popUp)).ToArray();
		// Slides start hidden; Instructions shows them one at a time.
		foreach (GameObject slide in popUp.GetComponent<Instructions>().slides) slide.SetActive(false);
		Resources.Register("InstructionsPopUp", popUp);
		Resources.Register("SND_SFX_CLICK", Clip("click"));

		GameObject baseGround = Make("BaseGround", 0, -2.8f, null, "BaseGround");
		baseGround.AddComponent<BoxCollider2D>().size = new Vector2(8, 0.5f);

		player = Make("Player", 0, 0.5f, null, "Player");
		player.AddComponent<Animator>();
		player.AddComponent<SpriteRenderer>().sortingOrder = 4;
		player.AddComponent<Rigidbody2D>();
		player.AddComponent<AudioSource>();
		NinjaAudioControl ninjaAudio = player.AddComponent<NinjaAudioControl>();
		ninjaAudio.jumpClip = Clip("jump");
		ninjaAudio.hitClip = Clip("hit");
		ninjaAudio.fallClip = Clip("fall");
		ninjaAudio.fallEndClip = Clip("fallEnd");
		ninjaAudio.doubleJumpClip = Clip("doubleJump");
		playerController = player.AddComponent<PlayerController>();
		playerController.groundCheck = Make("GroundCheck", 0, 0, player).transform;
		// Bits 8 and 9 of the stub's layer table: 256 | 512 = 768.
		playerController.groundMask = LayerMask.GetMask("Ground", "BaseGround");
		playerController.bodyCollider = player.AddComponent<CircleCollider2D>();
		// Legs get a 0.2 radius; the body keeps the default 0.5.
		playerController.legCollider = player.AddComponent<CircleCollider2D>();
		playerController.legCollider.radius = 0.2f;
		player.AddComponent<PlayerSensor>().playerController = playerController;
		shieldSensor = Make("ShieldSensor", 0, 0, player);
		shieldSensor.AddComponent<ShieldSensorCollider>().playerController = playerController;

		GameObject cameraObj = Make("Main Camera", 0, 4.0f, null, "MainCamera");
		camera = cameraObj.AddComponent<Camera>();
		SmoothFollow follow = cameraObj.AddComponent<SmoothFollow>();
		follow.target = player.transform;
		follow.baseGround = baseGround.transform;
		follow.midCollider = Make("MidCollider", 0, 0).transform;

		// Instructions finds the GameController through this tag.
		GameObject hud = Make("HUD", 0, 0, null, "GameController");
		GameController gc = gameController = hud.AddComponent<GameController>();
		gc.baseGround = baseGround.transform;
		gc.pauseButton = Make("PauseButton", 0, 0, hud);
		gc.pauseScreenPanel = Make("PauseScreen", 0, 0, hud);
		gc.resultScreenPanel = Make("ResultScreen", 0, 0, hud);
		gc.shieldPanel = Make("ShieldPanel", 0, 0, hud);
		gc.wingsPanel = Make("WingsPanel", 0, 0, hud);
		gc.shieldCount = Label("ShieldCount", gc.shieldPanel);
		gc.wingsCount = Label("WingsCount", gc.wingsPanel);
		gc.distanceScore = Label("DistanceScore", hud);
		gc.distanceTravelled = Label("DistanceTravelled", gc.resultScreenPanel);
		gc.bestDistance = Label("BestDistance", gc.resultScreenPanel);
		// A word is refused while its object, or any parent of it, is inactive; resume and home
		// share the pause panel.
		buttons = new Dictionary<string, (GameObject, Action)> {
			["pause"] = (gc.pauseButton, gc.pauseClicked),
			["resume"] = (gc.pauseScreenPanel, gc.resumeClicked),
			["home"] = (gc.pauseScreenPanel, gc.homeClicked),
			["restart"] = (gc.resultScreenPanel, gc.restartClicked),
			["resulthome"] = (gc.resultScreenPanel, gc.resultHomeClicked),
			["leaderboard"] = (gc.resultScreenPanel, gc.leadershipClicked),
			["shield"] = (gc.shieldPanel, gc.useShieldPower),
			["wings"] = (gc.wingsPanel, gc.useWingsPower),
		};
	}

	/// <summary>
	/// Among active objects with any of the tags, takes the one closest to the player in y; with
	/// the player at 0.5 and platforms at 0 and 3, the one at 0 wins. Gives null when none is
	/// active.
	/// </summary>
	static GameObject Nearest(params string[] tags) {
		return tags.SelectMany(GameObject.FindGameObjectsWithTag).OrderBy(g => Math.Abs(g.transform.position.y - player.transform.position.y)).FirstOrDefault();
	}

	/// <summary>A contact the physics would report, unless the layers' collisions are ignored.</summary>
	static void Contact(GameObject receiver, string message, GameObject other, object with) {
		// The ignore check always uses the player's layer, even when the receiver is a coin; after
		// IgnoreLayerCollision(10, 8, true) no contact with Ground arrives.
		if (other != null && !Physics2D.GetIgnoreLayerCollision(player.layer, other.layer)) receiver.SendMessage(message, with);
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>Runs one typed line as one frame ("wait N": N frames) and prints the status; false once the level is left.</summary>
	public static bool Run(string line) {
		// An empty line still runs one frame and prints the status.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string word = words.Length > 0 ? words[0] : "";
		Rigidbody2D rb = player.GetComponent<Rigidbody2D>();
		CircleCollider2D body = playerController.bodyCollider;
		GameObject ground = Nearest("Ground", "BaseGround");
		int frames = 1;
		switch (word) {
			case "": break;
			case "wait": frames = int.Parse(words[1]); break;
			// Input set here lasts one frame, because Engine.Frame clears it at the end.
			case "jump": Input.jumpUp = true; break;
			case "x": Input.keysUp.Add(KeyCode.X); break;
			case "f": Input.keysUp.Add(KeyCode.F); break;
			case "esc": Input.keysUp.Add(KeyCode.Escape); break;
			// The platform stays Android until the next Start.
			case "mobile": Application.platform = RuntimePlatform.Android; break;
			case "tap":
				// One ended touch plus a mouse press, both for the next frame only.
				Input.touches = new[] { new Touch { phase = TouchPhase.Ended } };
				Input.mouseDown = true;
				break;
			// Tilt is not cleared after a frame, so it holds until the next tilt.
			case "tilt": Input.acceleration = new Vector3(Number(words[1]), 0, 0); break;
			case "at":
				// The body's velocity is what this move in one frame makes it.
				Vector2 to = new Vector2(Number(words[1]), Number(words[2]));
				// 0.02 is one frame; moving from y 0.5 to 1.0 gives a y velocity of 0.5 / 0.02 =
				// 25. The x velocity is kept.
				rb.velocity = new Vector2(rb.velocity.x, (to.y - rb.position.y) / 0.02f);
				rb.position = to;
				break;
			case "hit":
				// A trigger body gets OnTriggerEnter2D with the ground's collider; a solid body
				// gets OnCollisionEnter2D with a Collision2D naming the ground. A disabled body
				// reports nothing.
				if (body.enabled) Contact(player, body.isTrigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", ground, body.isTrigger ? (object)ground.GetComponent<Collider2D>() : new Collision2D { gameObject = ground });
				break;
			case "coin":
				GameObject coin = Nearest("Coin");
				// The coin is the receiver and gets the body collider, provided either player
				// collider is enabled.
				if (body.enabled || playerController.legCollider.enabled) Contact(coin, "OnTriggerEnter2D", coin, body);
				break;
			case "enter":
			case "exit":
				// The shield sensor is told about the ground nearest the player.
				Contact(shieldSensor, word == "enter" ? "OnTriggerEnter2D" : "OnTriggerExit2D", ground, ground.GetComponent<Collider2D>());
				break;
			default:
				// Unknown and hidden words return at once, with no frame and no status line.
				if (!buttons.TryGetValue(word, out var button)) {
					Console.WriteLine("Unknown word: " + word);
					return true;
				}
				if (!button.shown.activeInHierarchy) {
					Console.WriteLine(word + " is not shown");
					return true;
				}
				// On a phone the click's frame also carries a touch whose pointer 0 the
				// EventSystem reports as over the HUD.
				if (PlatformChecker.isMobilePlatform()) {
					// On a phone a click is a touch over the HUD.
					Input.touches = new[] { new Touch() };
					EventSystem.current.pointersOverHud.Add(0);
					Input.mouseDown = true;
				}
				// The handler runs before the frames, so its effects show in this line's status.
				button.click();
				break;
		}
		// For "wait N" only the first frame sees the input, since each frame clears it.
		for (int i = 0; i < frames; i++) Engine.Frame();
		Console.WriteLine(Status());
		if (Application.quitCalled) {
			Console.WriteLine("Quit");
			return false;
		}
		// A reload of this level destroys every object not kept on load, rebuilds the scene and
		// runs one frame, which prints a second status line.
		if (Application.loadedLevelName == "LevelScene") {
			Application.loadedLevelName = null;
			Engine.UnloadScene();
			BuildLevel();
			return Run("wait 1");
		}
		// Any other scene name ends the program.
		if (Application.loadedLevelName != null) {
			Console.WriteLine(Application.loadedLevelName + " is not part of this code");
			return false;
		}
		return true;
	}

	static string Flag(bool on, string text) { return on ? " " + text : ""; }

	/// <summary>
	/// One line per frame: time, player position and velocity, camera y, state flags, the base
	/// ground's y and the highest active Ground y (0 when there is none), the score text, saved
	/// counts, open panels and the last clip played.
	/// </summary>
	public static string Status() {
		PlayerController pc = playerController;
		GameController gc = gameController;
		PlayerInfo info = DatabaseManager.Instance.gameData.playerInfo;
		Vector2 p = player.transform.position, v = player.GetComponent<Rigidbody2D>().velocity;
		return string.Format(CultureInfo.InvariantCulture, "t={0:0.00} at {1:0.00},{2:0.00} v {3:0.00},{4:0.00} cam {5:0.00}", Time.time, p.x, p.y, v.x, v.y, camera.transform.position.y)
			+ Flag(pc.dead, "dead") + Flag(pc.isSheildEnabled, "shield") + Flag(pc.isFlyEnabled, "fly")
			+ Flag(player.GetComponent<Animator>().GetBool(AnimParams.Grounded), "grounded") + Flag(gc.isTutorialOn, "tutorial")
			+ Flag(pc.legCollider.isTrigger, "passing") + Flag(!pc.bodyCollider.enabled, "bodyoff")
			+ string.Format(CultureInfo.InvariantCulture, " | base {0:0.0} top {1:0.0}", gc.baseGround.position.y, GameObject.FindGameObjectsWithTag("Ground").Select(g => g.transform.position.y).DefaultIfEmpty().Max())
			+ " | " + gc.distanceScore.text + " | coins " + info.totalCoins
			+ " | shield " + info.totalShield + Flag(gc.shieldPanel.activeSelf, "panel") + " | wings " + info.totalWings + Flag(gc.wingsPanel.activeSelf, "panel")
			+ Flag(gc.pauseScreenPanel.activeSelf, "| paused") + Flag(gc.resultScreenPanel.activeSelf, "| result " + gc.distanceTravelled.text + " best " + gc.bestDistance.text)
			+ " | clip " + (AudioSource.lastPlayed == null ? "-" : AudioSource.lastPlayed.name) + Flag(Application.loadedLevelName != null, "| load " + Application.loadedLevelName);
	}
}
