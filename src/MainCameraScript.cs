/*
 * Sets the camera's half-height from the aspect so the visible width stays about 17.78 world
 * units.
 */
using UnityEngine;

public class MainCameraScript : MonoBehaviour {
	
	void Awake () {
		Camera.main.orthographicSize = 8.88889f / Camera.main.aspect;
	}
}
