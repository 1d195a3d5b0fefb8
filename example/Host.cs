// The game's start: does the engine's part on the UnityEngine stand-in. It registers blank
// placeholder assets, builds each scene with just the objects that the scripts look up, loads
// MainScene, then reads commands from standard input, one a line:
//   click NAME | key NAME | touch X | wait SECONDS | show
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Host {
	/// <summary>
	/// Runs before Main, Start or Run first touches Host, so every asset and scene builder is
	/// registered before MainScene loads.
	/// </summary>
	static Host() {
		// Fourteen car prefabs, Car01_low to Car14_low: the "00" format pads a single digit, so 1
		// gives "01".
		for (int i = 1; i <= 14; i++) {
			GameObject car = new GameObject("Car" + i.ToString("00") + "_low");
			car.AddComponent<Car>();
			// A box half as wide and half as high as the default 1 by 1 by 1, and 1 deep along the
			// road.
			car.AddComponent<Collider>().size = new Vector3(0.5f, 0.5f, 1f);
			// AddAsset takes the car out of Engine.objects, so Find and the frame loop never see
			// the prefab itself, only its clones.
			Engine.AddAsset("Prefabs/cars/" + car.name, car);
		}
		foreach (string sound in new[] { "touch", "slide", "carstop", "musicMain", "musicMap1", "musicMap2" }) {
			Engine.AddAsset("Sounds/" + sound, new AudioClip { name = sound });
		}
		Engine.scenes["MainScene"] = MainScene;
		Engine.scenes["MapsScene"] = MapsScene;
		// Maps 1 and 2 get a Spotlight object and map 3 gets none.
		Engine.scenes["Map1Scene"] = () => Map(true);
		Engine.scenes["Map2Scene"] = () => Map(true);
		Engine.scenes["Map3Scene"] = () => Map(false);
	}

	public static void Main() {
		Start();
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) Run(line);
	}

	public static void Start() {
		// Cleared here so that a start after buttonExit or Escape runs frames again; the tests
		// rely on this between starts.
		Engine.quit = false;
		Engine.Load("MainScene");
	}

	public static void Run(string command) {
		// A limit of two pieces keeps the rest of the line whole as the argument, and a bare
		// command gets the empty string.
		string[] words = command.Trim().Split(' ', 2);
		string argument = words.Length > 1 ? words[1] : "";
		switch (words[0]) {
			case "click":
				// A second of frames: the button's pulse, then what it starts, such as a slide.
				Press(argument);
				Frames(50);
				break;
			case "key":
				// Enum.Parse throws for a name outside KeyCode. The key is down for this one frame
				// only, because Engine.Frame clears keysDown.
				Input.keysDown.Add(Enum.Parse<KeyCode>(argument));
				Frames(1);
				break;
			case "touch":
				// The touch sits at Screen.height / 2, which is 240 with the stub's 480, so only X
				// varies. Like a key, it lasts one frame.
				Input.touches.Add(new Touch { phase = TouchPhase.Began, position = new Vector2(float.Parse(argument), Screen.height / 2) });
				Frames(1);
				break;
			case "wait":
				// Seconds become frames of Engine.frameTime: "wait 10" runs 10 / 0.02 = 500
				// frames.
				Frames((int)Math.Round(double.Parse(argument) / Engine.frameTime));
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("unknown command: " + command);
				break;
		}
	}

	public static void Press(string button) {
		// Sends only OnMouseDown and runs no frame. If no active object has this name, Find
		// returns null and this call throws.
		GameObject.Find(button).BroadcastMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
	}

	public static void Frames(int count) {
		// Stops as soon as a frame sets quit, so a click that quits does not run the remaining
		// frames.
		for (int i = 0; i < count && !Engine.quit; i++) Engine.Frame();
	}

	static void Show() {
		Console.WriteLine("scene " + Application.loadedLevelName);
		// Inactive objects are left out, as Find leaves them out.
		foreach (GameObject g in Engine.objects.Where(g => g.activeSelf)) {
			GUIText text = g.GetComponent("GUIText") as GUIText;
			Console.WriteLine(FormattableString.Invariant($"  {g.name} [{g.tag}] at {g.transform.position} rotation.y {g.transform.rotation.y:0.###} scale {g.transform.localScale.x:0.###}")
				+ (text != null && text.enabled ? " text: " + text.text.Replace("\n", " | ") : ""));
		}
		// The file holds one key=value pair a line.
		if (File.Exists(PlayerPrefs.file)) Console.WriteLine("PlayerPrefs: " + string.Join(", ", File.ReadAllLines(PlayerPrefs.file)));
	}

	/// <summary>
	/// The GameObject constructor adds the object to Engine.objects, so it is part of the scene
	/// being built.
	/// </summary>
	static GameObject Make(string name, string tag = "Untagged", float x = 0, float y = 0, float z = 0) {
		GameObject g = new GameObject(name);
		g.tag = tag;
		g.transform.position = new Vector3(x, y, z);
		return g;
	}

	static void Button(string name, string tag, float x) {
		// Every button stands at y -2 and has the default unit box as its collider.
		GameObject button = Make(name, tag, x, -2);
		button.AddComponent<global::Button>();
		button.AddComponent<Collider>();
	}

	/// <summary>
	/// Each scene builder calls this first.
	/// </summary>
	static void Common() {
		GameObject sounds = Make("SoundsManager");
		sounds.AddComponent<AudioSource>();
		sounds.AddComponent<SoundManager>();
		GameObject camera = Make("Main Camera", "MainCamera", 0, 1, -3);
		camera.AddComponent<Camera>();
		camera.AddComponent<Screenshot>();
	}

	static void MainScene() {
		Common();
		Make("MainScene").AddComponent<global::MainScene>();
		Button("buttonPrevius", "Untagged", -3);
		Button("buttonNext", "Untagged", 3);
		Button("buttonOk", "Untagged", 0);
		Button("buttonExit", "Untagged", 6);
		// The prompt text and its two buttons share the rateapp tag.
		Make("rateapp", "rateapp").AddComponent<GUIText>().text = "Do you like the game? Rate it";
		Button("buttonNotNow", "rateapp", -1.5f);
		Button("buttonYes", "rateapp", 1.5f);
	}

	static void MapsScene() {
		Common();
		Make("MapsScene").AddComponent<global::MapsScene>();
		Make("Loading").AddComponent<GUIText>().text = "Loading...";
		// Screens sit at x 0, 3 and 6, one slide apart, as the map chooser test expects.
		for (int i = 0; i < 3; i++) Make("Map" + (i + 1) + "Screen", "mapscreen", 3 * i);
		Button("button_back_maps_scene", "Untagged", -3);
		Button("button_go_maps_scene", "Untagged", 0);
		Button("button_previus_car_scene", "Untagged", -1.5f);
		Button("button_next_car_scene", "Untagged", 1.5f);
	}

	// Road pieces 80 long; buildings 20 apart over the 60 that they jump; the train's group and the
	// train beside the road.
	static void Map(bool spotlight) {
		Common();
		Make("GameLogic").AddComponent<GameLogic>();
		GameObject gui = Make("GUI");
		gui.AddComponent<GUIText>();
		gui.AddComponent<GameGUI>();
		gui.AddComponent<GameLeaderboard>();
		for (int i = 0; i < 2; i++) Make("Road" + i, "road", 0, 0, 80 * i);
		for (int i = 0; i < 3; i++) Make("Building" + i, "buildings", 3, 0, 20 * i);
		Make("TrainGroup", "buildings", -4, 0, 0);
		// Starts 40 behind the road's origin.
		Make("Train", "Untagged", -4, 0, -40).AddComponent<Train>();
		if (spotlight) Make("Spotlight", "Untagged", 0, 3, 0);
	}
}
