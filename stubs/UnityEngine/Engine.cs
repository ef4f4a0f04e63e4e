// Stand-in for the Unity engine's services (input, time, settings, sound, sprites): no rendering or
// sound, only the members that the game and the example call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Tab, Escape, Space, BackQuote, Slash,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow, DownArrow, RightArrow, LeftArrow, F1,
		RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
		JoystickButton15, JoystickButton16,
	}

	/// <summary>The host sets the keys held in a frame; each counts as pressed in that frame.</summary>
	public static class Input
	{
		static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

		/// <summary>
		/// GetKeyDown and GetKey read the same set, so a key held over several frames counts as
		/// pressed in each of them, unlike Unity, where GetKeyDown is true only in the frame the
		/// key goes down.
		/// </summary>
		public static void SetKeys(IEnumerable<KeyCode> keys) { s_keys = new HashSet<KeyCode>(keys); }
		public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key); }
		public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
	}

	public static class Time
	{
		internal static float time, levelLoadTime;
		/// <summary>
		/// Every frame lasts exactly 1/30 s here, unlike Unity, which measures the real frame time.
		/// </summary>
		public static float deltaTime { get { return 1f / 30f; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
	}

	public static class Application
	{
		/// <summary>
		/// A settable field here; in Unity, it is a read-only property.
		/// </summary>
		public static string persistentDataPath = ".";

		public static void LoadLevel(int index) { SceneManager.LoadLevel(index); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
	}

	/// <summary>Settings kept as lines of key, kind and value in a file under persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_values;
		static string s_path;

		static Dictionary<string, string> Values
		{
			get
			{
				var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
				if (s_values == null || s_path != path)
				{
					s_path = path;
					s_values = new Dictionary<string, string>();
					if (File.Exists(path))
					{
						foreach (var line in File.ReadAllLines(path))
						{
							var tab = line.IndexOf('\t');
							if (tab > 0) s_values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
					}
				}
				return s_values;
			}
		}

		static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }
		static void Set(string key, object value) { Values[key] = Convert.ToString(value, CultureInfo.InvariantCulture).Replace("\n", " "); }

		public static int GetInt(string key, int defaultValue = 0) { var v = Get(key); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0f) { var v = Get(key); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }

		internal static void Unload() { s_values = null; }

		public static void Save()
		{
			var lines = new List<string>();
			foreach (var pair in Values) lines.Add(pair.Key + "\t" + pair.Value);
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(s_path, lines);
		}
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		public int sortingLayerID;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public readonly Renderer renderer = new Renderer();
		public int playCount;
		public void Play() { ++playCount; }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public int playCount;
		public void Play() { ++playCount; }
	}

	public class TextAsset : Object
	{
		public string text;
		public TextAsset(string text) { this.text = text; }
	}

	public class Camera : Behaviour
	{
		static Camera s_main;
		public Camera() { s_main = this; }
		public static Camera main { get { return s_main; } }
	}
}
