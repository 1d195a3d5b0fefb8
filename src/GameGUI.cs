using System.Collections;
using UnityEngine;

/**
 * Game HUD: distance, speed and, once the game ends, the leaderboard
 */
public class GameGUI : MonoBehaviour {
	private const string GAME_NAME = "roadcars";

	public float distance = 0f;
	// The car starts at speed 10, so the distance grows with it.
	public float currentSpeed = 10f;
	public string nick = "Player";

	private GUIText text;
	private GameLeaderboard leaderboard;
	private string board = "";
	private bool finished = false;

	void Start () {
		text = gameObject.GetComponent("GUIText") as GUIText;
		leaderboard = gameObject.GetComponent("GameLeaderboard") as GameLeaderboard;
	}

	void Update () {
		text.text = "Distance: " + (int)distance + "  Speed: " + currentSpeed + board;
	}

	// speed bar
	public void setSpeedBar(float value) {
		currentSpeed += value;
	}

	void eventsCallbacks(string ev) {
		// The score is sent once, though a later crash sends "finish" again.
		if (ev == "finish" && !finished) {
			finished = true;
			StartCoroutine(leaderboard.sendScore(GAME_NAME, PlayerPrefs.GetString("map"), nick, "" + (int)distance));
		}

		if (ev == "leaderboard_loaded") {
			board = "\nLeaderboard";
			// order, nick, score, my
			foreach (ArrayList row in leaderboard.xmlData) {
				board += "\n" + row[0] + ". " + row[1] + " " + row[2] + ((string)row[3] == "1" ? " (you)" : "");
			}
		}

		if (ev == "leaderboard_error") {
			board = "\nThe leaderboard could not be loaded";
		}
	}
}
