/*
 * Xunit tests that drive a Unity level through Host with typed commands such as "jump", "hit", "at
 * x y" and "wait n", then check controllers, physics, audio, panels and the reloaded save. Start
 * writes a save through DatabaseManager into a fresh temp folder and then hands that folder to
 * Host.Start. Play runs commands in order. Saved reloads the database so asserts see what was
 * persisted. Tests share the static folder and global singletons, which is why the assembly
 * attribute turns off parallel runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the level from the example's scene with typed lines, as a player would.</summary>
public class LevelTests {

	/// <summary>
	/// Folder of the latest Start, kept so a test can restart the level on the same save, as the
	/// tutorial test does.
	/// </summary>
	static string folder;

	/// <summary>Starts the level with a save past the tutorial, as edited, or with no save at all.</summary>
	static void Start(Action<PlayerInfo> save = null, bool noSave = false) {
		// Each call makes a fresh directory for Host.Start, whether or not a save is written into
		// it.
		folder = Directory.CreateTempSubdirectory().FullName;
		if (!noSave) {
			// The path must point at the new folder before SaveDatabase writes, or the save would
			// land in the previous test's folder.
			Application.persistentDataPath = folder;
			DatabaseManager.Instance.gameData = new GameData();
			// The edit callback runs after this default, so a test can still change any field,
			// tutorial flag included.
			DatabaseManager.Instance.gameData.playerInfo.isTutorialMode = false;
			save?.Invoke(DatabaseManager.Instance.gameData.playerInfo);
			DatabaseManager.Instance.SaveDatabase();
		}
		// Host.Start comes last so the level reads the save written above.
		Host.Start(folder);
	}

	/// <summary>
	/// All stops at the first command for which Host.Run returns false and skips the rest; tests
	/// that leave the scene assert on that false.
	/// </summary>
	static bool Play(params string[] lines) { return lines.All(Host.Run); }

	/// <summary>Hits a platform, hangs, falls onto the base ground and waits for the result screen.</summary>
	static void DieAndShowTheResult() { Play("hit", "wait 35", "at 0 -2.3", "wait 50"); }

	/// <summary>
	/// Reloads from disk instead of reading memory, so a value counts only if the game saved it.
	/// </summary>
	static PlayerInfo Saved() {
		DatabaseManager.Instance.loadDataBase();
		return DatabaseManager.Instance.gameData.playerInfo;
	}

	static PlayerController Player { get { return Host.playerController; } }
	static GameController Game { get { return Host.gameController; } }
	static Vector2 Velocity { get { return Host.player.GetComponent<Rigidbody2D>().velocity; } }
	static AudioSource PlayerAudio { get { return Host.player.GetComponent<AudioSource>(); } }
	/// <summary>
	/// FindGameObjectsWithTag returns only active objects, so a platform hidden below the view
	/// drops out of this count.
	/// </summary>
	static GameObject[] Platforms { get { return GameObject.FindGameObjectsWithTag("Ground"); } }

	[Fact]
	public void LevelStartReadsTheSaveAndStacksNinePlatforms() {
		Start(p => { p.totalShield = 2; p.totalWings = 0; });
		Assert.True(Game.shieldPanel.activeSelf);
		Assert.Equal("2", Game.shieldCount.text);
		Assert.False(Game.wingsPanel.activeSelf);
		Assert.False(Game.pauseScreenPanel.activeSelf || Game.resultScreenPanel.activeSelf);
		// Nine platforms 2.8 apart from height 0: 0, 2.8, …, 22.4.
		Assert.Equal(Enumerable.Range(0, 9).Select(i => i * 2.8f), Platforms.Select(g => g.transform.position.y).OrderBy(y => y));
	}

	[Fact]
	public void FirstGameTutorialBlocksPlayUntilItsSlidesEnd() {
		Start(noSave: true);
		// With no save the tutorial runs, yet the stored flag already reads false, so the restart
		// at the end skips it.
		Assert.True(Game.isTutorialOn);
		Assert.False(Saved().isTutorialMode);
		// Each of these is tried while slides show, and none may take effect.
		Play("jump", "pause", "x", "shield");
		Assert.Equal(0, Velocity.y);
		Assert.False(Game.pauseScreenPanel.activeSelf || Player.isSheildEnabled);
		Play("wait 150");
		Assert.False(Game.isTutorialOn);
		Assert.Null(GameObject.FindGameObjectWithTag("Tutorial"));
		Play("jump");
		Assert.True(Velocity.y > 0);
		Host.Start(folder);
		Assert.False(Game.isTutorialOn);
	}

	[Fact]
	public void PlayerRunsAndWrapsBothWays() {
		Start();
		Assert.Equal(Player.runSpeed, Velocity.x);
		// Past either edge the player shifts by 7: 3.7 becomes -3.3 and -3.4 becomes 3.6, with
		// height kept.
		Play("at 3.7 0.5");
		Assert.Equal(-3.3f, Host.player.transform.position.x, 3);
		Play("at -3.4 0.5");
		Assert.Equal(3.6f, Host.player.transform.position.x, 3);
		Assert.Equal(0.5f, Host.player.transform.position.y);
	}

	[Fact]
	public void JumpOnlyWhenGroundedAndAlive() {
		Start();
		// At 1.5 the jump leaves vertical speed at 0; at 0.5 it gives 2; after a hit it gives 0
		// again.
		Play("at 0 1.5", "at 0 1.5", "jump");
		Assert.Equal(0, Velocity.y);
		Play("at 0 0.5", "at 0 0.5", "jump");
		Assert.Equal(2, Velocity.y);
		Assert.Equal("jump", PlayerAudio.clip.name);
		Play("at 0 0.5", "hit", "wait 2", "jump");
		Assert.Equal(0, Velocity.y);
	}

	[Fact]
	public void MobileTapJumpsButHudTapDoesNot() {
		Start();
		// In mobile mode neither the jump command nor the pause and resume taps jump; only "tap"
		// does, at speed 2.
		Play("mobile", "jump");
		Assert.Equal(0, Velocity.y);
		Play("pause", "resume", "wait 1");
		Assert.Equal(0, Velocity.y);
		Play("tap");
		Assert.Equal(2, Velocity.y);
	}

	[Fact]
	public void ScoreCountsWholeUnitsClimbedAndNeverDrops() {
		Start();
		// At 3.3 the score reads 2, and falling back to 0.5 keeps 2, so the score holds its peak.
		Play("at 0 3.3");
		Assert.Equal("Score: 2", Game.distanceScore.text);
		Play("at 0 0.5", "wait 2");
		Assert.Equal("Score: 2", Game.distanceScore.text);
	}

	[Fact]
	public void CoinIsHiddenAndCountedInTheSave() {
		Start(p => p.totalCoins = 4);
		// Picking up leaves eight active tagged coins and raises the saved total from 4 to 5.
		Play("coin");
		Assert.Equal(8, GameObject.FindGameObjectsWithTag("Coin").Length);
		Assert.Equal(5, Saved().totalCoins);
	}

	[Fact]
	public void PlatformBelowTheViewIsRecycledAboveTheTop() {
		Start();
		Play("coin", "at 0 3.3", "at 0 6.1");
		Assert.Equal(0, Game.baseGround.position.y);
		Assert.Equal(8, Platforms.Length);
		// The platform left below stays hidden for nine frames and returns on the tenth at 25.2,
		// one 2.8 step above the old top of 22.4, with its coin active.
		Play("wait 9");
		Assert.Equal(8, Platforms.Length);
		Play("wait 1");
		GameObject top = Platforms.OrderBy(g => g.transform.position.y).Last();
		Assert.Equal(25.2f, top.transform.position.y, 3);
		Assert.True(top.GetComponent<PlatformControl>().coin.activeInHierarchy);
	}

	[Fact]
	public void CameraStartsAboveThePlayerAndFollowsFromTheMiddle() {
		Start();
		// The camera holds at 4.0 until the player passes 3.3, then matches the player.
		Assert.Equal(4.0f, Host.camera.transform.position.y);
		Play("at 0 3.3");
		Assert.Equal(4.0f, Host.camera.transform.position.y);
		Play("at 0 6.1");
		Assert.Equal(6.1f, Host.camera.transform.position.y);
		Play("at 0 8.9");
		Assert.Equal(8.9f, Host.camera.GetComponent<SmoothFollow>().midCollider.position.y, 3);
		// A camera that starts at height zero eases up to the player plus 3.5, a tenth of the gap a frame.
		Engine.UnloadScene();
		// BuildLevel rebuilds the scene without Start, so no save is written and camera and player
		// can be placed by hand.
		Host.BuildLevel();
		Host.camera.transform.position = Vector3.zero;
		Host.player.transform.position = new Vector3(0, -2.3f, 0);
		Play("wait 1");
		Assert.Equal(0.12f, Host.camera.transform.position.y, 3);
		// After 201 frames the gap left is 1.2 times 0.9 to the 201st power, far below the three
		// decimals checked.
		Play("wait 200");
		Assert.Equal(1.2f, Host.camera.transform.position.y, 3);
	}

	[Fact]
	public void ShieldPassesUpThroughAPlatformLandsAndIsUsedUp() {
		Start(p => p.totalShield = 2);
		// One of the two shields is spent at once, and its object hangs under the player.
		Play("shield");
		Assert.True(Player.isSheildEnabled);
		Assert.Equal("1", Game.shieldCount.text);
		Assert.Equal(1, Saved().totalShield);
		Assert.Equal(Host.player.transform, GameObject.FindGameObjectWithTag("PowerShield").transform.parent);
		// With the shield a hit does not kill; the leg collider turns into a trigger so the player
		// passes up through the platform.
		Play("jump", "hit");
		Assert.False(Player.dead);
		Assert.True(Player.legCollider.isTrigger);
		// Entering from above at 3.3 makes the legs solid again so the player lands.
		Play("at 0 3.6", "at 0 3.3", "enter");
		Assert.False(Player.legCollider.isTrigger);
		// A second hit and exit uses up the shield and removes its object.
		Play("jump", "hit", "at 0 3.5", "exit");
		Assert.False(Player.isSheildEnabled);
		Assert.Null(GameObject.FindGameObjectWithTag("PowerShield"));
		// "x" brings the shield back without spending from the save, which stays at 1.
		Play("x");
		Assert.True(Player.isSheildEnabled);
		Assert.Equal(1, Saved().totalShield);
	}

	[Fact]
	public void WingsFlyFiftyUnitsWithCollisionsOff() {
		Start(p => p.totalWings = 1);
		// Wings are spent from the save, hide their panel and set velocity to (0, 5).
		Play("wings");
		Assert.True(Player.isFlyEnabled);
		Assert.False(Game.wingsPanel.activeSelf);
		Assert.Equal(0, Saved().totalWings);
		Assert.Equal(new Vector2(0, 5), Velocity);
		// Tilt steers right during flight, and a hit is ignored.
		Play("tilt 1", "hit", "wait 2");
		Assert.False(Player.dead);
		Assert.True(Velocity.x > 0);
		// Flight still runs at 50.4 and ends by 50.6.
		Play("at 0 50.4");
		Assert.True(Player.isFlyEnabled);
		Play("at 0 50.6");
		Assert.False(Player.isFlyEnabled);
		Assert.True(Player.legCollider.enabled);
		// One frame later the body collider is off until the player is back at base ground plus
		// 0.5.
		Play("wait 1");
		Assert.False(Player.bodyCollider.enabled);
		Play("at 0 " + (Game.baseGround.position.y + 0.5f));
		Assert.True(Player.bodyCollider.enabled);
		Play("f");
		Assert.True(Player.isFlyEnabled);
	}

	[Fact]
	public void PowerUpsAreExclusiveAndNeverWhileDead() {
		Start(p => { p.totalShield = 1; p.totalWings = 1; });
		// Wings are refused while the shield is on, and their saved count stays 1.
		Play("shield", "wings");
		Assert.False(Player.isFlyEnabled);
		Assert.Equal(1, Saved().totalWings);
		Start(p => { p.totalShield = 1; p.totalWings = 1; });
		// A dead player gets neither power-up and nothing is spent.
		Play("hit", "shield", "wings");
		Assert.False(Player.isSheildEnabled || Player.isFlyEnabled);
		Assert.Equal(1, Saved().totalShield);
	}

	[Fact]
	public void DeathHangsFallsAndShowsTheResultWithANewBest() {
		Start(p => p.bestDistance = 1);
		// On death gravity is zeroed and the Player and Ground layers stop colliding, so the
		// player hangs; after 35 frames gravity becomes -30.
		Play("at 0 3.3", "hit");
		Assert.True(Player.dead);
		Assert.Equal(Vector2.zero, Physics2D.gravity);
		Assert.True(Physics2D.GetIgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Ground")));
		Play("wait 35");
		Assert.Equal(-30, Physics2D.gravity.y);
		Play("at 0 -2.3");
		Assert.Equal("fallEnd", PlayerAudio.clip.name);
		// The interstitial is asked for exactly once, on the fiftieth frame after landing, the
		// same frame the result shows.
		int asked = HeyZapMediation.Instance.interstitialsAsked;
		Play("wait 49");
		Assert.False(Game.resultScreenPanel.activeSelf);
		Play("wait 1");
		Assert.Equal(asked + 1, HeyZapMediation.Instance.interstitialsAsked);
		Assert.True(Game.resultScreenPanel.activeSelf);
		// A distance of 2 beats the saved best of 1, so it is shown, saved and sent to the
		// leaderboard.
		Assert.Equal("2", Game.distanceTravelled.text);
		Assert.Equal("2", Game.bestDistance.text);
		Assert.Equal(2, Saved().bestDistance);
		Assert.Equal(new long[] { 2 }, Social.boards["LEADERBOARD_ID"]);
		NinjaAudioControl.control.playJump();
		// A second game over leaves the current clip as it is.
		Game.doGameOver();
		Assert.Equal("jump", PlayerAudio.clip.name);
	}

	[Fact]
	public void NoNewBestIsNeitherSavedNorReported() {
		// Best 9 is higher than this run's distance, so the shown best stays 9 and nothing is
		// reported.
		Start(p => p.bestDistance = 9);
		DieAndShowTheResult();
		Assert.Equal("9", Game.bestDistance.text);
		Assert.Empty(Social.boards);
	}

	[Fact]
	public void PauseStopsTimeAndSoundsPerTheSettings() {
		Start();
		AudioSource sfx = SoundManager.Instance.sfxSource, music = SoundManager.Instance.musicSource;
		Play("pause");
		Assert.Equal(0, Time.timeScale);
		Assert.False(Game.pauseButton.activeSelf);
		Assert.True(Game.pauseScreenPanel.activeSelf);
		Assert.Equal("click", sfx.clip.name);
		Assert.True(sfx.paused && music.paused);
		// Time stays frozen over five paused frames.
		float t = Time.time;
		Play("wait 5");
		Assert.Equal(t, Time.time);
		Play("resume");
		Assert.False(sfx.paused || music.paused);
		Assert.True(sfx.isPlaying);
		Assert.Equal(1, Time.timeScale);
		Start(p => { p.isSfxOn = false; p.isMusicOn = false; });
		// Clearing the clip first shows that, with sound off, pause plays no click and pauses
		// neither source.
		sfx.clip = null;
		Play("pause");
		Assert.Null(sfx.clip);
		Assert.False(sfx.paused || music.paused);
	}

	[Fact]
	public void LeavingRestoresCollisionsAndLoadsTheScene() {
		Start();
		DieAndShowTheResult();
		PlayerController dead = Player;
		// Restart returns true, re-enables the old body collider, lets layers 8 and 10 collide
		// again and builds a new player.
		Assert.True(Play("restart"));
		Assert.True(dead.bodyCollider.enabled);
		Assert.False(Physics2D.GetIgnoreLayerCollision(8, 10));
		Assert.NotEqual(dead, Player);
		DieAndShowTheResult();
		// Leaving to the menu ends the run, so Play returns false.
		Assert.False(Play("resulthome"));
		Assert.Equal("MainMenuScene", Application.loadedLevelName);
		Start();
		Play("pause");
		Assert.False(Play("home"));
		// Home from pause also resets time scale to 1.
		Assert.Equal(1, Time.timeScale);
		Assert.Equal("MainMenuScene", Application.loadedLevelName);
	}

	[Fact]
	public void LeaderboardReportsTheBestNeverNegative() {
		Start();
		DieAndShowTheResult();
		DatabaseManager.Instance.gameData.playerInfo.bestDistance = -5;
		Social.boards.Clear();
		Play("leaderboard");
		// A negative best is reported as 0.
		Assert.Equal(new long[] { 0 }, Social.boards["LEADERBOARD_ID"]);
		Social.signInSucceeds = false;
		// With sign-in failing, nothing more is reported and the single entry stays.
		Play("leaderboard");
		Assert.Single(Social.boards["LEADERBOARD_ID"]);
	}

	[Fact]
	public void PlayerSoundsShareOneSourceAndOnlyTheFallLoops() {
		Start();
		Play("wait 1", "jump");
		Assert.Equal("jump", PlayerAudio.clip.name);
		Play("hit");
		Assert.Equal("hit", PlayerAudio.clip.name);
		Play("wait 35");
		Assert.Equal("fall", PlayerAudio.clip.name);
		// The fall sound loops; playDoubleJump switches clip and clears looping on the same
		// source.
		Assert.True(PlayerAudio.loop);
		NinjaAudioControl.control.playDoubleJump();
		Assert.Equal("doubleJump", PlayerAudio.clip.name);
		Assert.False(PlayerAudio.loop);
	}

	[Fact]
	public void BackKeyQuitsWhenNoAdTakesIt() {
		Start();
		// Back quits the app, and Play returns false.
		Assert.False(Play("esc"));
		Assert.True(Application.quitCalled);
	}
}
