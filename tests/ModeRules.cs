using System.Linq;
using UnityEngine;
using Xunit;

public class ModeRules : GameTest {
	[Fact]
	public void Elimination_KillsScoreAndWinByLastingAloneOrByTeamKills() {
		// Alone with lives: a kill scores 100 and the last drone standing wins.
		Host("Ace", 1, "MainMenu.ChangeScoreToWin -8", "MainMenu.ChangeLives 1", "set MainMenu.numOfBots # of Bots : 1", "GameManager.StartGame");
		GameManager gm = Find<GameManager>();
		GameObject bot = Bots()[0];
		gm.Objective("Kill", 1, Me());
		Do("wait 2.2");
		Assert.Equal(100, gm.points);
		Assert.Equal("Kills : 1", gm.scoreText.text);
		Assert.False(gm.winnerText.activeSelf);
		bot.GetComponent<Health>().GetDamaged(1000, null);
		Do("wait 2.2");
		Assert.True(bot == null);
		Assert.StartsWith("Ace", gm.playerWins.text);
		NoErrors();

		// In teams each kill counts for the killer's team, a bot's too, and the team's kills win.
		Session.Start();
		Host("Ace", 1, "MainMenu.UseTeams", "MainMenu.ChangeScoreToWin -8", "set MainMenu.numOfBots # of Bots : 1", "GameManager.JoinTeam Blue", "GameManager.StartGame");
		gm = Find<GameManager>();
		bot = Bots()[0];
		gm.Objective("Kill", 1, Me());
		gm.Objective("Kill", 1, bot);
		Assert.Equal("Blue : 1\nRed : 1", gm.teamScoreText.text);
		Assert.Equal(new[] { 1 }, gm.aiKills);
		Assert.Equal(new[] { 100 }, gm.aiPoints);
		Assert.False(gm.redWins.enabled);
		gm.Objective("Kill", 1, bot);
		Assert.True(gm.redWins.enabled);
		Assert.Equal("Blue : 1\nRed : 2", gm.teamScoreText.text);
		Do("wait 1");
		NoErrors();
	}

	[Fact]
	public void ObjectiveModes_ScoreOnlyTheirOwnEventsAndWinAtTheScore() {
		// King Of The Hill in teams: kills apart, a contest scores the drone, the team's points win.
		Host("Ace", 2, "MainMenu.ChangeScoreToWin -5", "set MainMenu.numOfBots # of Bots : 0", "GameManager.JoinTeam Blue", "GameManager.StartGame");
		GameManager gm = Find<GameManager>();
		gm.Objective("Kill", 1, Me());
		gm.Objective("Contest", 1, Me());
		gm.Objective("Capture", 1, Me());
		Assert.Equal("Points : 1\nKills : 1", gm.scoreText.text);
		for (int i = 0; i < 9; i++)
			gm.Objective("Blue", 1, Me());
		Assert.False(gm.blueWins.enabled);
		gm.Objective("Blue", 1, Me());
		Assert.True(gm.blueWins.enabled);
		Assert.Equal("Blue : 10\nRed : 0", gm.teamScoreText.text);
		NoErrors();

		// Capture The Flag: a capture scores the carrier and the team.
		Session.Start();
		Host("Ace", 3, "MainMenu.ChangeScoreToWin -1", "set MainMenu.numOfBots # of Bots : 0", "GameManager.JoinTeam Red", "GameManager.StartGame");
		gm = Find<GameManager>();
		gm.Objective("Kill", 1, Me());
		gm.Objective("Capture", 1, Me());
		Assert.Equal("Captures : 1\nKills : 1", gm.scoreText.text);
		Assert.Equal("Blue : 0\nRed : 1", gm.teamScoreText.text);
		Assert.False(gm.redWins.enabled);
		gm.Objective("Capture", 1, Me());
		Assert.True(gm.redWins.enabled);
		NoErrors();

		// Drone Ball: a goal scores the net's team, and the hitter only in its own team's net.
		Session.Start();
		Host("Ace", 6, "MainMenu.ChangeScoreToWin -1", "set MainMenu.numOfBots # of Bots : 0", "GameManager.JoinTeam Blue", "GameManager.StartGame");
		gm = Find<GameManager>();
		gm.Objective("Red", 1, Me());
		Assert.Equal("Scores : 0", gm.scoreText.text);
		gm.Objective("Blue", 1, Me());
		gm.Objective("Kill", 1, Me());
		Assert.Equal("Scores : 1", gm.scoreText.text);
		Assert.Equal("Blue : 1\nRed : 1", gm.teamScoreText.text);
		Assert.False(gm.blueWins.enabled || gm.redWins.enabled);
		gm.Objective("Blue", 1, Me());
		Assert.True(gm.blueWins.enabled);
		Do("wait 1");
		NoErrors();
	}

