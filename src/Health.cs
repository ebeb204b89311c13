using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Damage, death and respawn of a drone (tag Player, human or bot) or an enemy (tag Enemy). Damage
/// is dealt on the server; clients get the results through RPCs.
/// </summary>
public class Health : NetworkBehaviour {

	public float health = 100;
	public float maxHealth = 100;
	public string teamColor = "Neutral";
	// -1 means endless lives.
	public int lives = -1;
	public Text livesText;
	public Text playerName;
	public string playName;
	public Camera mainCam;

	// Multipliers from the bot difficulty, the waves, the upgrades and the boosts
	public float armorMod = 1;
	public float damageMod = 1;
	public float speedMod = 1;
	public float damageStat = 1;

	// The renderers hidden at death, shown again at the respawn
	List<MeshRenderer> hidden = new List<MeshRenderer> ();

	void Start () {
		health = maxHealth;
		// The name the menu saved goes to every client. Bots get theirs from AIPlayer.
		if (isLocalPlayer) {
			CmdSetName (PlayerPrefs.GetString ("Name"));
		}
	}

	[Command]
	void CmdSetName (string newName) {
		RpcSetName (newName);
	}

	[ClientRpc]
	void RpcSetName (string newName) {
		playerName.text = newName;
		playName = newName;
	}

	/// <summary>
	/// Runs only on the server. The source's damageMod and damageStat and this target's armorMod
	/// scale the damage. For example, 10 damage from a bot of difficulty 0.8 to another is
	/// 10 * 0.8 * 1.2 = 9.6.
	/// </summary>
	public void GetDamaged (float damage, GameObject source) {
		if (!isServer || health <= 0) {
			return;
		}
		if (source != null && source.GetComponent<Health> () != null) {
			Health attacker = source.GetComponent<Health> ();
			// Team mates do not hurt each other.
			if (teamColor != "Neutral" && attacker.teamColor == teamColor) {
				return;
			}
			damage *= attacker.damageMod * attacker.damageStat;
		}
		RpcSetHealth (health - damage * armorMod);
		if (health <= 0) {
			Die (source);
		}
	}

	[ClientRpc]
	public void RpcSetHealth (float newHealth) {
		health = newHealth;
	}

	[ClientRpc]
	public void RpcSetLives (int newLives) {
		lives = newLives;
		if (lives > 0) {
			livesText.text = "Lives: " + lives;
		}
	}

	[Server]
	void Die (GameObject source) {
		GameManager gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();

		// The killer is credited; GameManager scores it by mode.
		if (source != null && source.tag == "Player") {
			gm.Objective ("Kill", 1, source);
			if (source.GetComponent<MissionManager> () != null && source.GetComponent<MissionManager> ().enabled) {
				source.GetComponent<MissionManager> ().Objective ("Kill", gameObject);
			}
		}

		// A carried flag falls where its carrier died.
		Flag flag = null;
		foreach (Transform child in transform) {
			if (child.GetComponent<Flag> () != null) {
				flag = child.GetComponent<Flag> ();
			}
		}
		if (flag != null) {
			flag.transform.parent = null;
			flag.FlagDropped ();
		}

		if (tag == "Enemy") {
			if (GetComponent<Spawner> () != null) {
				GetComponent<Spawner> ().KillSpawns ();
			}
			if (gm.gunMode == "Stats") {
				DropLoot ();
			}
			NetworkServer.Destroy (gameObject);
			return;
		}

		RpcDie ();
		if (lives > 0) {
			RpcSetLives (lives - 1);
		}
		if (lives != 0) {
			StartCoroutine (Respawn ());
		} else if (GetComponent<AIPlayer> () == null) {
			// Out of lives: the connection is kept so GameManager.Resurrect can bring the player back.
			gm.SaveConnection (GetComponent<NetworkIdentity> ().connectionToClient, teamColor);
			NetworkServer.Destroy (gameObject);
		} else if (gm.gamemode != "Dodgeball" && gm.gamemode != "Swarm") {
			NetworkServer.Destroy (gameObject);
		}
		// Bots in Dodgeball and Swarm stay dead until GameManager.Resurrect.
	}

	/// <summary>
	/// Leaves a gun or a random upgrade or boost at the enemy's spot, on the ground plane.
	/// </summary>
	void DropLoot () {
		Vector3 spot = transform.position;
		spot.y = 0;
		if (Random.Range (0, 2) == 0) {
			GameObject gun = Instantiate (Resources.Load ("Prefabs/Gun Drops", typeof(GameObject)) as GameObject, spot, Quaternion.identity);
			NetworkServer.Spawn (gun);
			gun.GetComponent<Gun> ().RandomGun ();
			gun.GetComponent<Gun> ().StartTimer ();
		} else {
			string[] types = { "Max Health", "Top Speed", "Acceleration", "Damage", "Fire Rate", "Double Damage", "Armor", "Speed Boost" };
			GameObject powerUp = Instantiate (Resources.Load ("Prefabs/PowerUp", typeof(GameObject)) as GameObject, spot, Quaternion.identity);
			NetworkServer.Spawn (powerUp);
			powerUp.GetComponent<PowerUp> ().SetPowerUp (types [Random.Range (0, types.Length)]);
			powerUp.GetComponent<PowerUp> ().StartTimer ();
		}
	}

