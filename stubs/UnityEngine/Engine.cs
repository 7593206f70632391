// Stand-in for the Unity engine: game objects, components, messages, coroutines and a frame loop
// in simulated time, with only the members that the app's scripts and the host example use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
	}

	/// <summary>No parent hierarchy: world and local values are the same.</summary>
	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 localPosition { get => position; set => position = value; }
		public Quaternion localRotation { get => rotation; set => rotation = value; }
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		/// <summary>
		/// Unlike Unity, which returns a Coroutine handle, this returns nothing. In both, the
		/// routine runs to its first yield at once.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);

		public void StartCoroutine_Auto(IEnumerator routine) => Engine.Run(routine);

		public static void print(object message) => Debug.Log(message);
	}

	public class GameObject
	{
		public string name;
		public readonly Transform transform;
		public bool activeSelf { get; private set; } = true;
		readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)AddComponent(typeof(Transform));
			Engine.Objects.Add(this);
		}

		public void SetActive(bool value) => activeSelf = value;

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

		public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		/// <summary>Calls the method on every component that has it; one that returns IEnumerator runs as a coroutine.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (var component in GetComponents<Component>())
			{
				var method = component.GetType().GetMethod(methodName);
				if (method == null)
					continue;
				received = true;
				object result;
				try { result = method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value }); }
				catch (TargetInvocationException e) { Debug.Log(e.InnerException); continue; }
				if (result is IEnumerator routine)
					Engine.Run(routine);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	/// <summary>The frame loop that the host calls, and the scene's objects.</summary>
	public static class Engine
	{
		public static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<(IEnumerator body, int frame, float resumeAt)> routines = new();

		/// <summary>A new start: no objects, time from zero, PlayerPrefs read again and the phone's sensors as new.</summary>
		public static void Reset()
		{
			Objects.Clear();
			routines.Clear();
			GUI.labels.Clear();
			Time.Reset();
			Application.targetFrameRate = -1;
			PlayerPrefs.Reload();
			Input.Reset();
		}

		/// <summary>Runs a coroutine up to its next yield and keeps it while it has more.</summary>
		internal static void Run(IEnumerator body)
		{
			try
			{
				if (body.MoveNext())
					routines.Add((body, Time.frameCount, Time.time + (body.Current is WaitForSeconds wait ? wait.seconds : 0)));
			}
			catch (Exception e) { Debug.Log(e); }
		}

		public static void Frame()
		{
			Time.Advance();
			var behaviours = Objects.Where(o => o.activeSelf).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
			foreach (var behaviour in behaviours.Where(b => !b.started))
			{
				behaviour.started = true;
				Call(behaviour, "Start");
			}
			foreach (var behaviour in behaviours)
				Call(behaviour, "Update");
			foreach (var routine in routines.ToList())
			{
				if (routine.frame < Time.frameCount && routine.resumeAt <= Time.time)
				{
					routines.Remove(routine);
					Run(routine.body);
				}
			}
			GUI.labels.Clear();
			foreach (var behaviour in behaviours)
				Call(behaviour, "OnGUI");
		}

		static void Call(MonoBehaviour behaviour, string name)
		{
			try { behaviour.GetType().GetMethod(name, Type.EmptyTypes)?.Invoke(behaviour, null); }
			catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
		}
	}

	public static class Time
	{
		static double elapsed;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		/// <summary>
		/// In Unity this is real time since start-up, but in this stub it equals the simulated
		/// time.
		/// </summary>
		public static float realtimeSinceStartup => time;
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			elapsed = 0;
			deltaTime = time = 0;
			frameCount = 0;
		}

		internal static void Advance()
		{
			// Every frame here lasts a fixed 1/targetFrameRate, or 1/30 s when none is set, unlike
			// Unity's measured frame time.
			deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
			elapsed += deltaTime;
			time = (float)elapsed;
			frameCount++;
		}
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static event Action quitting;

		/// <summary>
		/// This only raises quitting. Unity's Quit also ends a built player.
		/// </summary>
		public static void Quit() => quitting?.Invoke();
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class GUI
	{
		/// <summary>What was drawn in the last frame.</summary>
		public static readonly List<string> labels = new List<string>();

		public static void Label(Rect position, string text) => labels.Add(text);
	}

	public static class Screen
	{
		public static int width = 1920;
		public static int height = 1080;
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
