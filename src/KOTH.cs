using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class KOTH : NetworkBehaviour {
	public GameObject hills;
	public GameManager manager;
	int hill;

	[Server]
	public void StartKOTH () {
		StartCoroutine (Hold ());
	}

	[Server]
	public void DelayedShow () {
		StartCoroutine (ShowLater ());
	}

	IEnumerator ShowLater () {
		// Gives the joining client a moment to set up its map.
		yield return new WaitForSeconds (1f);
		RpcShowHill (hill);
	}

	IEnumerator Hold () {
		RpcShowHill (hill);
		for (int t = 1; ; t++) {
			yield return new WaitForSeconds (1f);
			Score ();
			// Every 30 s the hill moves to another one at random.
			if (t % 30 == 0) {
				hill = (hill + Random.Range (1, hills.transform.childCount)) % hills.transform.childCount;
				RpcShowHill (hill);
			}
		}
	}

	void Score () {
		List<GameObject> onHill = new List<GameObject> ();
		foreach (GameObject drone in GameObject.FindGameObjectsWithTag ("Player")) {
			if (drone.GetComponent<Health> ().health > 0 && Vector3.Distance (hills.transform.GetChild (hill).position, drone.transform.position) <= 1.5f)
				onHill.Add (drone);
		}
		if (onHill.Count == 0)
			return;

		// Without teams only a lone drone scores.
		if (!manager.teams) {
			if (onHill.Count == 1)
				manager.Objective ("Solo", 1, onHill [0]);
			return;
		}

		// With teams the hill scores only while one team holds it alone.
		string team = onHill [0].GetComponent<Health> ().teamColor;
		foreach (GameObject drone in onHill) {
			if (drone.GetComponent<Health> ().teamColor != team)
				return;
		}
		foreach (GameObject drone in onHill)
			manager.Objective ("Contest", 1, drone);
		manager.Objective (team, 1, onHill [0]);
	}

	[ClientRpc]
	void RpcShowHill (int shown) {
		// hills is only set on the server, so clients find theirs on the active map.
		Transform all = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().activeMap.transform.Find ("Hills");
		for (int i = 0; i < all.childCount; i++)
			all.GetChild (i).GetComponent<MeshRenderer> ().enabled = i == shown;
	}
}
