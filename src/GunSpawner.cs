/*
 * Server-side spawner that keeps one pickup alive at its position. On clients, and in the Stats,
 * Start and Random Start gun modes when ammo is off, it disables itself unless it spawns flags.
 * Each frame it checks whether its last spawned object is gone. If so, it starts RespawnGun
 * exactly once, guarded by respawning. RespawnGun spawns a flag, a gun drop or an ammo power-up,
 * depending on gunToSpawn and gunMode.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class GunSpawner : NetworkBehaviour {
	public string gunToSpawn;
	/// <summary>
	/// This starts at 0, so the first spawn is immediate; after the first non-flag spawn it becomes
	/// respawnTime. Flag spawns never set it, so flags reappear at once.
	/// </summary>
	private int respawnTimer;
	public int respawnTime;
	private bool respawning;

	public GameObject gun;
	public GameObject targetPointer;
	public GameObject objectivePointer;


	// Use this for initialization
	void Start () {
		if (!isServer) {
			enabled = false;
		} else {
			// In these gun modes a gun spawner only supplies ammo power-ups. It runs only when the
			// game manager's usingAmmo is set; a flag spawner always runs.
			switch (GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().gunMode) {
			case "Stats":
			case "Start":
			case "Random Start":
				if (!GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().usingAmmo && !gunToSpawn.Contains ("Flag")) {
					enabled = false;
				}
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Unity's == null is also true for destroyed objects, so a pickup or an expired Timer
		// triggers the respawn.
		if (gun == null && !respawning) {
			respawning = true;
			StartCoroutine (RespawnGun ());
		}
	}

	IEnumerator RespawnGun () {
		yield return new WaitForSeconds ((float)respawnTimer);
		Vector3 temp = transform.position;
		// Zeroing y places the spawned object at ground height below the spawner.
		temp.y = 0;
		string spawnType = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().gunMode;
		if (gunToSpawn.Contains ("Flag")) {
			gun = Instantiate (Resources.Load ("prefabs/Flag", typeof(GameObject)) as GameObject, temp, transform.rotation);
			NetworkServer.Spawn (gun);
			// A name containing "Flag" has at least four characters, so Substring(0, 3) is safe
			// here. Names starting with anything other than "Blu" or "Red" keep the flag's default
			// colour.
			if (gunToSpawn.Substring (0, 3) == "Blu") 
				gun.GetComponent<Flag> ().SetFlagColor ("Blue");
			else if (gunToSpawn.Substring (0, 3) == "Red")
				gun.GetComponent<Flag> ().SetFlagColor ("Red");
			respawning = false;
		} else {
			// In Random mode a random model is drawn; in Spawn mode gunToSpawn names the model.
			// Every other mode spawns an ammo power-up.
			if (spawnType == "Random" || spawnType == "Spawn") {
				gun = Instantiate (Resources.Load ("prefabs/Gun Drops", typeof(GameObject)) as GameObject, temp, transform.rotation);
				NetworkServer.Spawn (gun);
				if (spawnType == "Random") {
					gun.GetComponent<Gun> ().RandomGun ();
				} else {
					gun.GetComponent<Gun> ().SetGun (gunToSpawn);
				}
			} else {
				gun = Instantiate (Resources.Load ("Prefabs/PowerUp", typeof(GameObject)) as GameObject, temp, transform.rotation);
				NetworkServer.Spawn (gun);
				gun.GetComponent<PowerUp> ().SetPowerUp ("Ammo");
			}
			
			if (respawnTimer == 0) {
				respawnTimer = respawnTime;
			}
			
			respawning = false;
		}
	}
}
