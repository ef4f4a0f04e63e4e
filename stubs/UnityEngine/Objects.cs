// Stand-in for the Unity engine's objects and their life cycle: no rendering, only what the game and
// the example host call.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject can be copied here, since a component fails the cast, and only its
			// own components are copied, shallowly; children are left out and the clone starts
			// active. Unity clones the whole hierarchy and keeps the original's active state.
			var source = (GameObject) original;
			var clone = new GameObject(source.name + "(Clone)");
			foreach (var c in source.components)
			{
				if (c is Transform) continue;
				var copy = c.Clone();
				copy.gameObject = clone;
				clone.components.Add(copy);
				SceneManager.Added(copy);
			}
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			clone.transform.localScale = source.transform.localScale;
			clone.layer = source.layer;
			return clone;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			SceneManager.Keep((GameObject) target);
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;
		public Transform transform;
		public int layer;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			transform.gameObject = this;
			components.Add(transform);
			SceneManager.Created(this);
			foreach (var t in types) if (t != typeof(RectTransform)) AddComponent(t);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// No OnEnable or OnDisable message is sent, unlike Unity.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		public T GetComponent<T>() where T : class
		{
			foreach (var c in components) if (c is T found) return found;
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T) AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var c = (Component) Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			SceneManager.Added(c);
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		internal Component Clone() { return (Component) MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Calls the message method of that name if the script has one, as Unity does.</summary>
		internal void Send(string message)
		{
			var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null && method.GetParameters().Length == 0) method.Invoke(this, null);
		}
	}

	public class Transform : Component
	{
		private Transform m_parent;
		public readonly List<Transform> children = new List<Transform>();
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if (m_parent != null) m_parent.children.Remove(this);
				m_parent = value;
				if (value != null) value.children.Add(this);
			}
		}
	}

	public class RectTransform : Transform
	{
	}

	public static class LayerMask
	{
		static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Lit Terrain" };

		public static int NameToLayer(string layerName) { return Array.IndexOf(s_layers, layerName); }
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Stand-in for Unity's scene loading: the host registers a builder for each scene index, and runs
	/// frames. Message methods (Awake, Start, Update, LateUpdate, OnDestroy, OnApplicationQuit) are
	/// found by name.
	/// </summary>
	public static class SceneManager
	{
		static readonly Dictionary<int, Action> s_builders = new Dictionary<int, Action>();
		static List<GameObject> s_objects = new List<GameObject>();
		static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly HashSet<MonoBehaviour> s_started = new HashSet<MonoBehaviour>();
		static List<MonoBehaviour> s_awaiting;
		static int s_pendingLevel = -1;

		public static void Register(int index, Action build) { s_builders[index] = build; }

		internal static void Created(GameObject go) { s_objects.Add(go); }
		internal static void Keep(GameObject go) { go.kept = true; }

		internal static void Added(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				s_behaviours.Add(mb);
				if (s_awaiting != null) s_awaiting.Add(mb); else mb.Send("Awake");
			}
		}

		internal static void LoadLevel(int index) { s_pendingLevel = index; }

		/// <summary>Replaces every object not kept with the scene's, then wakes the new behaviours.</summary>
		public static void Load(int index)
		{
			foreach (var mb in s_behaviours.ToArray()) if (!mb.gameObject.kept) mb.Send("OnDestroy");
			s_objects = s_objects.FindAll(o => o.kept);
			s_behaviours = s_behaviours.FindAll(b => b.gameObject.kept);
			Time.levelLoadTime = Time.time;
			s_awaiting = new List<MonoBehaviour>();
			s_builders[index]();
			var awake = s_awaiting;
			s_awaiting = null;
			foreach (var mb in awake) mb.Send("Awake");
		}

		/// <summary>One frame: Start where due, Update, then LateUpdate, then a level load asked for.</summary>
		public static void Frame()
		{
			var running = s_behaviours.FindAll(b => b.enabled && b.gameObject.activeInHierarchy);
			foreach (var mb in running)
			{
				if (s_started.Add(mb)) mb.Send("Start");
			}
			foreach (var mb in running) mb.Send("Update");
			foreach (var mb in running) mb.Send("LateUpdate");
			Time.time += Time.deltaTime;
			if (s_pendingLevel >= 0)
			{
				var level = s_pendingLevel;
				s_pendingLevel = -1;
				Load(level);
			}
		}

		/// <summary>Ends every object, as a new start of the application would.</summary>
		public static void Reset()
		{
			foreach (var mb in s_behaviours.ToArray()) mb.Send("OnDestroy");
			s_objects.Clear();
			s_behaviours.Clear();
			s_started.Clear();
			PlayerPrefs.Unload();
		}

		public static void Quit()
		{
			foreach (var mb in s_behaviours.ToArray()) mb.Send("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		public static GameObject Find(string name) { return s_objects.Find(o => o.name == name); }
	}
}
