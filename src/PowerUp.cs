/*
 * A networked pickup. Each client shows the label canvas only while its local player is within 1.5
 * units, and turns it to match that player's camera. The server chooses the kind through
 * SetPowerUp, and a ClientRpc passes it on so each client stores the type string and shows the
 * matching mesh and label. When a Player-tagged collider touches the trigger, the server-side
 * Pickup applies the effect and calls RpcPlaySound. That RPC hides the visuals on the picker's
 * client and, on the server, destroys the object after half a second. StartTimer removes a
 * power-up nobody takes after 25 seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PowerUp : NetworkBehaviour {
	public GameObject ammoBox;
	public Canvas display;
	public Text label;
	public string type = "Ammo";

	void Update () {
		// Only the local player counts, so each client shows or hides the canvas for its own
		// player alone.
		foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player")) {
			if (player.GetComponent<NetworkIdentity>().isLocalPlayer) {
				display.enabled = Vector3.Distance(transform.position, player.transform.position) < 1.5f;
				// The canvas camera is set once, on the first frame that finds a local player, and
				// kept after that.
				if (display.worldCamera == null) {
					display.worldCamera = player.GetComponent<Movement>().cam;
				}
				if (player.GetComponent<Movement>().cam != null) {
					// Copying the camera rotation keeps the label facing the viewer as they move
					// around it.
					display.transform.rotation = player.GetComponent<Movement>().cam.transform.rotation;
				}
			}
		}

	}

	void OnTriggerEnter(Collider other) {
		// Pickup(GameObject) is marked [Server], so this contact has an effect only on the server
		// instance.
		if (other.tag == "Player"){
			Pickup(other.gameObject);
		}
	}
	/// <summary>
	/// Hands this power-up to the local player's Stats component. What happens after that lives in
	/// Stats.
	/// </summary>
	public void Pickup() {
		foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player")) {
			if (player.GetComponent<NetworkIdentity>().isLocalPlayer) {
				player.GetComponent<Stats>().PickupPowerUp(gameObject);
			}
		}
	}

	/// <summary>
	/// Chooses the effect by exact string match on type. A type that matches nothing applies no
	/// effect and plays no sound, but the collider is still turned off.
	/// </summary>
	[Server]
	public void Pickup(GameObject player) {

		if (type == "Ammo") {
			// A player with Combat is refilled to GunStats' maximum for its gunType. Anything
			// without Combat is treated as a Turret and filled to its own maxAmmo.
			if (player.GetComponent<Combat>() != null) {
				player.GetComponent<Combat>().ammo = GunStats.GetMaxAmmo(player.GetComponent<Combat>().gunType);
				player.GetComponent<Combat>().UpdateAmmo();
			} else {
				player.GetComponent<Turret>().ammo = player.GetComponent<Turret>().maxAmmo;
			}
			RpcPlaySound(player, "Sounds/Misc/EquipGun");
		} else if (type == "Heal") {
			player.GetComponent<Health>().RpcSetHealth(player.GetComponent<Health>().maxHealth);
			RpcPlaySound(player, "Sounds/Misc/Repair");
		} else if (type == "Double Damage") {
			player.GetComponent<Health>().DamageBoost();
			RpcPlaySound(player, "Sounds/Misc/PowerUp");
		} else if (type == "Armor") {
			player.GetComponent<Health>().ArmorBoost();
			RpcPlaySound(player, "Sounds/Misc/PowerUp");
		} else if (type == "Speed Boost") {
			player.GetComponent<Health>().SpeedBoost();
			RpcPlaySound(player, "Sounds/Misc/PowerUp");
		} else if (type == "Max Health") {
			// Upgrade kinds pass their own type string as the upgrade name, to Stats if present
			// and otherwise to AIPlayer.
			RpcPlaySound(player, "Sounds/Misc/Upgrade");
			if (player.GetComponent<Stats>() != null) {
				player.GetComponent<Stats>().Upgrade(type);
			} else {
				player.GetComponent<AIPlayer>().Upgrade(type);
			}
		} else if (type == "Top Speed") {
			RpcPlaySound(player, "Sounds/Misc/Upgrade");
			if (player.GetComponent<Stats>() != null) {
				player.GetComponent<Stats>().Upgrade(type);
			} else {
				player.GetComponent<AIPlayer>().Upgrade(type);
			}
		} else if (type == "Acceleration") {
			RpcPlaySound(player, "Sounds/Misc/Upgrade");
			if (player.GetComponent<Stats>() != null) {
				player.GetComponent<Stats>().Upgrade(type);
			} else {
				player.GetComponent<AIPlayer>().Upgrade(type);
			}
		} else if (type == "Damage") {
			RpcPlaySound(player, "Sounds/Misc/Upgrade");
			if (player.GetComponent<Stats>() != null) {
				player.GetComponent<Stats>().Upgrade(type);
			} else {
				player.GetComponent<AIPlayer>().Upgrade(type);
			}
		} else if (type == "Fire Rate") {
			RpcPlaySound(player, "Sounds/Misc/Upgrade");
			if (player.GetComponent<Stats>() != null) {
				player.GetComponent<Stats>().Upgrade(type);
			} else {
				player.GetComponent<AIPlayer>().Upgrade(type);
			}
		}
		// Turning off the collider stops further trigger contacts from applying the effect again
		// during the delay before deletion.
		GetComponent<Collider>().enabled = false;
	}
	/// <summary>
	/// Server-only. The new type reaches the clients only through RpcSetPowerUp.
	/// </summary>
	[Server]
	public void SetPowerUp(string type) {
		RpcSetPowerUp(type);
	}

	[ClientRpc]
	void RpcSetPowerUp (string newType) {
		type = newType;
		Draw();
	}

	/// <summary>
	/// Each branch shows the mesh of a child of the first child whose name equals the type string,
	/// and sets the label text to match.
	/// </summary>
	void Draw () {
		if (type == "Ammo") {
			transform.GetChild(0).Find("Ammo").GetComponent<MeshRenderer>().enabled = true;
			label.text = "Ammo!";
		} else if (type == "Heal") {
			transform.GetChild(0).Find("Heal").GetComponent<MeshRenderer>().enabled = true;
			label.text = "Restore Health!";
		} else if (type == "Double Damage") {
			transform.GetChild(0).Find("Double Damage").GetComponent<MeshRenderer>().enabled = true;
			label.text = "Double Damage!";
		} else if (type == "Armor") {
			transform.GetChild(0).Find("Armor").GetComponent<MeshRenderer>().enabled = true;
			label.text = "Armor!";
		} else if (type == "Speed Boost") {
			transform.GetChild(0).Find("Speed Boost").GetComponent<MeshRenderer>().enabled = true;
			label.text = "Speed Boost!";
		} else if (type == "Max Health") {
			transform.GetChild(0).Find("Max Health").GetComponent<MeshRenderer>().enabled = true;
			label.text = "Max Health +";
		} else if (type == "Top Speed") {
			transform.GetChild(0).Find("Top Speed").GetComponent<MeshRenderer>().enabled = true;
			label.text = "Top Speed +";
		} else if (type == "Acceleration") {
			transform.GetChild(0).Find("Acceleration").GetComponent<MeshRenderer>().enabled = true;
			label.text = "Acceleration +";
		} else if (type == "Damage") {
			transform.GetChild(0).Find("Damage").GetComponent<MeshRenderer>().enabled = true;
			label.text = "Damage +";
		} else if (type == "Fire Rate") {
			transform.GetChild(0).Find("Fire Rate").GetComponent<MeshRenderer>().enabled = true;
			label.text = "Fire Rate +";
		}
	}

	public void StartTimer () {
		StartCoroutine(Timer());
	}
	
	/// <summary>
	/// Started only through StartTimer. Destroys the object for all clients after 25 seconds if
	/// nothing else has removed it.
	/// </summary>
	IEnumerator Timer () {
		yield return new WaitForSeconds(25f);
		NetworkServer.Destroy(this.gameObject);
	}

	/// <summary>
	/// Sends the current type through SetPowerUp again so the clients redraw it. Like SetPowerUp,
	/// it is for the server.
	/// </summary>
	public void Redraw() {
		SetPowerUp(type);
	}

	/// <summary>
	/// Every client receives this call. Only the client that owns the picking player plays the
	/// sound and hides the first two children.
	/// </summary>
	[ClientRpc]
	void RpcPlaySound (GameObject player, string sound) {
		if (player.GetComponent<NetworkIdentity>().isLocalPlayer) {
			GetComponent<AudioSource>().clip = Resources.Load(sound) as AudioClip;
			GetComponent<AudioSource>().Play();
			transform.GetChild(0).gameObject.SetActive(false);
			transform.GetChild(1).gameObject.SetActive(false);
		}
		// Only the server instance, or a host, starts the deletion. The half-second wait gives the
		// clip time to start before the object disappears.
		if (isServer) {
			StartCoroutine(DelayDelete());
		}
	}

	IEnumerator DelayDelete () {
		yield return new WaitForSeconds(0.5f);
		NetworkServer.Destroy(this.gameObject);
	}

}
