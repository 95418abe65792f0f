/*
 * Tests the game through the same command lines that `Main` reads, checking the scene's objects,
 * the engine statics and the captured console output. xUnit makes a new instance for each test, so
 * the constructor resets the statics that an earlier test may leave changed and builds a fresh
 * flight scene. Tests that need the menu load it themselves.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class, so that no two tests share the engine's static state at once.
public class GameTests {
	/// <summary>
	/// Holds KBLeft at -1 for 60 frames, then at 1 for 60. Tests expect this to give positive y, z
	/// and x velocity.
	/// </summary>
	static readonly string[] _leftFlap = { "KBLeft -1", "run 60", "KBLeft 1", "run 60" };
	readonly StringWriter _out = new StringWriter();

	public GameTests() {
		// Collects the "… plays its sound" lines that `AudioSource.Play` writes, so tests can look
		// for them.
		Console.SetOut(_out);
		// Pausing, winning and losing leave timeScale at 0, an exit leaves quit set, and axes
		// persist, so all three are reset here.
		Time.timeScale = 1;
		Application.quit = false;
		Input.axes.Clear();
		Program.load(1);
	}

	static void run(params string[] lines) {
		foreach (var line in lines) Program.command(line);
	}

	static bool shown(string name) => Program.find(name).activeSelf;
	static Transform bird => Program.find("Bird").transform;
	static Rigidbody body => Program.find("Bird").rigidbody;

	[Fact]
	public void menuStartsTimeAndPlayGameLoadsLevel1() {
		// Set to 0 first, so the assert shows that loading the menu puts time back to 1.
		Time.timeScale = 0;
		Program.load(0);
		Assert.Equal(1, Time.timeScale);
		run("click playGame");
		Assert.Equal(1, Application.loadedLevel);
		Assert.NotNull(Program.find("Bird"));
	}

	[Fact]
	public void creditsToggleAndExitGoesBackThenQuits() {
		Program.load(0);
		run("click credits");
		Assert.True(shown("credits") && !shown("options"));
		run("click credits");
		Assert.True(shown("options") && !shown("credits"));
		// With the credits shown, the test expects exit only to return to the options. The second
		// exit quits, and `command` returns false.
		run("click credits", "click exit");
		Assert.True(shown("options") && !shown("credits"));
		Assert.False(Program.command("click exit"));
	}

	[Fact]
	public void pauseStopsTimeUntilPauseOrUnPause() {
		body.velocity = new Vector3(0, 0, 10);
		run("KBLeft -1", "press Pause", "run 10");
		Assert.Equal(0, Time.timeScale);
		Assert.True(shown("PauseMenu"));
		// The bird has velocity but hasn't moved: with timeScale 0, `deltaTime` is 0.
		Assert.Equal(new Vector3(0, 0, 0), bird.position);
		Assert.Equal(0, Program.find("LeftWingPivot").transform.localEulerAngles.x);
		run("press Pause", "run 1");
		Assert.Equal(1, Time.timeScale);
		Assert.False(shown("PauseMenu"));
		// Pauses again, then checks that clicking UnPause resumes just as Pause does.
		run("press Pause", "run 1", "click UnPause");
		Assert.Equal(1, Time.timeScale);
		Assert.False(shown("PauseMenu"));
	}

	[Fact]
	public void hittingTheTargetWins() {
		run("hit Target");
		Assert.Equal(0, Time.timeScale);
		Assert.True(shown("VictoryMenu") && !shown("GameoverMenu"));
		Assert.DoesNotContain("Bird plays", _out.ToString());
	}

	[Fact]
	public void hittingAnythingElseEndsTheGame() {
		// The test expects z 125 to be reported as 12m.
		bird.position = new Vector3(0, 0, 125);
		run("hit Rock");
		Assert.Contains("Bird plays", _out.ToString());
		Assert.Equal(0, Time.timeScale);
		Assert.True(shown("GameoverMenu") && !shown("VictoryMenu"));
		Assert.Equal("You got as far as 12m", Program.find("Highscore").GetComponent<Text>().text);
	}

	[Fact]
	public void retryReloadsRunningAndGoToMenuLeaves() {
		run("hit Rock", "click Retry");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(1, Application.loadedLevel);
		Assert.False(shown("GameoverMenu"));
		run("click goToMenu");
		Assert.Equal(0, Application.loadedLevel);
		Assert.True(shown("options"));
	}

	[Fact]
	public void prideRockPlaysForTheBirdOnly() {
		run("enter Eagle");
		Assert.DoesNotContain("PrideRock plays", _out.ToString());
		run("enter Bird");
		Assert.Contains("PrideRock plays", _out.ToString());
	}

	[Fact]
	public void bothWingsAtTheirExtremesDive() {
		run("LeftVertical -1", "run 1");
		Assert.Equal(0, body.velocity.y);
		run("RightVertical 1", "run 1");
		// The expected value is -80 times one frame's `deltaTime` (1/60), compared to 4 decimal
		// places.
		Assert.Equal(-80f / 60, body.velocity.y, 4);
	}

	[Fact]
	public void velocityIsClamped() {
		body.velocity = new Vector3(3, 100, 100);
		run("run 1");
		// Expected clamps: y to ±50, z to 0..20, x left as it is.
		Assert.Equal(new Vector3(3, 50, 20), body.velocity);
		body.velocity = new Vector3(0, -100, -5);
		run("run 1");
		Assert.Equal(new Vector3(0, -50, 0), body.velocity);
	}

	[Fact]
	public void flappingWingsLiftPushForwardAndSteer() {
		run(_leftFlap);
		var v = body.velocity;
		Assert.True(v.y > 0 && v.z > 0 && v.x > 0);
		run("KBRight 1", "run 60", "KBRight -1", "run 60");
		Assert.True(body.velocity.x < v.x && body.velocity.y > v.y);
	}

	[Fact]
	public void liftIsCutToAHundredthAboveTheVerticalLimit() {
		run(_leftFlap);
		var low = body.velocity;
		Program.load(1);
		// From y 300 the same flap is expected to give a hundredth of the lift and the same
		// forward push.
		bird.position = new Vector3(0, 300, 0);
		run(_leftFlap);
		Assert.Equal(low.y / 100, body.velocity.y, 4);
		Assert.Equal(low.z, body.velocity.z, 4);
	}

	[Fact]
	public void stickAimsTheWingAtItsAngle() {
		run("LeftHorizontal 1", "LeftVertical 1", "run 100");
		// The stick at (1, 1) is expected to bring the wing to 45 degrees, the angle of that
		// direction, within 100 frames.
		Assert.Equal(45, Program.find("LeftWingPivot").transform.localEulerAngles.x, 3);
	}

	[Fact]
	public void distanceTextShowsTheMetresFlown() {
		body.velocity = new Vector3(0, 0, 15);
		run("run 100");
		// z 15 for 100 frames at 1/60 is 25 units flown.
		Assert.Equal("Traversed: 2 meters!", Program.find("DistanceText").GetComponent<Text>().text);
	}
}
