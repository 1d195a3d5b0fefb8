/*
 * Shows a spinning preview of one of the numbered car prefabs and lets the player cycle through
 * them before moving on to map selection. Start looks up the shared AudioSource, starts the main
 * music and spawns the first car. After that, the button handler depends on those fields. Each
 * createCar call replaces the previous model and saves the chosen prefab path in PlayerPrefs under
 * "model". Start also counts visits in "ratecounter" and shows the rate-app prompt on every
 * seventh visit, until the player accepts it.
 */
using UnityEngine;

/**
 * Main scene: select of cars
 */
public class MainScene : MonoBehaviour {

	// Constants
	private const string GOOGLEPLAY_RATE_URL = "market://details?id=mirozo.com.jaltelin";
	private const string GOOGLEPLAY_MORE_URL = "market://search?q=pub:JALTELIN%20GAMES";	
	private const string AMAZON_RATE_URL = "http://www.amazon.com/gp/mas/dl/android?p=mirozo.com.jaltelin";
	private const string AMAZON_MORE_URL = "http://www.amazon.com/gp/mas/dl/android?p=mirozo.com.jaltelin&showAll=1";
	private const string ITUNES_RATE_URL = "itms://itunes.apple.com/app/idYOUR_APP_ID";
	private const string ITUNES_MORE_URL = "http://appstore.com/JALTELIN";

	// Cars variables
	private GameObject car;
	/// <summary>
	/// Cars are numbered 1 to maxCars, and the previous and next buttons wrap around at both ends.
	/// </summary>
	private int maxCars = 14;
	private int currentCarNum = 1;
	/// <summary>
	/// Holds the last model's rotation, so a newly spawned car carries on spinning from the same
	/// angle.
	/// </summary>
	private Quaternion currentRotation = Quaternion.identity;

	// Rate app operations
	private GameObject[] rateappGui;

	// Audio
	private AudioSource audio;
	private AudioClip touchsound;
	private AudioClip musicMain;
	private AudioClip slide;
	
	// Use this for initialization
	void Start() {
		// close messages
		rateappGui = GameObject.FindGameObjectsWithTag("rateapp");
		foreach (GameObject gui in rateappGui) {
			gui.SetActive(false);
		}
		
		// load sound		
		GameObject manager = GameObject.Find("SoundsManager");
		// Needs a scene object named SoundsManager that has an AudioSource.
		audio = manager.GetComponent("AudioSource") as AudioSource;
		touchsound = Resources.Load("Sounds/touch") as AudioClip;
		musicMain = Resources.Load("Sounds/musicMain") as AudioClip;
		slide = Resources.Load("Sounds/slide") as AudioClip;
		
		// The clip is only swapped and played when it differs, so music that is already playing is
		// not restarted.
		if (audio.clip != musicMain) {
			audio.clip = musicMain; 
			audio.Play();
		}
		
		// show a car
		createCar(currentCarNum);
		
		// check rate app
		int countRate = PlayerPrefs.GetInt("ratecounter");	
		// A value of -1 means the player chose to rate, so counting stops for good. A missing key
		// reads as 0, which makes the first visit 1.
		if (countRate != -1) {
			countRate++;
			PlayerPrefs.SetInt("ratecounter", countRate);
		}
		
		// Visits one to six only count. The seventh reaches 7, resets the counter to 0 and shows
		// the prompt, and the cycle starts again.
		if (countRate >= 7 && countRate != -1) {
			countRate = 0;
			PlayerPrefs.SetInt("ratecounter", countRate);
			foreach (GameObject gui in rateappGui) {
				gui.SetActive(true);
			}
		}		
	}
	
	// Update is called once per frame
	void Update () {
		if (car != null) {
			// Turns the car 30 degrees per second about its up axis, independent of frame rate.
			car.transform.Rotate(Vector3.up * Time.deltaTime * 30f);
		}
		
		if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
	}
	
	void OnGUI() {
		
	}
	
	// buttons callbacks
	private void buttonsCallbacks(string button) {
		
		if (button == "buttonPrevius") {
			currentCarNum--;
			if (currentCarNum < 1) {
				// Going back from car 1 lands on car 14.
				currentCarNum = maxCars;
			}			
			createCar(currentCarNum);
			audio.PlayOneShot(slide);
		}
		
		if (button == "buttonNext") {
			currentCarNum++;
			if (currentCarNum > maxCars) {
				// Going forward from car 14 returns to car 1.
				currentCarNum = 1;
			}			
			createCar(currentCarNum);
			audio.PlayOneShot(slide);
		}
		

		if (button == "buttonOk") {
			audio.PlayOneShot(touchsound);
			// The choice is already stored under "model" by createCar, so leaving needs no further
			// save.
			Application.LoadLevel("MapsScene");
		}
		
		if (button == "buttonExit") {
			audio.PlayOneShot(touchsound);
			Application.Quit();
		}
		
		// rate messages
		if (button == "buttonNotNow") {
			// Only hides the prompt. The counter was reset when the prompt appeared, so it shows
			// again seven visits later.
			audio.PlayOneShot(touchsound);
			foreach (GameObject gui in rateappGui) {
				gui.SetActive(false);
			}
		}
		
		if (button == "buttonYes") {
			audio.PlayOneShot(touchsound);
			// Setting -1 stops both counting and prompting from now on.
			PlayerPrefs.SetInt("ratecounter", -1);
			foreach (GameObject gui in rateappGui) {
				gui.SetActive(false);
			}
			Application.OpenURL(GOOGLEPLAY_RATE_URL);
		}
	}
	
	// create a path to load and show a car
	private void createCar(int num) {
		if (car != null) {
			// The rotation is read before Destroy so the replacement keeps the same orientation.
			currentRotation = car.transform.rotation;
			Object.Destroy(car);
		}
		
		string modelPath = "Prefabs/cars/Car";
		// Pads the number to two digits: car 3 gives "Prefabs/cars/Car03_low" and car 12 gives
		// "Prefabs/cars/Car12_low".
		if (num < 10) {
			modelPath += "0";
		}

		
		modelPath +=  num + "_low";		
		PlayerPrefs.SetString("model", modelPath);
		
		// instance car
		Vector3 position = new Vector3(0f, 0f, 0f);
		car = Instantiate(Resources.Load(modelPath), position, currentRotation) as GameObject;
		Car component = car.GetComponent("Car") as Car;
		// Disabling the component stops its per-frame callbacks, so the preview only turns.
		component.enabled = false;
	}
}
