using UnityEngine;

public class CameraScript : MonoBehaviour {

	public Transform camPos;
	public Transform player;
	Vector3 camPosMod = Vector3.zero;

	public CharacterController controller;


	// Use this for initialization
	void Start () 
	{
		camPosMod = this.camPos.position;
		// The camera aims half a unit above camPos, and only once at Start.
		camPosMod.y = (this.camPos.position.y + 0.5f);

		transform.LookAt (camPosMod);


	}
	// Update is called once per frame
	void Update () 
	{ 	
		if (player != null) {
			camPos.position = player.position;
		} else {
			// If the player reference is lost, it is found again by the "Player" tag, when one is
			// left, and followed from the next frame.
			GameObject found = GameObject.FindGameObjectWithTag ("Player");
			if (found != null)
				player = found.transform;
		}
	}
}
