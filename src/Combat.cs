/*
 * Handles aiming and firing for a networked player. The local player's Update reads mouse or
 * touch-stick aim, applies a client-side cooldown and sends each shot to the server through
 * CmdShoot. The server applies its own cooldown, then fires by one of three paths: projectile
 * bursts, short-range beam raycasts or homing missiles, chosen by whether a projectile prefab is
 * set and by gunType. Ammo is spent in those server coroutines and pushed back to clients with
 * RpcUpdateAmmo. Sounds, beam effects, aim and fire-rate changes reach clients through ClientRpc
 * calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class Combat : NetworkBehaviour {

	public GameObject allGuns;
	public GameObject lightning;
	public ParticleSystem flamethrower;
	public ParticleSystem fusionLaser;
	public ParticleSystem water;
	public bool isPhoneVersion;
	public string gunType = "Pistol";
	/// <summary>
	/// Multiplier on the shot cooldown, burst delays, beam ticks and effect length. Larger values
	/// slow firing: fireRate 0.5 with fireRateStat 2 leaves one second between shots.
	/// </summary>
	public float fireRateStat = 1;


	public Transform droneCore;

	public Camera cam;

	Vector3 aimDirection;
	float forward;
	float right;

	public int ammo;
	public int maxAmmo;
	/// <summary>
	/// Client-side cooldown deadline, compared with Time.time. nextServerShot is the server's own
	/// copy of the same check.
	/// </summary>
	float nextShot;
	float nextServerShot;
	/// <summary>
	/// Holds the running ShowParticles coroutine so RpcShowParticles can stop it before starting
	/// another.
	/// </summary>
	IEnumerator particles;
	public GameObject projectile;
	public float fireRate;
	/// <summary>
	/// Each projectile gets a random offset of up to ±(1 - accuracy) * 50 degrees. For example, 1
	/// gives no spread and 0.8 gives ±10.
	/// </summary>
	public float accuracy;
	public float delay;
	public int burst;

	public AudioSource shootSound;

	public Text ammoText;
	/// <summary>
	/// When false, ammo is never checked or decremented and the HUD shows infinity.
	/// </summary>
	public bool usingAmmo;

	public MeshRenderer laser;

	public string wingmanName;

	// Use this for initialization
	void Start () {

		if (isServer) {
			// On the server instance, this player object is handed to the GameManager's SetupGame.
			CmdStartGameManager ();
		}

		if (isLocalPlayer) {
			// Only the owning client shows the ammo canvas. It also stores the main camera on
			// Health and disables that camera.
			ammoText.transform.parent.GetComponent<Canvas> ().enabled = true;
			GetComponent<Health> ().mainCam = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<Camera>();
			GetComponent<Health> ().mainCam.enabled = false;
		} else {
			ammoText.transform.parent.GetComponent<Canvas> ().enabled = false;
		}

		// While no game is in progress, movement and combat stay disabled. The server also spawns
		// the GameManager and enables its startGame control.
		if (GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().inProgress == false) {
			if (isServer) {
				NetworkServer.Spawn (GameObject.FindGameObjectWithTag ("GameManager"));
				GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().startGame.enabled = true;
			}
			GetComponent<Movement> ().enabled = false;
			this.enabled = false;
		}
	}

	[Command]
	void CmdStartGameManager(){
		GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().SetupGame (gameObject);
	}

	// Update is called once per frame
	void Update () {
		// Only the owning client reads input, and only while health is above zero.
		if (!isLocalPlayer || GetComponent<Health> ().health <= 0) {
			return;
		}
		// Pins the drone to the y = 0 plane.
		transform.position = new Vector3(transform.position.x,0,transform.position.z);
		if (!isPhoneVersion) {
			RaycastHit[] hits;
			RaycastHit hit = new RaycastHit ();
			Ray ray = cam.ScreenPointToRay (Input.mousePosition);
			// Takes the first hit within 30 units whose collider is named "PC". If nothing
			// matches, hit keeps its default point, the world origin.
			hits = Physics.RaycastAll (ray, 30f);
			foreach (RaycastHit ho in hits) {
				if (ho.collider.name == "PC") {
					hit = ho;
					break;
				}
			}
			aimDirection = hit.point;
			// Flattening the aim point to the core's height keeps the guns turning horizontally.
			aimDirection.y = droneCore.position.y;
			allGuns.transform.LookAt (aimDirection);
			if (Input.GetMouseButton (0)) {
				laser.enabled = true;
				if (Time.time > nextShot) {
					// The client checks its copy of ammo, last set by RpcUpdateAmmo. The server
					// checks again while spending.
					if (!usingAmmo || ammo > 0) {
						Shot ();
					}
				}
			} else {
				laser.enabled = false;
			}
		} else {
			forward = CrossPlatformInputManager.GetAxis ("Vertical");
			right = CrossPlatformInputManager.GetAxis ("Horizontal");
			// Stick deflection beyond 0.5 forward or 0.65 sideways counts as firing. The aim point
			// is the position offset by the stick values, so forward 1 and right 0 aims one unit
			// along +z.
			if (Mathf.Abs (forward) > 0.5f || Mathf.Abs (right) > 0.65f) {
				laser.enabled = true;
				Vector3 tempAim = transform.position;
				tempAim.z += forward;
				tempAim.x += right;
				aimDirection = tempAim;
				allGuns.transform.LookAt (aimDirection);
				if (Time.time > nextShot && (!usingAmmo || ammo > 0)) {
					Shot ();
				} else {
					// When no shot can fire, the aim is still sent so other clients see the guns
					// turn.
					CmdSyncAim (aimDirection);
				}
			} else {
				laser.enabled = false;
			}
		}
		if (usingAmmo) {
			ammoText.text = "Ammo: " + ammo + "/" + maxAmmo;
		} else {
			ammoText.text = "Ammo: ∞";
		}
	}

	void Shot(){
		// With fireRate 0.25 and fireRateStat 1, this allows four shots per second.
		nextShot = Time.time + (fireRate * fireRateStat);
		CmdShoot (aimDirection);
	}

	[Command]
	public void CmdShoot(Vector3 aimD){
		// The server keeps its own cooldown, so commands arriving faster than the fire rate are
		// dropped.
		if (Time.time < nextServerShot) {
			return;
		}
		nextServerShot = Time.time + (fireRate * fireRateStat);
		aimDirection = aimD;
		// Only these projectile guns play their sound here. Beam weapons get their sound from
		// ShowParticles.
		switch (gunType) {
		case "Tracer":
			RpcShootSound ();
			break;
		case "Shotgun":
			RpcShootSound ();
			break;
		case "Clustershot":
			RpcShootSound ();
			break;
		case "Auto Shotgun":
			RpcShootSound ();
			break;
		case "Four Shotguns":
			RpcShootSound ();
			break;
		}
		// A set prefab means a projectile burst. With no prefab, Raptor Pods fires missiles and
		// every other type fires a beam.
		if(projectile != null){
			Shoot ();
		}else if(gunType != "Raptor Pods"){
			Aim ();
		}else{
			Raptors ();
		}
	}

	void Shoot(){
		allGuns.transform.LookAt (aimDirection);
		StartCoroutine (SpawnBullets ());

	}
	IEnumerator SpawnBullets(){
		for (int i = 0; i < burst; i++) {
			if (usingAmmo) {
				if (ammo <= 0) {
					break;
				}
				ammo--;
			}
			// Adds random yaw and roll offsets to the guns' current rotation.
			Quaternion aimD = Quaternion.Euler(allGuns.transform.eulerAngles.x,allGuns.transform.eulerAngles.y + Random.Range(-((1-accuracy) * 50),((1 - accuracy) * 50)),allGuns.transform.eulerAngles.z + Random.Range(-((1-accuracy) * 50),((1-accuracy) * 50)));
			// Each projectile spawns 0.2 units ahead of the core along its own spread direction.
			GameObject proj = Instantiate (projectile, droneCore.position + (aimD * Vector3.forward * 0.2f),aimD);
			// Sets source on whichever projectile component the prefab carries.
			if (proj.GetComponent<Projectile> () != null) {
				proj.GetComponent<Projectile> ().source = gameObject;
			} else {
				proj.GetComponent<CustomProjectile> ().source = gameObject;
			}
			NetworkServer.Spawn (proj);
			// With a zero delay, the whole burst spawns in the same frame.
			if (delay != 0) {
				yield return new WaitForSeconds (delay * fireRateStat);
			}
		}
		// The final count goes to clients once, after the burst ends.
		RpcUpdateAmmo (ammo);
	}

	void Aim(){
		allGuns.transform.LookAt (aimDirection);
		StartCoroutine (ActivateParticles ());
	}
	IEnumerator ActivateParticles(){
		RpcShowParticles ();
		switch (gunType) {
		case "Lightning Gun":
			// Each beam weapon runs 10 ticks 0.1 * fireRateStat apart, about one second at
			// fireRateStat 1, matching the one-second effect in ShowParticles. With ammo on, each
			// tick takes one and the beam stops when none is left.
			for (int i = 0; i < 10; i++) {
				if (usingAmmo) {
					if (ammo <= 0) {
						break;
					}
					ammo--;
				}
				RaycastHit hit;
				// Rays start 0.2 units ahead of the guns. Range and per-tick damage differ by
				// weapon: Lightning 2.5 and 5, Flamethrower 3 and 6, Fusion Pump 4 and 8, Hydrant
				// 3 and 2. A full Fusion Pump beam deals 80.
				if (Physics.Raycast (allGuns.transform.position + allGuns.transform.forward * 0.2f, allGuns.transform.forward, out hit, 2.5f)) {
					// Only colliders tagged Player or Enemy take damage.
					if (hit.collider.tag == "Player" || hit.collider.tag == "Enemy") {
						hit.collider.GetComponent<Health> ().GetDamaged(5f,gameObject);
					}
				}
				yield return new WaitForSeconds (0.1f * fireRateStat);
			}
			break;
		case "Flamethrower":
			for (int i = 0; i < 10; i++) {
				if (usingAmmo) {
					if (ammo <= 0) {
						break;
					}
					ammo--;
				}
				RaycastHit hit;
				if (Physics.Raycast (allGuns.transform.position + allGuns.transform.forward * 0.2f, allGuns.transform.forward, out hit, 3f)) {
					if (hit.collider.tag == "Player" || hit.collider.tag == "Enemy") {
						hit.collider.GetComponent<Health> ().GetDamaged(6f,gameObject);
					}
				}
				yield return new WaitForSeconds (0.1f * fireRateStat);
			}
			break;
		case "Fusion Pump":
			for (int i = 0; i < 10; i++) {
				if (usingAmmo) {
					if (ammo <= 0) {
						break;
					}
					ammo--;
				}
				RaycastHit hit;
				if (Physics.Raycast (allGuns.transform.position + allGuns.transform.forward * 0.2f, allGuns.transform.forward, out hit, 4f)) {
					if (hit.collider.tag == "Player" || hit.collider.tag == "Enemy") {
						hit.collider.GetComponent<Health> ().GetDamaged(8f,gameObject);
					}
				}
				yield return new WaitForSeconds (0.1f * fireRateStat);
			}
			break;
		case "Hydrant":
			for (int i = 0; i < 10; i++) {
				if (usingAmmo) {
					if (ammo <= 0) {
						break;
					}
					ammo--;
				}
				RaycastHit hit;
				if (Physics.Raycast (allGuns.transform.position + allGuns.transform.forward * 0.2f, allGuns.transform.forward, out hit, 3f)) {
					if (hit.collider.tag == "Player" || hit.collider.tag == "Enemy") {
						hit.collider.GetComponent<Health> ().GetDamaged(2f,gameObject);
						// Players are pushed through Combat.AddForce so every client copy moves.
						// AI units go through AIMovement, and anything else is pushed directly on
						// its Rigidbody.
						if (hit.collider.GetComponent<Combat> () != null) {
							hit.collider.GetComponent<Combat> ().AddForce (allGuns.transform.forward * 20);
						} else if (hit.collider.GetComponent<AIMovement> () != null) {
							hit.collider.GetComponent<AIMovement> ().AddForce (allGuns.transform.forward * 20);
						} else {
							hit.collider.GetComponent<Rigidbody> ().AddForce (allGuns.transform.forward * 20);
						}
					}
				}
				yield return new WaitForSeconds (0.1f * fireRateStat);
			}
			break;
		}
		RpcUpdateAmmo (ammo);
	}
	[ClientRpc]
	void RpcShowParticles(){
		// The running effect stops before the new one starts.
		if (particles != null) {
			StopCoroutine (particles);
		}
		particles = ShowParticles ();
		StartCoroutine (particles);
	}
	/// <summary>
	/// Starts the effect and sound for the current gunType. After 1 * fireRateStat seconds, it
	/// stops them.
	/// </summary>
	IEnumerator ShowParticles(){
		switch (gunType) {
		case "Lightning Gun":
			lightning.SetActive (true);
			// The clip is reloaded from Resources on every activation.
			shootSound.clip = Resources.Load ("Sounds/Weapons/Lightning") as AudioClip;
			shootSound.Play ();
			break;
		case "Flamethrower":
			shootSound.clip = Resources.Load ("Sounds/Weapons/Flamethrower") as AudioClip;
			shootSound.Play ();
			flamethrower.Play ();
			break;
		case "Fusion Pump":
			shootSound.clip = Resources.Load ("Sounds/Weapons/Fusion Laser") as AudioClip;
			shootSound.Play ();
			fusionLaser.Play ();
			break;
		case "Hydrant":
			shootSound.clip = Resources.Load ("Sounds/Weapons/Hydrant") as AudioClip;
			shootSound.Play ();
			water.Play ();
			break;
		}
		yield return new WaitForSeconds (1f * fireRateStat);
		// All four effects are stopped whatever type started, so a swapped gunType cannot leave
		// one running.
		shootSound.Stop ();
		lightning.SetActive (false);
		flamethrower.Stop ();
		fusionLaser.Stop ();
		water.Stop ();
	}

	[ClientRpc]
	void RpcShootSound(){
		switch (gunType) {
		case "Tracer":
			shootSound.clip = Resources.Load ("Sounds/Weapons/Tracer") as AudioClip;
			shootSound.Play ();
			break;
		case "Shotgun":
			shootSound.clip = Resources.Load ("Sounds/Weapons/Shotgun") as AudioClip;
			shootSound.Play ();
			break;
		case "Auto Shotgun":
			shootSound.clip = Resources.Load ("Sounds/Weapons/Shotgun") as AudioClip;
			shootSound.Play ();
			break;
		case "Clustershot":
			shootSound.clip = Resources.Load ("Sounds/Weapons/Clustershot") as AudioClip;
			shootSound.Play ();
			break;
		case "Four Shotguns":
			shootSound.clip = Resources.Load ("Sounds/Weapons/Quad Shotgun") as AudioClip;
			shootSound.Play ();
			break;
		}
	}

	void Raptors(){
		allGuns.transform.LookAt (aimDirection);
		StartCoroutine (FireRaptors ());
	}
	IEnumerator FireRaptors(){
		// Targets are gathered once, in a 4-unit-radius sweep 20 units ahead, and reused for all
		// four rounds; one destroyed since is skipped.
		RaycastHit[] hits = Physics.SphereCastAll (allGuns.transform.position, 4f, allGuns.transform.forward, 20f);
		int count = 0;
		for (int i = 0; i < 4; i++) {
			// At most four missiles a round.
			count=0;
			foreach (RaycastHit hit in hits) {
				if (count < 4) {
					if (hit.collider != null && (hit.collider.tag == "Player" || hit.collider.tag == "Enemy")) {
						// The shooter itself is skipped. A Neutral shooter targets anyone;
						// otherwise only targets with a different team color are picked.
						if (hit.collider.gameObject != gameObject && (GetComponent<Health> ().teamColor == "Neutral" || hit.collider.GetComponent<Health> ().teamColor != GetComponent<Health> ().teamColor)) {
							count++;
							if (usingAmmo) {
								if (ammo <= 0) {
									// Setting i to 4 before the break also ends the outer loop,
									// after that round's wait.
									i = 4;
									break;
								}
								ammo--;
							}
							// Each missile is spawned 0.5 units ahead and given its target. Over
							// four rounds of up to four missiles, at most 16 fire.
							GameObject proj = Instantiate(Resources.Load ("Prefabs/Projectiles/Swarmer",typeof(GameObject)), droneCore.position + allGuns.transform.forward * 0.5f, allGuns.transform.rotation) as GameObject;
							proj.GetComponent<CustomProjectile>().source = gameObject;
							proj.GetComponent<CustomProjectile> ().target = hit.collider.gameObject;
							NetworkServer.Spawn (proj);
							// Each missile is 0.2 seconds apart, with another 0.2 seconds between
							// rounds, none scaled by fireRateStat.
							yield return new WaitForSeconds (0.2f);
						}
					}
				}
			}
			yield return new WaitForSeconds (0.2f);
		}
		RpcUpdateAmmo (ammo);
	}

	/// <summary>
	/// Called on the server. The force is applied to this player's Rigidbody on every client.
	/// </summary>
	public void AddForce(Vector3 force){
		RpcAddForce (force);
	}
	[ClientRpc]
	public void RpcAddForce(Vector3 force){
		GetComponent<Rigidbody> ().AddForce (force);
	}

	[Command]
	void CmdSyncAim(Vector3 aim){
		RpcSyncAim (aim);
	}

	[ClientRpc]
	void RpcSyncAim(Vector3 aim){
		allGuns.transform.LookAt (aim);
	}

	[Server]
	public void ChangeFireRate(float change){
		fireRateStat = change;
		RpcChangeFireRate (change);
	}
	[ClientRpc]
	void RpcChangeFireRate(float change){
		fireRateStat = change;
	}

	/// <summary>
	/// Lets other code push the current ammo count to clients.
	/// </summary>
	public void UpdateAmmo(){
		RpcUpdateAmmo (ammo);
	}

	[ClientRpc]
	void RpcUpdateAmmo(int newAmmo){
		ammo = newAmmo;
		// Also refreshes maxAmmo from GunStats for the current gunType, so the HUD follows a gun
		// change.
		maxAmmo = GunStats.GetMaxAmmo (gunType);
	}
}
