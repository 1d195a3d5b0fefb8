using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests of this one class run one at a time, each from the
// game's start (MainScene) with no PlayerPrefs.
public class GameTests {
	StringWriter output = new StringWriter();

	static GameTests() {
		// Nothing listens there: the leaderboard gets a transport error unless a test points it
		// at the stand-in.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");
	}

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every one. The prefs file is
	/// deleted before Host.Start so that MainScene reads none.
	/// </summary>
	public GameTests() {
		File.Delete(PlayerPrefs.file);
		Console.SetOut(output);
		Host.Start();
	}

	static void Run(params string[] commands) {
		foreach (string command in commands) Host.Run(command);
	}

	static T Get<T>(string name) where T : Component {
		return GameObject.Find(name).GetComponent(typeof(T).Name) as T;
	}

	int Count(string text) {
		// Split yields one piece more than there are matches: "sound: slide x sound: slide" gives
		// 3 pieces, so the count is 2.
		return output.ToString().Split(text).Length - 1;
	}

	static float[] Screens() {
		// Rounded to 3 decimals so that positions carrying float error after slides compare equal
		// to whole numbers.
		return GameObject.FindGameObjectsWithTag("mapscreen").Select(s => (float)Math.Round(s.transform.position.x, 3)).ToArray();
	}

	// Map 1 from the map chooser, its scene loaded and started.
	static Car Go() {
		Run("click buttonOk");
		GameObject.Find("MapsScene").BroadcastMessage("buttonsCallbacks", "button_go_maps_scene", SendMessageOptions.DontRequireReceiver);
		// The pending LoadLevel is applied at the end of this frame, which also starts the new
		// scene's scripts, so the car exists afterwards.
		Host.Frames(1);
		return GameObject.FindGameObjectWithTag("car").GetComponent("Car") as Car;
	}

	[Fact]
	public void ShowroomTurnsTheCarAndStepsThroughCarsWithWrap() {
		Assert.Equal("musicMain", Get<AudioSource>("SoundsManager").clip.name);
		Run("wait 1");
		// The y part of a quaternion turning about y is the sine of half the angle, so sin 15°
		// means the car turned 30° in one second.
		Assert.Equal(Math.Sin(15 * Math.PI / 180), GameObject.Find("Car01_low(Clone)").transform.rotation.y, 3);
		// Previous from car 1 wraps to car 14 and removes the first clone; the two nexts then go
		// 14, 1, 2.
		Run("click buttonPrevius");
		Assert.NotNull(GameObject.Find("Car14_low(Clone)"));
		Assert.Null(GameObject.Find("Car01_low(Clone)"));
		Assert.Equal("Prefabs/cars/Car14_low", PlayerPrefs.GetString("model"));
		Run("click buttonNext", "click buttonNext");
		Assert.Equal("Prefabs/cars/Car02_low", PlayerPrefs.GetString("model"));
		// One slide sound for each of the three steps.
		Assert.Equal(3, Count("sound: slide"));
	}

	[Fact]
	public void MenuOpensTheMapsOrQuits() {
		Run("click buttonExit");
		Assert.True(Engine.quit);
		Host.Start();
		Run("key Escape");
		Assert.True(Engine.quit);
		Host.Start();
		Run("click buttonOk");
		Assert.Equal("MapsScene", Application.loadedLevelName);
	}

	[Fact]
	public void RatePromptShowsOnTheSeventhStartUntilAccepted() {
		// With 5 stored, the first start shows no prompt and the second does, since pressing
		// buttonNotNow would throw if that button were missing.
		PlayerPrefs.SetInt("ratecounter", 5);
		Host.Start();
		Assert.Null(GameObject.Find("rateapp"));
		Host.Start();
		Run("click buttonNotNow");
		Assert.Null(GameObject.Find("rateapp"));
		// Not now resets the count to 0; Yes sets -1, and a later start leaves that value
		// unchanged.
		Assert.Equal(0, PlayerPrefs.GetInt("ratecounter"));
		PlayerPrefs.SetInt("ratecounter", 6);
		Host.Start();
		Run("click buttonYes");
		Assert.Null(GameObject.Find("buttonYes"));
		Assert.Contains("URL opened: market://details?id=", output.ToString());
		Assert.Equal(-1, PlayerPrefs.GetInt("ratecounter"));
		Host.Start();
		Assert.Null(GameObject.Find("rateapp"));
		Assert.Equal(-1, PlayerPrefs.GetInt("ratecounter"));
	}

