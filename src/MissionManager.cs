using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;

public class MissionManager : NetworkBehaviour {

	//---PLAYER ITEMS---\\
	public int coins; // For player's coin storing, may be removed as not in use

	public bool pvpFlagged; // If player is flagged for pvp. May be removed in future.

	public GameObject target; // Current target, typically a specific mission zone

	public string holds;  // The amount of times a player has completed the mission: 'Hold'
	public string captures; // The amount of times a player has completed the mission: 'Capture'
	public string hunts; // The amount of times a player has completed the mission: 'Hunt'
	public string survivals; // The amount of times a player has completed the mission: 'Survival'
	public string defends; // The amount of times a player has completed the mission: 'Defend'

	// Serves as a back up from 'Stats.cs', perhaps unneeded
	public string objectiveType = "None";
	// Serves as a back up from 'Stats.cs', perhaps unneeded
	public int score; // The score used for keeping track of how much progress has been made on a given mission. May be Changed to 'objectiveScore' in future.
	// For keeping track of the amount of score needed to pass the objective
	public int scoreNeeded;
	// To keep track if the objective has started
	private bool objectiveStarted = false;

	// To hold a players stats so we can access them quickly
	private Stats stats;

	// Will be used to hold players stats at end of game (and to display on end screen as hidden stats)
	private int droneStrength;

	// For pickups, to determine where player is currently going etc. Serves as an arrow of sorts to follow
	private GameObject targetPointer;

	// Used by the objectives to determine the important holders/targets
	public GameObject objective;
	public GameObject heldItem;

	// To store important mission information and spawns
	private string[] missionSpawns;
	// To store a reference to the map containing mission zones
	public GameObject map;
	// To store a mission at mission creation
	private Mission mission;

	// Use this for initialization
	void Start () {
		// Get a stats reference for use in the NewMission() function
		stats = GetComponent<Stats> ();
		// IMPORTANT to define the correct 'targetPointer' for the correct player
		// The target pointer is the child named 'Target'
		targetPointer = transform.Find ("Target").gameObject;

		// Get a reference to the map via game manager
		map = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().activeMap;
		// If this is the local player, spawn him to the 'Spawns' area
		if (isLocalPlayer) {
			transform.position = map.transform.Find ("Spawns").position;
		}

		// Begin by having the server append a new mission 
		if (isServer) {
			NewMission ();
		}
	}

	void Update () {

		// If this is the local player
		if (isLocalPlayer) {
			// Check if current objective is capture or defend
			if (objectiveType == "Capture"  ||  objectiveType == "Defend") { 
				// Check if we have entered the secondary objective phase yet
				// (first phase is to capture the mission, so target pointer will go towards target
				if (objectiveStarted == false) {
					// At the mission zone, retrieve the package
					targetPointer.transform.LookAt (target.transform.position);
				} else {
					// After having picked up the package, return to objective for the good of the few
					// And the one
					targetPointer.transform.LookAt (objective.transform.position);
				}

			} else if (objectiveType == "None") {

			} else { // For any other missions, simple go to target and let 'OnTriggerEnter' and functions take care of the rest
				targetPointer.transform.LookAt (target.transform.position);

			}

		}

	}

	// Updates the score of a mission type -> Called at the end of a mission to check to see if mission was completed (the '|| source == target' checks if the source of the 'Objective()' call is the target. 
	public void Objective (string type, GameObject source) {
		RpcObjective (type, source);
	}

	/// <summary>
	/// Runs on the server as a plain method call; it carries no ClientRpc attribute, so clients
	/// only see the result through RpcUpdateScore and RpcSetStarted.
	/// </summary>
	public void RpcObjective (string type, GameObject source) {
		
		// A "Kill" can score twice: once when this is a hunt mission, and again when the killed
		// source is this player's target.
		if (type == "Kill") {
			// If this mission manager is for a hunt mission
			if (type == objectiveType) {
				// Then update the score
				score++;
			} // Or if this mission manager is a target to another kind of mission (such as assassinate)
			if (source == target) {
				score++;
			}
		} else if (type == objectiveType) {
			score++;
		}
		if (isServer) {
			RpcUpdateScore (score);
		}

		// Reaching the goal only clears the type to "None", and the running coroutines stop
		// because each checks the type before restarting.
		if (score >= scoreNeeded) {
			objectiveType = "None";
			if (isServer) {
				RpcSetStarted (false);
			}
		}
	}
		
