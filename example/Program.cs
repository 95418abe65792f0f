// Plays the engine's part: builds the scenes, runs frames, and hands typed input, clicks and
// collisions to the scripts in src/. One command a line from standard input; the state after each.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	/// <summary>
	/// Verbs that `command` accepts with a float after them. The value goes into `Input.axes` and
	/// stays there until set again, so `GetAxis` keeps returning it on every later frame. Any other
	/// word followed by a number is reported as unknown.
	/// </summary>
	static readonly string[] _axes = { "LeftHorizontal", "LeftVertical", "KBLeft", "RightHorizontal", "RightVertical", "KBRight" };
	/// <summary>
	/// The only method names a `click` may send. `send` passes the name to every object in the
	/// scene, so each script that has a method of that name runs it.
	/// </summary>
	static readonly string[] _handlers = { "playGame", "credits", "exit", "UnPause", "Retry", "goToMenu" };
	/// <summary>
	/// `_scene` holds each object made by `add` and is what `find` searches. `_panels` is the
	/// subset whose `activeSelf` appears in `state`, in build order. `load` empties both.
	/// </summary>
	static readonly List<GameObject> _scene = new List<GameObject>(), _panels = new List<GameObject>();

	static Program() {
		// The build order: index 0 is the menu scene and 1 the flight scene. `LoadLevel` by name
		// looks its index up here, and `state` prints the name at `loadedLevel`.
		Application.levels = new[] { "MainMenu", "Level1" };
	}

	public static void Main() {
		load(0);
		Console.WriteLine(state());
		string line;
		while ((line = Console.ReadLine()) != null && command(line)) { }
	}

	/// <summary>
	/// Gives the first object added with that name, or null. Objects made by `tagged` are never in
	/// `_scene`, so they can't be found.
	/// </summary>
	public static GameObject find(string name) => _scene.Find(o => o.name == name);

	static GameObject add(string name, GameObject parent = null) {
		var o = new GameObject(name);
		// Parenting only adds the child to the parent's list, so `Transform.Find` can reach it by
		// name. Positions are not combined.
		if (parent != null) o.transform.SetParent(parent.transform);
		_scene.Add(o);
		return o;
	}

	static GameObject panel(string name, GameObject parent, bool shown) {
		var o = add(name, parent);
		// Hiding only sets a flag. `SendMessage` doesn't check `activeSelf`, so hidden panels
		// still get every message.
		o.SetActive(shown);
		_panels.Add(o);
		return o;
	}

	static GameObject wingPivot(string name, GameObject bird) {
		var pivot = add(name, bird);
		add("wing", pivot).AddComponent<AudioSource>();
		return pivot;
	}

	// Builds the scene afresh, as in the build order, and starts its scripts.
	public static void load(int level) {
		// Both lists are cleared so objects from the previous scene can't be found. `levelToLoad`
		// is reset so that `command` doesn't load the same scene again.
		_scene.Clear();
		_panels.Clear();
		Application.loadedLevel = level;
		Application.levelToLoad = -1;
		if (level == 0) {
			var menu = add("Menu").AddComponent<MainMenuScript>();
			menu._options = panel("options", null, true);
			menu._credits = panel("credits", null, false);
		} else {
			var bird = add("Bird");
			bird.tag = "Bird";
			bird.AddComponent<Rigidbody>();
			bird.AddComponent<AudioSource>();
			var player = bird.AddComponent<PlayerController>();
			player._leftWingPivot = wingPivot("LeftWingPivot", bird);
			player._rightWingPivot = wingPivot("RightWingPivot", bird);
			player._uiCanvas = add("Canvas");
			add("DistanceText", player._uiCanvas).AddComponent<Text>();
			panel("PauseMenu", player._uiCanvas, false);
			panel("VictoryMenu", player._uiCanvas, false);
			add("Highscore", panel("GameoverMenu", player._uiCanvas, false)).AddComponent<Text>();
			var rock = add("PrideRock");
			rock.AddComponent<AudioSource>();
			rock.AddComponent<PrideRockTrigger>();
		}
		// `Start` goes out only after the whole scene is built, so each script's `Start` can find
		// its sibling objects.
		send("Start");
	}

	static void send(string method, object value = null) {
		// Loops over a copy, so the loop survives `_scene` changing while a message runs.
		foreach (var o in _scene.ToList()) o.SendMessage(method, value);
	}

	static void frame() {
		// `Update` sees the buttons pressed since the last frame. Clearing them afterwards makes a
		// press last exactly one frame, while axes persist. Movement uses `deltaTime`: velocity z
		// 15 for 100 frames at timeScale 1 moves 15/60·100 = 25, and at timeScale 0 nothing moves.
		send("Update");
		Input.buttonsDown.Clear();
		var bird = find("Bird");
		if (bird != null) bird.transform.position += bird.rigidbody.velocity * Time.deltaTime;
	}

	// The other object in a collision or a trigger.
	static GameObject tagged(string tag) => new GameObject(tag) { tag = tag };

	// Runs one command; false once the game has quit.
	public static bool command(string line) {
		// A line must have exactly two words. Otherwise `verb` is "", nothing matches, and the
		// line counts as unknown: "run 60" works, but "run" alone or "run 1 2" does not.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var arg = words.Length == 2 ? words[1] : null;
		var verb = arg == null ? "" : words[0];
		if (_axes.Contains(verb) && float.TryParse(arg, out var value)) Input.axes[verb] = value;
		else if (verb == "press") Input.buttonsDown.Add(arg);
		else if (verb == "run" && int.TryParse(arg, out var frames)) while (frames-- > 0) frame();
		else if (verb == "click" && _handlers.Contains(arg)) send(arg);
		else if (verb == "hit") find("Bird")?.SendMessage("OnCollisionEnter", new Collision { transform = tagged(arg).transform });
		else if (verb == "enter") find("PrideRock")?.SendMessage("OnTriggerEnter", tagged(arg).AddComponent<Collider>());
		else {
			// Returns without printing the state. The line still counts as handled, so `Main`
			// keeps reading.
			Console.WriteLine("unknown command: " + line);
			return true;
		}
		// A level asked for by a handler is built only after that handler returns. The quit check
		// comes after it, so quitting wins over printing.
		if (Application.levelToLoad >= 0) load(Application.levelToLoad);
		if (Application.quit) {
			Console.WriteLine("The game has quit.");
			return false;
		}
		Console.WriteLine(state());
		return true;
	}

	/// <summary>
	/// Throws if the object or its `Text` is missing. `state` calls it only once the bird exists,
	/// when both texts do too.
	/// </summary>
	static string text(string name) => find(name).GetComponent<Text>().text;

	public static string state() {
		var s = $"{Application.levels[Application.loadedLevel]}, time {Time.timeScale}, shown: {string.Join(" ", _panels.Where(p => p.activeSelf).Select(p => p.name))}";
		var bird = find("Bird");
		if (bird == null) return s;
		return s + $"\n  bird at {bird.transform.position}, velocity {bird.rigidbody.velocity}, wings {find("LeftWingPivot").transform.localEulerAngles.x:0.#} {find("RightWingPivot").transform.localEulerAngles.x:0.#}"
			+ $"\n  {text("DistanceText")} | {text("Highscore")}";
	}
}
