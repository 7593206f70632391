// Stand-in for the Unity engine's saved preferences, web requests, ping, the phone's sensors,
// its Java bridge and sound, with only the members that the app's scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	/// <summary>Ints and strings kept across runs in one file.</summary>
	public static class PlayerPrefs
	{
		public static string FilePath = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		// Each value is stored with a letter for its kind: "i" int, "s" string.
		static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
			? File.ReadLines(FilePath).Select(line => line.Split('\t', 2)).ToDictionary(pair => pair[0], pair => pair[1])
			: new Dictionary<string, string>();

		internal static void Reload() => values = null;

		public static void Save() => File.WriteAllLines(FilePath, Values.Select(pair => pair.Key + "\t" + pair.Value));

		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static void DeleteKey(string key) => Values.Remove(key);

		public static void SetInt(string key, int value) => Values[key] = "i" + value;

		public static void SetString(string key, string value) => Values[key] = "s" + value;

		public static int GetInt(string key) => Values.TryGetValue(key, out var value) && value[0] == 'i' ? int.Parse(value.Substring(1)) : 0;

		public static string GetString(string key) => Values.TryGetValue(key, out var value) && value[0] == 's' ? value.Substring(1) : "";
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
	}

	/// <summary>A real HTTP POST of the form, done when it is made; it honours the http_proxy setting.</summary>
	public class WWW
	{
		public string text = "";
		public string error;

		public WWW(string url, WWWForm form)
		{
			var proxy = Environment.GetEnvironmentVariable("http_proxy");
			var handler = new HttpClientHandler { UseProxy = proxy != null, Proxy = proxy == null ? null : new WebProxy(proxy) };
			try
			{
				using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
				var response = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
				text = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { error = e.GetBaseException().Message; }
		}
	}

	/// <summary>A real ICMP echo, sent when made: done once a reply came, never when none did.</summary>
	public class Ping
	{
		public readonly bool isDone;

		public Ping(string address)
		{
			try { isDone = new System.Net.NetworkInformation.Ping().Send(address, 1000).Status == IPStatus.Success; }
			catch (Exception) { }
		}
	}

	/// <summary>The phone's sensors, whose values the host sets.</summary>
	public static class Input
	{
		public static LocationService location;
		public static Gyroscope gyro;
		public static Compass compass;

		static Input() => Reset();

		internal static void Reset()
		{
			location = new LocationService();
			gyro = new Gyroscope();
			compass = new Compass();
		}
	}

	public class LocationService
	{
		public bool isEnabledByUser = true;
		public LocationInfo lastData;

		public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) => Debug.Log("Location service started");
	}

	/// <summary>A fix; timestamp is the simulated time it came at, 0 before the first.</summary>
	public struct LocationInfo
	{
		public float latitude;
		public float longitude;
		public float horizontalAccuracy;
		public double timestamp;
	}

	public class Gyroscope
	{
		public Vector3 gravity;
	}

	public class Compass
	{
		public bool enabled;
	}

	/// <summary>Calls the static methods of the stand-in class whose full name it is given.</summary>
	public class AndroidJavaClass
	{
		readonly Type type;

		public AndroidJavaClass(string className) =>
			type = AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(className)).First(found => found != null);

		public T CallStatic<T>(string methodName, params object[] args) => (T)type.GetMethod(methodName).Invoke(null, args);
	}

	public static class AndroidJNI
	{
		public static void AttachCurrentThread() { }
	}

	public class AudioSource : Component
	{
		public void Play() => Debug.Log("Sound: " + gameObject.name);
	}
}
