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
			// A turn about z alone keeps the arrow in the 2D plane, its right side along the
			// velocity whether it flies right or left.
			transform.rotation = Quaternion.FromToRotation(Vector3.right, rigidBody.velocity);
		}
	}
}
