/*
 * Plays a full match of each game mode as host, then waits for the return to the main menu. Host
 * starts the game with a name, a number and menu commands that shape the rules, often cutting the
 * score to win to a single goal so the match ends quickly. Hunt and the steering helpers fly and
 * fire the local drone at targets while the game runs. Each test checks the mode's scoring, win
 * text and scene change, and the last tests cover the in-game menu and a sandbox mission.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ModeJobs : GameTest {
	// Chases a target with the trigger held until it dies or the time is up.
	static void Hunt(GameObject target, float seconds) {
		Do("fire on");
		// Each pass counts 0.1 s, so seconds bounds the number of passes, and aiming again on each
		// pass follows a target that moves.
		for (float t = 0; t < seconds && target.GetComponent<Health>().health > 0; t += 0.1f) {
			Do(Aim(target.transform.position));
			Steer(target.transform.position);
		}
		Do("fire off");
	}

	[Fact]
	public void G9_EliminationKillScoresAndWinsThenTheMenuOpens() {
		// Elimination's default of 10 less 9 makes one kill the win, against one bot.
		Host("Ace", 1, "MainMenu.ChangeScoreToWin -9", "set MainMenu.numOfBots # of Bots : 1", "GameManager.StartGame");
		GameManager gm = Find<GameManager>();
		Hunt(Bots()[0], 10);
		// A kill is worth 100 points, while the score text shows kills.
		Assert.Equal(100, gm.points);
		Assert.Equal("Kills : 1", gm.scoreText.text);
		// The win shows within a second; the game scene is still up at 5.5 s and gone by 7 s.
		Do("wait 1");
		Assert.True(gm.winnerText.activeSelf && gm.playerWins.enabled);
		Assert.StartsWith("Ace", gm.playerWins.text);
		Do("wait 4.5");
		Assert.Equal(1, SceneManager.ActiveScene);
		Do("wait 1.5");
		Assert.Equal(0, SceneManager.ActiveScene);
		NoErrors();
	}

	[Fact]
	public void G10_KingOfTheHillScoresTheLonePlayerOnTheShownHillWhichMoves() {
		// Teams off leaves a lone player, and 60 less three steps of 10 sets 30 points to win.
		Host("Ace", 2, "MainMenu.UseTeams", "MainMenu.ChangeScoreToWin -3", "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame");
		GameManager gm = Find<GameManager>();
		Transform first = ShownHill(gm);
		FlyTo(first, 25);
		int points = gm.points;
		// Points come one per second on the hill being shown, so arriving leaves 10 to 20 points
		// and two more seconds add 2.
		Assert.InRange(points, 10, 20);
		Do("wait 2");
		Assert.Equal(points + 2, gm.points);
		Assert.Equal("Points : " + gm.points + "\nKills : 0", gm.scoreText.text);
		// After four more seconds the hill has moved, and the old spot scores nothing for two
		// seconds.
		Do("wait 4");
		Transform second = ShownHill(gm);
		Assert.NotSame(first, second);
		points = gm.points;
		Do("wait 2");
		Assert.Equal(points, gm.points);
		// 250 steering passes bound the climb to 30 points.
		for (int i = 0; i < 250 && !gm.winnerText.activeSelf; i++)
			Steer(second.position);
		Assert.Equal(30, gm.points);
		Assert.StartsWith("Ace", gm.playerWins.text);
		Do("wait 7");
		Assert.Equal(0, SceneManager.ActiveScene);
		NoErrors();
	}

	[Fact]
	public void G11_CaptureTheFlagCarriedToTheCapturePointScoresAndWins() {
		// Teams off keeps the flag Neutral, and 3 less 2 makes one capture the win.
		Host("Ace", 3, "MainMenu.UseTeams", "MainMenu.ChangeScoreToWin -2", "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame");
		GameManager gm = Find<GameManager>();
		Flag flag = Find<Flag>();
		Assert.Equal("Neutral", flag.flagColor);
		FlyTo(flag.transform, 12);
		Assert.True(flag.display.enabled);
		Do("Flag.PickupFlag");
		Assert.Same(Me().transform, flag.transform.parent);
		// The capture point is the map child tagged CapturePoint whose name matches the flag
		// colour.
		Transform point = gm.activeMap.transform.Cast<Transform>().Single(t => t.tag == "CapturePoint" && t.name == "Neutral");
		FlyTo(point, 14);
		Assert.Equal("Captures : 1\nKills : 0", gm.scoreText.text);
		// Unity's overloaded null check is true once the captured flag has been destroyed.
		Assert.True(flag == null);
		Assert.StartsWith("Ace", gm.playerWins.text);
		Do("wait 6");
		Assert.Equal(0, SceneManager.ActiveScene);
		NoErrors();
	}

	[Fact]
	public void G12_DodgeballLastTeamWithDronesWins() {
		// Joining Blue puts the lone bot on Red.
		Host("Ace", 4, "set MainMenu.numOfBots # of Bots : 1", "GameManager.JoinTeam Blue", "GameManager.StartGame");
		GameManager gm = Find<GameManager>();
		Assert.Equal("Arena", gm.activeMap.name);
		Assert.True(gm.dodgeBallWall.activeSelf);
		Assert.Equal("DodgeFist", Me().GetComponent<Combat>().gunType);
		// Two Cham objects must exist, and the first one's z is recorded because the kill must
		// move it.
		Cham[] chams = Engine.Objects.Select(g => g.GetComponent<Cham>()).Where(c => c != null).ToArray();
		Assert.Equal(2, chams.Length);
		float z = chams[0].transform.position.z;
		GameObject bot = Bots()[0];
		Assert.Equal("Red", bot.GetComponent<Health>().teamColor);
		Hunt(bot, 10);
		Assert.NotEqual(z, chams[0].transform.position.z);
		// With Red out of drones, Blue wins within two seconds.
		Do("wait 2");
		Assert.True(gm.blueWins.enabled);
		Assert.Equal("Blue team wins!", gm.blueWins.text);
		Do("wait 6");
		Assert.Equal(0, SceneManager.ActiveScene);
		NoErrors();
	}

	[Fact]
	public void G13_InfectedMakesOneZombieAndTheSurvivorsWinAtTheScore() {
		// 120 less three steps of 30 sets 30 to win.
		Host("Ace", 5, "MainMenu.ChangeScoreToWin -3", "set MainMenu.numOfBots # of Bots : 1", "GameManager.StartGame");
		GameManager gm = Find<GameManager>();
		// Exactly one drone turns Blue as the zombie, green and with unlimited lives. It may be
		// the host (Combat) or the bot (Turret), so the gun is read from whichever component is
		// present.
		GameObject zombie = Tagged("Player").Single(p => p.GetComponent<Health>().teamColor == "Blue");
		Assert.Equal("Colors/Green", zombie.transform.Find("Core").GetComponent<MeshRenderer>().material.name);
		Assert.Equal(-1, zombie.GetComponent<Health>().lives);
		Assert.Equal("Spear Gun", zombie.GetComponent<Combat>() != null ? zombie.GetComponent<Combat>().gunType : zombie.GetComponent<Turret>().gunName);
		// The survivors' count grows about one per second: it is 10 to 29 after ten seconds and 30
		// or more, a win, after thirty.
		Do("wait 10");
		Assert.InRange(gm.red, 10, 29);
		Assert.False(gm.redWins.enabled);
		Do("wait 20");
		Assert.True(gm.red >= 30);
		Assert.True(gm.redWins.enabled);
		Assert.Equal("Survivors win", gm.redWins.text);
		Do("wait 6");
		Assert.Equal(0, SceneManager.ActiveScene);
		NoErrors();
	}

	[Fact]
	public void G14_SwarmWavesGrowUntilAllAreDownAndAWingmanCanBeHired() {
		// The eight-second wait lets the first wave spawn.
		Host("Ace", 0, "GameManager.StartGame", "wait 8");
		GameManager gm = Find<GameManager>();
		Swarm swarm = Find<Swarm>();
		Assert.Equal("Wave : 1", gm.teamScoreText.text);
		// Each wave queues two more drones than its number, so wave 1 has 3, all chasing the host.
		Assert.Equal(3, swarm.enemyQueue.Count);
		Assert.All(Tagged("Enemy"), e => Assert.Same(Me(), e.GetComponent<AIMovement>().target));
		// Into the swarm until no drone is left.
		for (int i = 0; i < 1200 && !gm.blueWins.enabled; i++) {
			GameObject me = Me();
			GameObject near = me == null ? null : Tagged("Enemy").OrderBy(e => Vector3.Distance(e.transform.position, me.transform.position)).FirstOrDefault();
			// While the host drone is down there is nothing to steer, so time just passes.
			if (near == null)
				Do("wait 0.1");
			else
				Steer(near.transform.position);
		}
		// The queue still matches the wave that ended the game, and the text counts only the waves
		// finished before it.
		Assert.Equal(2 + swarm.wave, swarm.enemyQueue.Count);
		Assert.Equal("Survived " + (swarm.wave - 1) + " Waves!", gm.blueWins.text);
		Do("wait 6.5");
		Assert.Equal(0, SceneManager.ActiveScene);
		NoErrors();

		// A new session claims Chef for 300 lenses; hiring a wingman costs 10, leaving 290, and
		// hides the hire button.
		Session.Start();
		Do("MainMenu.ShowCodeInput true", "set MainMenu.specialCode Chef", "MainMenu.EnteredCode");
		Host("Ace", 0, "GameManager.StartGame", "GameManager.HireWingman", "set GameManager.wingmanName Buddy");
		gm = Find<GameManager>();
		Assert.Equal("290", gm.lensText.text);
		Assert.Equal(290, PlayerPrefs.GetInt("Lenses"));
		Assert.False(gm.hire.activeSelf);
		// The only bot is the wingman, which follows the host on Blue under the name typed in.
		AIPlayer wingman = Bots().Single().GetComponent<AIPlayer>();
		Assert.Same(Me(), wingman.wingMan);
		Assert.Equal("Wingman", wingman.primaryStrategy);
		Assert.Equal("Buddy", wingman.nameTag.text);
		Assert.Equal("Blue", wingman.health.teamColor);
		NoErrors();
	}

	[Fact]
	public void G15_DroneBallPushedIntoTheNetScoresAndWins() {
		// 3 less 2 makes one goal the win, and with no bots Blue plays alone.
		Host("Ace", 6, "MainMenu.ChangeScoreToWin -2", "set MainMenu.numOfBots # of Bots : 0", "GameManager.JoinTeam Blue", "GameManager.StartGame");
		GameManager gm = Find<GameManager>();
		GameObject ball = gm.droneBall;
		Assert.True(ball.activeInHierarchy);
		// Through the ball towards the Blue net, firing at it.
		Do("aim 16 0", "fire on");
		// Steering just past the ball's side, while aiming at 16 0 and firing, pushes it along
		// until Blue scores or 200 passes run out.
		for (int i = 0; i < 200 && gm.blue == 0; i++)
			Steer(ball.transform.position + new Vector3(0.5f, 0, 0));
		Do("fire off");
		Assert.Equal(1, gm.blue);
		Assert.Equal("Scores : 1", gm.scoreText.text);
		Assert.Same(Me(), ball.GetComponent<DroneBall>().lastHitter);
		// After a goal the ball returns to the centre and the scorer to a spot near its spawn.
		Assert.Equal(new Vector3(0, 0.15f, 0), ball.transform.position);
		Assert.True(Vector3.Distance(Me().transform.position, gm.blueSpawn.transform.position) < 1.5f);
		Do("wait 0.5");
		Assert.True(gm.blueWins.enabled);
		Do("wait 6");
		Assert.Equal(0, SceneManager.ActiveScene);
		NoErrors();
	}

	[Fact]
	public void G16_InGameMenuSettingsReplayAndQuit() {
		// One kill wins and there are no bots, so only FakeWin ends this match.
		Host("Ace", 1, "MainMenu.ChangeScoreToWin -9", "set MainMenu.numOfBots # of Bots : 0", "GameManager.StartGame", "GameManager.ToggleMenu", "GameManager.ToggleSettings");
		GameManager gm = Find<GameManager>();
		Assert.True(gm.menu.activeSelf && gm.settings.activeSelf);
		// The volumes are saved as soon as they are set, and the effects value applies to the host
		// drone's audio sources; menu and quit each open a confirm panel instead of acting.
		Do("set GameManager.effectsVolSlider 0.2", "set GameManager.musicVolSlider 0.3", "GameManager.ReturnToMenu", "GameManager.QuitGame");
		Assert.Equal(0.2f, PlayerPrefs.GetFloat("EffectsVol"));
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("MusicVol"));
		Assert.All(Me().GetComponents<AudioSource>(), a => Assert.Equal(0.2f, a.volume));
		Assert.True(gm.menuConfirm.activeSelf && gm.quitConfirm.activeSelf);
		// Closing the menu and calling FakeWin show the host as winner, along with the replay
		// button.
		Do("GameManager.ToggleMenu", "GameManager.FakeWin", "wait 1");
		Assert.False(gm.menu.activeSelf);
		Assert.StartsWith("Ace", gm.playerWins.text);
		Assert.True(gm.replayButton.activeSelf);

		// Replay reloads the game scene with no winner, the map's music at the saved 0.3 and the
		// start button ready.
		Do("GameManager.Replay", "wait 0.5");
		gm = Find<GameManager>();
		Assert.Equal(1, SceneManager.ActiveScene);
		Assert.False(gm.winnerText.activeSelf);
		Assert.Equal(0.3f, gm.activeMap.GetComponent<AudioSource>().volume);
		Assert.True(gm.startGame.enabled);
		// The confirmed return waits before leaving: the game is still up at 0.5 s and the menu is
		// back by 1.5 s.
		Do("GameManager.ReturnToMenu", "GameManager.ConfirmedToMenu", "wait 0.5");
		Assert.Equal(1, SceneManager.ActiveScene);
		Do("wait 1");
		Assert.Equal(0, SceneManager.ActiveScene);

		// Only the confirmed quit asks the engine to quit.
		Host(0, "GameManager.ToggleMenu", "GameManager.QuitGame", "GameManager.ConfirmedQuit");
		Assert.True(Engine.QuitRequested);
		NoErrors();
	}

	[Fact]
	public void G17_SandboxCaptureMissionStartsInItsZoneAndEndsOnDelivery() {
		// The mission is drawn at random: the first seed that draws the Capture zone.
		Do("MainMenu.Sandbox");
		// Seeds from 2 upward restart the session until the player's MissionManager draws Capture.
		for (int seed = 2; Me().GetComponent<MissionManager>().objectiveType != "Capture"; seed++) {
			Session.Start(seed);
			Do("MainMenu.Sandbox");
		}
		GameManager gm = Find<GameManager>();
		MissionManager mm = Me().GetComponent<MissionManager>();
		Assert.Equal("World", gm.activeMap.name);
		Assert.Equal("Garden", mm.target.transform.parent.name);
		Mission mission = mm.target.GetComponent<Mission>();
		Assert.Equal(mission.missionType, mm.objectiveType);
		Assert.Equal(mission.scoreNeeded, mm.scoreNeeded);
		// Reaching the zone starts the mission: its objective becomes the target's secondary goal,
		// and an item is handed to the player.
		FlyTo(mm.target.transform, 10);
		Assert.Equal(mission.secondaryObj, mm.objective);
		Assert.NotNull(mm.heldItem);
		Do("wait 2");
		// Enemies appear within two seconds of the start.
		Assert.NotEmpty(Tagged("Enemy"));
		// Delivering the item to the objective ends the mission: the item is gone, the score
		// reaches scoreNeeded and the type returns to None.
		FlyTo(mm.objective.transform, 20, 0.5f);
		Do("wait 1");
		Assert.True(mm.heldItem == null);
		Assert.Equal(mm.scoreNeeded, mm.score);
		Assert.Equal("None", mm.objectiveType);
		// Back in the zone, the ended mission starts nothing.
		int enemies = Tagged("Enemy").Length;
		// Moving back to the zone and waiting two seconds must spawn no enemy and give no item.
		Me().transform.position = mm.target.transform.position;
		Do("wait 2");
		Assert.True(mm.heldItem == null);
		Assert.Equal(enemies, Tagged("Enemy").Length);
		NoErrors();
	}
}
