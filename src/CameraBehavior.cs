/*
 * Drives first-person mouse look for the owning player: vertical motion pitches this camera and
 * horizontal motion yaws the parent body. Non-owner copies remove their camera and listener.
 */
using Unity.Netcode;
using UnityEngine;

public class CameraBehavior : NetworkBehaviour {
	[SerializeField] float cameraSensitivity;
	public Transform playerBody;
	float xRotation;

	void Start() {
		if (!IsOwner) {
			Destroy(gameObject.GetComponent<Camera>());
			Destroy(gameObject.GetComponent<AudioListener>());
			return;
		}
		transform.parent.Find("Eye1").gameObject.SetActive(false);
		transform.parent.Find("Eye2").gameObject.SetActive(false);
	}

	void Update() {
		if (!IsOwner) return;
		float mouseX = Input.GetAxis("Mouse X") * cameraSensitivity;
		float mouseY = Input.GetAxis("Mouse Y") * cameraSensitivity;
		// Subtracting makes upward mouse motion tilt the view up, and the clamp stops the pitch
		// going past straight up or straight down.
		xRotation -= mouseY;
		xRotation = Mathf.Clamp(xRotation, -90f, 90f);
		transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
		playerBody.Rotate(Vector3.up * mouseX);
	}
}
