using UnityEngine;

/**
 * Draw a train
 */
public class Train : MonoBehaviour {

	// Car reference
	GameObject car;
	
	// Use this for initialization
	void Start () {
		// find car
		car = GameObject.FindGameObjectWithTag("car");
	}
	
	// Update is called once per frame
	void Update () {
		// move ahead
		transform.position = new Vector3(
			transform.position.x,
			transform.position.y,
			transform.position.z + 17.5f * Time.deltaTime
		);
		
		// center
		float diferencia = transform.position.z - car.transform.position.z;
		// Once 80 units ahead of the car, the train jumps back 120 units, so it keeps looping past
		// the car.
		if (diferencia > 80) {
			transform.position = new Vector3(
				transform.position.x,
				transform.position.y,
				transform.position.z -  120f
			);
		}
	}
}
