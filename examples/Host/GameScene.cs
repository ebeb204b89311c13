// Scene 1, the game: GameManager and its screens, the network manager, the scene camera, the aim
// plane, the drone ball and the seven maps, laid out apart along z with the Arena at the origin.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class GameScene {
	public static void Build() {
		GameObject root = Obj("GameManager", tag: "GameManager");
		GameManager gm = Add<GameManager>(root);
		Add<AudioSource>(root);
		gm.playerPrefab = Prefabs.player;
		gm.aiPrefab = Prefabs.bot;
		gm.KOTHPrefab = Prefabs.koth;
		gm.blueCham = Prefabs.blueCham;
		gm.redCham = Prefabs.redCham;
		Screens(gm, Add<Canvas>(Obj("Canvas", root)).gameObject);

		// The network manager, its LAN discovery and its HUD, wired to each other.
		GameObject net = Obj("Network Manager", tag: "NetworkManager");
		CustomNetManager nm = Add<CustomNetManager>(net);
		CustomDiscovery cd = Add<CustomDiscovery>(net);
		CustomNetworkHUD hud = Add<CustomNetworkHUD>(net);
		Add<AudioSource>(net);
		hud.NM = nm;
		hud.ND = cd;
		cd.netHud = hud;
		hud.networkHud = Add<Canvas>(Obj("Network HUD", net));
		hud.returnToMenu = Hidden("Return To Menu", hud.networkHud.gameObject);
		Add<Button>(hud.returnToMenu);
		Label("Return Text", hud.returnToMenu, "Return to menu");
		gm.networkManager = net;
		gm.NM = nm;
		gm.CD = cd;

		Add<Camera>(At(Obj("Main Camera", tag: "MainCamera"), 0, 20, 0));

		// The aim plane: Combat aims where the camera's downward ray meets it, under every map.
		Box(At(Obj("PC"), 0, -1, -250), new Vector3(1000, 0.1f, 1000));

		// The drone ball rolls on the drones' plane; the nets it scores in belong to the Arena.
		gm.droneBall = At(Obj("Drone Ball", tag: "Ball"), 0, 0.15f, 0);
		Add<DroneBall>(gm.droneBall);
		Rigidbody ball = Add<Rigidbody>(gm.droneBall);
		ball.useGravity = false;
		ball.drag = 0.1f;
		ball.constraints = RigidbodyConstraints.FreezePositionY;
		Sphere(gm.droneBall, 0.5f);
		Add<AudioSource>(gm.droneBall);
		gm.droneBall.SetActive(false);
		gm.droneBallNet = Obj("Drone Ball Net");
		Add<MeshRenderer>(gm.droneBallNet);
		// Drawn only: drones pass through colliders here, and shots would stop at them.
		gm.dodgeBallWall = Hidden("Dodgeball Wall", null);
		Add<MeshRenderer>(gm.dodgeBallWall);

		gm.arena = Map("Arena", 0);
		gm.garden = Map("Garden", -100);
		gm.castle = Map("Castle", -200);
		gm.city = Map("City", -300);
		gm.skiLift = Map("SkiLift", -400);
		gm.jungle = Map("Jungle", -500);
		gm.world = Map("World", -600);
		Missions(gm.world);

		// Until SetupGame picks a map the spawns are World's, which keeps them for the sandbox.
		Transform spawns = gm.world.transform.GetChild(0);
		gm.blueSpawn = spawns.GetChild(0).gameObject;
		gm.redSpawn = spawns.GetChild(1).gameObject;
		gm.neutralSpawn = spawns.GetChild(2).gameObject;
	}

	// The manager's screens under its child 0: the HUD ("Basic"), the start and team choice, the
	// win banners, the in-game menu and the wingman hire.
	static void Screens(GameManager gm, GameObject canvas) {
		GameObject basic = Obj("Basic", canvas);
		gm.scoreText = Label("Score", basic, "Kills : 0");
		gm.teamScoreText = Label("Team Score", basic, "Blue : 0\nRed : 0");

		gm.startGame = Add<Canvas>(Obj("Start Game", canvas));
		gm.startGame.enabled = false;
		GameObject start = Obj("Start Button", gm.startGame.gameObject);
		Add<Button>(start);
		gm.startGameButtonText = Label("Start Text", start, "Start Game");
		gm.notEnoughPlayers = Label("Not Enough Players", gm.startGame.gameObject, "Not enough players", false);

		gm.blueOrRed = Hidden("Blue Or Red", canvas);
		Label("Choose", gm.blueOrRed, "Choose your team");
		Add<Button>(Obj("Blue", gm.blueOrRed));
		Add<Button>(Obj("Red", gm.blueOrRed));

		gm.winnerText = Hidden("Winner", canvas);
		gm.playerWins = Label("Player Wins", Hidden("Player Banner", canvas), "", false);
		gm.blueWins = Label("Blue Wins", Hidden("Blue Banner", canvas), "Blue team wins!", false);
		gm.redWins = Label("Red Wins", Hidden("Red Banner", canvas), "Red team wins!", false);
		gm.replayButton = Hidden("Replay", canvas);
		Add<Button>(gm.replayButton);

		gm.menu = Hidden("Menu", canvas);
		gm.settings = Hidden("Settings", gm.menu);
		gm.effectsVolSlider = Add<Slider>(Obj("Effects Volume", gm.settings));
		gm.musicVolSlider = Add<Slider>(Obj("Music Volume", gm.settings));
		gm.effectsVolSlider.value = gm.musicVolSlider.value = 0.5f;
		gm.menuConfirm = Hidden("Menu Confirm", gm.menu);
		Label("Menu Confirm Text", gm.menuConfirm, "Return to the menu?");
		gm.quitConfirm = Hidden("Quit Confirm", gm.menu);
		Label("Quit Confirm Text", gm.quitConfirm, "Quit the game?");

		gm.hire = Hidden("Hire", canvas);
		gm.hireText = Label("Hire Text", gm.hire, "Hire a wingman");
		gm.hireLens = Add<RawImage>(Obj("Hire Lens", gm.hire));
		gm.lensText = Label("Lens Count", gm.hire, "0");
		gm.lenses = Hidden("Lenses", gm.hire);
		Label("Price", gm.lenses, "10");
		gm.permanentUnlock = Hidden("Permanent Unlock", gm.hire);
		Label("Unlock Text", gm.permanentUnlock, "Wingman forever: 2250");
		gm.wingmanName = Add<InputField>(Hidden("Wingman Name", canvas));
	}

	// A map as GameManager and the scripts navigate it, built around the origin and then moved to
	// z: child 0 the spawns, 1 the gun spawners, 2 the neutral flag spawner, 3 the team flag
	// spawners, then the hills, mob spawners, win camera, nets and capture points.
	static GameObject Map(string name, float z) {
		GameObject map = Obj(name);
		Add<AudioSource>(map);

		GameObject spawns = Obj("Spawns", map, "Respawn");
		At(Obj("Blue", spawns), -8, 0, 0);
		At(Obj("Red", spawns), 8, 0, 0);
		At(Obj("Neutral", spawns), 0, 0, -6);

		GameObject guns = Obj("Gun Spawners", map);
		GunSpawn(guns, "Shotgun", -4, -4);
		GunSpawn(guns, "Sniper Rifle", 4, -4);
		GunSpawn(guns, "Flamethrower", -4, 4);
		GunSpawn(guns, "Grenade Launcher", 4, 4);

		GunSpawn(Hidden("Neutral Flag", map), "Flag", 0, 10);
		GameObject teamFlags = Hidden("Team Flags", map);
		GunSpawn(teamFlags, "Blue Flag", -12, 4);
		GunSpawn(teamFlags, "Red Flag", 12, 4);

		// KOTH shows one hill at a time.
		GameObject hills = Obj("Hills", map);
		Add<MeshRenderer>(At(Obj("Hill 0", hills), 0, 0, 6)).enabled = false;
		Add<MeshRenderer>(At(Obj("Hill 1", hills), -6, 0, -3)).enabled = false;
		Add<MeshRenderer>(At(Obj("Hill 2", hills), 6, 0, -3)).enabled = false;

		// Swarm spawns its waves at the mob spawners; in the Stats gun mode each one spawns itself.
		GameObject mobs = Obj("MobSpawners", map);
		Swarm swarm = Add<Swarm>(mobs);
		swarm.enemies = Prefabs.enemies;
		swarm.enabled = false;
		MobSpawn(mobs, -16, -12);
		MobSpawn(mobs, 16, -12);
		MobSpawn(mobs, -16, 12);
		MobSpawn(mobs, 16, 12);

		Add<Camera>(Hidden("Win Camera", map));

		// A team scores in the net named after it, on the other team's side.
		GameObject nets = Obj("Nets", map);
		Box(At(Obj("Blue", nets, "Net"), 16, 0, 0), new Vector3(1, 2, 20));
		Box(At(Obj("Red", nets, "Net"), -16, 0, 0), new Vector3(1, 2, 20));

		// Flags are brought to the point named after them: a team's flag to the other team's side.
		At(Obj("Neutral", map, "CapturePoint"), 0, 0, -12);
		At(Obj("Blue", map, "CapturePoint"), 12, 0, -4);
		At(Obj("Red", map, "CapturePoint"), -12, 0, -4);

		map.transform.position = new Vector3(0, 0, z);
		map.SetActive(false);
		return map;
	}

	static void GunSpawn(GameObject parent, string gun, float x, float z) {
		GunSpawner spawner = Add<GunSpawner>(At(Obj(gun, parent), x, 0, z));
		spawner.gunToSpawn = gun;
		spawner.respawnTime = 10;
		spawner.enabled = false;
	}

	static void MobSpawn(GameObject parent, float x, float z) {
		Spawner spawner = Add<Spawner>(At(Obj("Spawn Point", parent), x, 0, z));
		spawner.possibleSpawns = new[] { Prefabs.enemies[0], Prefabs.enemies[1] };
		spawner.spawnChance = new[] { 3, 1 };
		spawner.maxSpawns = 2;
		spawner.enabled = false;
	}

	// World's Garden and its three mission zones: Capture brings the package back to the drop off
	// by the spawns, Hold keeps the drone in its zone, and Defend, whose beacon has no Health for
	// enemies to strike, spawns gunners only.
	static void Missions(GameObject world) {
		GameObject garden = At(Obj("Garden", world), 0, 0, 0);
		GameObject dropOff = At(Obj("Drop Off", garden), 0, 0, -3);
		GameObject beacon = At(Obj("Beacon", garden), -15, 0, 2);
		Zone(garden, 0, "Capture", 1, 0, 15, dropOff, Prefabs.package, Prefabs.enemies[0], Prefabs.enemies[1]);
		Zone(garden, 1, "Hold", 5, 15, 0, null, Prefabs.enemies[0], Prefabs.enemies[1]);
		Zone(garden, 2, "Defend", 5, -15, 0, beacon, Prefabs.enemies[1]);
	}

	static void Zone(GameObject garden, int i, string type, int score, float x, float z, GameObject objective, params string[] spawns) {
		GameObject zone = At(Obj("Mission" + i, garden), x, 0, z);
		Sphere(zone, 2, true);
		Mission mission = Add<Mission>(zone);
		mission.missionType = type;
		mission.scoreNeeded = score;
		mission.secondaryObj = objective;
		mission.possibleSpawns = spawns;
	}
}
