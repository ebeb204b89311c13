using UnityStandardAssets.CrossPlatformInput;
using UnityEngine;
using UnityEngine.Networking;

public class Movement : NetworkBehaviour {
	// Moves the drone with the keyboard or the on-screen joystick

	public Rigidbody body;
	public GameObject joystick;

	public float forward;
	public float right;
	public float speed;

	public Camera cam;

	public Health health;
	public bool isPhoneVersion;

 	void Start() {
		// Disabling stops FixedUpdate for remote players, but Start keeps running below for them.
		if (!isLocalPlayer) {
			enabled = false;
		}

		// On phones, show the on-screen joystick
		if (isPhoneVersion  &&  isLocalPlayer) {
			joystick.SetActive (true);
		}

		if (isLocalPlayer) {
			// If the camera is already loaded
			if (GameObject.FindGameObjectWithTag ("PlayerCamera") != null) {
				// Grab a reference to it
				cam = GameObject.FindGameObjectWithTag ("PlayerCamera").transform.GetChild (0).GetComponent<Camera> ();
				// Lock on to the player
				cam.GetComponent<CameraScript> ().player = transform;
				// And let the combat script take shots with the camera's view
				GetComponent<Combat> ().cam = cam;
			} else {
				// With no scene camera yet, one is created from the prefab; its first child must
				// hold the Camera and CameraScript.
				cam = ((GameObject)Instantiate (Resources.Load("Prefabs/Camera", typeof(GameObject)), transform.position, Quaternion.identity)).transform.GetChild (0).GetComponent<Camera> ();
				cam.GetComponent<CameraScript> ().player = transform;
				GetComponent<Combat> ().cam = cam;
			}
		}
	}

	void FixedUpdate() {
		if (GetComponent<Stats> ().spectate) {
			// Spectating, disable movement;
			return;
		}
		if (health.health > 0) {

			// Get Input
			if (!isPhoneVersion) {
				// For regular ol' mouse and keyboard users
				forward = Input.GetAxis ("Forward");
				right =  Input.GetAxis ("Right");
			} else {
				// For 'those' phone users
                forward = CrossPlatformInputManager.GetAxis ("Forward");
                right = CrossPlatformInputManager.GetAxis ("Right");
			}

			// Make the nose of the drone look in the direction we are going
			// Calculated by looking towards the point it would target if we reached our input
			Vector3 v = transform.position;
			v.z += forward;
			v.x += right;

			transform.LookAt (v);

			// Thrust always follows the nose set just above, so direction comes only from LookAt
			// and the input size has no effect.
			if (forward != 0 || right != 0) {
				    body.AddForce (transform.forward * (speed * health.speedMod));

			}

			// The clamp runs after thrust, so it only bounds the tilt below: at most 1 + 10 = 11
			// degrees of pitch.
			forward = Mathf.Clamp (forward, -1, 1);
			right = Mathf.Clamp (right, -1, 1);
			// Rotate slightly towards our direction of movement to appear 'in motion'
			transform.rotation = Quaternion.Euler (Mathf.Abs (forward) + (Mathf.Abs (right) * 10), transform.eulerAngles.y, transform.eulerAngles.z);
		}

	}

	public void ChangeSpeed(float newSpeed) {
		RpcChangeSpeed (newSpeed);
	}

	/// <summary>
	/// Despite the name, "speed" here sets Rigidbody drag, so a higher value slows the drone.
	/// </summary>
	[ClientRpc]
	void RpcChangeSpeed (float newSpeed) {
		GetComponent<Rigidbody> ().drag = newSpeed;
	}

	public void ChangeAcceleration(float newAcc) {
		RpcChangeAcceleration (newAcc);
	}

	/// <summary>
	/// This is the thrust force multiplied by health.speedMod in FixedUpdate.
	/// </summary>
	[ClientRpc]
	void RpcChangeAcceleration (float newAcc) {
		speed = newAcc;
	}
}
