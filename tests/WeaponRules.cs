/*
 * Hosts short games and checks weapon rules by spawning gun drops, enemies and projectiles near
 * the player's drone, moving time forward with "wait" commands and asserting on ammo, health and
 * object lifetimes. The static helpers build those scenes: Drop makes a pickup, Enemy and Line
 * place still enemies, Healths rounds their health for comparison, and Held with Rehost read what
 * the map's gun spawners show after hosting again. Every test ends with NoErrors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponRules : GameTest {
	/// <summary>
	/// The ammo is assigned after SetGun, so it overrides what SetGun leaves. The default -1 is
	/// stored as is; in the first test such a Tripleshot drop gives 5 rounds and keeps 40.
	/// </summary>
	static Gun Drop(string gun, Vector3 at, int ammo = -1) {
		Gun drop = Spawn<Gun>("Prefabs/Gun Drops", at);
		drop.SetGun(gun);
		drop.ammo = ammo;
		return drop;
	}

	/// <summary>
	/// The drop's first child holds one model per gun, and the active ones tell which gun the drop
	/// shows.
	/// </summary>
	static string[] Shown(Gun drop) {
		return drop.transform.GetChild(0).Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
	}

	// A still enemy of that kind.
	static Health Enemy(string kind, Vector3 at) {
		// With a speed of 0 the enemy stays where it was put, so distances in the tests hold.
		Health e = Spawn<Health>("Prefabs/Enemies/" + kind, at);
		e.GetComponent<AIMovement>().speed = 0;
		return e;
	}

	static float[] Healths(params Health[] hs) {
		// Rounding to two places lets whole arrays of float healths be compared exactly, for
		// example 53.75 or 49.2.
		return hs.Select(h => (float)System.Math.Round(h.health, 2)).ToArray();
	}

	static Health[] Line(string kind, Vector3 from, int count, float gap) {
		// Enemy i sits gap * i along +x from the start, so count 3 with gap 0.6 gives offsets 0,
		// 0.6 and 1.2.
		return Enumerable.Range(0, count).Select(i => Enemy(kind, from + Vector3.right * (gap * i))).ToArray();
	}

	[Fact]
	public void SameGunDropRefillsUpToTheMaxAndKeepsTheRest() {
		GameObject drone = Host(1, "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame");
		Combat c = drone.GetComponent<Combat>();
		Gun drop = Drop("Tripleshot", drone.transform.position);
		c.ammo = 40;
		Do("Gun.PickupGun");
		// The drone holds 40 of 45, so it takes 5 and the drop keeps 40.
		Assert.Equal((45, 40), (c.ammo, drop.ammo));
		c.ammo = 10;
		// From 10 the first pickup takes 35 and leaves 5; the second finds the drone full and
		// takes nothing.
		Do("Gun.PickupGun", "Gun.PickupGun");
		Assert.Equal((45, 5), (c.ammo, drop.ammo));
		c.ammo = 40;
		// Taking the last 5 empties the drop, which is then destroyed.
		Do("Gun.PickupGun");
		Assert.Equal("Ammo: 45/45", c.ammoText.text);
		Assert.True(drop == null);
		NoErrors();
	}

	[Fact]
	public void DifferentGunSwapsGunsAndAmmoAndTheOldGunStaysFifteenSeconds() {
		GameObject drone = Host(1, "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame");
		Combat c = drone.GetComponent<Combat>();
		c.ammo = 20;
		Gun drop = Drop("Sniper Rifle", drone.transform.position);
		Do("Gun.PickupGun");
		Assert.Equal(("Sniper Rifle", 15, 15), (c.gunType, c.ammo, c.maxAmmo));
		// The old gun goes into the drop with the 20 rounds the drone had, while the drone gets a
		// full new gun.
		Assert.Equal(("Tripleshot", 20), (drop.gunName.text, drop.ammo));
		Assert.Equal(new[] { "Tripleshot" }, Shown(drop));
		// Checked on both sides of the 15 s lifetime: still there at 14.8 s, gone at 15.0 s.
		Do("wait 14.8");
		Assert.True(drop != null);
		Do("wait 0.2");
		Assert.True(drop == null);

		// An empty gun is not left behind.
		c.ammo = 0;
		drop = Drop("Shotgun", drone.transform.position, 7);
		Do("Gun.PickupGun");
		// With 0 rounds the old gun is not dropped, so the pickup vanishes and the drone keeps its
		// 7 rounds out of 75.
		Assert.Equal(("Shotgun", "Ammo: 7/75"), (c.gunType, c.ammoText.text));
		Assert.True(drop == null);

		// Loot swapped late in its 30 s stays 15 s from the swap.
		drop = Drop("Sniper Rifle", drone.transform.position);
		drop.StartTimer();
		// At 34.8 s a 30 s timer would have run out, so the swap at 20 s must have restarted it at
		// 15 s.
		Do("wait 20", "Gun.PickupGun", "wait 14.8");
		Assert.True(drop != null);
		NoErrors();
	}

	[Fact]
	public void BotsSwapByTouchAndAnEmptyBotsDropRunsOutItsTimer() {
		Host(1, "set MainMenu.numOfBots # of Bots : 0", "set MainMenu.numOfBots # of Bots : 1", "GameManager.StartGame");
		Turret bot = Find<Turret>();
		Gun drop = Drop("Sniper Rifle", bot.transform.position);
		// The wait gives the physics two frames in which the bot touches the drop and swaps
		// without any command.
		Do("wait 0.04");
		Assert.Equal(("Sniper Rifle", 15, 15), (bot.gunName, bot.ammo, bot.maxAmmo));
		// The bot's full 45 Tripleshot rounds go into the drop, which gets the 15 s lifetime.
		Assert.Equal(("Tripleshot", 45), (drop.gunName.text, drop.ammo));
		Assert.Equal(15f, drop.lifeTime);

		bot.ammo = 0;
		drop = Drop("Shotgun", bot.transform.position, 7);
		drop.StartTimer();
		Do("wait 0.04");
		Assert.Equal(("Shotgun", 7), (bot.gunName, bot.ammo));
		// The bot had no ammo to leave, so the drop keeps its Shotgun label and its 30 s timer.
		Assert.Equal(("Shotgun", 30f), (drop.gunName.text, drop.lifeTime));
		NoErrors();
	}

	// What each of the map's gun spawners holds: the gun model shown, the power-up, or none.
	static string[] Held() {
		// The map's second child holds the gun spawners. Single() also asserts that exactly one
		// gun model is visible.
		return Find<GameManager>().activeMap.transform.GetChild(1).Cast<Transform>().Select(t => t.GetComponent<GunSpawner>().gun)
			.Select(g => g == null ? "none" : g.GetComponent<Gun>() != null ? Shown(g.GetComponent<Gun>()).Single() : g.GetComponent<PowerUp>().type).ToArray();
	}

	static string[] Rehost(string option) {
		// The wait lets the menu come back before hosting again; options pressed on each rehost
		// add up, because the menu keeps them.
		Do("GameManager.ReturnToMenu", "GameManager.ConfirmedToMenu", "wait 1.2");
		Host(0, option);
		return Held();
	}

	[Fact]
	public void GunSpawnersDropTheNamedGunARandomGunOrAmmoByGunMode() {
		Host(1, "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame");
		// The named guns are read from the spawners themselves, so the check holds for any map
		// layout.
		GunSpawner[] spawners = Find<GameManager>().activeMap.transform.GetChild(1).Cast<Transform>().Select(t => t.GetComponent<GunSpawner>()).ToArray();
		string[] named = spawners.Select(s => s.gunToSpawn).ToArray();
		Assert.Equal(named, Held());
		Assert.Equal(named, Tagged("Gun").Select(g => g.GetComponent<Gun>().gunName.text));
		Assert.All(spawners, s => Assert.Equal(s.transform.position, s.gun.transform.position));
		// Destroying the spawned gun leaves the spawner empty until about 10 s later: still empty
		// at 9.8 s, refilled by 10.1 s.
		Object.Destroy(spawners[0].gun);
		Do("wait 9.8");
		Assert.True(spawners[0].gun == null);
		Do("wait 0.3");
		Assert.Equal(named, Held());

		// Each gun system hosted again from the menu, which keeps the last rules.
		Assert.NotEqual(named, Rehost("MainMenu.ChangeGunSystem"));
		Assert.Equal(Held(), Tagged("Gun").Select(g => g.GetComponent<Gun>().gunName.text));
		// A second press makes all four spawners give Ammo power-ups instead of guns.
		Assert.Equal(new[] { "Ammo", "Ammo", "Ammo", "Ammo" }, Rehost("MainMenu.ChangeGunSystem"));
		Assert.Equal(new[] { "none", "none", "none", "none" }, Rehost("MainMenu.UseAmmo"));
		// With UseAmmo on top, the spawners stay empty and the game reports the "Start" gun mode
		// without ammo.
		Assert.Equal(("Start", false), (Find<GameManager>().gunMode, Find<GameManager>().usingAmmo));

		// The flag spawners of Capture The Flag run in any gun mode.
		Do("GameManager.ReturnToMenu", "GameManager.ConfirmedToMenu", "wait 1.2");
		Host(2, "MainMenu.UseAmmo");
		// Even in that mode, two flags spawn in mode 2.
		Assert.Equal(("Start", false, 2), (Find<GameManager>().gunMode, Find<GameManager>().usingAmmo, Tagged("Flag").Length));
		NoErrors();
	}

	[Fact]
	public void SpawnerPicksByWeightAroundItselfAndNothingWhenNoChance() {
		// Three presses reach a gun mode in which the enemy Spawner is enabled, as asserted next.
		Host(1, "set MainMenu.numOfBots # of Bots : 0", "MainMenu.ChangeGunSystem", "MainMenu.ChangeGunSystem", "MainMenu.ChangeGunSystem", "GameManager.StartGame");
		Spawner s = Find<Spawner>();
		Assert.True(s.enabled);
		int zombies = 0;
		for (int i = 0; i < 400; i++) {
			GameObject e = s.SpawnObject();
			zombies += e.name.StartsWith("Zombie") ? 1 : 0;
			Vector3 off = e.transform.position - s.transform.position;
			Assert.True(Mathf.Abs(off.x) <= 3 && Mathf.Abs(off.z) <= 3 && off.y == 0);
			Object.Destroy(e);
		}
		// 400 draws land on Zombie about three times in four (300 expected, 270 to 330 allowed),
		// each within 3 units on x and z at the spawner's height.
		Assert.InRange(zombies, 270, 330);
		s.spawnChance = new[] { 0, 4 };
		// With a weight of 0 the first kind cannot come up, so only the second kind, Gunner, can.
		Assert.StartsWith("Gunner", s.SpawnObject().name);

		Spawner none = Object.Instantiate(s.gameObject).GetComponent<Spawner>();
		none.spawnChance = new[] { 0, 0 };
		// A frame passes so the copy's start-up code runs before SpawnObject is called; with all
		// weights at 0 it returns null.
		Do("wait 0.02");
		Assert.Null(none.SpawnObject());
		NoErrors();
	}

	[Fact]
	public void CustomShotsHalveDamageEachHitAndExplosionsFallOffWithDistance() {
		GameObject drone = Host(1, "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame");
		Vector3 p = new Vector3(0, 0, -90);
		Health[] line = Line("Gunner", p + Vector3.right * 1.5f, 3, 0.6f);
		CustomProjectile fist = Spawn<CustomProjectile>("Prefabs/Projectiles/Fist", p, Vector3.right);
		fist.source = drone;
		Do("wait 0.5");
		// The fist passes through each Gunner, halving its damage every hit: 25, 12.5 and 6.25
		// taken from 60 give 35, 47.5 and 53.75, leaving 3.125.
		Assert.Equal(new[] { 35f, 47.5f, 53.75f }, Healths(line));
		Assert.Equal(3.125f, fist.damage);

		// explDamage 20 * radius 1.5 / distance, the distance floored at 1; the thrower is spared.
		Vector3 q = p + -Vector3.forward * 5;
		Health[] near = { Enemy("Gunner", q + Vector3.right * 0.5f), Enemy("Gunner", q + -Vector3.right * 1.2f), Enemy("Gunner", q + -Vector3.forward * 2.5f) };
		drone.transform.position = q + Vector3.forward;
		Do("wait 0.02");
		CustomProjectile grenade = Spawn<CustomProjectile>("Prefabs/Projectiles/Grenade", q);
		grenade.source = drone;
		grenade.TriggerExplosion();
		// At 0.5 the distance is floored to 1, so 20 * 1.5 = 30 is taken; at 1.2 it is 25; at 2.5,
		// outside the radius, nothing. The drone, 1 unit away, is the thrower and takes no damage.
		Assert.Equal(new[] { 30f, 35f, 60f }, Healths(near));
		Assert.Equal(100f, drone.GetComponent<Health>().health);

		// A stuck ballista bolt goes off a second later, at under a unit from its target.
		Health target = Enemy("Gunner", q + -Vector3.forward * 6);
		CustomProjectile bolt = Spawn<CustomProjectile>("Prefabs/Projectiles/Ballista", q + -Vector3.forward * 4, -Vector3.forward);
		bolt.source = drone;
		Do("wait 0.5");
		// The bolt's hit takes 20 and parents it to the target.
		Assert.Equal((40f, target.transform), (target.health, bolt.transform.parent));
		Do("wait 1");
		// The later blast, under a unit away and so floored to 1, takes 30 more.
		Assert.Equal(10f, target.health);

		// One that touched a wall on its way goes off once, a second after that touch.
		Vector3 r = q + -Vector3.forward * 10;
		new GameObject("Wall").AddComponent<BoxCollider>().transform.position = r + Vector3.right * 2;
		Health behind = Enemy("Gunner", r + Vector3.right * 4);
		bolt = Spawn<CustomProjectile>("Prefabs/Projectiles/Ballista", r, Vector3.right);
		bolt.source = drone;
		Do("wait 2");
		// 60 minus the 20 of the hit leaves 40, so the other 20 comes from a single blast.
		Assert.Equal((20f, behind.transform), (behind.health, bolt.transform.parent));
		NoErrors();
	}

	[Fact]
	public void BulletsStopAtTheFirstHitUnlessTheyPenetrateWithFadingDamage() {
		GameObject drone = Host(1, "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame");
		Vector3 p = new Vector3(0, 0, -90);
		Health[] line = Line("Gunner", p + Vector3.right * 2, 4, 1);
		Health[] weak = Line("Gunner", p + Vector3.right * 2 + -Vector3.forward * 2, 4, 1);
		Health[] plain = Line("Gunner", p + Vector3.right * 2 + -Vector3.forward * 4, 2, 1);
		// Its ray touches this one on two frames.
		Health twice = Enemy("Gunner", p + Vector3.right * 1.2f + -Vector3.forward * 6);
		Do("wait 0.02");
		// Each tuple is a prefab, a z offset selecting one row of enemies, and the damage set on
		// the shot.
		foreach (var (shot, z, damage) in new[] { ("Sniper", 0f, 50f), ("Sniper", 2f, 2f), ("Pistol", 4f, 15f), ("Sniper", 6f, 50f) }) {
			Projectile b = Spawn<Projectile>("Prefabs/Projectiles/" + shot, p + -Vector3.forward * z, Vector3.right);
			b.source = drone;
			b.damage = damage;
		}
		Do("wait 0.6");
		// The penetrating sniper shot keeps 0.6 of its damage per hit: 50, 30, 18 and 10.8.
		Assert.Equal(new[] { 10f, 30f, 42f, 49.2f }, Healths(line));
		// Starting at 2, the shot takes 2 and then 1.2; the last two Gunners stay at 60.
		Assert.Equal(new[] { 58f, 58.8f, 60f, 60f }, Healths(weak));
		Assert.Equal(new[] { 45f, 60f }, Healths(plain));
		// The ray touches this Gunner on two frames, yet it loses 50 only once.
		Assert.Equal(10f, twice.health);
		NoErrors();
	}

	[Fact]
	public void TurretFiresOnlyInRangeWhileItHasAmmoAtItsRate() {
		GameObject drone = Host(1, "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame");
		Health life = drone.GetComponent<Health>();
		Turret gunner = Enemy("Gunner", drone.transform.position + Vector3.right * 2.6f).GetComponent<Turret>();
		gunner.target = drone;
		Do("wait 1");
		// At 2.6 units the gunner is out of range; at 2.4, below, it fires.
		Assert.Equal(100f, life.health);

		// A burst stops when the ammo runs out, and no ammo means no attack.
		gunner.transform.position = drone.transform.position + Vector3.right * 2.4f;
		gunner.ammo = 2;
		gunner.gunBurst = 3;
		Do("wait 2.5");
		// Two rounds of a burst of three hit at 15 each, leaving 70 and an empty gun.
		Assert.Equal((70f, 0), (life.health, gunner.ammo));

		// Unlimited ammo; fireRateStat 0.5 halves the 2 s cooldown.
		gunner.ammo = -1;
		gunner.gunBurst = 1;
		gunner.fireRateStat = 0.5f;
		Do("wait 1.5");
		// A 1 s cooldown fits two shots in 1.5 s: 70 - 30 = 40.
		Assert.Equal(40f, life.health);

		// Melee hurts the attacker too: a quarter of its health, or all of it on contact.
		Object.Destroy(gunner.gameObject);
		life.RpcSetHealth(100);
		Health zombie = Enemy("Zombie", drone.transform.position + Vector3.right * 0.6f);
		Health bomber = Enemy("Bomber", drone.transform.position + -Vector3.right * 0.5f);
		zombie.GetComponent<Turret>().target = bomber.GetComponent<Turret>().target = drone;
		Do("wait 0.5");
		// Together the two melee attacks take 40; the zombie loses a quarter of its health and the
		// bomber is destroyed.
		Assert.Equal(60f, life.health);
		Assert.Equal(37.5f, zombie.health);
		Assert.True(bomber == null);
		NoErrors();
	}

	[Fact]
	public void RaptorVolleysOutliveAKilledTargetAndStopWhenAmmoRunsOut() {
		GameObject drone = Host(1, "set MainMenu.startGun Raptor Pods", "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame");
		Vector3 ahead = drone.transform.position + Vector3.forward * 6;
		Health bomber = Enemy("Bomber", ahead), gunner = Enemy("Gunner", ahead + Vector3.right);
		Do(Aim(ahead), "fire on", "wait 0.1", "fire off", "wait 3");
		Assert.True(bomber == null);
		// Six rounds leave 54 of 60, since the volley goes on after the bomber dies.
		Assert.Equal("Ammo: 54/60", drone.GetComponent<Combat>().ammoText.text);
		NoErrors();

		// A turret's volley ends with its last missile.
		Turret t = Enemy("Gunner", drone.transform.position + -Vector3.forward * 3.5f).GetComponent<Turret>();
		// With fireRange 0 the turret can only launch missiles; four per burst from two rounds
		// empty it.
		t.fireRange = 0;
		t.missile = "Raptor";
		t.missileRange = t.misBurst = 4;
		t.ammo = 2;
		t.target = drone;
		Do("wait 3");
		Assert.Equal(0, t.ammo);
		NoErrors();
	}
}