	/// <summary>
	/// The dead drone is hidden and out of the fight. The local player watches through the scene
	/// camera until the respawn.
	/// </summary>
	[ClientRpc]
	void RpcDie () {
		hidden = new List<MeshRenderer> ();
		Hide (transform);
		foreach (Collider c in GetComponents<Collider> ()) {
			c.enabled = false;
		}
		if (GetComponent<AIPlayer> () != null) {
			GetComponent<AIPlayer> ().enabled = false;
		}
		if (GetComponent<Turret> () != null) {
			GetComponent<Turret> ().enabled = false;
		}
		if (isLocalPlayer) {
			mainCam.enabled = true;
		}
	}

	void Hide (Transform part) {
		MeshRenderer mesh = part.GetComponent<MeshRenderer> ();
		if (mesh != null && mesh.enabled) {
			mesh.enabled = false;
			hidden.Add (mesh);
		}
		foreach (Transform child in part) {
			Hide (child);
		}
	}

	IEnumerator Respawn () {
		yield return new WaitForSeconds (3f);
		ForceRespawn ();
	}

	[Server]
	public void ForceRespawn () {
		// The stats go first, as ResetStats sets the bot's maxHealth back.
		if (GetComponent<AIPlayer> () != null) {
			GetComponent<AIPlayer> ().ResetStats ();
			GetComponent<AIPlayer> ().enabled = true;
		} else {
			GetComponent<Stats> ().EquipStartGun ();
		}
		RpcSetHealth (maxHealth);
		RpcRespawn ();
		BackToSpawn ();
	}

	[ClientRpc]
	void RpcRespawn () {
		foreach (MeshRenderer mesh in hidden) {
			// A shot stuck to the drone may be gone by now.
			if (mesh != null) {
				mesh.enabled = true;
			}
		}
		hidden.Clear ();
		foreach (Collider c in GetComponents<Collider> ()) {
			c.enabled = true;
		}
		if (GetComponent<Turret> () != null) {
			GetComponent<Turret> ().enabled = true;
		}
		if (isLocalPlayer) {
			mainCam.enabled = false;
		}
	}

	/// <summary>
	/// To the team's spawn, or the neutral one, with the small offset that GameManager.JoinTeam uses.
	/// </summary>
	public void BackToSpawn () {
		GameManager gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
		GameObject spawn = gm.neutralSpawn;
		if (teamColor == "Blue") {
			spawn = gm.blueSpawn;
		} else if (teamColor == "Red") {
			spawn = gm.redSpawn;
		}
		Vector3 pos = spawn.transform.position;
		pos.x += Random.Range (-1f, 1f);
		pos.y = 0;
		pos.z += Random.Range (-1f, 1f);
		transform.position = pos;
		GetComponent<Rigidbody> ().velocity = Vector3.zero;
	}

	/// <summary>
	/// A new drone made by GameManager.Resurrect for a fallen player.
	/// </summary>
	public void Resurrected (string team) {
		teamColor = team;
		BackToSpawn ();
	}

	public void SetTeamColor (string team) {
		CmdSetTeamColor (team);
	}

	[Command]
	void CmdSetTeamColor (string team) {
		teamColor = team;
		RpcSetTeamColor (team);
	}

	[ClientRpc]
	void RpcSetTeamColor (string team) {
		teamColor = team;
	}

	public void NoCollision () {
		foreach (GameObject x in GameObject.FindGameObjectsWithTag ("Player")) {
			if (x != gameObject) {
				Physics.IgnoreCollision (GetComponent<Collider> (), x.GetComponent<Collider> ());
			}
		}
	}

	// Boosts last 10 s.
	public void DamageBoost () {
		StartCoroutine (DamageTimer ());
	}

	IEnumerator DamageTimer () {
		damageMod *= 2;
		yield return new WaitForSeconds (10f);
		damageMod /= 2;
	}

	public void ArmorBoost () {
		StartCoroutine (ArmorTimer ());
	}

	IEnumerator ArmorTimer () {
		armorMod /= 2;
		yield return new WaitForSeconds (10f);
		armorMod *= 2;
	}

	public void SpeedBoost () {
		StartCoroutine (SpeedTimer ());
	}

	IEnumerator SpeedTimer () {
		speedMod += 0.5f;
		yield return new WaitForSeconds (10f);
		speedMod -= 0.5f;
	}
}