	[Fact]
	public void ButtonPulsesAndReportsOncePerPulse() {
		// The second press lands 5 frames into the first pulse, and the car still moves only one
		// step, to Car02.
		Host.Press("buttonNext");
		Host.Frames(5);
		Assert.True(GameObject.Find("buttonNext").transform.localScale.x > 1.005f);
		Host.Press("buttonNext");
		Host.Frames(20);
		Assert.Equal(1f, GameObject.Find("buttonNext").transform.localScale.x, 2);
		Assert.Equal("Prefabs/cars/Car02_low", PlayerPrefs.GetString("model"));
	}

	[Fact]
	public void MapChooserSlidesWholeScreensWithoutWrap() {
		// Previous on the first screen leaves all three screens in place; three nexts from the
		// first stop at the last, with no wrap.
		Run("click buttonOk", "click button_previus_car_scene");
		Assert.Equal(new float[] { 0, 3, 6 }, Screens());
		Run("click button_next_car_scene", "click button_next_car_scene", "click button_next_car_scene");
		Assert.Equal(new float[] { -6, -3, 0 }, Screens());
		// Two presses 10 frames apart move the screens back by just one.
		Host.Press("button_previus_car_scene");
		Host.Frames(10);
		Host.Press("button_previus_car_scene");
		Host.Frames(50);
		Assert.Equal(new float[] { -3, 0, 3 }, Screens());
		Run("key Escape");
		Assert.Equal("MainScene", Application.loadedLevelName);
		Run("click buttonOk", "click button_back_maps_scene");
		Assert.Equal("MainScene", Application.loadedLevelName);
	}

	[Fact]
	public void GoSavesTheMapAndLoadsItsScene() {
		Run("click buttonOk", "click button_next_car_scene");
		// The Loading text and the saved map are set at once, but the scene changes only at the
		// end of the next frame.
		GameObject.Find("MapsScene").BroadcastMessage("buttonsCallbacks", "button_go_maps_scene", SendMessageOptions.DontRequireReceiver);
		Assert.True(Get<GUIText>("Loading").enabled);
		Assert.Equal("2", PlayerPrefs.GetString("map"));
		Host.Frames(1);
		Assert.Equal("Map2Scene", Application.loadedLevelName);
		Assert.Equal("musicMap2", Get<AudioSource>("SoundsManager").clip.name);
	}

	[Fact]
	public void DrivingMovesTheCarAndTheWorldAhead() {
		Car car = Go();
		Assert.Equal("(0.75, 0.025, 0)", car.transform.position.ToString());
		// Seven blocks, 10 apart, starting at z 75.
		Assert.Equal(new float[] { 75, 85, 95, 105, 115, 125, 135 }, GameObject.FindGameObjectsWithTag("blocks").Select(b => b.transform.position.z));
		// After 500 frames the speed has risen from 10 to 11, and the distance follows the car's
		// z.
		Run("wait 10");
		GameGUI gui = Get<GameGUI>("GUI");
		Assert.Equal(11f, car.speed);
		Assert.Equal(11f, gui.currentSpeed);
		Assert.InRange(car.transform.position.z, 104f, 106f);
		Assert.InRange(gui.distance, 104f, 106f);
		Assert.Equal(car.transform.position.z - 3, Camera.main.transform.position.z, 3);
		Assert.Equal(car.transform.position.z, GameObject.Find("Spotlight").transform.position.z, 3);
		Assert.Equal(160.1f, GameObject.Find("Road0").transform.position.z, 3);
		Assert.All(GameObject.FindGameObjectsWithTag("buildings"), b => Assert.True(b.transform.position.z >= car.transform.position.z - 40));

		// A block moved 20 behind the car is put back ahead within 30 frames, and a train moved
		// 79.9 ahead ends up 30 to 45 behind.
		GameObject block = GameObject.FindGameObjectsWithTag("blocks")[0];
		block.transform.position = new Vector3(0.75f, 0.025f, car.transform.position.z - 20);
		Transform train = GameObject.Find("Train").transform;
		train.position = new Vector3(-4, 0, car.transform.position.z + 79.9f);
		Host.Frames(30);
		Assert.True(block.transform.position.z > car.transform.position.z + 70);
		Assert.InRange(train.position.z - car.transform.position.z, -45f, -30f);
	}

