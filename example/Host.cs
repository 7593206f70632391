// The host example: it plays the engine's part for the app's scene, which is not in the repo.
// It builds the scene in code, runs its frames in simulated time and takes commands on
// standard input; the first argument is the address that Manager pings (127.0.0.1 by default).
using System;
using System.Linq;
using UnityEngine;
using com.dorriria.drivehelp;

public static class Host
{
	// Screens and buttons that the scene starts with hidden.
	static readonly string[] Hidden = { "EULA", "MainMenu", "GOTutorial", "GOWideTutorial", "GONormalScreen", "TripEndButton", "CydazaAd", "CydazaAdSmall" };

	/// <summary>
	/// Set by the quit command, or by Application.Quit through the handler below. Main's read loop
	/// and the wait command both stop on it.
	/// </summary>
	public static bool Quit;

	/// <summary>
	/// This runs once per process, so the handler stays subscribed across repeated Build calls.
	/// </summary>
	static Host() => Application.quitting += () => Quit = true;

	public static void Main(string[] args)
	{
		Build(args.Length > 0 ? args[0] : "127.0.0.1");
		string line;
		while (!Quit && (line = Console.ReadLine()) != null)
			Run(line);
		PlayerPrefs.Save();
	}

	/// <summary>A start: the scene's objects wired as the inspector would, then its first frame.</summary>
	public static Manager Build(string pingAddress)
	{
		// Starts from an empty scene: time at zero, no coroutines, PlayerPrefs read again from its
		// file and fresh sensors. A second Build therefore never sees the previous one's objects.
		Engine.Reset();
		Language.SwitchLanguage("EN");
		// Cleared so that a Build after a quit command gives a running host again.
		Quit = false;
		var radar = Add<RadarManager>("RadarManager");
		// The loop below fills these array slots. Wire then skips these fields because they are no
		// longer null.
		radar.Blips = new Transform[10];
		radar.Sprites = new UISprite[10];
		radar.Radars = new Transform[10];
		radar.Labels = new GameObject[10];
		for (int i = 0; i < 10; i++)
		{
			var label = Add<RadarLabel>("RadarLabel" + i);
			label.Lejbl = label.gameObject.AddComponent<UILabel>();
			radar.Labels[i] = label.gameObject;
			// Named creates the Blip and Radar objects, and index i pairs each of them with the
			// label of the same index.
			radar.Blips[i] = label.Blip = Named("Blip" + i).transform;
			radar.Sprites[i] = radar.Blips[i].gameObject.AddComponent<UISprite>();
			radar.Radars[i] = Named("Radar" + i).transform;
		}
		var manager = Add<Manager>("Manager");
		manager.PingAddress = pingAddress;
		manager.Reports = new Vector3[10];
		manager.AccuracySprite = Enumerable.Range(0, 5).Select(i => Add<UISprite>("AccuracySprite" + i)).ToArray();
		manager.ClosestPoliceBlip = radar.Blips[0];
		manager.LanguageSelector = Add<LanguageSelector>("EN");
		manager.LanguageSelector.LanguageAbbrev = "EN";
		Add<LanguageSelector>("SR").LanguageAbbrev = "SR";
		Add<TutorialChecker>("TutorialChecker").GOMainMenu = Named("MainMenu");
		Add<AdLink>("AdLink").URL = "https://ads.example/drive";
		Add<StartTrip>("TripStartButton");
		Add<EndTrip>("TripEndButton");
		Add<AdMobGUIManager>("AdMobAndroid");
		// Each component is put on an object named after its own type, so a click command using
		// the type's name reaches it.
		foreach (var type in new[] { typeof(RadarScanRotator), typeof(CopyXPosition), typeof(AcceptEULA), typeof(SendReport), typeof(RefreshGPS), typeof(ResetNudge), typeof(FakeHit), typeof(gipiestest), typeof(GPSReceiver), typeof(LangDemoJS) })
			Named(type.Name).AddComponent(type);
		// ToList takes a snapshot because Wire's Named calls add objects to Engine.Objects, which
		// would break a live enumeration. Objects made during wiring are not wired themselves.
		foreach (var component in Engine.Objects.ToList().SelectMany(o => o.GetComponents<Component>()))
			Wire(component);
		// Hidden after wiring so the names already exist, and before the first frame. Frame starts
		// only active objects, so these behaviours get Start only once shown.
		foreach (var name in Hidden)
			Named(name).SetActive(false);
		Engine.Frame();
		return manager;
	}

