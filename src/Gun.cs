/*
 * Networked gun pickup that shows one of the models under its first child, holds its own ammo
 * count, and trades guns with whoever collects it. The server picks the model through RandomGun or
 * SetGun. Both broadcast RpcSetGun, which writes the model's name into gunName. That text then
 * works as the gun's identity for GunStats lookups and swaps. When lifeTime is positive, Timer
 * destroys the drop after that many seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Gun : NetworkBehaviour {
	/// <summary>
	/// -1 means the drop was never opened. The same-gun branch of PickupGun turns it into
	/// GetMaxAmmo before using it.
	/// </summary>
	public int ammo = -1;
	public float lifeTime;
	public Text gunName;
	public Canvas display;

	void Start() {
		// The timer runs only on the server. With a lifeTime of zero or less, the drop stays until
		// it is picked up or StartTimer is called.
		if (lifeTime > 0 && isServer) {
			StartCoroutine (Timer ());
		}
	}

	void Update() {
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		foreach (GameObject player in players) {
			if (player.GetComponent<NetworkIdentity> ().isLocalPlayer) {
				// The label shows only while the local player is within 0.75 units. At 0.5 units
				// it is visible; at 0.75 units it is hidden.
				display.enabled = Vector3.Distance (transform.position, player.transform.position) < .75f;
				if (display.worldCamera == null) {
					display.worldCamera = player.GetComponent<Movement>().cam;
				}
				if (player != null) {
					display.transform.rotation = (player.GetComponent<Movement> ().cam).transform.rotation;
				}
			}
		}
	}

	void OnTriggerEnter (Collider other) {
		if (other.tag == "Player" && (other.GetComponent<AIPlayer>() != null)) {
			PickupGun (other.gameObject);
		}
	}

	[Server]
	public void RandomGun() {
		// Random.Range with int arguments excludes its maximum, so each of the childCount models
		// is equally likely.
		RpcSetGun (transform.GetChild(0).GetChild(Random.Range(0,transform.GetChild(0).childCount)).name);
	}

	[Server]
	public void SetGun(string gun) {
		RpcSetGun (gun);
	}

	[ClientRpc]
	void RpcSetGun (string gun) {
		// Every model is switched off first so that only the named one stays active. The name must
		// match a child's name.
		foreach (Transform child in transform.GetChild(0)) {
			child.gameObject.SetActive (false);
		}
		transform.GetChild (0).Find (gun).gameObject.SetActive (true);
		gunName.text = gun;
	}

	public void StartTimer () {
		lifeTime = 30;
		StartCoroutine (Timer ());
	}

	IEnumerator Timer() {
		yield return new WaitForSeconds (lifeTime);
		NetworkServer.Destroy (gameObject);
	}

	public void PickupGun() {
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		foreach (GameObject player in players) {
			if (player.GetComponent<NetworkIdentity> ().isLocalPlayer) {
				player.GetComponent<Stats> ().PickupGun (gameObject);
			}
		}
	}

	public void PickupGun(GameObject player) {
		if (player.GetComponent<Combat>() != null) {
			RpcGunNoise (player);
			if (gunName.text == player.GetComponent<Combat>().gunType) {
				Combat p = player.GetComponent<Combat>();
				if (p.ammo < GunStats.GetMaxAmmo(gunName.text)) {
					if (ammo == -1) {
						ammo = GunStats.GetMaxAmmo(gunName.text);
					}
					// Pistol example, where the maximum is 15: the player holds 10, so there is
					// room for 5. A drop holding 4 gives all of it, the player ends on 14 and the
					// drop is destroyed. A drop holding 8 fills the player to 15 and keeps 3.
					if (GunStats.GetMaxAmmo(gunName.text) - p.ammo >= ammo) {
						p.ammo += ammo;
						p.UpdateAmmo ();
						NetworkServer.Destroy (gameObject);
					} else {
						ammo -= (GunStats.GetMaxAmmo (gunName.text) - p.ammo);
						p.ammo = GunStats.GetMaxAmmo(gunName.text);
						p.UpdateAmmo ();
					}
				}
				else {
					return;
				}
			}
			else {
				Stats p = player.GetComponent<Stats>();
				// These are captured before SetAmmo and EquipGun so the drop receives what the
				// player held before the swap.
				int thisAmmo = player.GetComponent<Combat> ().ammo;
				string thisGun = player.GetComponent<Combat> ().gunType;
				p.SetAmmo (ammo);
				p.EquipGun (gunName.text, -1);
				ammo = thisAmmo;
				SetGun (thisGun);
				if (ammo <= 0) {
					NetworkServer.Destroy (gameObject);
				}
				// The swapped drop gets a fresh 15-second life. StopAllCoroutines cancels any
				// earlier timer.
				lifeTime = 15f;
				StopAllCoroutines ();
				StartCoroutine (Timer ());
			}
		} else {
			string thisGun = player.GetComponent<Turret> ().gunName;
			int thisAmmo = player.GetComponent<Turret> ().ammo;
			player.GetComponent<AIPlayer>().SetGun(gunName.text, ammo);
			// The turret's -1 means unopened, not empty, so that gun is still dropped here.
			// Otherwise the drop keeps showing the gun just handed over and ends after its current
			// lifeTime from now. Either way a timer already running is replaced.
			StopAllCoroutines ();
			if (thisAmmo > 0 || thisAmmo == -1) {
				SetGun(thisGun);
				ammo = thisAmmo;
				lifeTime = 15f;
				StartCoroutine (Timer ());
			} else {
				StartCoroutine (Timer ());
			}
		}
	}

	public void Redraw() {
		SetGun (gunName.text);
	}

	[ClientRpc]
	void RpcGunNoise(GameObject player) {
		// Only the client whose local player collected the gun plays the sound.
		if (player.GetComponent<NetworkIdentity> ().isLocalPlayer) {
			GetComponent<AudioSource>().Play ();
		}
	}
}
