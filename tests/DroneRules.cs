/*
 * Runs single matches through the shared test host and checks the drone rules that the game code
 * keeps: how Health scales, blocks and times out damage, how lives, respawns and knock-outs play
 * out in each mode, what enemies drop under each gun mode, and how Stats turns upgrade levels and
 * pickups into health, drag, speed, fire rate and visible body parts. Each test sets up its match
 * with Host, reads the live components through Find, Bots and Tagged, and lets time pass only
 * through wait lines sent with Do. The expected figures are products of base values and the mods
 * that the menu settings give, and every test ends by asserting that no error was logged.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DroneRules : GameTest {
	[Fact]
	public void Health_DamageIsScaledByModsSparesTeamMatesAndBoostsWearOff() {
		// With teams on and the player on Blue, difficulty 0.8 gives each bot armour 1.2 and a
		// damage mod of 0.8, which the losses below depend on.
		Health me = Host(1, "MainMenu.UseTeams", "set MainMenu.numOfBots # of Bots : 2", "set MainMenu.botDifficulty 0.8",
			"GameManager.JoinTeam Blue", "GameManager.StartGame").GetComponent<Health>();
		Health a = Bots()[0].GetComponent<Health>(), b = Bots()[1].GetComponent<Health>();
		// The two bots share a team, so b's hit leaves a at full health.
		a.GetDamaged(10, b.gameObject);
		Assert.Equal(100, a.health);
		// The player's hit is 10 times the bot's armour of 1.2, so a loses 12 and drops to 88.
		a.GetDamaged(10, me.gameObject);
		Assert.Equal(88, a.health, 3);
		// The bot's hit is 10 times its damage mod of 0.8, so the player loses 8 and drops to 92.
		me.GetDamaged(10, a.gameObject);
		Assert.Equal(92, me.health, 3);

		me.GetComponent<Stats>().Upgrade("Damage");
		// The asserted losses fit a damage stat of 1.2 from one Damage level, a damage mod of 2
		// and armour of 0.5: a loses 10 * 1.2 * 2 * 1.2 = 28.8 (88 to 59.2), and the player loses
		// 10 * 0.8 * 0.5 = 4 (92 to 88).
		me.DamageBoost();
		me.ArmorBoost();
		me.SpeedBoost();
		a.GetDamaged(10, me.gameObject);
		Assert.Equal(59.2f, a.health, 3);
		me.GetDamaged(10, a.gameObject);
		Assert.Equal(88, me.health, 3);
		Assert.Equal(1.5f, me.speedMod);
		// Ten seconds later every boost has worn off, and all three mods read 1 again.
		Do("wait 10");
		Assert.Equal(new[] { 1f, 1f, 1f }, new[] { me.damageMod, me.armorMod, me.speedMod });

		a.GetDamaged(100, me.gameObject);
		Assert.True(a.health <= 0);
		// Once health is at or below zero, a further hit changes nothing.
		float dead = a.health;
		a.GetDamaged(10, me.gameObject);
		Assert.Equal(dead, a.health);
		NoErrors();
	}

	[Fact]
	public void Health_AHumanLosesLivesRespawnsThenIsOut() {
		// Two ChangeLives clicks give two lives, so the first death leaves one.
		Health me = Host(1, "MainMenu.UseTeams", "MainMenu.ChangeLives 1", "MainMenu.ChangeLives 1", "set MainMenu.numOfBots # of Bots : 1",
			"GameManager.JoinTeam Blue", "GameManager.StartGame").GetComponent<Health>();
		GameManager gm = Find<GameManager>();
		Stats stats = me.GetComponent<Stats>();
		GameObject bot = Bots()[0];
		// The rifle is equipped so that the respawn check can show the start gun coming back in
		// its place.
		stats.EquipGun("Sniper Rifle", 1);
		me.transform.position = Vector3.zero;
		me.GetDamaged(1000, bot);
		Assert.Equal(1, me.lives);
		Assert.Equal("Lives: 1", me.livesText.text);
		Assert.False(stats.core.enabled || me.GetComponent<Collider>().enabled);
		Assert.True(me.mainCam.enabled);
		// The bot's kill is credited in aiKills and scores a point for Red.
		Assert.Equal(1, gm.aiKills[0]);
		Assert.Equal("Blue : 0\nRed : 1", gm.teamScoreText.text);

		// Three seconds bring the respawn: full health, core and collider back on, the death
		// camera off, and the drone placed at the blue spawn.
		Do("wait 3");
		Assert.Equal(me.maxHealth, me.health);
		Assert.True(stats.core.enabled && me.GetComponent<Collider>().enabled);
		Assert.False(me.mainCam.enabled);
		Assert.InRange(Vector3.Distance(me.transform.position, gm.blueSpawn.transform.position), 0, 1.5f);
		Combat combat = me.GetComponent<Combat>();
		Assert.Equal(("Tripleshot", 45), (combat.gunType, combat.ammo));

		// With no lives left, the second death removes the local drone, while blueTeam still holds
		// exactly one entry.
		me.GetDamaged(1000, bot);
		Do("wait 0.1");
		Assert.Null(Session.LocalDrone());
		Assert.Single(gm.blueTeam);
		NoErrors();
	}

	[Fact]
	public void Health_ABotOutOfLivesLeavesOrWaitsForTheResurrectByMode() {
		// A single ChangeLives click gives the bot one life, so one kill leaves it at zero and it
		// is destroyed within 0.1 s; a destroyed GameObject compares as false.
		Host(1, "MainMenu.ChangeLives 1", "set MainMenu.numOfBots # of Bots : 1", "GameManager.StartGame");
		GameManager gm = Find<GameManager>();
		GameObject bot = Bots()[0];
		bot.GetComponent<Health>().GetDamaged(1000, Me());
		Assert.Equal(0, bot.GetComponent<Health>().lives);
		Assert.Equal("Kills : 1", gm.scoreText.text);
		Do("wait 0.1");
		Assert.False(bot);

		Do("GameManager.ReturnToMenu", "GameManager.ConfirmedToMenu", "wait 1.2");
		// No Session.Start runs between the two matches, and the test expects these clicks to
		// leave Dodgeball as the stored mode; there the dead bot stays, with AIPlayer off, until
		// Resurrect("Red") brings it back at full health.
		Host(3, "set MainMenu.numOfBots # of Bots : 1", "GameManager.JoinTeam Blue", "GameManager.StartGame");
		Assert.Equal("Dodgeball", PlayerPrefs.GetString("Gamemode"));
		gm = Find<GameManager>();
		bot = Bots()[0];
		Health health = bot.GetComponent<Health>();
		health.GetDamaged(1000, Me());
		Do("wait 0.1");
		Assert.True(bot);
		Assert.False(bot.GetComponent<AIPlayer>().enabled);
		gm.Resurrect("Red");
		Assert.True(bot.GetComponent<AIPlayer>().enabled);
		Assert.Equal(health.maxHealth, health.health);
		NoErrors();
	}

	[Fact]
	public void Health_EnemiesDropGunsAndUpgradesOnlyInTheStatsGunMode() {
		// Three ChangeGunSystem clicks reach the Stats gun mode.
		Host(1, "MainMenu.ChangeGunSystem", "MainMenu.ChangeGunSystem", "MainMenu.ChangeGunSystem", "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame");
		GameManager gm = Find<GameManager>();
		Assert.Equal("Stats", gm.gunMode);
		Spawner spawner = Find<Spawner>();
		// Guns and power-ups already on the map are set aside, so that only new drops are counted.
		GameObject[] before = Tagged("Gun").Concat(Tagged("PowerUp")).ToArray();
		GameObject[] enemies = Enumerable.Range(0, 6).Select(i => spawner.SpawnObject()).ToArray();
		// Each enemy's spot is flattened to y 0; the drops must sit on these spots, matched after
		// both lists are sorted by x.
		Vector3[] spots = enemies.Select(e => new Vector3(e.transform.position.x, 0, e.transform.position.z)).ToArray();
		foreach (GameObject e in enemies)
			e.GetComponent<Health>().GetDamaged(1000, Me());
		Do("wait 0.1");
		Assert.All(enemies, e => Assert.False(e));
		Assert.Equal("Kills : 6", gm.scoreText.text);
		GameObject[] drops = Tagged("Gun").Concat(Tagged("PowerUp")).Except(before).ToArray();
		Assert.Equal(spots.OrderBy(p => p.x), drops.Select(d => d.transform.position).OrderBy(p => p.x));
		Assert.Contains(drops, d => d.GetComponent<Gun>() != null && d.GetComponent<Gun>().gunName.text != "");
		// Among the six drops there must be at least one named gun and one power-up other than
		// Ammo.
		Assert.Contains(drops, d => d.GetComponent<PowerUp>() != null && d.GetComponent<PowerUp>().type != "Ammo");

		// In Random mode the kill adds no drop, so the total stays at the earlier count plus six.
		gm.gunMode = "Random";
		spawner.SpawnObject().GetComponent<Health>().GetDamaged(1000, Me());
		Do("wait 0.1");
		Assert.Equal(before.Length + 6, Tagged("Gun").Length + Tagged("PowerUp").Length);
		NoErrors();
	}

	[Fact]
	public void Stats_UpgradesApplyTheFormulasToTheDronesParts() {
		// No StartGame is sent, so upgrades apply in the lobby. Three Max Health levels give 175
		// and five give 225, 25 per level; one Damage level gives 1.2, two Fire Rate levels give
		// 0.6, Acceleration reads 6 after one level, and None changes nothing.
		GameObject drone = Host(1, "set MainMenu.numOfBots # of Bots : 0");
		Stats stats = drone.GetComponent<Stats>();
		foreach (string stat in new[] { "Max Health", "Max Health", "Max Health", "Top Speed", "Top Speed", "Acceleration", "Damage", "Fire Rate", "Fire Rate", "None" })
			stats.Upgrade(stat);
		Assert.Equal(new[] { 3, 2, 6, 1, 2 }, new[] { stats.health, stats.speed, stats.acceleration, stats.damage, stats.fireRate });
		Assert.Equal(175, drone.GetComponent<Health>().maxHealth);
		Assert.Equal(1.2f, drone.GetComponent<Health>().damageStat, 4);
		Assert.Equal(0.6f, drone.GetComponent<Combat>().fireRateStat, 4);
		Assert.Equal(1.35f, drone.GetComponent<Rigidbody>().drag, 4);
		Assert.Equal(3.1f, drone.GetComponent<Movement>().speed, 4);
		// The body follows the health level: three levels show the hex body and five the octo, and
		// the quad is off in both cases.
		Assert.False(stats.quad.gameObject.activeSelf || stats.octo.gameObject.activeSelf);
		Assert.True(stats.hex.gameObject.activeSelf);
		Assert.Equal(new[] { "Speed 2/Acceleration 6" }, Shown(stats.hex.transform));

		stats.Upgrade("Max Health");
		stats.Upgrade("Max Health");
		Assert.Equal(225, drone.GetComponent<Health>().maxHealth);
		Assert.False(stats.hex.gameObject.activeSelf);
		Assert.Equal(new[] { "Speed 2/Acceleration 6" }, Shown(stats.octo.transform));
		Assert.Empty(Shown(stats.hex.transform));
		// Changing the body leaves the Tripleshot model shown.
		Assert.True(drone.GetComponent<Combat>().allGuns.transform.Find("Tripleshot").gameObject.activeSelf);
		NoErrors();
	}

	// The body's shown speed/acceleration parts.
	static string[] Shown(Transform body) {
		// Walks two levels: every child of the body, and under each one only its active
		// grandchildren, named as "child/grandchild"; the child's own active flag is not checked.
		return body.Cast<Transform>().SelectMany(s => s.Cast<Transform>().Where(a => a.gameObject.activeSelf).Select(a => s.name + "/" + a.name)).ToArray();
	}

	[Fact]
	public void Stats_EquipGunTakesTheGivenAmmoElseTheSetAmmoElseAFullLoad() {
		Stats stats = Host(1, "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame").GetComponent<Stats>();
		Combat combat = stats.GetComponent<Combat>();
		// The given ammo of 3 is used; rate, accuracy, burst, delay, projectile and sound all come
		// from GunStats, and only the Shotgun model is shown.
		stats.EquipGun("Shotgun", 3);
		Do("wait 0.1");
		Assert.Equal("Ammo: 3/" + GunStats.GetMaxAmmo("Shotgun"), combat.ammoText.text);
		Assert.Equal((GunStats.GetFireRate("Shotgun"), GunStats.GetAccuracy("Shotgun"), GunStats.GetBurst("Shotgun"), GunStats.GetDelay("Shotgun")),
			(combat.fireRate, combat.accuracy, combat.burst, combat.delay));
		Assert.Equal(GunStats.GetProjectilePrefab("Shotgun"), combat.projectile);
		Assert.Equal(GunStats.GetFireSound("Shotgun").name, combat.shootSound.clip.name);
		Assert.Equal(new[] { "Shotgun" }, combat.allGuns.transform.Cast<Transform>().Where(g => g.gameObject.activeSelf).Select(g => g.name));

		stats.SetAmmo(7);
		// With -1 the set ammo of 7 is used; once the set ammo is -1 too, the gun gets a full
		// load.
		stats.EquipGun("Sniper Rifle", -1);
		Assert.Equal(("Sniper Rifle", 7), (combat.gunType, combat.ammo));
		stats.SetAmmo(-1);
		stats.EquipGun("SMG", -1);
		Assert.Equal(GunStats.GetMaxAmmo("SMG"), combat.ammo);
		// EquipStartGun brings back the Tripleshot, full at 45, and hides every other model.
		stats.EquipStartGun();
		Assert.Equal(("Tripleshot", 45, 45), (combat.gunType, combat.ammo, combat.maxAmmo));
		Assert.Equal(new[] { "Tripleshot" }, combat.allGuns.transform.Cast<Transform>().Where(g => g.gameObject.activeSelf).Select(g => g.name));
		NoErrors();
	}

	[Fact]
	public void Stats_PickupsReachGunPowerUpAndFlag() {
		// Page 3 with teams puts exactly one flag on the map, which is checked below.
		Health me = Host(3, "MainMenu.UseTeams", "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame").GetComponent<Health>();
		Stats stats = me.GetComponent<Stats>();
		Gun drop = Tagged("Gun").Select(g => g.GetComponent<Gun>()).First(g => g.gunName.text == "Sniper Rifle");
		// A pickup swaps guns: the drop now carries the player's previous Tripleshot.
		stats.PickupGun(drop.gameObject);
		Assert.Equal("Sniper Rifle", me.GetComponent<Combat>().gunType);
		Assert.Equal("Tripleshot", drop.gunName.text);

		GameObject powerUp = (GameObject)Object.Instantiate(Resources.Load("Prefabs/PowerUp"), new Vector3(20, 0, 20), Quaternion.identity);
		powerUp.GetComponent<PowerUp>().SetPowerUp("Max Health");
		stats.PickupPowerUp(powerUp);
		// The power-up gives one Max Health level, so maxHealth reaches 125; it plays the upgrade
		// clip and is gone after 0.6 s.
		Assert.Equal((1, 125f), (stats.health, me.maxHealth));
		Assert.Equal("Sounds/Misc/Upgrade", powerUp.GetComponent<AudioSource>().clip.name);
		Do("wait 0.6");
		Assert.False(powerUp);

		GameObject flag = Assert.Single(Tagged("Flag"));
		// The flag is parented to the drone at its position; a death, even with no attacker,
		// unparents it.
		stats.PickupItem(flag);
		Assert.Equal(me.transform, flag.transform.parent);
		Assert.Equal(me.transform.position, flag.transform.position);
		Assert.True(flag.GetComponent<AudioSource>().isPlaying);
		me.GetDamaged(1000, null);
		Assert.Null(flag.transform.parent);
		NoErrors();
	}
}
