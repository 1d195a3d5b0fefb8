/*
 * Makes a clicked object act as a button. A mouse press makes it swell slightly and then shrink
 * back over several frames. Only when it is back to size does it broadcast its own name as
 * "buttonsCallbacks" to every root object.
 */
using UnityEngine;

public class Button : MonoBehaviour {
	private bool scaleIn = false;
	private bool scaleOut = false;
	private float normalScale= 1.0f;

	// Use this for initialization
	void Start () {
		// Only the x scale is recorded, and the y and z scales move by the same step as x.
		normalScale = transform.localScale.x;
	}
	
	// Update is called once per frame
	void Update () {
		buttonScaleInOut();
	}

	public void broadcastAll(string fun, object msg) {
		GameObject[] gos = (GameObject[])GameObject.FindObjectsOfType (typeof(GameObject));
		foreach (GameObject go in gos) {
			if(go && (go.transform.parent == null))
			{
				go.gameObject.BroadcastMessage(fun,msg,SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void buttonScaleInOut(){	
		float step = 0.007f;

		if(scaleOut){
			// With normalScale 1.0, the object grows through 1.007 and 1.014 to 1.021, which
			// exceeds 1.02. In that same frame it starts shrinking back.
			if(transform.localScale.x <= normalScale+0.02f){
				transform.localScale = new Vector3(transform.localScale.x+step,transform.localScale.y+step,transform.localScale.z+step);
			}
			else{
				scaleIn = true;
				scaleOut = false;
			}
		}

		if(scaleIn){
			if(transform.localScale.x > normalScale){
				transform.localScale = new Vector3(transform.localScale.x-step,transform.localScale.y-step,transform.localScale.z-step);
			}
			else{
				scaleOut=false;
				scaleIn=false;
				broadcastAll("buttonsCallbacks",gameObject.name);
			}
		}
	}

	void OnMouseEnter(){
	}
	
	void OnMouseExit(){
	}
	
	void OnMouseDown(){
		// Presses are ignored while an animation is already running.
		if(!scaleOut &&!scaleIn) scaleOut = true;
	}
	
	void OnMouseUpAsButton(){
	}
}
