using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The human drone's upgrade points, gun and looks; the player's twin of AIPlayer's.
/// </summary>
public class Stats : NetworkBehaviour {

	// Upgrade points
	public int health;
	public int speed;
	public int acceleration;
	public int damage;
	public int fireRate;

	public string startGun = "Pistol";
	public bool spectate;
	public GameObject statsPage;

	// Vanity
	public string color = "Red";
	public string costume = "None";
	public MeshRenderer core;
	public MeshRenderer quad;
	public MeshRenderer hex;
	public MeshRenderer octo;

	// Ammo for the next EquipGun that is passed -1. -1 here too means a full load.
	int nextAmmo = -1;

	void Start () {
		// The menu saved the look
		if (isLocalPlayer) {
			color = PlayerPrefs.GetString ("Color");
			costume = PlayerPrefs.GetString ("Costume");
			ForcedCustomization ();
		}
	}

	/// <summary>
	/// Same points and formulas as AIPlayer.Upgrade. Not [Server]: GameManager.RpcSetupGame calls
	/// it with "None" to apply the rules' points.
	/// </summary>
	public void Upgrade(string stat) {
		UnDraw ();
		switch (stat) {
		case "Max Health":
			health++;
			break;
		case "Top Speed":
			speed++;
			break;
		case "Acceleration":
			acceleration++;
			break;
		case "Damage":
			damage++;
			break;
		case "Fire Rate":
			fireRate++;
			break;
		}
		Draw ();
		GetComponent<Health> ().maxHealth = 100 + 25 * health;
		GetComponent<Health> ().damageStat = 1.0f + 0.2f * damage;
		GetComponent<Combat> ().ChangeFireRate (1.0f - 0.2f * fireRate);
		// Speed is the drag, acceleration the thrust
		GetComponent<Movement> ().ChangeSpeed (1.5f - 0.075f * speed);
		GetComponent<Movement> ().ChangeAcceleration (2.5f + 0.1f * acceleration);
		RpcUpdateStats (health, speed, acceleration, damage, fireRate);
	}

	[ClientRpc]
	void RpcUpdateStats(int newHealth, int newSpeed, int newAcc, int newDamage, int newFireRate) {
		UnDraw ();
		health = newHealth;
		speed = newSpeed;
		acceleration = newAcc;
		damage = newDamage;
		fireRate = newFireRate;
		Draw ();
	}

	/// <summary>
	/// Hides the body and gun chosen by the current points and gun, so it must run before they change.
	/// </summary>
	public void UnDraw() {
		if (health < 3) {
			quad.transform.GetChild(speed).GetChild(acceleration).gameObject.SetActive(false);
			quad.gameObject.SetActive(false);
		} else if (health < 5) {
			hex.transform.GetChild(speed).GetChild(acceleration).gameObject.SetActive(false);
			hex.gameObject.SetActive(false);
		} else {
			octo.transform.GetChild(speed).GetChild(acceleration).gameObject.SetActive(false);
			octo.gameObject.SetActive(false);
		}
		Combat combat = GetComponent<Combat> ();
		combat.allGuns.transform.Find(combat.gunType).gameObject.SetActive(false);
	}

	public void Draw() {
		if (health < 3) {
			quad.gameObject.SetActive(true);
			quad.transform.GetChild(speed).GetChild(acceleration).gameObject.SetActive(true);
		} else if (health < 5) {
			hex.gameObject.SetActive(true);
			hex.transform.GetChild(speed).GetChild(acceleration).gameObject.SetActive(true);
		} else {
			octo.gameObject.SetActive(true);
			octo.transform.GetChild(speed).GetChild(acceleration).gameObject.SetActive(true);
		}
		Combat combat = GetComponent<Combat> ();
		combat.allGuns.transform.Find(combat.gunType).gameObject.SetActive(true);
	}

	public void SetAmmo(int ammo) {
		nextAmmo = ammo;
	}

	public void EquipGun(string gun, int ammo) {
		if (ammo == -1) {
			ammo = nextAmmo;
		}
		if (ammo == -1) {
			ammo = GunStats.GetMaxAmmo (gun);
		}
		RpcEquipGun (gun, ammo);
	}

	[ClientRpc]
	void RpcEquipGun(string gun, int ammo) {
		SetGun (gun, ammo);
	}

	// RpcSetupGame runs on every client, so the start gun is set here without a message
	public void EquipStartGun() {
		SetGun (startGun, GunStats.GetMaxAmmo (startGun));
	}

	[Command]
	public void CmdSetStartGun(string gun) {
		startGun = gun;
	}

	[Command]
	public void CmdEquipStartGun() {
		EquipGun (startGun, GunStats.GetMaxAmmo (startGun));
	}

	void SetGun(string gun, int ammo) {
		Combat combat = GetComponent<Combat> ();
		UnDraw ();
		combat.gunType = gun;
		combat.fireRate = GunStats.GetFireRate (gun);
		combat.accuracy = GunStats.GetAccuracy (gun);
		combat.burst = GunStats.GetBurst (gun);
		combat.delay = GunStats.GetDelay (gun);
		combat.projectile = GunStats.GetProjectilePrefab (gun);
		combat.shootSound.clip = GunStats.GetFireSound (gun);
		combat.maxAmmo = GunStats.GetMaxAmmo (gun);
		combat.ammo = ammo;
		Draw ();
	}

	// Pickups: the local player's click goes to the server
	public void PickupGun(GameObject gun) {
		CmdPickupGun (gun);
	}

	[Command]
	void CmdPickupGun(GameObject gun) {
		gun.GetComponent<Gun> ().PickupGun (gameObject);
	}

	public void PickupPowerUp(GameObject powerUp) {
		CmdPickupPowerUp (powerUp);
	}

	[Command]
	void CmdPickupPowerUp(GameObject powerUp) {
		powerUp.GetComponent<PowerUp> ().Pickup (gameObject);
	}

	public void PickupItem(GameObject item) {
		CmdPickupItem (item);
	}

	// Carried at the drone's centre, as a bot takes a flag
	[Command]
	void CmdPickupItem(GameObject item) {
		item.transform.SetParent (transform);
		item.transform.localPosition = Vector3.zero;
		item.GetComponent<Flag> ().PlayStolen ();
	}

	public void Win() {
		CmdWin ();
	}

	[Command]
	void CmdWin() {
		GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().Win (gameObject);
	}

	// The wingman is hired and named from the player's own drone, which its client may command
	[Command]
	public void CmdActivateWingman() {
		GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().ActivateWingman (gameObject);
	}

	[Command]
	public void CmdChangeWingmanName(string newName) {
		GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().SetWingmanName (gameObject, newName);
	}

	/// <summary>
	/// Shows this drone's color and costume on every client, e.g. the team color JoinTeam forces.
	/// </summary>
	public void ForcedCustomization() {
		CmdCustomize (color, costume);
	}

	[Command]
	void CmdCustomize(string newColor, string newCostume) {
		RpcCustomize (newColor, newCostume);
	}

	[ClientRpc]
	void RpcCustomize(string newColor, string newCostume) {
		color = newColor;
		costume = newCostume;
		core.material = Resources.Load("Colors/"+color) as Material;
		quad.material = Resources.Load("Colors/"+color) as Material;
		hex.material = Resources.Load("Colors/"+color) as Material;
		octo.material = Resources.Load("Colors/"+color) as Material;
		// Only the chosen costume shows
		foreach (Transform c in transform.Find ("Costumes")) {
			c.gameObject.SetActive (c.name == costume);
		}
	}
}
