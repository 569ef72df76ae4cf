using UnityEngine;

/// <summary>
/// Turns an arrow to face the direction its body is moving.
/// </summary>
public class ArrowRotationMM : MonoBehaviour {

	private Rigidbody2D rigidBody;

	void Start () {
		rigidBody = gameObject.GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update () {
		// Skipped for kinematic or resting bodies, since a zero velocity gives no direction to
		// look along.
		if ( !rigidBody.isKinematic && rigidBody.velocity != Vector2.zero ) {
			Quaternion newRot = Quaternion.LookRotation(rigidBody.velocity, transform.TransformDirection(Vector3.up));
			// Only the z and w parts are kept so the arrow turns in the 2D plane alone.
			transform.rotation = new Quaternion(0, 0, newRot.z, newRot.w);
		}
	}
}
