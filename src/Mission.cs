using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Server-only trigger that hands a player the mission when they enter the zone they were assigned,
/// and only if the mission type matches.
/// </summary>
public class Mission : NetworkBehaviour {

	public string missionType = "N/a"; // To keep track of what type mission this is

	public GameObject secondaryObj; // To keep track of secondary mission object
	public string[] possibleSpawns; // To keep track of missionSpawns
	public int scoreNeeded = 1; // To keep track of how much score is needed to pass the mission

	// Use this for initialization
	void Start () {

		if (!isServer) {
			enabled = false;	// No server, no missions for you.
		}
	
	}

	void OnTriggerEnter (Collider other) {
		// When entering a mission zone
		if (other.tag == "Player"  &&  isServer) {  // And the entering player (must be server to maintain consistency)
			// Both checks assume the entering "Player" has a MissionManager; another tagged object
			// without one would throw here.
			if (other.GetComponent<MissionManager>().target == gameObject) { // If the player is targeting this missionZone
				if (other.GetComponent<MissionManager>().objectiveType == missionType) { // Check if its the correct mission type

					ActivateMission (other.gameObject); // If so, go ahead!
				} 

			}

		}

	}

	/// <summary>
	/// Passes this zone's spawn list and secondary object to the player's manager, which then runs
	/// the mission.
	/// </summary>
	void ActivateMission (GameObject player ) { // Where mission is started.
		// Start the Mission of type below
		player.GetComponent<MissionManager> ().StartObjective (possibleSpawns, secondaryObj); // give playerr the mission to secondary obj, if applicable.


	}

}
