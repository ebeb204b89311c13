/*
 * Runs a server-side bot in a networked shooter and mirrors its appearance to clients. Start runs
 * only on the server: it names and colours the bot, equips the start gun, applies GameManager
 * stats and picks a strategy by gamemode. A self-restarting coroutine then refreshes eight
 * obstacle flags every 0.25 s. Each FixedUpdate applies overrides for empty ammo, low health and a
 * stale target, then dispatches on the strategy string to a behaviour that aims with LookAt and
 * pushes the Rigidbody through Move or direct forces. Gun and stat changes are computed on the
 * server and sent through ClientRpc calls, with UnDraw before and Draw after each change because
 * both pick child objects by the current stat values.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;
using UnityEngine.UI;

public class AIPlayer : NetworkBehaviour {

	// Move
	public bool s;
	/// <summary>
	/// Obstacle flags, s included, are each true when a sphere cast that way hit nothing: s is
	/// forward, sl and sr the forward diagonals, l and r the sides, b the back, and bl and br the
	/// back diagonals. CheckDirections writes them and Move, Flee, Snipe and Stalk read them, so
	/// they can be up to 0.25 s old.
	/// </summary>
	public bool sr;
	public bool sl;
	public bool l;
	public bool r;
	public bool b;
	public bool bl;
	public bool br;

	// Stats
	public int hp;
	/// <summary>
	/// Upgrade levels, starting from GameManager values. hp picks the body mesh (below 3 quad,
	/// below 5 hex, otherwise octo), and spe then acc index child transforms under that mesh, so
	/// both must stay below those child counts or Draw and UnDraw fail.
	/// </summary>
	public int spe;
	public int acc;
	public int dam;
	public int fr;

	// Map info
	public Health health;
	public Turret turret;
	public Rigidbody body;
	/// <summary>
	/// The object currently steered toward: a player, power-up, gun, flag, hill or ball. Many
	/// behaviours set it to null to force a new choice on a later frame.
	/// </summary>
	public GameObject target;
	bool usingAmmo;

	// Info
	public int id = -1;
	string gamemode = "Elimination";
	/// <summary>
	/// primaryStrategy is what the bot returns to after the temporary modes Flee, FindAmmo, FindGun
	/// and Pickup, while strategy is the mode FixedUpdate dispatches on every physics step.
	/// "Random" is never dispatched; RandomStrategy replaces it first.
	/// </summary>
	public string primaryStrategy = "Random";
	public string strategy = "Random";
	/// <summary>
	/// Force per push before health.speedMod is applied. Upgrade sets it to 2.5 + 0.1 × acc, so acc
	/// 3 gives 2.8.
	/// </summary>
	public float speed = 1.0f;
	public string botDifficulty = "Hard";
	/// <summary>
	/// Seconds between target checks. FixedUpdate's range check and ClosestTarget both advance the
	/// shared nextCheck, so one call uses up the other's window.
	/// </summary>
	public float aggroCheck = 2.5f;

	// Vanity
	public string color = "Blue";
	public string costume = "None";
	public MeshRenderer core;
	public MeshRenderer quad;
	public MeshRenderer hex;
	public MeshRenderer octo;
	public Text nameTag;
	public GameObject costumes;

	// Gamemode
	public GameObject objective;
	/// <summary>
	/// objective holds the bot's own flag in Capture, the lit hill in King and its team's net in
	/// DroneBall. capPoint is where a carried flag is taken in Capture.
	/// </summary>
	public GameObject capPoint;
	GameManager gm;
	/// <summary>
	/// Time.time after which the next target check may run; starts at 0, so the first check is
	/// allowed at once.
	/// </summary>
	public float nextCheck = 0;

	/// <summary>
	/// Stuck counter. In NoTarget, Move adds 4 per push when forward is blocked but a diagonal is
	/// clear and subtracts 1 per clear forward push; above 300 the bot turns around and hops 0.5
	/// units. DroneBall adds 3 per call while not lined up and forces the ball as target above 200.
	/// </summary>
	public int directionChanger = 0;

	// Duo
	public GameObject wingMan;
	public NetworkConnection wingManCon;

	/// <summary>
	/// Only the server runs the AI; clients disable the component and only receive RPCs. gm has to
	/// be found before SetGun, which reads gm.aiDifficulty. UnDraw runs before the stats are copied
	/// from gm because it hides the children chosen by the old values.
	/// </summary>
	void Start () {
		if (!isServer) {
			enabled = false;
			return;
		}

		int r = Random.Range (0, 5);
		GetName (id);

		StartCoroutine (SafeChecker ());
		gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
		usingAmmo = gm.usingAmmo;

		if (usingAmmo) {
			SetGun (gm.startGun, GunStats.GetMaxAmmo (gm.startGun));
		} else {
			SetGun (gm.startGun, -1);
		}
		health.lives = gm.lives;
		UnDraw ();
		hp = gm.maxHP;
		spe = gm.speed;
		acc = gm.acc;
		// "None" matches no case, so this only redraws and recomputes the derived stats such as
		// maxHealth and speed from the values just copied.
		Upgrade ("None");
		// Gamemode rules run after the random pick. Capture The Flag and King Of The Hill set both
		// strategies, which FixedUpdate's target check skips. Dodgeball and Drone Ball only change
		// primaryStrategy, so the bot switches once a behaviour returns to it, for example when
		// NoTarget finds a target or Flee ends.
		if (strategy == "Random") {
			RandomStrategy ();
		}

		if (gm.gamemode == "Capture The Flag") {
			primaryStrategy = "Capture";
			strategy = "Capture";
			target = null;
		} else if (gm.gamemode == "King Of The Hill") {
			primaryStrategy = "King";
			strategy = "King";
			target = null;
		} else if (gm.gamemode == "Dodgeball") {
			primaryStrategy = "Snipe";
		} else if (gm.gamemode == "Drone Ball") {
			primaryStrategy = "Drone Ball";
			target = GameObject.FindGameObjectWithTag ("Ball");
		}

		// Runs last so the difficulty modifiers on health are in place before the first
		// FixedUpdate.
		SetupBotDifficulty ();
	}

	/// <summary>
	/// Runs on each client and copies the name to the floating tag, the health label and the stored
	/// player name.
	/// </summary>
	[ClientRpc]
	void RpcGetBotName (string newName) {
		nameTag.text = newName;
		health.playerName.text = newName;
		health.playName = newName;
	}

	/// <summary>
	/// Passing "None" keeps the current costume, so a colour-only change does not remove the
	/// costume.
	/// </summary>
	[Server]
	public void Customize(string newColor, string newCostume = "None") {
		if (newCostume == "None") {
			newCostume = costume;
		}
		RpcCustomize (newColor, newCostume);
	}

	/// <summary>
	/// The old costume child is disabled before costume is overwritten, then the new one is
	/// enabled. Costumes needs a child named after every costume value, "None" included, since Find
	/// returns null for a missing name. The colour material is loaded by name for all four body
	/// meshes.
	/// </summary>
	[ClientRpc]
	void RpcCustomize(string newColor, string newCostume) {
		transform.Find ("Costumes").Find (costume).gameObject.SetActive (false);
		color = newColor;
		costume = newCostume;
		core.material = Resources.Load("Colors/"+color) as Material;
		quad.material = Resources.Load("Colors/"+color) as Material;
		hex.material = Resources.Load("Colors/"+color) as Material;
		octo.material = Resources.Load("Colors/"+color) as Material;
		transform.Find ("Costumes").Find (costume).gameObject.SetActive (true);
	}

	/// <summary>
	/// Refreshes the obstacle flags every 0.25 s by starting a fresh copy of itself after each
	/// wait, so the chain runs without a loop.
	/// </summary>
	IEnumerator SafeChecker() {
		CheckDirections ();
		yield return new WaitForSeconds (0.25f);
		StartCoroutine (SafeChecker ());
	}

	/// <summary>
	/// Order matters: flatten the pose, apply the ammo and flee overrides, expire the target, then
	/// dispatch. An earlier step can change strategy before the switch reads it.
	/// </summary>
	void FixedUpdate() {
		// Living bots are pinned to y = 0 and their x rotation is zeroed, keeping y and z, so
		// pushes stay on the ground plane.
		if (health.health > 0) {
			Vector3 newPos = transform.position;
			newPos.y = 0;
			transform.position = newPos;
			transform.rotation = Quaternion.Euler (0, transform.eulerAngles.y, transform.eulerAngles.z);
		}

		// An empty gun in ammo mode sends the bot hunting for ammo unless it is already searching,
		// fleeing or picking something up.
		if (turret.ammo <= 0 && usingAmmo && strategy != "FindAmmo" && strategy != "Flee" && strategy != "Pickup") {
			target = null;
			strategy = "FindAmmo";
		}

		// Flee
		if (health.health < health.maxHealth*0.15f) {
			// Below 15% health the bot flees. For example, with maxHealth 150 it flees under 22.5.
			strategy = "Flee";
		} else if (strategy == "Flee") {
			// After recovering, the bot takes the first hostile player in tag-search order, not
			// the nearest. On the "Neutral" team every other player counts as hostile.
			strategy = primaryStrategy;
			if (strategy == "Random") RandomStrategy ();
			foreach (GameObject p in GameObject.FindGameObjectsWithTag("Player")) {
				if (p != gameObject) {
					if (p.GetComponent<Health> ().teamColor != health.teamColor || health.teamColor == "Neutral") {
						target = p;
						turret.target = p;
						break;
					}
				}
			}
		}
			
		// Check stats
		if (strategy != "FindAmmo" && strategy != "FindGun" && strategy != "Flee" && strategy != "King" && strategy != "Capture" && strategy != "Drone Ball") {
			// Every aggroCheck seconds the target is dropped if it is farther than 1.5 × fireRange
			// and also farther than 1.5 × missileRange. With fireRange 3 and missileRange 0 it is
			// dropped beyond 4.5. With no target, the bot falls back to Wingman, Survive or
			// NoTarget, and objective-driven strategies skip this step.
			if (nextCheck < Time.time && target != null) {
				nextCheck = Time.time + aggroCheck;
				if (Vector3.Distance (transform.position, target.transform.position) > turret.fireRange * 1.5f && Vector3.Distance (transform.position, target.transform.position) > turret.missileRange * 1.5f) {
					target = null;
				}
			}
			if (target == null) {
				if (primaryStrategy == "Wingman") {
					strategy = "Wingman";
				} else if (primaryStrategy == "Survive") {
					strategy = "Survive";
				} else {
					strategy = "NoTarget";
				}
			}
		}

		// Unknown strategy strings do nothing. FindGun shares FindAmmo, which reads strategy to
		// skip ammo power-ups.
		switch (strategy) {
		case "NoTarget":
			NoTarget ();
			break;
		case "Flee":
			Flee ();
			break;
		case "Pickup":
			Pickup ();
			break;
		case "Charge":
			Charge ();
			break;
		case "Snipe":
			Snipe ();
			break;
		case "Maneuver":
			Maneuver ();
			break;
		case "Stalk":
			Stalk ();
			break;
		case "FindAmmo":
			FindAmmo ();
			break;
		case "FindGun":
			FindAmmo ();
			break;
		case "Capture":
			Capture ();
			break;
		case "King":
			King ();
			break;
		case "Drone Ball":
			DroneBall ();
			break;
		case "Wingman":
			WingMan ();
			break;
		case "Survive":
			Survive ();
			break;
		}
	}

	// Run!
	void Flee() {
		// Flee faces the point mirrored through the bot's position away from the target, then
		// pushes using the flags: back clear first, then right (diagonal if br), then left
		// (diagonal if bl), and otherwise forward. In Capture a flag target is swapped for the
		// closest player first, so the bot runs from a player rather than a flag.
		if (primaryStrategy == "Capture" && target != null && target.tag == "Flag") {
			target = ClosestPlayer ();
		}

		if (target != null) transform.LookAt (transform.position + (transform.position - target.transform.position));

		if (b) {
			body.AddForce (transform.forward * (speed * health.speedMod));
		} else if (r) {
			if (br) {
				body.AddForce ((transform.forward + transform.right) * (speed * health.speedMod));
			} else {
				body.AddForce (transform.right * (speed * health.speedMod));
			}
		} else if (l) {
			if (bl) {
				body.AddForce ((transform.forward - transform.right) * (speed * health.speedMod));
			} else {
				body.AddForce (-transform.right * (speed * health.speedMod));
			}
		} else {
			body.AddForce (transform.forward * (speed * health.speedMod));
		}
	}
	
	// Go after Powerup or Gun or Base or Flag
	void Pickup() {
		// FixedUpdate switches to NoTarget, Wingman or Survive when target is null, so this runs
		// with a target and stops steering within 0.1 units.
		if (Vector3.Distance (target.transform.position, transform.position) > 0.1f) {
			transform.LookAt (target.transform.position);
			Move ();
		}
	}
	
	// Get in player's face
	void Charge() {
		// Charge aims ahead of the target by 0.2 × its speed along its forward axis, so at speed 5
		// it aims 1 unit ahead. It pushes until within 2 units, and a PowerUp target switches to
		// Pickup. A missing target or turret target is reselected, which can be null between
		// checks.
		if (target != null && turret.target != null) {
			if (target.GetComponent<PowerUp>() != null) {
				strategy = "Pickup";
			} else if (Vector3.Distance (target.transform.position, transform.position) > 2f) {
				transform.LookAt (target.transform.position + (target.transform.forward*(target.GetComponent<Rigidbody> ().velocity.magnitude*0.2f)));
				Move ();
			}
		} else {
			target = ClosestTarget ();
			turret.target = target;
		}
	}
	
	// Kite player
	void Snipe() {
		// Snipe keeps a distance band measured against fireRange, or missileRange when fireRange
		// is 0 as with Raptor Pods. With range 3 it closes beyond 3, backs off under 2.25 and
		// holds still in between. Backing tries back, then back diagonals, then sides, and pushes
		// nothing if all are blocked.
		if (target != null && turret.target != null) {
			float checker = turret.fireRange;
			if (turret.fireRange == 0) checker = turret.missileRange;

			if (Vector3.Distance(target.transform.position, transform.position) > checker) {
				transform.LookAt (target.transform.position + (target.transform.forward*(target.GetComponent<Rigidbody> ().velocity.magnitude*0.2f)));
				Move ();
			} else if (Vector3.Distance(target.transform.position, transform.position) < checker*0.75f) {
				if (b) {
					body.AddForce (-transform.forward * (speed * health.speedMod));
				} else if (br) {
					body.AddForce ((-transform.forward + transform.right) * (speed * health.speedMod));
				} else if (bl) {
					body.AddForce ((-transform.forward - transform.right) * (speed * health.speedMod));
				} else if (l) {
					body.AddForce (-transform.right * (speed * health.speedMod));
				} else if (r) {
					body.AddForce (transform.right * (speed * health.speedMod));
				}
			}
		} else {
			target = ClosestTarget ();
			turret.target = target;
		}
	}

	// Move around
	void Maneuver() {
		// Maneuver closes to half range, then circles by strafing right when clear, otherwise
		// left. A target without a Rigidbody, such as a hill passed in by King, is aimed at
		// directly. A wingman more than 5 units from its partner drops the target and returns to
		// following.
		if (target != null && turret.target != null) {
			// Kinda cheater way to make wingman not stray too far from each other
			if (primaryStrategy == "Wingman" && wingMan != null && Vector3.Distance (wingMan.transform.position, transform.position) > 5) {
				target = null;
				strategy = "Wingman";
			}
			float checker = turret.fireRange;
			if (turret.fireRange == 0) checker = turret.missileRange;
			if (target != null) {
				if (Vector3.Distance(target.transform.position, transform.position) > checker/2f) {
					if (target.GetComponent<Rigidbody> () != null) {
						transform.LookAt (target.transform.position + (target.transform.forward*(target.GetComponent<Rigidbody> ().velocity.magnitude*0.2f)));
					} else {
						transform.LookAt (target.transform.position);
					}
					Move ();
				} else if (r) {
					body.AddForce (transform.right * (speed * health.speedMod));
				} else {
					body.AddForce (-transform.right * (speed * health.speedMod));
				}
			}
		} else {
			target = ClosestTarget ();
			turret.target = target;
		}
	}

	/// <summary>
	/// Stalk stays behind the target. It backs off inside 1.2 × range when in front. Further out in
	/// front, it sidesteps toward whichever of its own sides is farther from the point one unit
	/// ahead of the target. Beyond 2.2 × range it looks for a new target.
	/// </summary>
	void Stalk() {
		if (target != null && turret.target != null) {
			transform.LookAt (target.transform.position + (target.transform.forward*(target.GetComponent<Rigidbody> ().velocity.magnitude*0.2f)));
			float checker = turret.fireRange;
			if (turret.fireRange == 0) checker = turret.missileRange;
			// In front of the target, the bot backs off or sidesteps; behind it, it simply
			// approaches.
			if (Vector3.Distance(target.transform.position + target.transform.forward, transform.position) < Vector3.Distance(target.transform.position - target.transform.forward, transform.position)) {
				if (Vector3.Distance(target.transform.position, transform.position) < checker*1.2f) {
					if (b) {
						body.AddForce (-transform.forward * (speed * health.speedMod));
					} else if (bl) {
						body.AddForce ((-transform.forward - transform.right) * (speed * health.speedMod));
					} else if (br) {
						body.AddForce ((-transform.forward + transform.right) * (speed * health.speedMod));
					} else if (l) {
						body.AddForce (-transform.right * (speed * health.speedMod));
					} else if (r) {
						body.AddForce (transform.right * (speed * health.speedMod));
					}
				} else if (Vector3.Distance (transform.position - transform.right, target.transform.position + target.transform.forward) > Vector3.Distance (transform.position + transform.right, target.transform.position + target.transform.forward)) {
					if (l) {
						body.AddForce (-transform.right * (speed * health.speedMod));
					} else if (sl) {
						body.AddForce ((transform.forward - transform.right) * (speed * health.speedMod));
					} else if (b) {
						body.AddForce (-transform.forward * (speed * health.speedMod));
					}
				} else {
					if (r) {
						body.AddForce (transform.right * (speed * health.speedMod));
					} else if (sr) {
						body.AddForce ((transform.forward + transform.right) * (speed * health.speedMod));
					} else if (b) {
						body.AddForce (-transform.forward * (speed * health.speedMod));
					}
				}
			} else {
				Move ();
			}
			if (Vector3.Distance(transform.position, target.transform.position) > checker*2.2f) {
				target = ClosestTarget ();
				turret.target = target;
			}
		}
	}

	// Gotta find stuff yo
	void NoTarget() {
		// A bot still on the Pistol goes looking for a gun when gunMode is neither "Start" nor
		// "Stats". Otherwise it searches, rolls a random turn when forward is blocked (values 0, 1
		// and 3 reorient, 2 keeps the heading), returns to primaryStrategy once a target appears,
		// and keeps moving either way.
		if (turret.gunName == "Pistol" && gm.gunMode != "Start" && gm.gunMode != "Stats") {
			strategy = "FindGun";
		} else {
			target = ClosestTarget ();
			turret.target = target;
			if (target == null) {
				if (!s) {
					switch (Random.Range (0, 4)) {
					case 0:
						transform.LookAt (-transform.forward);
						break;
					case 1:
						transform.LookAt (transform.right);
						break;
					case 3:
						transform.LookAt (-transform.right);
						break;
					}
				}
			} else {
				strategy = primaryStrategy;
				if (strategy == "Random") {
					RandomStrategy ();
				}
			}
			Move ();
		}
	}

	/// <summary>
	/// Works in two phases on alternate calls. With no target, it picks the nearest ammo power-up
	/// within 100 units, skipped for FindGun, and falls back to the nearest non-Pistol gun pickup.
	/// With a target, it ends once ammo is positive or unlimited (-1), and for FindGun once the gun
	/// is no longer the Pistol. Otherwise it steps toward the pickup and clears target so the
	/// nearest one is chosen again.
	/// </summary>
	void FindAmmo() {
		if (target == null) {
			GameObject closest = null;
			float dist = 100;
			if (strategy != "FindGun") {
				foreach (GameObject pUp in GameObject.FindGameObjectsWithTag("PowerUp")) {
					if (pUp.GetComponent<PowerUp> ().type == "Ammo" && Vector3.Distance (pUp.transform.position, transform.position) < dist) {
						closest = pUp;
						dist = Vector3.Distance (pUp.transform.position, transform.position);
					}
				}
			}
			// The gun search only runs when no ammo power-up was found and keeps the same 100-unit
			// limit.
			if (closest == null) {
				foreach (GameObject gun in GameObject.FindGameObjectsWithTag("Gun")) {
					if (Vector3.Distance (gun.transform.position, transform.position) < dist 
						&& gun.GetComponent<Gun>().gunName.text != "Pistol") {
						closest = gun;
						dist = Vector3.Distance (gun.transform.position, transform.position);
					}
				}
			}
			target = closest;
		} else {
			if ((turret.ammo > 0 || turret.ammo == -1) && (strategy != "FindGun" || turret.gunName != "Pistol")) {
				target = null;
				// Turns around on leaving the search so the bot does not stay facing the pickup
				// spot.
				transform.LookAt (transform.position - transform.forward);
				strategy = primaryStrategy;
				if (strategy == "Random") {
					RandomStrategy ();
				}
			} else if (Vector3.Distance (target.transform.position, transform.position) > 0.25f) {
				Vector3 lookPos = target.transform.position;
				lookPos.y = 0;
				transform.LookAt (lookPos);
				Move ();
				target = null;
			}
		}
	}

	/// <summary>
	/// Capture works with the team flag (objective), an enemy or neutral flag (target) and a
	/// capture point. A flag counts as taken when it has a parent, since pickup parents it to the
	/// carrier.
	/// </summary>
	void Capture() {
		// Set objective
		if (objective == null && gm.teams) {
			foreach (GameObject flag in GameObject.FindGameObjectsWithTag("Flag")) {
				if (flag.GetComponent<Flag> ().flagColor == health.teamColor) {
					objective = flag;
					break;
				}
			}
		}
		// In team games the last capture point not named after the bot's team wins, since the loop
		// does not break there. Without teams the "Neutral" point is taken.
		if (capPoint == null) {
			foreach (GameObject cp in GameObject.FindGameObjectsWithTag("CapturePoint")) {
				if (cp.gameObject.name == "Neutral") {
					if (!gm.teams) {
						capPoint = cp;
						break;
					}
				} else {
					if (cp.gameObject.name != health.teamColor) {
						Debug.Log (cp.gameObject.name + "!=" + health.teamColor);
						capPoint = cp;
					}
				}
			}
		}
			
		// Gain an objective
		if (target == null) {
			// A neutral flag is taken at once. Otherwise the last enemy flag in search order
			// becomes the target, and the team's own flag is stored as objective.
			foreach (GameObject flag in GameObject.FindGameObjectsWithTag("Flag")) {
				if (flag.GetComponent<Flag> ().flagColor == "Neutral") {
					target = flag;
					break;
				} else if (flag.GetComponent<Flag> ().flagColor != health.teamColor) {
					target = flag;
				} else if (flag.GetComponent<Flag> ().flagColor == health.teamColor) {
					objective = flag;
				}
			}
		}

		// Own flag carried by someone: chase it and aim the turret at its carrier.
		bool captured = false;
		if (health.teamColor != "Neutral" && objective != null && objective.transform.parent != null) {
			captured = true;
		}

		if (captured) {
			target = objective;
			turret.target = objective.transform.parent.gameObject;
			Vector3 camPos = target.transform.position;
			camPos.y = 0;
			transform.LookAt(camPos);
		} else if (target == null || target.tag == "Player") {
			// A player target left from another strategy is cleared, and the bot skips moving this
			// frame.
			target = null;
			return;
		} else {
			// A loose enemy flag is driven to and, within 0.5 units, parented to the bot at its
			// origin. A loose own flag is faced while the turret looks for a target. A flag the
			// bot carries steers it to capPoint.
			if (target.transform.parent == null && target.GetComponent<Flag> () != null) {
				// DON'T MESS WITH OBJ
				if (target != objective) {
					Vector3 camPos = target.transform.position;
					camPos.y = 0;
					transform.LookAt (camPos);
					if (Vector3.Distance (target.transform.position, transform.position) < 0.5f) {
						if (target.GetComponent<Flag> () != null) {
							target.transform.SetParent (transform);
							target.transform.localPosition = Vector3.zero;
							target.GetComponent<Flag>().PlayStolen();
						} else {
							target = null;
						}
					}
				} else {
					transform.LookAt (target.transform.position);
					if (turret.target == null) {
						turret.target = ClosestTarget ();
					}
				}
			} else if (target.transform.parent != null && target.transform.parent.gameObject == gameObject) {
				Vector3 camPos = capPoint.transform.position;
				camPos.y = 0;
				transform.LookAt (camPos);
			}
		}
		Move ();
	}

	/// <summary>
	/// King takes the last hill in Hills whose renderer is on, and drops it once that renderer
	/// turns off. Farther than 1.5 units it drives to the hill; closer, it fights from it through
	/// Maneuver. With no lit hill it does nothing.
	/// </summary>
	void King() {
		if (objective == null) {
			foreach (Transform hill in gm.activeMap.transform.Find ("Hills")) {
				if (hill.GetComponent<MeshRenderer> ().enabled) {
					objective = hill.gameObject;
				}
			}
		} else if (!objective.GetComponent<MeshRenderer> ().enabled) {
			objective = null;
		}
		if (objective != null) {
			if (Vector3.Distance (objective.transform.position, transform.position) > 1.5f) {
				target = objective;
				Vector3 camPos = target.transform.position;
				camPos.y = 0;
				transform.LookAt (camPos);
				Move ();
			} else {
				Maneuver ();
			}
		}
	}

	/// <summary>
	/// DroneBall places four points one unit from the ball: ahead of and behind its velocity, and
	/// at 90° either side. The point nearest the bot's net and its opposite show which side pushes
	/// the ball away from that net.
	/// </summary>
	void DroneBall() {
		if (target == null) {
			target = GameObject.FindGameObjectWithTag ("Ball");
		} else {
			transform.LookAt (target.transform.position + (target.transform.forward*(target.GetComponent<Rigidbody> ().velocity.magnitude*0.2f)));
			Move ();
			// A ball at rest has a zero normalized velocity, so all four points sit on the ball
			// and the lined-up test below passes.
			Vector3 [] coords = new Vector3[4];
			coords [0] = target.transform.position + target.GetComponent<Rigidbody> ().velocity.normalized;
			coords [1] = target.transform.position - target.GetComponent<Rigidbody> ().velocity.normalized;
			coords [2] = target.transform.position + (Quaternion.Euler(0,90,0)*target.GetComponent<Rigidbody> ().velocity.normalized);
			coords [3] = target.transform.position + (Quaternion.Euler(0,-90,0)*target.GetComponent<Rigidbody> ().velocity.normalized);

			// The net is found once, by matching its name to the bot's team colour.
			if (objective == null) {
				foreach (Transform net in gm.activeMap.transform.Find ("Nets")) {
					Debug.Log (net.name + "," +GetComponent<Health> ().teamColor);
					if (net.name == GetComponent<Health> ().teamColor) {
						objective = net.gameObject;
					}
				}
			} else {
				// Finds the point nearest the net (within 100 units) and then its opposite, the
				// far side of the ball from the net.
				float distance = 100;
				int coordUsed = 0;
				for (int i = 0; i < coords.Length; i++) {
					if (Vector3.Distance (objective.transform.position, coords[i]) < distance) {
						distance = Vector3.Distance (objective.transform.position, coords [i]);
						coordUsed = i;
					}
				}
				int coordOpp = coordUsed;
				switch (coordUsed) {
				case 0:
					coordOpp = 1;
					break;
				case 1:
					coordOpp = 0;
					break;
				case 2:
					coordOpp = 3;
					break;
				case 3:
					coordOpp = 2;
					break;
				}
					
				// Picks the point nearest the bot. Opposite points are 2 units apart and
				// neighbours about 1.41, so a distance under 0.5 means the bot's nearest point is
				// the far side.
				distance = 100;
				for (int i = 0; i < coords.Length; i++) {
					if (Vector3.Distance (coords[i], transform.position) < distance) {
						distance = Vector3.Distance (coords [i], transform.position);
						coordUsed = i;
					}
				}

				// Try to hit ball
				if (Vector3.Distance (coords [coordUsed], coords [coordOpp]) < 0.5f) {
					// Lined up: shoot the ball and let the counter drain.
					target = GameObject.FindGameObjectWithTag ("Ball");
					turret.target = target;
					if (directionChanger > 0)
						directionChanger--;
				} else {
					// Not lined up: shoot the nearest player. After about 67 such calls the
					// counter passes 200 and the ball is targeted anyway.
					turret.target = ClosestPlayer ();
					
					directionChanger += 3;

					if (directionChanger > 200) {
						directionChanger = 0;
						target = GameObject.FindGameObjectWithTag ("Ball");
						turret.target = target;
					}
				}
			}
		}
	}

	/// <summary>
	/// WingMan keeps the bot beside its partner. Beyond 6 units it jumps 1 unit toward the partner
	/// each call. Between 2 and 6 it leads and moves like Charge. Under 0.7 it backs off. Within 3
	/// it looks for a target and switches to Maneuver when one is found. With no partner,
	/// primaryStrategy becomes Survive, which FixedUpdate then adopts when there is no target.
	/// </summary>
	void WingMan() {
		if (wingMan == null) {
			primaryStrategy = "Survive";
		} else {
			float distance = Vector3.Distance (wingMan.transform.position, transform.position);
			if (distance > 2) {
				if (distance > 6) {
					transform.LookAt (wingMan.transform.position);
					transform.position += transform.forward;
				} else {
					transform.LookAt (wingMan.transform.position + (wingMan.transform.forward*(wingMan.GetComponent<Rigidbody> ().velocity.magnitude*0.2f)));
					Move ();
				}
			} else if (distance < 0.7f) {
				transform.LookAt (wingMan.transform.position);
				body.AddForce (-transform.forward * (speed * health.speedMod));
			}
			if (distance < 3) {
				target = ClosestTarget ();
				turret.target = target;
				if (target != null) strategy = "Maneuver";
			}
		}
	}

	/// <summary>
	/// Survive looks for the player owned by wingManCon and becomes a wingman if one is found.
	/// Otherwise it snipes the closest target once one turns up.
	/// </summary>
	void Survive() {
		foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player")) {
			if (player.GetComponent<NetworkIdentity> ().connectionToClient == wingManCon) {
				wingMan = player;

				primaryStrategy = "Wingman";
				strategy = "Wingman";

				return;
			}
		}
		target = ClosestTarget ();
		turret.target = target;
		if (target != null)
			strategy = "Snipe";
		return;
	}

	/// <summary>
	/// The obstacle flags are true when the path is clear. Forward checks 1 unit, the forward
	/// diagonals 1, the sides 0.3, the back 0.5, and the back diagonals 0.3.
	/// </summary>
	void CheckDirections() {
		// Every cast starts at the bot's centre and changes only the ray direction.
		Ray ray = new Ray (transform.position, transform.forward);
		s = !Physics.SphereCast(ray,0.1f,1);
		ray.direction = transform.forward - transform.right;
		sl = !Physics.SphereCast(ray,.3f,1);
		ray.direction = transform.forward + transform.right;
		sr = !Physics.SphereCast(ray,.3f,1);
		ray.direction = -transform.right;
		l = !Physics.SphereCast(ray,0.1f,0.3f);
		ray.direction = transform.right;
		r = !Physics.SphereCast(ray,0.1f,0.3f);
		ray.direction = -transform.forward;
		b = !Physics.SphereCast(ray,0.2f,0.5f);
		ray.direction = -transform.forward - transform.right;
		bl = !Physics.SphereCast(ray,0.3f,0.3f);
		ray.direction = -transform.forward + transform.right;
		br = !Physics.SphereCast(ray,0.3f,0.3f);

		// Below speed 1 the side flags are cleared, so Move's fallback skips side pushes and
		// reverses when forward and both forward diagonals are blocked.
		if (body.velocity.magnitude < 1) {
			l = false;
			r = false;
		}
	}

	/// <summary>
	/// Sets the gun on the server: it tells clients to swap the model, resets shared turret fields
	/// to defaults, applies per-gun values, then sets ammo. A name with no case keeps the defaults
	/// plus the previous projectile, fireRate and fireRange.
	/// </summary>
	[Server]
	public void SetGun(string gunName, int ammo = -1) {
		if (gunName == "Random") {
			// "Random" takes a turret child by index from 1 upward, skipping child 0, and uses its
			// name as the gun.
			gunName = turret.turret.transform.GetChild (Random.Range (1, turret.turret.transform.childCount)).name;
		}

		RpcEquipGun (gunName);

		// Difficulty penalty taken from every gun's accuracy. With aiDifficulty 1.0 it is 0.04, so
		// the Pistol gets 0.94; with 0.5 it is 0.24, giving 0.74.
		float gunMod = (1.1f - gm.aiDifficulty)*0.4f;

		turret.gunName = gunName;
		turret.gunBurst = 1;
		turret.gunDelay = 0.1f;
		turret.missileRange = 0;
		turret.missile = null;
		turret.isParticle = false;
		turret.gunAcc = 0.96f - gunMod;
		turret.shootSound.clip = null;
		switch (gunName) {
		case "Pistol":
			turret.projectile = "Pistol";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 0.75f;
			turret.fireRange = 3;
			break;
		case "Tripleshot":
			turret.projectile = "Pistol";
			turret.gunAcc = 0.96f - gunMod;
			turret.gunBurst = 3;
			turret.gunDelay = 0.1f;
			turret.fireRate = 0.9f;
			turret.fireRange = 3.5f;
			break;
		case "The Fist":
			turret.projectile = "Fist";
			turret.gunAcc = 0.96f - gunMod;
			turret.fireRate = 0.65f;
			turret.fireRange = 4;
			break;
		case "Tracer":
			turret.projectile = "Tracer";
			turret.gunAcc = 0.85f - gunMod;
			turret.gunBurst = 4;
			turret.gunDelay = 0.0f;
			turret.fireRate = 0.7f;
			turret.fireRange = 2.5f;
			break;
		case "SMG":
			turret.projectile = "SMG";
			turret.gunAcc = 0.9f - gunMod;
			turret.gunBurst = 10;
			turret.gunDelay = 0.08f;
			turret.fireRate = 2.0f;
			turret.fireRange = 3f;
			break;
		case "Shotgun":
			turret.projectile = "Shotgun";
			turret.gunAcc = 0.85f - gunMod;
			turret.gunBurst = 5;
			turret.gunDelay = 0.0f;
			turret.fireRate = 1.5f;
			turret.fireRange = 2;
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Shotgun") as AudioClip;
			break;
		case "Crossbow":
			turret.projectile = "Arrow";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1.2f;
			turret.fireRange = 2.75f;
			break;
		case "Clustershot":
			turret.projectile = "Shotgun";
			turret.gunAcc = 0.85f - gunMod;
			turret.gunBurst = 8;
			turret.gunDelay = 0.0f;
			turret.fireRate = 1.2f;
			turret.fireRange = 2f;
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Clustershot") as AudioClip;
			break;
		case "Lightning Gun":
			turret.projectile = "Lightning Gun";
			turret.isParticle = true;
			turret.gunAcc = 0.94f - gunMod;
			turret.fireRate = 1.1f;
			turret.fireRange = 2f;
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Lightning") as AudioClip;
			break;
		case "Hydrant":
			turret.projectile = "Hydrant";
			turret.isParticle = true;
			turret.gunAcc = 0.94f - gunMod;
			turret.fireRate = 1.1f;
			turret.fireRange = 2f;
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Hydrant") as AudioClip;
			turret.particles = turret.turret.transform.Find ("Hydrant").GetChild (0).GetComponent<ParticleSystem> ();
			break;
		case "Plasma Gun":
			turret.projectile = "Plasma";
			turret.gunAcc = 0.91f - gunMod;
			turret.gunBurst = 4;
			turret.gunDelay = 0.14f;
			turret.fireRate = 1.25f;
			turret.fireRange = 3.25f;
			break;
		case "Net Gun":
			turret.projectile = "Net";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1.2f;
			turret.fireRange = 3;
			break;
		case "Spear Gun":
			turret.projectile = "Spear";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 0.8f;
			turret.fireRange = 2.25f;
			break;
		case "Sniper Rifle":
			turret.projectile = "Sniper";
			turret.gunAcc = 1.0f - gunMod;
			turret.fireRate = 1;
			turret.fireRange = 6;
			break;
		case "Auto Shotgun":
			turret.projectile = "Shotgun";
			turret.gunAcc = 0.85f - gunMod;
			turret.gunBurst = 8;
			turret.gunDelay = 0.0f;
			turret.fireRate = 0.75f;
			turret.fireRange = 2;
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Shotgun") as AudioClip;
			break;
		case "Ak47":
			turret.projectile = "Ak47";
			turret.gunAcc = 0.88f - gunMod;
			turret.gunBurst = 5;
			turret.gunDelay = 0.12f;
			turret.fireRate = 1.25f;
			turret.fireRange = 4f;
			break;
		case "Rail Gun":
			turret.projectile = "Rail";
			turret.gunAcc = 0.95f - gunMod;
			turret.fireRate = 1.35f;
			turret.fireRange = 3.25f;
			break;
		case "Howitzer":
			turret.projectile = "Howitzer";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1.25f;
			turret.fireRange = 3.6f;
			break;
		case "Laser":
			turret.projectile = "Laser";
			turret.gunAcc = 0.98f - gunMod;
			turret.gunBurst = 3;
			turret.gunDelay = 0.2f;
			turret.fireRate = 1.25f;
			turret.fireRange = 4.25f;
			break;
		case "Grenade Launcher":
			turret.projectile = "Grenade";
			turret.gunAcc = 0.95f - gunMod;
			turret.fireRate = 0.8f;
			turret.fireRange = 2.6f;
			break;
		case "Swarmer":
			turret.projectile = "Swarmer";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1.2f;
			turret.fireRange = 4;
			break;
		case "Beees":
			turret.projectile = "Bees";
			turret.gunAcc = 0.98f - gunMod;
			turret.gunBurst = 5;
			turret.fireRate = 1.1f;
			turret.fireRange = 2.75f;
			break;
		case "Flamethrower":
			turret.projectile = "Flamethrower";
			turret.isParticle = true;
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1.1f;
			turret.fireRange = 2;
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Flamethrower") as AudioClip;
			turret.particles = turret.turret.transform.Find ("Flamethrower").GetChild (0).GetComponent<ParticleSystem> ();
			break;
		case "Four Shotguns":
			turret.projectile = "Shotgun";
			turret.gunAcc = 0.7f - gunMod;
			turret.gunBurst = 20;
			turret.gunDelay = 0.0f;
			turret.fireRate = 2.5f;
			turret.fireRange = 2;
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Quad Shotgun") as AudioClip;
			break;
		case "Shaka":
			turret.projectile = "Shaka";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1.25f;
			turret.fireRange = 1.75f;
			break;
		case "Bomb":
			turret.projectile = "Bomb";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1.2f;
			turret.fireRange = 2.8f;
			break;
		case "Fireworks":
			turret.projectile = "Firework";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1f;
			turret.fireRange = 3.25f;
			break;
		case "Fusion Pump":
			turret.projectile = "Fusion Pump";
			turret.isParticle = true;
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1.1f;
			turret.fireRange = 3f;
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Fusion Laser") as AudioClip;
			turret.particles = turret.turret.transform.Find ("Fusion Pump").GetChild (0).GetComponent<ParticleSystem> ();
			break;
		case "Cannon":
			turret.projectile = "Cannon";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1.75f;
			turret.fireRange = 1.5f;
			break;
		case "Missile Pods":
			turret.projectile = "Missile";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 2;
			turret.fireRange = 4.5f;
			break;
		// Raptor Pods has no projectile and fireRange 0, so Snipe, Maneuver and Stalk measure
		// against missileRange 4, and ClosestTarget searches a radius of 4.
		case "Raptor Pods":
			turret.projectile = null;
			turret.fireRange = 0;
			turret.missile = "Raptor";
			turret.missileRange = 4;
			turret.misBurst = 4;
			turret.missileRate = 5;
			break;
		case "Coconut Cannon":
			turret.projectile = "Coconut";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 0.8f;
			turret.fireRange = 3;
			break;
		case "Gatling Gun":
			turret.projectile = "Gatling";
			turret.gunAcc = 0.98f - gunMod;
			turret.gunBurst = 20;
			turret.gunDelay = 0.08f;
			turret.fireRate = 1.7f;
			turret.fireRange = 3.6f;
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Gatling") as AudioClip;
			break;
		case "Chopper":
			turret.projectile = "Saw Blade";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1.5f;
			turret.fireRange = 2.8f;
			break;
		case "Ballista":
			turret.projectile = "Ballista";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 0.8f;
			turret.fireRange = 2.7f;
			break;
		case "Plasma Cannon":
			turret.projectile = "Plasma Cannon";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1.2f;
			turret.fireRange = 3.25f;
			break;
		case "DodgeFist":
			turret.projectile = "DodgeFist";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1;
			turret.fireRange = 4;
			break;
		case "DBShaka":
			turret.projectile = "DBShaka";
			turret.gunAcc = 0.98f - gunMod;
			turret.fireRate = 1.25f;
			turret.fireRange = 0.75f;
			break;
		}

		// An ammo value of -1 means full ammo under ammo rules and unlimited (-1) otherwise. Any
		// other value is kept as given, with maxAmmo still looked up.
		if (ammo == -1) {
			if (usingAmmo) {
				turret.maxAmmo = GunStats.GetMaxAmmo (gunName);
				turret.ammo = turret.maxAmmo;
			} else {
				turret.ammo = -1;
			}
		} else {
			turret.ammo = ammo;
			turret.maxAmmo = GunStats.GetMaxAmmo (gunName);
		}
	}

	/// <summary>
	/// Client side of SetGun: stores the gun name, sets the matching sound and particle references,
	/// then hides every turret model and shows the one named after the gun.
	/// </summary>
	[ClientRpc]
	void RpcEquipGun(string gun) {
		turret.gunName = gun;
		switch (gun) {
		case "Shotgun":
		case "Auto Shotgun":
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Shotgun") as AudioClip;
			break;
		case "Clustershot":
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Clustershot") as AudioClip;
			break;
		case "Four Shotguns":
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Quad Shotgun") as AudioClip;
			break;
		case "Gatling Gun":
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Gatling") as AudioClip;
			break;
		case "Lightning Gun":
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Lightning") as AudioClip;
			break;
		case "Hydrant":
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Hydrant") as AudioClip;
			turret.particles = turret.turret.transform.Find ("Hydrant").GetChild (0).GetComponent<ParticleSystem> ();
			break;
		case "Flamethrower":
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Flamethrower") as AudioClip;
			turret.particles = turret.turret.transform.Find ("Flamethrower").GetChild (0).GetComponent<ParticleSystem> ();
			break;
		case "Fusion Pump":
			turret.shootSound.clip = Resources.Load("Sounds/Weapons/Fusion Laser") as AudioClip;
			turret.particles = turret.turret.transform.Find ("Fusion Pump").GetChild (0).GetComponent<ParticleSystem> ();
			break;
		}
		UnDraw ();
		Draw ();
	}

	/// <summary>
	/// Random.Range with int bounds excludes the upper one, so this gives 0 to 3, each with a
	/// one-in-four chance.
	/// </summary>
	void RandomStrategy() {
		switch (Random.Range (0, 4)) {
		case 0:
			strategy = "Charge";
			break;
		case 1:
			strategy = "Snipe";
			break;
		case 2:
			strategy = "Maneuver";
			break;
		case 3:
			strategy = "Stalk";
			break;
		}
	}

	/// <summary>
	/// Move pushes the bot forward around obstacles. Forward clear: push forward. A forward
	/// diagonal clear: back out diagonally if slower than 1, otherwise slide along the clear
	/// diagonal, left first. Sides: left first. Otherwise reverse. Every push is speed ×
	/// health.speedMod.
	/// </summary>
	void Move() {
		// In Dodgeball, a bot hunting ammo always drives straight ahead.
		if (gm.gamemode == "Dodgeball" && strategy == "FindAmmo") s = true;
		if (s) {
			body.AddForce (transform.forward * (speed * health.speedMod));
			if (strategy == "NoTarget" && directionChanger > 0) {
				directionChanger--;
			}
			// A bot that stays below 0.1 speed despite a clear forward flag is treated as blocked
			// until the next CheckDirections.
			if (body.velocity.magnitude < .1f) {
				s = false;
			}
		} else if (sl || sr) {
			if (strategy == "NoTarget") directionChanger += 4;
			if (body.velocity.magnitude < 1f) {
				if (br) {
					body.AddForce ((-transform.forward + transform.right) * (speed * health.speedMod));
				} else {
					body.AddForce ((-transform.forward - transform.right) * (speed * health.speedMod));
				}
			} else if (sl) {
				body.AddForce ((transform.forward - transform.right) * (speed * health.speedMod));
			} else {
				body.AddForce ((transform.forward + transform.right) * (speed * health.speedMod));
			}
		} else if (l || r) {
			if (l) {
				body.AddForce (-transform.right * (speed * health.speedMod));
			} else {
				body.AddForce (transform.right * (speed * health.speedMod));
			}
		} else {
			body.AddForce (-transform.forward * (speed * health.speedMod));
		}
		// After enough blocked pushes in NoTarget, for example 75 in a row with no clear forward
		// push, the bot turns around and hops half a unit.
		if (strategy == "NoTarget" && directionChanger > 300) {
			directionChanger = 0;
			transform.LookAt (transform.position - transform.forward);
			transform.position += transform.forward * 0.5f;
		}
	}

	/// <summary>
	/// Upgrade raises one stat by one; any other string only recomputes. UnDraw must see the old
	/// values and Draw the new ones, because the body mesh and its children are picked by hp, spe
	/// and acc. Crossing hp 3 or 5 swaps the mesh.
	/// </summary>
	[Server]
	public void Upgrade(string stat) {
		UnDraw ();
		switch (stat) {
		case "Max Health":
			hp++;
			break;
		case "Top Speed":
			spe++;
			break;
		case "Acceleration":
			acc++;
			break;
		case "Damage":
			dam++;
			break;
		case "Fire Rate":
			fr++;
			break;
		}
		Draw ();
		// Derived values: hp 2 gives maxHealth 150, dam 1 gives damageStat 1.2, fr 2 gives
		// fireRateStat 0.6, spe 4 gives drag 1.2, and acc 3 gives speed 2.8.
		GetComponent<Health> ().maxHealth = 100 + 25 * hp;
		GetComponent<Health> ().damageStat = 1.0f + 0.2f * dam;
		GetComponent<Turret> ().fireRateStat = 1.0f - 0.2f * fr;
		body.drag = 1.5f - 0.075f*spe;
		speed = 2.5f +0.1f*acc;
		RpcUpdateStats (hp, spe, acc, dam, fr);
	}

	/// <summary>
	/// Clients hide the parts chosen by their current values, take the server's values, then show
	/// the new parts.
	/// </summary>
	[ClientRpc]
	void RpcUpdateStats(int newHp, int newSpe, int newAcc, int newDam, int newFr) {
		UnDraw ();
		hp = newHp;
		spe = newSpe;
		acc = newAcc;
		dam = newDam;
		fr = newFr;
		Draw ();
	}

	/// <summary>
	/// Hides the body mesh for the current hp tier and its spe/acc child, then every turret model
	/// except "Weird stands".
	/// </summary>
	void UnDraw() {
		if (hp < 3) {
			quad.transform.GetChild(spe).GetChild(acc).gameObject.SetActive(false);
			quad.gameObject.SetActive(false);
		} else if (hp < 5) {
			hex.transform.GetChild(spe).GetChild(acc).gameObject.SetActive(false);
			hex.gameObject.SetActive(false);
		} else {
			octo.transform.GetChild(spe).GetChild(acc).gameObject.SetActive(false);
			octo.gameObject.SetActive(false);
		}
		foreach (Transform child in turret.turret) {
			if (child.name != "Weird stands") {
				child.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Shows the body tier and stat child for the current values and the turret model named after
	/// gunName; that model must exist or Find returns null.
	/// </summary>
	void Draw() {
		if (hp < 3) {
			quad.gameObject.SetActive(true);
			quad.transform.GetChild(spe).GetChild(acc).gameObject.SetActive(true);
		} else if (hp < 5) {
			hex.gameObject.SetActive(true);
			hex.transform.GetChild(spe).GetChild(acc).gameObject.SetActive(true);
		} else {
			octo.gameObject.SetActive(true);
			octo.transform.GetChild(spe).GetChild(acc).gameObject.SetActive(true);
		}

		turret.turret.transform.Find(turret.gunName).gameObject.SetActive(true);
	}

	/// <summary>
	/// Closest other player of any team within 100 units, or null. Unlike ClosestTarget it ignores
	/// the timer and teams.
	/// </summary>
	public GameObject ClosestPlayer() {
		float dist = 100f;
		GameObject closest = null;
		foreach (GameObject target in GameObject.FindGameObjectsWithTag("Player")) {
			if (Vector3.Distance (target.transform.position, transform.position) < dist && target != gameObject) {
				dist = Vector3.Distance (target.transform.position, transform.position);
				closest = target;
			}
		}
		return closest;
	}

	/// <summary>
	/// Checks at most once per aggroCheck seconds. Between checks it returns null. Among valid
	/// players and "Enemy" objects in range, the nearest wins.
	/// </summary>
	public GameObject ClosestTarget() {
		// Because a call between checks returns null and callers assign the result to target,
		// reselecting too early clears the target.
		GameObject closest = null;
		float dist = 100f;
		if (nextCheck < Time.time) {
			nextCheck = Time.time + aggroCheck;
			// In Drone Ball the ball is always the target once the timer allows.
			if (gm.gamemode == "Drone Ball") {
				closest = GameObject.FindGameObjectWithTag ("Ball");
			} else {
				// Search radius is fireRange plus missileRange, for example 3 for the Pistol and 4
				// for Raptor Pods. Player colliders are expected to carry Health for the team
				// test.
				foreach (Collider target in Physics.OverlapSphere(transform.position, turret.fireRange+turret.missileRange)) {
					if (target.tag == "Player" && target.gameObject != gameObject) {
						// The "Neutral" team treats every player as hostile. "Enemy"-tagged
						// objects have no team test.
						if ((GetComponent<Health> ().teamColor == "Neutral" || target.GetComponent<Health> ().teamColor != GetComponent<Health> ().teamColor) && Vector3.Distance (target.transform.position, transform.position) < dist) {
							closest = target.gameObject;
							dist = Vector3.Distance (target.transform.position, transform.position);
						}
					} else if (target.tag == "Enemy" && Vector3.Distance (target.transform.position, transform.position) < dist) {
						closest = target.gameObject;
						dist = Vector3.Distance (target.transform.position, transform.position);
					}
				}
			}
		}

		if (closest != null) {
			Debug.Log (closest.name);
		}

		return closest;
	}

	/// <summary>
	/// Returns every stat to zero and re-equips the start gun. The same derived formulas are
	/// repeated inline here, and clients redraw with the reset stats.
	/// </summary>
	public void ResetStats() {
		// UnDraw runs with the old values before zeroing so the right parts are hidden.
		UnDraw ();
		hp = 0;
		spe = 0;
		acc = 0;
		dam = 0;
		fr = 0;
		Draw ();
		// In ammo mode the start gun gets full ammo explicitly; otherwise -1 lets SetGun choose.
		if (usingAmmo) {
			SetGun (gm.startGun, GunStats.GetMaxAmmo (gm.startGun));
		} else {
			SetGun (gm.startGun, -1);
		}
		GetComponent<Health> ().maxHealth = 100 + 25 * hp;
		GetComponent<Health> ().damageStat = 1.0f + 0.2f * dam;
		GetComponent<Turret> ().fireRateStat = 1.0f - 0.2f * fr;
		body.drag = 1.5f - 0.075f*spe;
		speed = 2.5f +0.1f*acc;
		RpcUpdateStats (hp, spe, acc, dam, fr);
	}

	/// <summary>
	/// With aiDifficulty d, armorMod is 2 − d while speedMod and damageMod are d. For example, 0.8
	/// gives armor 1.2 and speed and damage 0.8.
	/// </summary>
	public void SetupBotDifficulty() {
		health.armorMod = 2 - gm.aiDifficulty;
		health.speedMod = gm.aiDifficulty;
		health.damageMod = gm.aiDifficulty;
	}

	/// <summary>
	/// Resends name, look and gun when a player connects so the new client shows the bot correctly.
	/// </summary>
	public void OnPlayerConnected(NetworkPlayer player) {
		RpcGetBotName (nameTag.text);
		RpcCustomize (color, costume);
		RpcEquipGun (turret.gunName);
	}

	/// <summary>
	/// Ids 0 to 4 set a name and colour, and id 4 also sets a costume. Any other id, including the
	/// default -1, keeps the current values. Both are then sent to clients.
	/// </summary>
	void GetName(int num) {
		// Bot names, you may add more if you feel like it
		switch (num) {
		case 0:
			nameTag.text = "Bot Rowan";
			color = "Black";
			break;
		case 1:
			nameTag.text = "Bot Felix";
			color = "Orange";
			break;
		case 2:
			nameTag.text = "Bot Silas";
			color = "Green";
			break;
		case 3:
			nameTag.text = "Bot Tobin";
			color = "Yellow";
			break;
		case 4:
			nameTag.text = "Bot Wren";
			color = "White";
			costume = "Unicorn";
			break;
		}

		RpcGetBotName (nameTag.text);
		RpcCustomize (color, costume);
	}

	/// <summary>
	/// Resends name, look and gun to all clients, the same calls made when a player connects.
	/// </summary>
	public void Redraw() {
		RpcGetBotName (nameTag.text);
		RpcCustomize (color, costume);
		RpcEquipGun (turret.gunName);
	}
}
