/*
 * Drives the car forward along z every frame. Touches on either half of the screen, or the arrow
 * keys, snap it between two fixed lanes and give it a 30-degree yaw that rotation() eases back to
 * straight. Hitting an object tagged "blocks" stops it and broadcasts "finish" as
 * "eventsCallbacks".
 */
using UnityEngine;

public class Car : MonoBehaviour {
	public float speed= 10.0f;
	public bool stop= false;

	private float offsetLeft = -0.75f;
	private float offsetRight = 0.75f;

	private AudioSource audio;
	private AudioClip slide;

	// Use this for initialization
	void Start () {
		GameObject sm = GameObject.Find("SoundsManager");

		if(sm != null){
			audio = sm.GetComponent("AudioSource") as AudioSource;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Once stop is set, movement, input and straightening all halt.
		if(stop) return;


		// Speed is in units per second, so 10 × a 0.02 s frame moves the car 0.2 units.
		Vector3 pos= new Vector3(transform.position.x,transform.position.y,transform.position.z+(speed*Time.deltaTime));
		transform.position= pos;

		// The first new touch decides the lane, and its return skips the arrow keys and
		// straightening for that frame.
		for(int i=0;i<Input.touchCount;++i){
			if(Input.GetTouch(i).phase.Equals(TouchPhase.Began)){
				Vector2 t = Input.GetTouch(i).position;

				// A touch exactly at the screen's middle changes nothing.
				if(t.x < Screen.width/2){
					// The yaw is added only when the car actually changes lane. The exact
					// comparison works because x is only ever set to these constants.
					if(transform.position.x!= offsetLeft){
						transform.Rotate(Vector3.up * -30, Space.Self);
					}
					transform.position=new Vector3(offsetLeft,transform.position.y,transform.position.z);
					return;
				}
				else if(t.x >Screen.width/2){
					if(transform.position.x!= offsetRight){
						transform.Rotate(Vector3.up * 30, Space.Self);
					}
					transform.position=new Vector3(offsetRight,transform.position.y,transform.position.z);
					return;
				}
			}
		}

		if (Input.GetKeyDown(KeyCode.LeftArrow)) {
			if(transform.position.x!= offsetLeft){
				transform.Rotate(Vector3.up * -30, Space.Self);
			}
			transform.position=new Vector3(offsetLeft,transform.position.y,transform.position.z);		
		}

		if (Input.GetKeyDown(KeyCode.RightArrow)) {
			if(transform.position.x!= offsetRight){
				transform.Rotate(Vector3.up * 30, Space.Self);
			}
			transform.position=new Vector3(offsetRight,transform.position.y,transform.position.z);
		}

		rotation();
	}

	void OnTriggerEnter(Collider col){
		if(col.gameObject.tag == "blocks"){
			stop = true;
			broadcastAll("eventsCallbacks","finish");
		}
	}

	public void broadcastAll(string fun, object msg) {
		// Only root objects are messaged, because BroadcastMessage already reaches their children,
		// so each object hears the call once.
		GameObject[] gos = (GameObject[])GameObject.FindObjectsOfType (typeof(GameObject));
		foreach (GameObject go in gos) {
			if(go && (go.transform.parent == null))
			{
				go.gameObject.BroadcastMessage(fun,msg,SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void rotation(){
		// rotation.y is a quaternion component, so only its sign is used. The car turns back
		// toward straight at 100 degrees per second, and the last step stops at straight.
		float step = Mathf.Min(Time.deltaTime * 100, Quaternion.Angle(transform.rotation, Quaternion.identity));
		if(transform.rotation.y < 0) {
			transform.Rotate(Vector3.up * step, Space.Self);
		}
		else if(transform.rotation.y > 0) {
			transform.Rotate(Vector3.up * -step, Space.Self);
		}
	}
}
