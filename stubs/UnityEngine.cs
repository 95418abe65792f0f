// A plain stand-in for the Unity engine (its old 4.x API), which can't be had here: only the
// members that the scripts in src/ and the example call. It draws nothing and plays no sound;
// example/Program.cs does the engine's part of building scenes and running frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Rad2Deg = 57.29578f;
		public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		// From a towards b by the fraction t of the short way round, t clamped to 0..1.
		public static float LerpAngle(float a, float b, float t) => a + (((b - a) % 360 + 540) % 360 - 180) * Clamp(t, 0, 1);
	}

	public static class Time {
		public static float timeScale = 1;
		// One frame at 60 a second, scaled: 0 while time is stopped.
		public static float deltaTime => timeScale / 60;
	}

	// Answers what the example was told: axis values, and buttons pressed for the next frame.
	public static class Input {
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static HashSet<string> buttonsDown = new HashSet<string>();
		public static float GetAxis(string name) => axes.TryGetValue(name, out var value) ? value : 0;
		public static bool GetButtonDown(string name) => buttonsDown.Contains(name);
	}

	// A load asked for is left in levelToLoad, and the example builds that scene.
	public static class Application {
		public static string[] levels = { };
		public static int loadedLevel, levelToLoad = -1;
		public static bool quit;
		public static void LoadLevel(string name) { LoadLevel(Array.IndexOf(levels, name)); }
		public static void LoadLevel(int index) { levelToLoad = index; }
		public static void Quit() { quit = true; }
	}

	public class GameObject {
		public string name, tag = "Untagged";
		public Transform transform;
		public bool activeSelf { get; private set; } = true;
		readonly List<Component> _components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public void SetActive(bool value) { activeSelf = value; }
		public T GetComponent<T>() where T : Component => _components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new() {
			var component = new T { gameObject = this };
			_components.Add(component);
			return component;
		}

		// Calls the named method, private ones too, on each script of this object that has it.
		public void SendMessage(string method, object value = null) {
			foreach (var script in _components.OfType<MonoBehaviour>()) {
				var m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				m?.Invoke(script, m.GetParameters().Length == 0 ? null : new[] { value });
			}
		}
	}

	public class Component {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	}

	public class Transform : Component {
		public Vector3 position, localEulerAngles;
		readonly List<Transform> _children = new List<Transform>();

		public void SetParent(Transform parent) { parent._children.Add(this); }
		public Transform Find(string name) => _children.Find(child => child.gameObject.name == name);
		public Transform FindChild(string name) => Find(name);
	}

	public class MonoBehaviour : Component { }
	public class Collider : Component { }

	public class Collision {
		public Transform transform;
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		// Mass 1: the force is added to the velocity.
		public void AddForce(Vector3 force) { velocity = velocity + force; }
	}

	// The speakers' stand-in: says which object plays.
	public class AudioSource : Component {
		public void Play() { Console.WriteLine(gameObject.name + " plays its sound"); }
	}
}

namespace UnityEngine.UI {
	public class Text : MonoBehaviour {
		public string text = "";
	}
}
