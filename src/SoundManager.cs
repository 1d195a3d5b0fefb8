using UnityEngine;

/**
 * Singleton to play sounds for other scenes
 */
public class SoundManager : MonoBehaviour {

	// Single Instance
	private static SoundManager instance;

	public static SoundManager GetInstance() {
		return instance;
	}

	/// <summary>
	/// Runs before Start, so the first manager is registered before other scripts look for it.
	/// </summary>
	void Awake() {
		// Check if instance already exists
		if (instance != null && instance != this) {
			// If another instance already exists, destroy this one
			// so that there is only ever one sound manager.
			Destroy(this.gameObject);
			// Returning here keeps the duplicate from being marked to survive scene loads.
			return;
		} else {
			instance = this;
		}


		// Keep the sound manager alive when loading other scenes.
		DontDestroyOnLoad(this.gameObject);
	}

}