	[Fact]
	public void SurvivalModes_ZombiesWinWithoutSurvivorsAndAChamBringsItsTeamBack() {
		Host("Ace", 5, "set MainMenu.numOfBots # of Bots : 1", "GameManager.StartGame");
		GameManager gm = Find<GameManager>();
		GameObject survivor = Tagged("Player").Single(p => p.GetComponent<Health>().teamColor == "Red");
		survivor.GetComponent<Health>().GetDamaged(1000, null);
		Do("wait 2.2");
		Assert.True(survivor == null);
		Assert.True(gm.blueWins.enabled);
		Assert.Equal("Zombies win", gm.blueWins.text);
		NoErrors();

		// Dodgeball: a Blue shot at the Blue cham brings the fallen Blue bot back.
		Session.Start();
		Host("Ace", 4, "set MainMenu.numOfBots # of Bots : 3", "GameManager.JoinTeam Blue", "GameManager.StartGame");
		AIPlayer ally = Bots().Single(b => b.GetComponent<Health>().teamColor == "Blue").GetComponent<AIPlayer>();
		ally.health.GetDamaged(1000, Bots().First(b => b != ally.gameObject));
		Assert.False(ally.enabled);
		Transform cham = Engine.Objects.Single(g => g.name.StartsWith("Blue Cham")).transform;
		Do("fire on");
		for (int i = 0; i < 40 && !ally.enabled; i++) {
			Do(Aim(cham.position));
			Steer(cham.position + new Vector3(-2, 0, 0));
		}
		Do("fire off");
		Assert.True(ally.enabled);
		Assert.Equal(ally.health.maxHealth, ally.health.health);
		NoErrors();
	}

	[Fact]
	public void Infected_SurvivorsScoreFiveEveryFiveSecondsOnceTheGameStarts() {
		Host("Ace", 5, "set MainMenu.numOfBots # of Bots : 1");
		GameManager gm = Find<GameManager>();
		Do("wait 12");
		Assert.Equal(0, gm.red);
		Do("GameManager.StartGame", "wait 9");
		Assert.InRange(gm.red, 5, 10);
		Assert.Equal(0, gm.red % 5);
		NoErrors();
	}

	[Fact]
	public void DroneBall_AClientLeavesTheGoalToTheServerAndTheStadiumPushesTheBallBack() {
		Do("MainMenu.JoinGame");
		GameManager gm = Find<GameManager>();
		gm.arena.SetActive(true);
		gm.droneBall.SetActive(true);
		gm.droneBall.GetComponent<Rigidbody>().velocity = new Vector3(20, 0, 0);
		Do("wait 1.5");
		Assert.True(gm.droneBall.transform.position.x > 15);
		NoErrors();

		// Far from the origin, the stadium's push slows a ball that runs into it.
		GameObject ball = new GameObject("Ball");
		ball.AddComponent<SphereCollider>().radius = 0.5f;
		Rigidbody body = ball.AddComponent<Rigidbody>();
		body.useGravity = false;
		ball.AddComponent<Reflect>();
		ball.transform.position = new Vector3(-100, 0, 0);
		body.velocity = new Vector3(5, 0, 0);
		GameObject stadium = new GameObject("stadium");
		stadium.AddComponent<BoxCollider>().size = new Vector3(1, 2, 20);
		stadium.transform.position = new Vector3(-98, 0, 0);
		Do("wait 0.5");
		Assert.InRange(body.velocity.x, 0f, 4f);
		NoErrors();
	}

	// A bot parked on a spot, out of the fight.
	static void Park(GameObject bot, Vector3 at) {
		bot.GetComponent<AIPlayer>().enabled = false;
		bot.GetComponent<Turret>().enabled = false;
		bot.transform.position = at;
	}

	[Fact]
	public void KOTH_ScoresALoneDroneOrOneTeamOnTheHillAndMovesItEvery30s() {
		// Without teams: a lone living drone on the hill scores each second; two there, nobody.
		Host("Ace", 2, "MainMenu.UseTeams", "set MainMenu.numOfBots # of Bots : 1", "GameManager.StartGame");
		float start = Time.time - 0.1f;
		GameManager gm = Find<GameManager>();
		Transform hill = ShownHill(gm);
		GameObject bot = Bots()[0];
		Park(bot, hill.position);
		Do("wait 2");
		Assert.Equal(2, gm.aiPoints[0]);
		FlyTo(hill, 10);
		int points = gm.aiPoints[0];
		Do("wait 2");
		Assert.Equal(points, gm.aiPoints[0]);
		Assert.Equal(0, gm.points);
		bot.GetComponent<Health>().GetDamaged(1000, null);
		Do("wait 2");
		Assert.Equal(2, gm.points);
		Do("wait " + F(start + 29.5f - Time.time));
		Assert.Same(hill, ShownHill(gm));
		Do("wait 1");
		Assert.NotSame(hill, ShownHill(gm));
		NoErrors();

		// In teams: two Red drones on it score each and their team once a second; a Blue drone there stops it.
		Session.Start();
		Host("Ace", 2, "set MainMenu.numOfBots # of Bots : 2", "GameManager.JoinTeam Blue", "GameManager.StartGame");
		gm = Find<GameManager>();
		hill = ShownHill(gm);
		Assert.All(Bots(), b => Assert.Equal("Red", b.GetComponent<Health>().teamColor));
		foreach (GameObject b in Bots())
			Park(b, hill.position);
		Do("wait 2");
		Assert.Equal(new[] { 2, 2 }, gm.aiPoints);
		Assert.Equal("Blue : 0\nRed : 2", gm.teamScoreText.text);
		FlyTo(hill, 10);
		int red = gm.red;
		Do("wait 2");
		Assert.Equal(red, gm.red);
		Assert.Equal(0, gm.blue);
		Assert.Equal(0, gm.points);
		NoErrors();
	}

