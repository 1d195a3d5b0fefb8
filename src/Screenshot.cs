/*
 * Each press of D saves the screen as Screenshot1.png, Screenshot2.png and so on, with numbering
 * restarting each run.
 */
using UnityEngine;

public class Screenshot : MonoBehaviour
{
	private int screenshots;


	void Start () {

	}

	void Update () {
		if (Input.GetKeyDown (KeyCode.D)) {
			screenshots++;
			Application.CaptureScreenshot("Screenshot" + screenshots + ".png");
		}



	}
}