	// To create a new mission if no currentMission OR if the mission is a killer mission (on certain binary clocks) AND no target found
	[Server]
	void NewMission () {
		
		// IMPORTANT -> THIS IS WHERE THE MISSION IS INITIALIZED. (CHANGES SCORE TO 0, CHANGES OBJECTIVE TYPE ETC.)
		score = 0; // Reset the score each time a new mission is taken

		// Get drone strength for end screen stats, possibly for future transactions or something in the main menu perhaps.
		droneStrength = stats.health + stats.speed + stats.acceleration + stats.damage + stats.fireRate;

		// Chooses a random missionType between 1 & 3 for now
		int rand = Random.Range(1, 4);
		// Chooose a random number between 0 -> available mission zones (DEPENDS ON MAP)
		int randZone = Random.Range(0,3);

		// If the drone has proven impressive (capabilities wise) then challenge the player with HARDER stuff;
		if (droneStrength > 8  &&  droneStrength <= 16) {
			// Increase all numbers by a factor of 2x
			rand *= 2;
		} else if (droneStrength > 16) {
			// Increase all numbers by a factor of 3x
			rand *= 3;
		}

		switch (rand) {
		case((1)): // if rand is 1
			// Zone objects must be named "Mission0" to "Mission2" under "Garden"; otherwise Find
			// returns null and this throws.
			mission = ((Mission)map.transform.Find("Garden").Find("Mission"+randZone).GetComponent<Mission>());
			objectiveType = mission.missionType;
			scoreNeeded = mission.scoreNeeded;
			target = mission.gameObject;
			break;
		case((2)): // if rand is 2
			mission = ((Mission)map.transform.Find("Garden").Find("Mission"+randZone).GetComponent<Mission>());
			objectiveType = mission.missionType;
			scoreNeeded = mission.scoreNeeded;
			target = mission.gameObject;
			break;
		case((3)): // if rand is 3
			mission = ((Mission)map.transform.Find("Garden").Find("Mission"+randZone).GetComponent<Mission>());
			objectiveType = mission.missionType;
			scoreNeeded = mission.scoreNeeded;
			target = mission.gameObject;
			break;
		case((4)): // if rand is 4
			mission = ((Mission)map.transform.Find("Garden").Find("Mission"+randZone).GetComponent<Mission>());
			objectiveType = mission.missionType;
			scoreNeeded = mission.scoreNeeded;
			target = mission.gameObject;
			break;
		case((5)): // if rand is 5
			mission = ((Mission)map.transform.Find("Garden").Find("Mission"+randZone).GetComponent<Mission>());
			objectiveType = mission.missionType;
			scoreNeeded = mission.scoreNeeded;
			target = mission.gameObject;
			break;
		case((6)): // if rand is 6
			mission = ((Mission)map.transform.Find("Garden").Find("Mission"+randZone).GetComponent<Mission>());
			objectiveType = mission.missionType;
			scoreNeeded = mission.scoreNeeded;
			target = mission.gameObject;
			break;
		case((7)): // if rand is 7
			mission = ((Mission)map.transform.Find("Garden").Find("Mission"+randZone).GetComponent<Mission>());
			objectiveType = mission.missionType;
			scoreNeeded = mission.scoreNeeded;
			target = mission.gameObject;
			break;
		case((8)): // if rand is 8
			mission = ((Mission)map.transform.Find("Garden").Find("Mission"+randZone).GetComponent<Mission>());
			objectiveType = mission.missionType;
			scoreNeeded = mission.scoreNeeded;
			target = mission.gameObject;
			break;
		case((9)): // if rand is 9
			mission = ((Mission)map.transform.Find("Garden").Find("Mission"+randZone).GetComponent<Mission>());
			objectiveType = mission.missionType;
			scoreNeeded = mission.scoreNeeded;
			target = mission.gameObject;
			break;
		}
	}

	// To start the mission (the second stage where players try to accomplish what they were meant to).
	public void StartObjective (string[] spawns, GameObject objectiveObj = null) {
		
		// Stored for the spawn command, which rejects any prefab not in this list.
		missionSpawns = spawns;

		objective = objectiveObj;

		// Sent before the coroutines start, but they first yield a second, which gives the flag
		// time to arrive before Hold, Survival and Defend check it.
		RpcSetStarted (true);
		switch (objectiveType) {
		case ("Hold"):
			StartCoroutine (Hold());
			break;

		case ("Capture"):
			// The first spawn entry is taken as the carried item; Capture's random spawns start at
			// index 1, so they never spawn it again.
			SpawnThis (spawns[0], 0f, true);
			objective = objectiveObj;
			StartCoroutine (Capture());

			break;
		case ("Survival"):
			StartCoroutine (Survival());
			break;
		case ("Defend"):
			StartCoroutine (Defend());
			break;
		}
	}
					
	IEnumerator Hold () {
		yield return new WaitForSeconds (1f);
		// The zone's trigger radius bounds the hold; the player fails on the first tick spent
		// outside it.
		if (objectiveStarted  &&  Vector3.Distance (target.transform.position, transform.position) < target.GetComponent<SphereCollider> ().radius) {
			Objective (objectiveType, null);
			int rand = Random.Range (0, missionSpawns.Length);
			SpawnThis (missionSpawns[rand], 5f, false);

			if (objectiveType == "Hold") {
				StartCoroutine (Hold ());
			}
		} else {
			FailedMission ();
		}
	}

