/*
 * Runs on the server and keeps up to maxSpawns live objects, each picked from Resources paths by
 * weighted chance. A fixed spawner repeats CheckSpawns every spawnDelay seconds and fills one
 * empty slot while any player is within activationRange. A spawner carrying AIMovement checks only
 * when ForceCheck is called, and it always counts as in range.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

public class Spawner : NetworkBehaviour {
	public int maxSpawns = 1;
	public string[] possibleSpawns;
	public int[] spawnChance;
	public GameObject[] spawns;
	private int totalChance;
	public float spawnDelay = 5f;
	public float spawnRange = 3f;
	public float activationRange = 10f;
	bool isMobileSpawner;
    public bool stayNearSpawner;

	void Start () {
		if (!isServer) { return; }
		// possibleSpawns and spawnChance are read by the same index, so they must line up.
		for (int i = 0; i < spawnChance.Length; i++) {
			totalChance += spawnChance[i];
		}
		spawns = new GameObject[maxSpawns];
		isMobileSpawner = GetComponent<AIMovement>() != null;
		if (!isMobileSpawner) {
			StartCoroutine(CheckSpawns());
		}

	}

	public void ForceCheck () {
		Debug.Log("Force Checking");
		StartCoroutine(CheckSpawns());
	}

	IEnumerator CheckSpawns () {
		yield return new WaitForSeconds(spawnDelay);
		bool inRange = false;
		if (!isMobileSpawner) {
			foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player")) {
				if (Vector3.Distance(player.transform.position, transform.position) < activationRange) {
					inRange = true;
					break;
				}
			}
		} else {
			inRange = true;
		}
		if (inRange) {
			int i = 0;
            foreach (GameObject spawn in spawns) {
				// A destroyed object compares equal to null, so its slot is filled again. Each
				// check fills at most one slot.
				if (spawn == null) {
					spawns[i] = SpawnObject();
					break;
				}
				i++;
			}
		}
		
		if (!isMobileSpawner) {
			StartCoroutine(CheckSpawns());
		}

	}

	public GameObject SpawnObject () {
		// With weights {3, 1}, the total is 4 and the roll is 0 to 3. Rolls 0 to 2 pick the first
		// entry and a roll of 3 picks the second.
		int chance = Random.Range(0, totalChance);
		int adjustedChance = 0;
		GameObject spawnedObject = null;
		for (int i = 0; i < possibleSpawns.Length; i++) {
			adjustedChance += spawnChance[i];
			if (chance < adjustedChance) {
				Vector3 spawnPos = transform.position;
                
				spawnPos.x += Random.Range(-spawnRange, spawnRange);
				spawnPos.z += Random.Range(-spawnRange, spawnRange);
                
				spawnedObject = Instantiate(Resources.Load(possibleSpawns[i]), spawnPos, transform.rotation) as GameObject;
                NetworkServer.Spawn(spawnedObject);
				// A mobile spawner passes its own target on to what it spawns.
				if (GetComponent<AIMovement>() != null) {
					spawnedObject.GetComponent<AIMovement>().target = GetComponent<AIMovement>().target;
				}

                spawnedObject.GetComponent<AIMovement>().stayByHome = stayNearSpawner;
				break;
			}
		}
		return spawnedObject;
	}

	/// <summary>
	/// Destroys the object in every slot.
	/// </summary>
	public void KillSpawns() {
		foreach (GameObject spawn in spawns) {
			NetworkServer.Destroy(spawn);
		}
	}
}
