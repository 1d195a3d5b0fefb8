using UnityEngine;

/**
 * Maps scene: selection of maps to play
 */
public class MapsScene : MonoBehaviour {
	
	// constants
	private const int maxMaps = 3;
	
	// variables
	private float vector = 0f;
	private int currentMap = 1;
	
	// components
	private GUIText loadingText;
	
	// Sounds
	private AudioSource audio;
	private AudioClip touchsound;
	private AudioClip slide;
	
	// Use this for initialization
	void Start() {
		// load texts
		GameObject textObject = GameObject.Find("Loading");
		loadingText = textObject.GetComponent("GUIText") as GUIText;
		loadingText.enabled = false;
		
		// load sound
		GameObject manager = GameObject.Find("SoundsManager");
		if (manager != null) {
			audio = manager.GetComponent("AudioSource") as AudioSource;			
		}
		
		touchsound = Resources.Load("Sounds/touch") as AudioClip;
		slide = Resources.Load("Sounds/slide") as AudioClip;
	}
	
	// slide the map screens at a fixed rate
	void FixedUpdate() {
		// vector holds the distance left to slide; its sign gives the direction and zero means
		// idle.
		if (vector != 0f) {
			GameObject[] screens = GameObject.FindGameObjectsWithTag("mapscreen");
			// Each screen starts from the same remaining distance, so all move the same step and
			// the distance drops by 0.1 once per step.
			float left = vector;
			foreach (GameObject screen in screens) {
				vector = left;
				if (vector < 0f) {
					screen.transform.Translate(-0.1f, 0f, 0f);
					vector += 0.1f;
					// A leftover under half a step is rounding, clamped to zero so that it
					// cannot keep the slide going.
					if (vector > -0.05f) {
						vector = 0f;
					}
				}
				
				if (vector > 0f) {
					screen.transform.Translate(0.1f, 0f, 0f);
					vector -= 0.1f;
					if (vector < 0.05f) {
						vector = 0f;
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape))
            Application.LoadLevel("MainScene");
	}
	
	void OnGUI() {
		
	}
	
	// buttons callbacks
	private void buttonsCallbacks(string button) {
		if (button == "button_back_maps_scene") {
			if (audio != null) {
				audio.PlayOneShot(touchsound);
			}
			Application.LoadLevel("MainScene");
		}
		
		if (button == "button_go_maps_scene") {
			if (audio != null) {
				audio.PlayOneShot(touchsound);
			}
			loadingText.enabled = true;
			// The map number is saved as text, e.g. "2", before its scene loads.
			PlayerPrefs.SetString("map", "" + currentMap);
			if (currentMap == 1) {
				Application.LoadLevel("Map1Scene");
			}
			if (currentMap == 2) {
				Application.LoadLevel("Map2Scene");
			}
			if (currentMap == 3) {
				Application.LoadLevel("Map3Scene");
			}
		}
		
		if (button == "button_previus_car_scene") {
			if (audio != null) {
				audio.PlayOneShot(slide);
			}
			
			// Taps during a slide are ignored so the screens cannot end up between positions.
			if (vector != 0f) {
				return;
			}
			
			currentMap--;
			// Maps do not wrap; at the first map nothing slides.
			if (currentMap < 1) {
				currentMap = 1;
			} else {
				// A full slide is 3 units, the spacing of the map screens.
				vector = 3f;
			}		
		}
		
		if (button == "button_next_car_scene") {			
			if (audio != null) {
				audio.PlayOneShot(slide);
			}
			
			if (vector != 0f) {
				return;
			}
			
			currentMap++;
			if (currentMap > maxMaps) {
				currentMap = maxMaps;
			} else {
				vector = -3f;
			}
		}
	}
}