	[Fact]
	public void Swarm_WavesGrowTheQueueAndFieldUntil50AndEveryTenthBringsTheBoss() {
		Do("MainMenu.ShowCodeInput true", "set MainMenu.specialCode Chef", "MainMenu.EnteredCode");
		Host("Ace", 0, "GameManager.StartGame", "GameManager.HireWingman");
		GameManager gm = Find<GameManager>();
		Swarm swarm = Find<Swarm>();
		Assert.Equal(2, swarm.enemyQueue.Count);
		Assert.All(swarm.enemyQueue, e => Assert.Contains(e, swarm.enemies.Take(2)));
		Do("wait 7");
		Assert.Equal(1, swarm.wave);
		Assert.Equal(5, swarm.maxEnemies);
		Assert.Equal(1.99, swarm.spawnSpeed, 4);
		Assert.Equal(3, swarm.enemyQueue.Count);
		Assert.NotEqual(swarm.enemies.Last(), swarm.enemyQueue[2]);

		// The player falls; the tenth wave brings the boss and the player back.
		Me().GetComponent<Health>().GetDamaged(1000, null);
		Do("wait 0.1");
		Assert.Null(Me());
		swarm.wave = 9;
		swarm.enemyIndex = swarm.enemyQueue.Count;
		Do("wait 2");
		Assert.Equal(10, swarm.wave);
		Assert.Equal(12, swarm.maxEnemies);
		Assert.Equal(1.89, swarm.spawnSpeed, 4);
		Assert.Equal(swarm.enemies.Last(), swarm.enemyQueue.Last());
		Assert.Equal("Wave : 10", gm.teamScoreText.text);
		Assert.Equal("Blue", Me().GetComponent<Health>().teamColor);
		Assert.Equal(100, Me().GetComponent<Health>().health);

		// Past wave 50 the field and the pace stop growing.
		swarm.wave = 50;
		swarm.enemyIndex = swarm.enemyQueue.Count;
		int queue = swarm.enemyQueue.Count;
		Do("wait 2");
		Assert.Equal(51, swarm.wave);
		Assert.Equal(12, swarm.maxEnemies);
		Assert.Equal(1.89, swarm.spawnSpeed, 4);
		Assert.Equal(queue + 1, swarm.enemyQueue.Count);
		Assert.NotEqual(swarm.enemies.Last(), swarm.enemyQueue.Last());

		// The pace stops at 0.1 s, which wave 19 reaches.
		swarm.wave = 19;
		swarm.spawnSpeed = 0.1f;
		swarm.enemyIndex = swarm.enemyQueue.Count;
		Do("wait 2");
		Assert.True(swarm.wave >= 20);
		Assert.Equal(0.1, swarm.spawnSpeed, 4);
		NoErrors();
	}

	[Fact]
	public void MissionManager_ScoresItsTypeAndKillsAndHoldFailsOutsideTheZone() {
		Do("MainMenu.Sandbox");
		GameObject me = Me();
		MissionManager mm = me.GetComponent<MissionManager>();
		GameObject zone = mm.target;
		// A hunt counts each kill, its target's twice; the goal ends it.
		mm.objectiveType = "Kill";
		mm.scoreNeeded = 3;
		mm.Objective("Kill", me);
		mm.Objective("Survival", me);
		Assert.Equal(1, mm.score);
		mm.Objective("Kill", zone);
		Assert.Equal(3, mm.score);
		Assert.Equal("None", mm.objectiveType);
		mm.Objective("Kill", me);
		Assert.Equal(3, mm.score);
		// Another mission counts its own type and its target's kill only.
		mm.objectiveType = "Survival";
		mm.score = 0;
		mm.scoreNeeded = 10;
		mm.Objective("Kill", me);
		mm.Objective("Kill", zone);
		mm.Objective("Survival", me);
		Assert.Equal(2, mm.score);

		// Hold scores each second inside the zone, with spawns, and fails once outside it.
		mm.objectiveType = "Hold";
		mm.score = 0;
		FlyTo(zone.transform, 10);
		mm.StartObjective(zone.GetComponent<Mission>().possibleSpawns);
		Do("wait 2.05");
		Assert.Equal(2, mm.score);
		Assert.NotEmpty(Tagged("Enemy"));
		FlyTo(zone.transform, 4, 0, new Vector3(6, 0, 0));
		Assert.Equal("None", mm.objectiveType);
		int score = mm.score;
		Do("wait 2");
		Assert.Equal(score, mm.score);
		NoErrors();
	}
}
