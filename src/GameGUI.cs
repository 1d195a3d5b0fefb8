using UnityEngine;

/**
 * Game HUD: distance and speed
 */
public class GameGUI : MonoBehaviour {
	public float distance = 0f;
	// The car starts at speed 10, so the distance grows with it.
	public float currentSpeed = 10f;

	private GUIText text;

	void Start () {
		text = gameObject.GetComponent("GUIText") as GUIText;
	}

	void Update () {
		text.text = "Distance: " + (int)distance + "  Speed: " + currentSpeed;
	}

	// speed bar
	public void setSpeedBar(float value) {
		currentSpeed += value;
	}
}
