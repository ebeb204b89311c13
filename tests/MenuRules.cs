/*
 * Checks the rule behind each menu control by calling MainMenu methods directly and stepping
 * through the game modes. Two helpers set the stage. Mode presses ChangeGamemode on the current
 * menu until the named mode shows, and Reopen reloads scene 0 so a new menu reads back what
 * HostStart saved. Tables of tuples hold each mode's expected defaults and limits, so one loop
 * covers all modes. Later tests check lens spending, code claims, store packs and ad rewards
 * through PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuRules : GameTest {
	// Steps the menu forward through its cycle to that mode.
	static MainMenu Mode(string mode) {
		MainMenu m = Find<MainMenu>();
		// The search starts from the mode the menu is already on, so each call in a table walks
		// forward around the cycle; a name that no mode uses would never end the loop.
		while (m.gamemode != mode)
			m.ChangeGamemode();
		return m;
	}

	static MainMenu Reopen() {
		// The wait lets the new scene's menu start before it is looked up.
		SceneManager.LoadScene(0);
		Do("wait 0.1");
		return Find<MainMenu>();
	}

	[Fact]
	public void ScoreToWinStepsAndClampsPerMode() {
		// mode, one step up from its default, lowest, highest
		foreach (var (mode, up, low, high) in new[] { ("Swarm", 1, 1, 1), ("Elimination", 11, 1, 50), ("King Of The Hill", 70, 10, 300),
				("Capture The Flag", 4, 1, 15), ("Dodgeball", 1, 1, 1), ("Infected", 150, 30, 300), ("Drone Ball", 4, 1, 10) }) {
			// One press shows each mode's step size: King Of The Hill goes from 60 to 70, so it
			// steps by 10, and Infected goes from 120 to 150, so it steps by 30.
			MainMenu m = Mode(mode);
			m.ChangeScoreToWin(1);
			Assert.Equal(up, m.ScoreToWin);
			// Fifty presses each way cover every range, the longest being Elimination's 49 steps
			// from 1 to 50.
			for (int i = 0; i < 50; i++)
				m.ChangeScoreToWin(-1);
			Assert.Equal(low, m.ScoreToWin);
			for (int i = 0; i < 50; i++)
				m.ChangeScoreToWin(1);
			Assert.Equal(high, m.ScoreToWin);
			Assert.Equal("Score To Win : " + high, m.scoreText.text);
		}
		NoErrors();
	}

	[Fact]
	public void LivesSkipZeroAndStayFixedWhereTheModeSetsThem() {
		// In these modes lives move freely: -1 stands for ∞, one press up goes to 1, one press
		// down from 1 skips 0 and returns to -1, and going below -1 changes nothing.
		foreach (string mode in new[] { "Elimination", "King Of The Hill", "Capture The Flag" }) {
			MainMenu m = Mode(mode);
			m.ChangeLives(1);
			Assert.Equal(1, m.lives);
			m.ChangeLives(-1);
			Assert.Equal(-1, m.lives);
			m.ChangeLives(-1);
			Assert.Equal(-1, m.lives);
			Assert.Equal("Lives : ∞", m.livesText.text);
			// 110 presses up from -1 would pass 100, so the text proves the cap at 100.
			for (int i = 0; i < 110; i++)
				m.ChangeLives(1);
			Assert.Equal("Lives : 100", m.livesText.text);
		}
		// These modes fix their lives, so +1 followed by -3 leaves the listed value.
		foreach (var (mode, lives) in new[] { ("Dodgeball", 1), ("Infected", 1), ("Drone Ball", -1), ("Swarm", 1) }) {
			MainMenu m = Mode(mode);
			m.ChangeLives(1);
			m.ChangeLives(-3);
			Assert.Equal(lives, m.lives);
		}
		NoErrors();
	}

	[Fact]
	public void GunSystemCyclesOnlyWhereTheModeAllowsIt() {
		MainMenu m = Mode("Elimination");
		Assert.Equal("Spawn", m.gunmode);
		// Setting a speed first makes the reset visible, because passing through Stats writes 0 to
		// speed and acceleration.
		m.topSp.text = "Top Speed : 4";
		// From Spawn, the presses go Random, Start, Stats and back to Spawn, and the modifiers
		// panel hides only on Stats.
		foreach (var (gun, text) in new[] { ("Random", "Spawn on Map Randomly"), ("Start", "Start Gun Only"), ("Stats", "Enemies drop guns and upgrades"), ("Spawn", "Spawn on Map Normally") }) {
			m.ChangeGunSystem();
			Assert.Equal(gun, m.gunmode);
			Assert.Equal(text, m.gunText.text);
			Assert.Equal(gun != "Stats", m.modifiers.activeSelf);
		}
		Assert.Equal("Top Speed : 0", m.topSp.text);
		Assert.Equal("Acceleration : 0", m.accel.text);
		// Fixed modes keep their own gun system whatever the mode before them had.
		foreach (var (mode, own) in new[] { ("King Of The Hill", null), ("Capture The Flag", null), ("Dodgeball", "Start"), ("Infected", null), ("Drone Ball", "Start"), ("Swarm", "Stats") }) {
			m = Mode(mode);
			string before = m.gunmode;
			m.ChangeGunSystem();
			// A null means the mode lets the gun system change, so one press must move it.
			if (own == null)
				Assert.NotEqual(before, m.gunmode);
			else
				Assert.Equal((own, own), (before, m.gunmode));
		}
		NoErrors();
	}

	[Fact]
	public void TeamsAndAmmoToggleOnlyWhereTheModeAllowsIt() {
		// mode, free to toggle, its default teams and ammo
		foreach (var (mode, free, teams, ammo) in new[] { ("Swarm", false, true, true), ("Elimination", true, false, true), ("King Of The Hill", true, true, true),
				("Capture The Flag", true, true, true), ("Dodgeball", false, true, true), ("Infected", false, true, false), ("Drone Ball", false, true, false) }) {
			// Each mode must open with its default teams and ammo values, whatever the mode before
			// it had.
			MainMenu m = Mode(mode);
			Assert.Equal((teams, ammo), (m.teams, m.usingAmmo));
			m.UseTeams();
			m.UseAmmo();
			// A free mode flips both flags, one press each, and the other modes keep their
			// defaults; the ammo text reads the reverse of usingAmmo, so Off means ammo is
			// counted.
			Assert.Equal((free ? !teams : teams, free ? !ammo : ammo), (m.teams, m.usingAmmo));
			Assert.Equal(m.teams ? "Teams : ON" : "Teams : OFF", m.teamsText.text);
			Assert.Equal(m.usingAmmo ? "Infinite Ammo : Off" : "Infinite Ammo : On", m.ammoText.text);
		}
		NoErrors();
	}

	[Fact]
	public void RulesStringIsReadBackWhenTheMenuReopens() {
		MainMenu m = Mode("King Of The Hill");
		// One call of 24 steps of 10, starting from 60, reaches 300, the mode's upper limit.
		m.ChangeScoreToWin(24);
		// Three presses land on Stats, and UseTeams turns King Of The Hill's teams off.
		for (int i = 0; i < 3; i++)
			m.ChangeGunSystem();
		m.UseTeams();
		m.mapText.text = "Castle";
		m.startGun.text = "Sniper";
		m.topSp.text = "Top Speed : 4";
		m.accel.text = "Acceleration : 7";
		m.maxHp.text = "Max Health : 150";
		m.numOfBots.text = "# of Bots : 3";
		m.botDifficulty.value = 0.5f;
		// HostStart saves the setup, and the new menu from Reopen must restore every field,
		// including the texts set by hand.
		m.HostStart();
		m = Reopen();
		Assert.Equal("King Of The Hill", m.gamemode);
		Assert.Equal("Score To Win : 300", m.scoreText.text);
		Assert.Equal(-1, m.lives);
		Assert.Equal("Lives : ∞", m.livesText.text);
		Assert.Equal("Stats", m.gunmode);
		Assert.Equal("Enemies drop guns and upgrades", m.gunText.text);
		Assert.False(m.teams);
		Assert.Equal("Infinite Ammo : Off", m.ammoText.text);
		Assert.Equal(new[] { "Castle", "Sniper", "Top Speed : 4", "Acceleration : 7", "Max Health : 150", "# of Bots : 3" },
			new[] { m.mapText.text, m.startGun.text, m.topSp.text, m.accel.text, m.maxHp.text, m.numOfBots.text });
		Assert.Equal(0.5f, m.botDifficulty.value);

		m = Mode("Elimination");
		// 101 steps from -1 would pass 100, so the value saved and read back is the capped 100.
		m.ChangeLives(101);
		m.HostStart();
		Assert.Equal(100, Reopen().lives);
		NoErrors();
	}

	[Fact]
	public void UnlocksSpendOnlyOnANewItemAndNeverWhenAllAreOwned() {
		MainMenu m = Find<MainMenu>();
		// With 60 lenses, the costume takes 50 and the first colour takes 10, so the second colour
		// is refused at 0.
		PlayerPrefs.SetInt("Lenses", 60);
		m.UnlockCostume();
		m.UnlockColor();
		m.UnlockColor();
		Assert.True(m.notEnoughLenses.enabled);
		Assert.Equal("0", m.lensesText.text);
		string[] colors = PlayerPrefs.GetString("UnlockedColors").Split(',');
		Assert.Equal(5, colors.Distinct().Count());
		Assert.Equal(3, PlayerPrefs.GetString("UnlockedCostumes").Split(',').Distinct().Count());
		Assert.Empty(m.lockedColors);
		// The new colour joins the choice once its preview ends.
		Do("wait 3.1");
		// One step back lands on the newest colour, the fifth in the list.
		m.SelectColor(-1);
		Assert.Equal(colors[4], PlayerPrefs.GetString("Color"));

		List<string> all = new List<string>();
		foreach (Transform c in m.costumes)
			all.Add(c.name);
		// Marking every costume child as owned leaves nothing new to unlock, so the 50 lenses
		// stay.
		PlayerPrefs.SetString("UnlockedCostumes", string.Join(",", all));
		PlayerPrefs.SetInt("Lenses", 50);
		m.UnlockCostume();
		Assert.True(m.hasAllCostumes.activeSelf);
		Assert.Equal(50, PlayerPrefs.GetInt("Lenses"));
		NoErrors();
	}

	[Fact]
	public void EachCodeIsClaimedOnceExactlyAsTyped() {
		MainMenu m = Find<MainMenu>();
		// Codes match case-sensitively, so "chef" is ignored. Repeats add nothing, and neither
		// does None, which the stored list already starts with. Pizza is not recorded.
		foreach (string code in new[] { "chef", "Chef", "Chef", "FoxCastz", "FoxCastz", "None", "Pizza" }) {
			m.specialCode.text = code;
			m.EnteredCode();
		}
		// After reopening, Chef still counts as claimed, so the balance stays at 300 and Fox Ears
		// is listed only once.
		m = Reopen();
		m.specialCode.text = "Chef";
		m.EnteredCode();
		Assert.Equal(300, PlayerPrefs.GetInt("Lenses"));
		Assert.Equal("None,Chef,FoxCastz", PlayerPrefs.GetString("ClaimedCodes"));
		Assert.Single(PlayerPrefs.GetString("UnlockedCostumes").Split(',').Where(c => c == "Fox Ears"));
		NoErrors();
	}

	[Fact]
	public void StoreAddsOnlyApprovedPacksAndShowsThem() {
		MainMenu m = Find<MainMenu>();
		IAPManager store = Find<IAPManager>();
		// Before purchases are approved, a buy changes nothing.
		store.Buy2250Lenses();
		Assert.Equal(0, PlayerPrefs.GetInt("Lenses"));
		UnityPurchasing.ApprovePurchasesForTest(true);
		// Approved packs add their full size, giving running totals of 100, then 650, then 2900.
		store.Buy100Lenses();
		Assert.Equal("100", m.lensesText.text);
		store.Buy550Lenses();
		Assert.Equal("650", m.lensesText.text);
		store.Buy2250Lenses();
		Assert.Equal("2900", m.lensesText.text);
		Assert.Equal(2900, PlayerPrefs.GetInt("Lenses"));
		NoErrors();
	}

	[Fact]
	public void FinishedAdGivesOneToFiveLensesAndOthersNothing() {
		MainMenu m = Find<MainMenu>();
		Advertisement.SetTestAd(true, ShowResult.Finished);
		// The short wait lets the menu notice the ad and show its button.
		Do("wait 0.1");
		Assert.True(m.watchAdButton.activeSelf);
		HashSet<int> gains = new HashSet<int>();
		// Each finished ad adds between 1 and 5 lenses, and 50 clicks are expected to hit all five
		// values.
		for (int i = 0; i < 50; i++) {
			int before = PlayerPrefs.GetInt("Lenses");
			m.ClickedWatchAd();
			gains.Add(PlayerPrefs.GetInt("Lenses") - before);
		}
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, gains.OrderBy(g => g));
		Assert.Equal("" + PlayerPrefs.GetInt("Lenses"), m.lensesText.text);
		int lenses = PlayerPrefs.GetInt("Lenses");
		// Skipped and failed ads leave the balance unchanged.
		foreach (ShowResult result in new[] { ShowResult.Skipped, ShowResult.Failed }) {
			Advertisement.SetTestAd(true, result);
			m.ClickedWatchAd();
		}
		Assert.Equal(lenses, PlayerPrefs.GetInt("Lenses"));
		NoErrors();
	}
}
