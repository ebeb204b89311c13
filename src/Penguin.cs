using UnityEngine;
using UnityEngine.Networking;

public class Penguin : NetworkBehaviour {

	public Health health;
	public Transform spots;
	public Animator anim;

	public Turret turret;
	public GameObject pengRocket;
	public GameObject pengShotty;

	private int stage;

	void Update () {
		// Stage 1 starts on the first damage taken, with minions placed at spots: rockets at even
		// indices and shotguns at odd ones.
		if (health.health < health.maxHealth  &&  stage == 0) { // Excitement gets the better of 'em
			anim.SetBool ("Stage1", true);
			if (isServer) {
				foreach (Transform spot in spots) {
					GameObject go;
					if (spot.GetSiblingIndex () % 2 == 0) {
						go = (GameObject)Instantiate (pengRocket, spot.position, spot.rotation);
					} else {
						go = (GameObject)Instantiate (pengShotty, spot.position, spot.rotation);
					}
					NetworkServer.Spawn (go);
					go.GetComponent<AIMovement> ().speed = 0f;
					go.transform.SetParent (spot);
					go.GetComponent<AIMovement> ().target = GetComponent<AIMovement> ().target;
					go.GetComponent<Turret> ().target = GetComponent<AIMovement> ().target;// Call the cavalry!
				}
			}
			stage = 1;
		} else if (health.health < (health.maxHealth * 0.75)  &&  stage == 1) { // And they stepped back into the ol' conference room with fighting poses
			anim.SetBool ("Stage2", true);
			if (isServer) {
				foreach (Transform spot in spots) {
					if (spot.childCount > 0) {
						NetworkServer.Destroy (spot.GetChild (0).gameObject);
					}
				}
			}
			turret.enabled = true;
			turret.target = GetComponent<AIMovement> ().target; // And, being proud fellas, they want to do it themselves
			stage = 2;
			enabled = false;
		}


	}
}
