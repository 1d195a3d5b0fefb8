using UnityEngine;

/**
 * Traffic car: drives forward, slower than the player's car
 */
public class OtherCar : MonoBehaviour {
	public float speed = 5.0f;

	// Update is called once per frame
	void Update () {
		transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + speed * Time.deltaTime);
	}
}
