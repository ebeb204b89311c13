using System;
using UnityEngine;
using Xunit;

public class BotRules : GameTest {
	static readonly string[] Styles = { "Charge", "Snipe", "Maneuver", "Stalk" };

	[Fact]
	public void RulesPointsUpgradesAndDifficultyScaleTheBot() {
		GameObject drone = Host(1, "set MainMenu.numOfBots # of Bots : 0", "set MainMenu.numOfBots # of Bots : 1", "set MainMenu.maxHp Max Health : 150",
			"set MainMenu.topSp Top Speed : 4", "set MainMenu.accel Acceleration : 3", "set MainMenu.botDifficulty 0.5", "GameManager.StartGame");
		AIPlayer bot = Find<AIPlayer>();
		Health h = bot.health;
		float start = h.health;
		Assert.Equal(new[] { 150, 1.2f, 2.8f, 1, 1 }, Round(h.maxHealth, bot.body.drag, bot.speed, h.damageStat, bot.turret.fireRateStat));
		// Difficulty 0.5: armour 2 - 0.5, speed and damage 0.5, Tripleshot aim 0.96 - (1.1 - 0.5) * 0.4.
		Assert.Equal(new[] { 1.5f, 0.5f, 0.5f, 0.72f }, Round(h.armorMod, h.speedMod, h.damageMod, bot.turret.gunAcc));

		foreach (string stat in new[] { "Max Health", "Top Speed", "Acceleration", "Damage", "Fire Rate", "Fire Rate", "None" })
			bot.Upgrade(stat);
		Assert.Equal((3, 5, 4, 1, 2), (bot.hp, bot.spe, bot.acc, bot.dam, bot.fr));
		Assert.Equal(new[] { 175, 1.125f, 2.9f, 1.2f, 0.6f }, Round(h.maxHealth, bot.body.drag, bot.speed, h.damageStat, bot.turret.fireRateStat));
		Assert.False(bot.quad.gameObject.activeSelf);
		Assert.True(bot.hex.transform.GetChild(5).GetChild(4).gameObject.activeInHierarchy);

		// Its hits: 10 * damageMod 0.5 * damageStat 1.2; hits on it: 10 * armour 1.5.
		Health mine = drone.GetComponent<Health>();
		float[] before = { mine.health, h.health };
		mine.GetDamaged(10, bot.gameObject);
		h.GetDamaged(10, drone);
		Assert.Equal(new[] { 6, 15f }, Round(before[0] - mine.health, before[1] - h.health));
		// Back from a death, its points are gone, damage and fire rate too.
		h.GetDamaged(1000, drone);
		Do("wait 3.1");
		Assert.Equal(new[] { 100, 1.5f, 1, 1 }, Round(h.maxHealth, bot.body.drag, h.damageStat, bot.turret.fireRateStat));
		NoErrors();
		// It starts the match at the rules' full health.
		Assert.Equal(150, start);
	}

	[Fact]
	public void StrategyFallsBackToAmmoFleeingOrSearching() {
		GameObject drone = Host(1, "set MainMenu.numOfBots # of Bots : 0", "set MainMenu.numOfBots # of Bots : 1", "GameManager.StartGame");
		AIPlayer bot = Find<AIPlayer>();
		// Out of ammo, any ammo box in reach beats a nearer gun.
		PowerUp box = Spawn<PowerUp>("Prefabs/PowerUp", bot.transform.position + Vector3.right * 20);
		box.SetPowerUp("Ammo");
		bot.strategy = "Charge";
		bot.turret.ammo = 0;
		Do("wait 0.02");
		Assert.Equal(("FindAmmo", box.gameObject), (bot.strategy, bot.target));
		bot.turret.ammo = 5;
		Do("wait 0.02");
		Assert.Contains(bot.strategy, Styles);

		bot.health.health = 14;
		Do("wait 0.02");
		Assert.Equal("Flee", bot.strategy);
		bot.health.health = 100;
		drone.transform.position = bot.transform.position + Vector3.right * 2;
		Do("wait 0.02");
		Assert.Contains(bot.strategy, Styles);
		Assert.Equal((drone, drone), (bot.target, bot.turret.target));

		// A target beyond 1.5 times the ranges is dropped at the next check.
		drone.transform.position = bot.transform.position + Vector3.right * 5.5f;
		bot.nextCheck = 0;
		Do("wait 0.02");
		Assert.Equal("NoTarget", bot.strategy);
		Assert.Null(bot.target);

		// With only a pistol it hunts a gun, passing the ammo box by.
		bot.SetGun("Pistol");
		Do("wait 0.04");
		Assert.Equal("FindGun", bot.strategy);
		Assert.NotEqual("Pistol", bot.target.GetComponent<Gun>().gunName.text);

		// A wingman bot whose partner is gone looks out for itself.
		bot.primaryStrategy = bot.strategy = "Wingman";
		Do("wait 0.02");
		Assert.Equal("Survive", bot.primaryStrategy);
		NoErrors();
	}

	[Fact]
	public void AFleeingBotTurnsFromItsTargetAndNoTargetOrWingmanBreaksIt() {
		GameObject drone = Host(3, "set MainMenu.numOfBots # of Bots : 0", "set MainMenu.numOfBots # of Bots : 1", "GameManager.JoinTeam Blue", "GameManager.StartGame");
		AIPlayer bot = Find<AIPlayer>();
		// A capture bot low on health flees, with nothing targeted too.
		bot.target = null;
		bot.health.health = 14;
		Do("wait 0.02");
		drone.transform.position = bot.transform.position + Vector3.forward * 2;
		bot.target = drone;
		Do("wait 0.02");
		Assert.True(Vector3.Dot(bot.transform.forward, Vector3.forward) < -0.99f);

		// A wingman bot whose partner is gone keeps maneuvering.
		bot.health.health = 100;
		bot.strategy = "Maneuver";
		bot.primaryStrategy = "Wingman";
		bot.turret.target = drone;
		Do("wait 0.1");
		NoErrors();
	}

	[Fact]
	public void AnEnemyLeashedHomeAggroesAgain() {
		GameObject drone = Host(1, "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame");
		AIMovement gunner = Spawn<AIMovement>("Prefabs/Enemies/Gunner", drone.transform.position + Vector3.right * 2);
		gunner.stayByHome = true;
		Do("wait 5.1");
		Assert.Same(drone, gunner.target);
		// Past the leash it drops the drone and walks home by it.
		gunner.transform.position = gunner.home + (drone.transform.position - gunner.home).normalized * 5;
		Do("wait 6");
		Assert.Same(drone, gunner.target);
		NoErrors();
	}

	static float[] Round(params float[] values) {
		return Array.ConvertAll(values, v => (float)Math.Round(v, 3));
	}
}
