// The prefabs that the scripts load from Resources or find in GameManager's fields: blank placeholders
// with the children, names and references that the scripts navigate.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class Prefabs {
	public static GameObject player, bot, koth, blueCham, redCham;

	// What Swarm, the spawners and the missions load: the enemies, the boss last, and the item a
	// Capture mission hands the player.
	public static readonly string[] enemies = { "Prefabs/Enemies/Zombie", "Prefabs/Enemies/Gunner", "Prefabs/Enemies/Bomber", "Prefabs/Enemies/Penguin" };
	public const string package = "Prefabs/Missions/Package";

	// A body variant has a child per speed point and a grandchild per acceleration point.
	const int Points = 12;

	// Every gun GunStats knows; bots leave out the one AIPlayer.SetGun does not, drops the mode guns.
	static readonly string[] guns = { "Pistol", "Tripleshot", "The Fist", "Tracer", "SMG", "Shotgun", "Crossbow", "Clustershot",
		"Lightning Gun", "Plasma Gun", "Net Gun", "Spear Gun", "Sniper Rifle", "Auto Shotgun", "Ak47", "Rail Gun", "Howitzer", "Laser",
		"Grenade Launcher", "Swarmer", "Flamethrower", "Four Shotguns", "Shaka", "Bomb", "Fireworks", "Fusion Pump", "Cannon",
		"Missile Pods", "Raptor Pods", "Coconut Cannon", "Gatling Gun", "Hydrant", "Beees", "Chopper", "Ballista", "Plasma Cannon",
		"DodgeFist", "DroneBall", "DBShaka" };
	static readonly string[] powerUps = { "Ammo", "Heal", "Double Damage", "Armor", "Speed Boost", "Max Health", "Top Speed", "Acceleration", "Damage", "Fire Rate" };

	public static void Register() {
		Projectiles();
		player = Player();
		bot = Bot();
		PlayerCamera();
		Drops();
		Flag();
		koth = Build.Prefab("KOTH", null, "KOTH");
		Build.Add<NetworkIdentity>(koth);
		Build.Add<KOTH>(koth);
		blueCham = Cham("Blue Cham");
		redCham = Cham("Red Cham");
		Enemies();
	}

	// The human drone.
	static GameObject Player() {
		GameObject p = Build.Prefab("Player", "Prefabs/Player", "Player");
		Build.Add<NetworkIdentity>(p);
		// Started in this order: the look and the camera are in place before Combat's start sets
		// up the match and stops the drone until it begins.
		Health health = Build.Add<Health>(p);
		Stats stats = Build.Add<Stats>(p);
		Movement movement = Build.Add<Movement>(p);
		Combat combat = Build.Add<Combat>(p);
		Build.Add<MissionManager>(p).enabled = false;
		movement.body = Drone(p, health);
		movement.health = health;
		combat.shootSound = p.GetComponent<AudioSource>();
		MeshRenderer[] bodies = Bodies(p);
		stats.core = bodies[0];
		stats.quad = bodies[1];
		stats.hex = bodies[2];
		stats.octo = bodies[3];
		combat.droneCore = bodies[0].transform;
		combat.laser = Build.Add<MeshRenderer>(Build.Obj("Aim Laser", p));
		combat.laser.enabled = false;

		combat.allGuns = Build.Obj("Guns", p);
		Transform all = Guns(combat.allGuns, guns).transform;
		combat.lightning = all.Find("Lightning Gun").GetChild(0).gameObject;
		combat.flamethrower = Effect(all, "Flamethrower");
		combat.fusionLaser = Effect(all, "Fusion Pump");
		combat.water = Effect(all, "Hydrant");
		all.Find(combat.gunType).gameObject.SetActive(true);
		// Armed and driven as with no upgrade points, for the sandbox that applies no rules.
		combat.fireRate = GunStats.GetFireRate(combat.gunType);
		combat.accuracy = GunStats.GetAccuracy(combat.gunType);
		combat.burst = GunStats.GetBurst(combat.gunType);
		combat.projectile = GunStats.GetProjectilePrefab(combat.gunType);
		combat.ammo = combat.maxAmmo = GunStats.GetMaxAmmo(combat.gunType);
		movement.speed = 2.5f;

		GameObject hud = Build.Obj("HUD", p);
		Build.Add<Canvas>(hud);
		combat.ammoText = Build.Label("Ammo", hud);
		health.livesText = Build.Label("Lives", hud);
		stats.statsPage = Build.Hidden("Stats Page", hud);
		movement.joystick = Build.Hidden("Joystick", hud);
		Build.Hidden("Target", p);
		Build.Hidden("Objective", p);
		return p;
	}

	// The bot: AIPlayer steers, its Turret carries the stand and one model per gun.
	static GameObject Bot() {
		GameObject b = Build.Prefab("AI Player", null, "Player");
		Build.Add<NetworkIdentity>(b);
		// The bot sets its points before Health fills it up.
		AIPlayer ai = Build.Add<AIPlayer>(b);
		Health health = Build.Add<Health>(b);
		Turret turret = Build.Add<Turret>(b);
		ai.health = health;
		ai.turret = turret;
		ai.body = Drone(b, health);
		ai.nameTag = health.playerName;
		ai.costumes = b.transform.Find("Costumes").gameObject;
		health.livesText = Build.Label("Lives", b);
		health.livesText.enabled = false;
		MeshRenderer[] bodies = Bodies(b);
		ai.core = bodies[0];
		ai.quad = bodies[1];
		ai.hex = bodies[2];
		ai.octo = bodies[3];

		GameObject stand = Build.Obj("Turret", b);
		Build.Obj("Weird stands", stand);
		turret.turret = Guns(stand, Array.FindAll(guns, g => g != "DroneBall")).transform;
		turret.lightning = turret.turret.Find("Lightning Gun").GetChild(0).gameObject;
		turret.shootSound = b.GetComponent<AudioSource>();
		return b;
	}

	// What both drones share: body, collider, sound, win camera, costumes and name tag.
	static Rigidbody Drone(GameObject d, Health health) {
		Rigidbody body = Build.Add<Rigidbody>(d);
		body.useGravity = false;
		body.drag = 1.5f;
		body.constraints = RigidbodyConstraints.FreezePositionY;
		Build.Sphere(d, 0.25f);
		Build.Add<AudioSource>(d);
		Build.Add<Camera>(Build.Hidden("Win Camera", d));

		// One hidden costume per name the menu's list holds.
		GameObject costumes = Build.Obj("Costumes", d);
		FieldInfo list = typeof(MainMenu).GetField("costumeList", BindingFlags.Instance | BindingFlags.NonPublic);
		foreach (string costume in ((string)list.GetValue(Activator.CreateInstance(typeof(MainMenu), true))).Split(','))
			Build.Hidden(costume, costumes);
		GameObject tag = Build.Obj("Name Tag", d);
		Build.Add<Canvas>(tag);
		health.playerName = Build.Label("Name", tag);
		return body;
	}

	// Core, then the quad, hex and octo bodies: a child per speed point, a grandchild per
	// acceleration point, the first of the quad shown.
	static MeshRenderer[] Bodies(GameObject d) {
		MeshRenderer[] found = { Build.Add<MeshRenderer>(Build.Obj("Core", d)), null, null, null };
		string[] names = { "Quad", "Hex", "Octo" };
		for (int i = 0; i < 3; i++) {
			GameObject body = Build.Obj(names[i], d);
			found[i + 1] = Build.Add<MeshRenderer>(body);
			for (int s = 0; s < Points; s++) {
				GameObject speed = Build.Obj("Speed " + s, body);
				for (int a = 0; a < Points; a++)
					Build.Obj("Acceleration " + a, speed).SetActive(i == 0 && s == 0 && a == 0);
			}
			body.SetActive(i == 0);
		}
		return found;
	}

	// One hidden model per gun; the beam guns hold their effect as child 0.
	static GameObject Guns(GameObject holder, string[] names) {
		foreach (string name in names) {
			GameObject gun = Build.Hidden(name, holder);
			if (name == "Lightning Gun")
				Build.Hidden("Lightning", gun);
			else if (name == "Flamethrower" || name == "Fusion Pump" || name == "Hydrant")
				Build.Add<ParticleSystem>(Build.Obj("Particles", gun));
		}
		return holder;
	}

	static ParticleSystem Effect(Transform guns, string gun) { return guns.Find(gun).GetChild(0).GetComponent<ParticleSystem>(); }

	// The drone's camera: followed by CameraScript, looking down from above.
	static void PlayerCamera() {
		GameObject rig = Build.Prefab("Player Camera", "Prefabs/Camera", "PlayerCamera");
		GameObject cam = Build.At(Build.Obj("Camera", rig), 0, 10, 0);
		Build.Add<Camera>(cam);
		Build.Add<CameraScript>(cam).camPos = rig.transform;
	}

	// Bullets hit by ray (Projectile); the homing, exploding, sticky and saw kinds by contact
	// (CustomProjectile), as do the fists and the mode guns' shots that chams and the ball read.
	static void Projectiles() {
		Bullet("Pistol", 10, 15, 1);
		Bullet("Tracer", 12, 8, 0.6f);
		Bullet("SMG", 12, 6, 0.8f);
		Bullet("Shotgun", 10, 8, 0.5f, 50);
		Bullet("Arrow", 12, 30, 1);
		Bullet("Plasma", 10, 12, 1);
		Bullet("Net", 8, 10, 1, 150).needsSphereCast = true;
		Bullet("Sniper", 20, 50, 1.5f, 100).canPenetrate = true;
		Bullet("Ak47", 12, 12, 1);
		Bullet("Rail", 20, 40, 1, 100).canPenetrate = true;
		Bullet("Laser", 15, 15, 1.2f);
		Bullet("Gatling", 12, 5, 1);
		Bullet("Shaka", 8, 20, 0.5f, 100);
		Bullet("Coconut", 8, 30, 1, 50);
		Custom("Fist", 8, 25, 0.6f);
		Custom("DodgeFist", 8, 100, 2);
		Custom("DBShaka", 6, 5, 0.5f);
		Custom("Spear", 12, 30, 1).sticksToTarget = true;
		Custom("Saw Blade", 8, 20, 2).isSaw = true;
		Custom("Bees", 5, 5, 4).isHoming = true;
		Explodes(Custom("Grenade", 6, 10, 1), 1.5f, 20);
		Explodes(Custom("Bomb", 4, 10, 1.5f), 2, 25);
		Explodes(Custom("Howitzer", 10, 10, 1), 1.5f, 20);
		Explodes(Custom("Cannon", 8, 40, 1), 1, 10);
		Explodes(Custom("Firework", 8, 10, 1), 1.5f, 15);
		Explodes(Custom("Plasma Cannon", 8, 20, 1), 2, 20);
		CustomProjectile ballista = Explodes(Custom("Ballista", 12, 20, 1), 1.5f, 20);
		ballista.sticksToTarget = ballista.isBallista = true;
		ballista.explDelay = 1;
		foreach (string name in new[] { "Swarmer", "Enemy Swarmer", "Missile" }) {
			CustomProjectile c = Explodes(Custom(name, 6, 10, 3), 1, 10);
			c.isHoming = true;
			c.turnRate = 6;
		}
	}

	static GameObject Shot(string name) {
		GameObject go = Build.Prefab(name, "Prefabs/Projectiles/" + name, "Projectile");
		Build.Add<NetworkIdentity>(go);
		Build.Add<Rigidbody>(go).useGravity = false;
		Build.Sphere(go, 0.1f).enabled = false;
		Build.Add<MeshRenderer>(go);
		return go;
	}

	static Projectile Bullet(string name, float speed, float damage, float life, float force = 0) {
		GameObject go = Shot(name);
		Projectile p = Build.Add<Projectile>(go);
		p.body = go.GetComponent<Rigidbody>();
		p.collider = go.GetComponent<Collider>();
		p.speed = speed;
		p.damage = damage;
		p.lifeSpan = life;
		p.force = force;
		return p;
	}

	static CustomProjectile Custom(string name, float speed, float damage, float life) {
		GameObject go = Shot(name);
		CustomProjectile c = Build.Add<CustomProjectile>(go);
		c.body = go.GetComponent<Rigidbody>();
		c.collider = go.GetComponent<Collider>();
		c.mesh = go.GetComponent<MeshRenderer>();
		c.speed = speed;
		c.damage = damage;
		c.lifeSpan = life;
		c.starter = 0.1f;
		return c;
	}

	static CustomProjectile Explodes(CustomProjectile c, float radius, float damage) {
		c.doesExplode = true;
		c.explRadius = radius;
		c.explDamage = damage;
		return c;
	}

	// The gun drop (a model per gun under child 0) and the power-up (a model per type under
	// child 0, its label under child 1).
	static void Drops() {
		GameObject drop = Pickup("Gun Drops", "Prefabs/Gun Drops", "Gun");
		Gun gun = Build.Add<Gun>(drop);
		Guns(Build.Obj("Models", drop), Array.FindAll(guns, g => g != "DodgeFist" && g != "DroneBall" && g != "DBShaka"));
		gun.display = Build.Add<Canvas>(Build.Obj("Display", drop));
		gun.gunName = Build.Label("Name", gun.display.gameObject);

		GameObject p = Pickup("PowerUp", "Prefabs/PowerUp", "PowerUp");
		PowerUp powerUp = Build.Add<PowerUp>(p);
		GameObject models = Build.Obj("Models", p);
		foreach (string type in powerUps)
			Build.Add<MeshRenderer>(Build.Obj(type, models)).enabled = false;
		powerUp.ammoBox = models.transform.Find("Ammo").gameObject;
		powerUp.display = Build.Add<Canvas>(Build.Obj("Display", p));
		powerUp.label = Build.Label("Label", powerUp.display.gameObject);
	}

	static GameObject Pickup(string name, string path, string tag) {
		GameObject go = Build.Prefab(name, path, tag);
		Build.Add<NetworkIdentity>(go);
		Build.Add<AudioSource>(go);
		Build.Sphere(go, 0.3f, true);
		return go;
	}

	static void Flag() {
		GameObject go = Build.Prefab("Flag", "Prefabs/Flag", "Flag");
		Build.Add<NetworkIdentity>(go);
		Build.Add<AudioSource>(go);
		Flag flag = Build.Add<Flag>(go);
		flag.mesh = Build.Add<MeshRenderer>(go);
		flag.display = Build.Add<Canvas>(Build.Obj("Display", go));
	}

	// Cham reads its team from the first three letters of its name; GameManager turns it on.
	static GameObject Cham(string name) {
		GameObject go = Build.Prefab(name);
		Build.Add<NetworkIdentity>(go);
		Build.Add<MeshRenderer>(go);
		Cham cham = Build.Add<Cham>(go);
		cham.controller = Build.Add<CharacterController>(go);
		cham.controller.radius = 0.6f;
		cham.enabled = false;
		return go;
	}

	static void Enemies() {
		Turret zombie = Enemy("Zombie", enemies[0], 50, 0.6f);
		zombie.meleeRange = 0.7f;
		zombie.meleeDam = 10;
		zombie.meleeRate = 1;
		Shoots(Enemy("Gunner", enemies[1], 60, 0.3f), "Pistol", 1);
		Turret bomber = Enemy("Bomber", enemies[2], 30, 0.3f);
		bomber.GetComponent<AIMovement>().flyer = true;
		bomber.meleeRange = 0.6f;
		bomber.meleeDam = 30;
		bomber.meleeRate = 1;
		bomber.deathOnContact = true;

		// The boss: minions at its spots, then its own guns.
		Turret boss = Enemy("Penguin", enemies[3], 600, 0.2f);
		Shoots(boss, "Shotgun", 5);
		Missiles(boss);
		boss.enabled = false;
		Penguin penguin = Build.Add<Penguin>(boss.gameObject);
		penguin.health = boss.GetComponent<Health>();
		penguin.turret = boss;
		penguin.anim = Build.Add<Animator>(boss.gameObject);
		penguin.spots = Build.Obj("Spots", boss.gameObject).transform;
		for (int i = 0; i < 4; i++)
			Build.At(Build.Obj("Spot " + i, penguin.spots), i < 2 ? -1 : 1, 0, i % 2 == 0 ? -1 : 1);
		penguin.pengRocket = Missiles(Enemy("Penguin Rocket", null, 60, 0)).gameObject;
		penguin.pengShotty = Shoots(Enemy("Penguin Shotty", null, 60, 0), "Shotgun", 3).gameObject;

		GameObject item = Build.Prefab("Package", package);
		Build.Add<MeshRenderer>(item);
	}

	static Turret Enemy(string name, string path, float hp, float speed) {
		GameObject go = Build.Prefab(name, path, "Enemy");
		Build.Add<NetworkIdentity>(go);
		Health health = Build.Add<Health>(go);
		health.maxHealth = hp;
		AIMovement move = Build.Add<AIMovement>(go);
		move.speed = speed;
		move.aggroRange = 4;
		Build.Add<CharacterController>(go).radius = 0.3f;
		Build.Add<Rigidbody>(go).isKinematic = true;
		Turret turret = Build.Add<Turret>(go);
		turret.shootSound = Build.Add<AudioSource>(go);
		return turret;
	}

	static Turret Shoots(Turret t, string projectile, int burst) {
		t.projectile = projectile;
		t.gunBurst = burst;
		t.gunAcc = burst > 1 ? 0.85f : 0.95f;
		t.gunDelay = 0;
		t.fireRange = 2.5f;
		t.fireRate = 2;
		return t;
	}

	static Turret Missiles(Turret t) {
		t.missile = "Missile";
		t.missileRange = 5;
		t.missileRate = 4;
		return t;
	}
}