	[Fact]
	public void ArrowsAndTouchesChangeLaneWithATiltThatStraightens() {
		Transform car = Go().transform;
		Run("key RightArrow");
		Assert.Equal(0f, car.rotation.y);
		Run("key LeftArrow");
		Assert.Equal(-0.75f, car.position.x);
		Assert.True(car.rotation.y < -0.2f);
		Run("wait 1");
		Assert.InRange(car.rotation.y, -0.02f, 0.02f);
		Run("touch 700");
		Assert.Equal(0.75f, car.position.x);
		Assert.True(car.rotation.y > 0.2f);
		Run("touch 100");
		Assert.Equal(-0.75f, car.position.x);
		Run("key RightArrow");
		Assert.Equal(0.75f, car.position.x);
	}

	[Fact]
	public void CrashStopsTheCarAndTheGameOnce() {
		Car car = Go();
		GameObject first = GameObject.FindGameObjectsWithTag("blocks").OrderBy(b => b.transform.position.z).First();
		// Steering into the nearest block's lane makes the crash happen within 20 seconds.
		Run(first.transform.position.x < 0 ? "key LeftArrow" : "key RightArrow", "wait 20");
		GameGUI gui = Get<GameGUI>("GUI");
		float z = car.transform.position.z, distance = gui.distance;
		Assert.True(car.stop);
		Run("wait 1");
		// A second finish must not move the car, change the distance or play the stop sound again.
		// The error text shows that the send hit the dead proxy.
		GameObject.Find("GameLogic").BroadcastMessage("eventsCallbacks", "finish", SendMessageOptions.DontRequireReceiver);
		Assert.Equal(z, car.transform.position.z);
		Assert.Equal(distance, gui.distance);
		Assert.Equal(1, Count("sound: carstop"));
		Assert.Contains("The leaderboard could not be loaded", Get<GUIText>("GUI").text);
		Run("key Escape");
		Assert.Equal("MainScene", Application.loadedLevelName);
	}

	[Fact]
	public void DWritesNumberedScreenshots() {
		File.Delete("Screenshot1.png");
		File.Delete("Screenshot2.png");
		// Each press writes the next numbered file. The check compares the file's first bytes with
		// the start of what CaptureScreenshot writes.
		Run("key D", "key D");
		Assert.True(File.Exists("Screenshot1.png"));
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes("Screenshot2.png").Take(4));
	}

	[Fact]
	public void SoundManagerSurvivesLoadsAndKeepsItsMusic() {
		GameObject manager = GameObject.Find("SoundsManager");
		// Counted before the round trip; no new music line afterwards means the kept manager did
		// not restart its clip.
		int music = Count("music:");
		Run("click buttonOk", "click button_back_maps_scene");
		Assert.Same(manager, GameObject.Find("SoundsManager"));
		Assert.Single(Engine.objects, g => g.name == "SoundsManager");
		Assert.Equal(music, Count("music:"));
	}

	[Fact]
	public void FinishSendsTheScoreAndShowsTheBoard() {
		TcpListener server = LeaderboardServer.Start(0);
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
		try {
			foreach (int score in new[] { 50, 80 }) {
				Host.Start();
				Car car = Go();
				Get<GameGUI>("GUI").distance = score;
				car.broadcastAll("eventsCallbacks", "finish");
				// Two frames let the score coroutine send the score and handle the board.
				Host.Frames(2);
			}
			ArrayList rows = Get<GameLeaderboard>("GUI").xmlData;
			Assert.Equal(new[] { "80", "50" }, rows.Cast<ArrayList>().Select(row => (string)row[2]));
			Assert.Contains("1. Player 80 (you)\n2. Player 50 (you)", Get<GUIText>("GUI").text);
		} finally {
			// Restored even when a check fails, so that later tests get the transport error again.
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");
			server.Stop();
		}
	}
}
