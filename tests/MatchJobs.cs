/*
 * Plays whole match jobs through the test host, from hosting and joining to flying, shooting,
 * killing, respawning, picking up guns and bot play, and checks what each step leaves in the live
 * objects. Each test sets up the menu with Host or Do lines, reads state with Find, Bots and
 * Tagged, and moves time forward only through wait lines. G2 captures console output to count the
 * network client's connection attempts and puts the console back in a finally block, while G8
 * calls Session.Start again to run a second match in the same test. Every test ends by asserting
 * that no error was logged.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MatchJobs : GameTest {
	[Fact]
	public void G1_HostingSetsUpTheChosenMapAndRules() {
		// Every line comes before any GameManager line, so Host sends them all at the menu and no
		// match starts: teams on, two lives, the Castle map, a Shotgun start, 150 health and a top
		// speed of 2.
		GameObject drone = Host(3, "MainMenu.UseTeams", "MainMenu.ChangeLives 1", "MainMenu.ChangeLives 1", "set MainMenu.mapText Castle",
			"set MainMenu.startGun Shotgun", "set MainMenu.maxHp Max Health : 150", "set MainMenu.topSp Top Speed : 2");
		GameManager gm = Find<GameManager>();
		Assert.True(NetworkServer.active && Find<CustomDiscovery>().running);
		Assert.Equal(gm.castle, gm.activeMap);
		Assert.True(gm.castle.activeSelf && !gm.garden.activeSelf);
		// The castle's first child holds the spawns: children 0 and 1 are the blue and red spawns,
		// and the drone must start within 4.3 of child 2.
		Transform spawns = gm.castle.transform.GetChild(0);
		Assert.Equal(new[] { spawns.GetChild(0).gameObject, spawns.GetChild(1).gameObject }, new[] { gm.blueSpawn, gm.redSpawn });
		Assert.InRange(Vector3.Distance(drone.transform.position, spawns.GetChild(2).position), 0, 4.3f);
		// Four gun drops sorted by name, a single neutral flag and no hill make up the expected
		// page-3 setup.
		Assert.Equal(new[] { "Flamethrower", "Grenade Launcher", "Shotgun", "Sniper Rifle" }, Tagged("Gun").Select(g => g.GetComponent<Gun>().gunName.text).OrderBy(n => n));
		Assert.Equal("Neutral", Assert.Single(Tagged("Flag")).GetComponent<Flag>().flagColor);
		Assert.Empty(Tagged("KOTH"));
		Assert.False(gm.droneBall.activeSelf);

		Combat combat = drone.GetComponent<Combat>();
		Assert.Equal("Shotgun", combat.gunType);
		Assert.Equal(GunStats.GetMaxAmmo("Shotgun"), combat.ammo);
		Assert.True(combat.allGuns.transform.Find("Shotgun").gameObject.activeSelf);
		Assert.Equal(150, drone.GetComponent<Health>().maxHealth);
		// A top speed of 2 is expected to give a drag of 1.35 and a speed of 3.
		Assert.Equal(1.35f, drone.GetComponent<Rigidbody>().drag, 4);
		Assert.Equal(3f, drone.GetComponent<Movement>().speed, 4);
		// The score line lists captures as well as kills, and the two ChangeLives clicks show as
		// two lives.
		Assert.Equal("Captures : 0\nKills : 0", gm.scoreText.text);
		Assert.Equal("Lives: 2", drone.GetComponent<Health>().livesText.text);
		Assert.True(gm.startGame.enabled);
		// The lobby is waiting: the start button is on, there is no team picker and no spectating.
		Assert.False(gm.blueOrRed.activeSelf || drone.GetComponent<Stats>().spectate);
		NoErrors();
	}

	[Fact]
	public void G2_AClientConnectsToTheBroadcastingHost() {
		// Console output is redirected so connection messages can be counted; the finally block
		// restores it even when an assert fails.
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try {
			Do("MainMenu.JoinGame");
			CustomNetworkHUD hud = Find<CustomNetworkHUD>();
			Assert.True(hud.returnToMenu.activeSelf);
			Assert.False(NetworkClient.active);
			Do("broadcast 127.0.0.1");
			Assert.False(hud.returnToMenu.activeSelf);
			Assert.Equal("127.0.0.1", hud.NM.networkAddress);
			Assert.True(NetworkClient.active);
			Assert.Contains("Client connecting to 127.0.0.1", log.ToString());
			// Starting the client by hand creates a matchmaker and a second connection attempt:
			// splitting the log on the message gives three pieces, so the message appears twice.
			Do("CustomNetworkHUD.ClickedStartClient");
			Assert.NotNull(hud.NM.matchMaker);
			Assert.Equal(2, log.ToString().Split("Client connecting to 127.0.0.1").Length - 1);
			Do("CustomNetworkHUD.ReturnToMenu");
		} finally {
			Console.SetOut(console);
		}
		// Returning to the menu loads scene 0 with its MainMenu.
		Assert.Equal(0, SceneManager.ActiveScene);
		Assert.NotNull(Find<MainMenu>());
		NoErrors();
	}

	[Fact]
	public void G3_TeamsAreChosenBeforeTheStart() {
		// With teams on and no team chosen, StartGame is refused: Do returns the disabled-button
		// message, the match does not start, and no bots appear.
		GameObject drone = Host(1, "MainMenu.UseTeams", "set MainMenu.numOfBots # of Bots : 2");
		GameManager gm = Find<GameManager>();
		Assert.Equal("Choose your Teams", gm.startGameButtonText.text);
		Assert.False(gm.startGameButtonText.transform.parent.GetComponent<Button>().enabled);
		Assert.Equal("GameManager.StartGame: the button is disabled", Do("GameManager.StartGame"));
		Assert.False(gm.inProgress);
		Assert.Empty(Bots());
		// Joining Blue places the drone at the blue spawn with the blue material and unlocks the
		// start button.
		Do("GameManager.JoinTeam Blue");
		Assert.Equal("Blue", drone.GetComponent<Health>().teamColor);
		Assert.InRange(Vector3.Distance(drone.transform.position, gm.blueSpawn.transform.position), 0, 1.5f);
		Assert.Equal("Colors/Blue", drone.GetComponent<Stats>().core.material.name);
		Assert.False(gm.blueOrRed.activeSelf || drone.GetComponent<Stats>().spectate);
		Assert.Equal("Start Game", gm.startGameButtonText.text);
		Assert.True(gm.startGameButtonText.transform.parent.GetComponent<Button>().enabled);

		Do("GameManager.StartGame");
		// Both bots join Red and start by the red spawn, and the player's movement and combat are
		// enabled.
		GameObject[] bots = Bots();
		Assert.Equal(2, bots.Length);
		Assert.All(bots, b => Assert.Equal("Red", b.GetComponent<Health>().teamColor));
		Assert.All(bots, b => Assert.InRange(Vector3.Distance(b.transform.position, gm.redSpawn.transform.position), 0, 1.5f));
		Assert.True(gm.inProgress);
		Assert.False(gm.startGame.gameObject.activeSelf);
		Assert.True(drone.GetComponent<Movement>().enabled && drone.GetComponent<Combat>().enabled);
		NoErrors();
	}

	[Fact]
	public void G4_TheAxesFlyTheDroneAndTheCameraFollows() {
		GameObject drone = Host(1, "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame");
		Vector3 start = drone.transform.position;
		// One second of full forward moves z by 0.5 to 3 with x unchanged to two decimals; after
		// that, left thrust moves x down by more than 0.5.
		Do("axis Forward 1", "wait 1");
		Assert.InRange(drone.transform.position.z - start.z, 0.5f, 3);
		Assert.Equal(start.x, drone.transform.position.x, 2);
		Do("axis Forward 0", "axis Right -1", "wait 1");
		Assert.True(drone.transform.position.x < start.x - 0.5f);
		Camera cam = drone.GetComponent<Movement>().cam;
		Assert.Equal(drone.transform, cam.GetComponent<CameraScript>().player);
		// The camera tracks the drone on x and z only.
		Assert.Equal(new[] { drone.transform.position.x, drone.transform.position.z }, new[] { cam.transform.position.x, cam.transform.position.z });

		// At zero health, with velocity cleared, forward input no longer moves the drone.
		drone.GetComponent<Health>().health = 0;
		drone.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Vector3 dead = drone.transform.position;
		Do("axis Forward 1", "wait 0.5");
		Assert.Equal(dead, drone.transform.position);
		NoErrors();
	}

	[Fact]
	public void G5_ShotsFollowTheAimAtTheGunsRateAndCountAmmo() {
		Combat combat = Host(1, "set MainMenu.numOfBots # of Bots : 1", "set MainMenu.botDifficulty 0.5", "GameManager.StartGame").GetComponent<Combat>();
		GameObject bot = Bots()[0];
		// Half a second of firing at the bot's spot uses 3 of the 45 rounds and shows the laser.
		Do(Aim(bot.transform.position), "fire on", "wait 0.5");
		Assert.Equal(42, combat.ammo);
		Assert.Equal("Ammo: 42/45", combat.ammoText.text);
		Assert.True(combat.laser.enabled);
		float lost = 100 - bot.GetComponent<Health>().health;
		// The loss must be a positive multiple of 22.5, the size of one hit here.
		Assert.True(lost > 0 && lost % 22.5f == 0);
		// Another half second adds 3 more shots, leaving 39, and fire off hides the laser.
		Do("wait 0.5", "fire off", "wait 1");
		Assert.Equal("Ammo: 39/45", combat.ammoText.text);
		Assert.False(combat.laser.enabled);
		NoErrors();
	}

	[Fact]
	public void G6_AKillIsCreditedAndTheBotRespawnsWithALifeLess() {
		Host(1, "MainMenu.ChangeLives 1", "MainMenu.ChangeLives 1", "set MainMenu.numOfBots # of Bots : 1", "set MainMenu.botDifficulty 0.5", "GameManager.StartGame");
		GameManager gm = Find<GameManager>();
		GameObject bot = Bots()[0];
		Health health = bot.GetComponent<Health>();
		// Re-aims every quarter second as the bot moves, for at most 5 seconds, until it dies.
		for (int i = 0; i < 20 && health.health > 0; i++)
			Do(Aim(bot.transform.position), "fire on", "wait 0.25");
		Do("fire off");
		Assert.True(health.health <= 0);
		// Two lives less one: the kill scores, and the dead bot's AI and collider stay off until
		// the 3-second respawn at the neutral spawn.
		Assert.Equal(1, health.lives);
		Assert.Equal("Kills : 1", gm.scoreText.text);
		Assert.False(bot.GetComponent<AIPlayer>().enabled || bot.GetComponent<Collider>().enabled);
		Do("wait 3");
		Assert.Equal(100, health.health);
		Assert.True(bot.GetComponent<AIPlayer>().enabled && bot.GetComponent<Collider>().enabled);
		Assert.InRange(Vector3.Distance(bot.transform.position, gm.neutralSpawn.transform.position), 0, 1.5f);
		// The player's own lives are untouched.
		Assert.Equal("Lives: 2", Session.LocalDrone().GetComponent<Health>().livesText.text);
		NoErrors();
	}

	[Fact]
	public void G7_GunDropsRefillTheSameGunOrSwapGuns() {
		Combat combat = Host(1, "set MainMenu.startGun Shotgun", "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame").GetComponent<Combat>();
		int max = GunStats.GetMaxAmmo("Shotgun");
		// A tenth of a second of fire spends some Shotgun ammo.
		Do("fire on", "wait 0.1", "fire off");
		int used = max - combat.ammo;
		Assert.True(used > 0);
		Gun[] drops = Tagged("Gun").Select(g => g.GetComponent<Gun>()).ToArray();
		Gun same = drops.Single(g => g.gunName.text == "Shotgun");
		FlyTo(same.transform, 10, 0.5f);
		// Picking up a drop of the same gun trades ammo: the player is back at max, and the drop
		// keeps what was left, max - used.
		Do("Gun.PickupGun");
		Assert.Equal(max, combat.ammo);
		Assert.Equal(max - used, same.ammo);

		Gun other = drops.Single(g => g.gunName.text == "Sniper Rifle");
		FlyTo(other.transform, 10, 0.5f);
		// A different gun swaps: the player takes a full Sniper Rifle, and the drop turns into the
		// player's Shotgun, with max ammo and its model.
		Do("Gun.PickupGun");
		Assert.Equal("Sniper Rifle", combat.gunType);
		Assert.Equal(GunStats.GetMaxAmmo("Sniper Rifle"), combat.ammo);
		Assert.Equal("Shotgun", other.gunName.text);
		Assert.Equal(max, other.ammo);
		Assert.True(other.transform.GetChild(0).Find("Shotgun").gameObject.activeSelf);
		// After 15 s the swapped drop is gone, while the original one stays.
		Do("wait 15");
		Assert.False(other);
		Assert.True(same);
		NoErrors();
	}

	[Fact]
	public void G8_BotsHuntTargetsInRangeScaledByDifficulty() {
		Health me = Host(1, "set MainMenu.numOfBots # of Bots : 1", "set MainMenu.botDifficulty 0.8", "GameManager.StartGame").GetComponent<Health>();
		GameObject bot = Bots()[0];
		Health health = bot.GetComponent<Health>();
		// Difficulty 0.8 gives armour 1.2 and damage and speed mods of 0.8; with no target yet,
		// the bot is in NoTarget.
		Assert.Equal(new[] { 1.2f, 0.8f, 0.8f }, new[] { health.armorMod, health.damageMod, health.speedMod }.Select(m => (float)Math.Round(m, 3)));
		Assert.Equal("NoTarget", bot.GetComponent<AIPlayer>().strategy);
		// Flies to within 3 of the bot, then waits up to 5 s for its first hit.
		FlyTo(bot.transform, 10, 3);
		for (int i = 0; i < 50 && me.health == 100; i++)
			Do("wait 0.1");
		Assert.Equal(Session.LocalDrone(), bot.GetComponent<Turret>().target);
		Assert.Contains(bot.GetComponent<AIPlayer>().strategy, new[] { "Charge", "Snipe", "Maneuver", "Stalk" });
		Assert.True(me.health < 100);
		// The loss must be a whole multiple of 12, within three decimals.
		Assert.Equal(0, (100 - me.health) % 12, 3);
		NoErrors();

		// A bot with only the pistol flies to a gun spawner and takes its gun.
		Session.Start();
		Host(1, "set MainMenu.numOfBots # of Bots : 1", "set MainMenu.startGun Pistol", "GameManager.StartGame");
		Turret turret = Bots()[0].GetComponent<Turret>();
		// Waits up to 30 s for the pistol bot to change gun, then checks that the new gun is one a
		// GunSpawner offers.
		for (int i = 0; i < 300 && turret.gunName == "Pistol"; i++)
			Do("wait 0.1");
		Assert.Contains(turret.gunName, Engine.Objects.Select(g => g.GetComponent<GunSpawner>()).Where(g => g != null).Select(g => g.gunToSpawn));
		NoErrors();
	}
}
