using UnityEngine;

public class ai : MonoBehaviour {
	float lane;

	void Start () {
		lane = transform.position.x;
	}

	void FixedUpdate () {
		//push back toward the lane where the car was placed.
		gameObject.rigidbody.AddForce((lane-transform.position.x)*gameObject.rigidbody.mass, 0f, 0f);
	}
}