	/// <summary>Each empty object field gets the object named after it, with the component the field's type asks for.</summary>
	static void Wire(Component component)
	{
		foreach (var field in component.GetType().GetFields())
		{
			// Fields already set, such as the radar arrays and PingAddress, are kept. Value-type
			// fields are never null, so they are skipped here as well.
			if (field.GetValue(component) != null)
				continue;
			if (field.FieldType == typeof(GameObject))
				field.SetValue(component, Named(field.Name));
			else if (field.FieldType.IsSubclassOf(typeof(Component)))
				field.SetValue(component, Named(field.Name).GetComponent(field.FieldType) ?? Named(field.Name).AddComponent(field.FieldType));
		}
	}

	/// <summary>
	/// The first object with the name wins. A missing one is made, and its constructor registers it
	/// in Engine.Objects, so the next lookup finds that same object.
	/// </summary>
	static GameObject Named(string name) => Engine.Objects.FirstOrDefault(o => o.name == name) ?? new GameObject(name);

	static T Add<T>(string name) where T : Component => Named(name).AddComponent<T>();

	public static void Run(string line)
	{
		// A blank line splits into no words, so FirstOrDefault gives null and the first case
		// ignores it.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (words.FirstOrDefault())
			{
				case null:
					break;
				case "click":
					// Looked up without Named so that a wrong name is reported instead of creating
					// a new object.
					var target = Engine.Objects.FirstOrDefault(o => o.name == words[1]);
					if (target == null || !target.activeSelf)
						Console.WriteLine(words[1] + (target == null ? " is not in the scene" : " is hidden and can't be tapped"));
					else
						target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					break;
				case "send":
					// The second word is the method and an optional third is passed as its string
					// argument. With the default RequireReceiver, a method that no component has
					// is logged.
					Named("Manager").SendMessage(words[1], words.Length > 2 ? words[2] : null);
					break;
				case "set":
					PlayerPrefs.SetString(words[1], string.Join(" ", words.Skip(2)));
					break;
				case "gps":
					Input.location.isEnabledByUser = words[1] != "off";
					if (words[1] != "off")
					{
						// Build's first frame leaves Time.time above zero, and GPSTest treats
						// timestamp 0 as no fix, so any fix given here counts. "gps off" keeps the
						// last fix.
						Input.location.lastData = new LocationInfo { latitude = float.Parse(words[1]), longitude = float.Parse(words[2]), horizontalAccuracy = float.Parse(words[3]), timestamp = Time.time };
						GPSTest.speed = float.Parse(words[4]);
					}
					break;
				case "wait":
					// Seconds become whole frames at the current step. At the default 1/30 s, wait
					// 1.5 is Round(45) = 45 frames, while wait 0.01 rounds to 0 and runs none.
					for (int frame = (int)Math.Round(float.Parse(words[1]) / Time.deltaTime); frame > 0 && !Quit; frame--)
						Engine.Frame();
					break;
				case "show":
					foreach (var o in Engine.Objects.Where(o => words.Length < 2 || o.name == words[1]))
						Console.WriteLine(Describe(o, words.Length > 1));
					// These labels come from the last frame's OnGUI pass, because Frame clears the
					// list before drawing.
					foreach (var text in GUI.labels)
						Console.WriteLine("GUI label: " + text);
					break;
				case "quit":
					Quit = true;
					break;
				default:
					Console.WriteLine("Unknown command: " + line);
					break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
		{
			Console.WriteLine("Can't read: " + line);
		}
	}

	static string Describe(GameObject o, bool full)
	{
		var text = o.name + (o.activeSelf ? " active" : " hidden");
		if (o.GetComponent<UILabel>() is UILabel label)
			text += " label \"" + label.text + "\" " + label.color;
		if (o.GetComponent<UISprite>() is UISprite sprite)
			text += " sprite " + sprite.color;
		if (o.GetComponent<UIButton>() is UIButton button)
			text += button.isEnabled ? " button enabled" : " button disabled";
		if (full)
			text += " position " + o.transform.position + " rotation " + o.transform.rotation + " scale " + o.transform.localScale;
		return text;
	}
}