	IEnumerator Capture () {
		// Spawns come from the entries after the carried item, when there are any.
		if (missionSpawns.Length > 1) {
			int rand = Random.Range (1, missionSpawns.Length);
			SpawnThis (missionSpawns[rand], 5f);
		}
		yield return new WaitForSeconds (1f);

		// Delivery counts only within 1 unit of the objective; it is checked once a second until
		// then.
		if (Vector3.Distance (transform.position, objective.transform.position) < 1f) {
			Objective (objectiveType, null);
			RpcSetStarted (false);
			NetworkServer.Destroy(heldItem);
		} else if (objectiveType == "Capture") {
			StartCoroutine (Capture());
		} 
	}

	IEnumerator Survival () {
		yield return new WaitForSeconds (1f);
		if (objectiveStarted) {
			Objective (objectiveType, null);
			int rand = Random.Range (0, missionSpawns.Length);
			SpawnThis (missionSpawns[rand], 5f, false);

			if (objectiveType == "Survival") {
				StartCoroutine (Survival ());
			}

		}
	}

	IEnumerator Defend () {
		yield return new WaitForSeconds (1f);
		if (objectiveStarted) {
			Objective (objectiveType, null);
			int rand = Random.Range (0, missionSpawns.Length);
			SpawnThis (missionSpawns[rand], 5f, false);

			if (objectiveType == "Defend") {
				StartCoroutine (Defend ());
			}

		}
	}

	/// <summary>
	/// Hides the pointer, which nothing shown turns back on, and gives no new mission.
	/// </summary>
	public void FailedMission() {
		objectiveType = "None";
		targetPointer.SetActive (false);
	}



	// This is to spawn from 'Missions/MissionSpawns' and occur after an interval depending on game type
	public void SpawnThis (string prefab, float radius, bool pickup = false) {
		CmdSpawnThis (prefab, radius, pickup);
	}

	[Command]
	void CmdSpawnThis (string prefab, float radius, bool pickup) {
		// Only spawn what the current mission offers
		if (missionSpawns == null  ||  System.Array.IndexOf (missionSpawns, prefab) < 0) {
			return;
		}

		// The position of our player
		Vector3 pos = transform.position; 

		// If the radius is not zero, randomly offset the spawn around the player
		if (radius != 0) {
			float spawnOffSet = Random.Range (-radius, radius);
			// Pushes small offsets outward, e.g. radius 5 turns 0.4 into 0.4 * (1 + 3) = 1.6,
			// keeping spawns off the player.
			if (Mathf.Abs (spawnOffSet) < 1) {
				spawnOffSet *= 1 + Mathf.Ceil (radius / 2);
			}
			pos.x += spawnOffSet;
			spawnOffSet = Random.Range (-radius, radius);
			if (Mathf.Abs (spawnOffSet) < 1) {
				spawnOffSet *= 1 + Mathf.Ceil (radius / 2);
			}
			pos.z += spawnOffSet;
		}
		// Create and store at spawn
		GameObject prefabInstance = Instantiate (Resources.Load (prefab), pos, transform.rotation) as GameObject;
		// Spawn on the network
		NetworkServer.Spawn (prefabInstance);

		// If we're spawning a target, target ourselves
		if (prefabInstance.GetComponent<AIMovement> () != null) {
			// Any spawn with AIMovement is assumed to have a Turret too.
			int randDef = 1; // Default to attacking the player
			// On the Defend mission
			if (objectiveType == "Defend") {
				// Will choose from attack/defend target randomly.
				randDef = Random.Range (0, 2);
			}
			// If randDef = 1, attack player.
			if (randDef == 1) {
				// Attack the player (set them as the target)
				prefabInstance.GetComponent<AIMovement> ().target = gameObject;
				prefabInstance.GetComponent<Turret> ().target = gameObject;
			} else {
				// Otherwise (randDef = 0), go defend the objective!
				prefabInstance.GetComponent<AIMovement> ().target = objective;
				prefabInstance.GetComponent<Turret> ().target = objective;
			}

		}

		// Pickups are attached to the player on every client, and heldItem is set so Capture can
		// destroy it when it is delivered.
		if (pickup) {
			RpcPickup (prefabInstance);
		}
	}

	[ClientRpc]
	void RpcPickup (GameObject item) {
		// Parenting to the player makes the item follow the drone at its centre.
		item.transform.SetParent (transform);
		item.transform.localPosition = Vector3.zero;
		heldItem = item;
	}

	[Command]
	void CmdDroneStrength (int droneStr) {
		droneStrength = droneStr;
	}

	[ClientRpc]
	void RpcSetStarted(bool b) {
		objectiveStarted = b;
	}

	[ClientRpc]
	void RpcUpdateScore(int score) {
		this.score = score;
	}
}
