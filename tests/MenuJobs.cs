/*
 * Drives the main menu through command strings passed to Do and checks the widgets on screen and
 * the PlayerPrefs keys the menu writes. Each test covers one job: drone colour and costume, match
 * setup, lens spending, codes, ads, the store, tutorial and credits paging, and joining as a
 * client. Some tests reload scene 0, or leave for the game scene and come back, to prove that a
 * choice survives on a new menu. Every test ends with NoErrors.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuJobs : GameTest {
	[Fact]
	public void M1_DroneLookCyclesUnlockedItemsAndIsKept() {
		// Two steps forward on colour land on Yellow and one step on costume lands on Battle
		// Armor, and both choices are already in PlayerPrefs when checked.
		Do("MainMenu.SelectColor 1", "MainMenu.SelectColor 1", "MainMenu.SelectCostume 1");
		MainMenu menu = Find<MainMenu>();
		Assert.Equal("Yellow", PlayerPrefs.GetString("Color"));
		Assert.Equal("Battle Armor", PlayerPrefs.GetString("Costume"));
		Assert.Equal("Colors/Yellow", menu.core.material.name);
		// Three steps back from Yellow end on Green, which is one step before the colour shown at
		// the start.
		Do("MainMenu.SelectColor -1", "MainMenu.SelectColor -1", "MainMenu.SelectColor -1");
		Assert.Equal("Green", PlayerPrefs.GetString("Color"));

		// Reloading scene 0 builds a new menu, so the checks below read the saved choice back
		// rather than the old object's state.
		SceneManager.LoadScene(0);
		Do("wait 0.1");
		menu = Find<MainMenu>();
		Assert.Equal("Colors/Green", menu.core.material.name);
		// Only the chosen costume child is active, so None is hidden.
		Assert.True(menu.costumes.Find("Battle Armor").gameObject.activeSelf);
		Assert.False(menu.costumes.Find("None").gameObject.activeSelf);
		NoErrors();
	}

	[Fact]
	public void M2_MatchSetupIsSavedAndRestored() {
		MainMenu menu = Find<MainMenu>();
		Do("set MainMenu.playerName Ace", "MainMenu.HostGame");
		Assert.True(menu.hostOptions.activeSelf);
		Assert.False(menu.mainButtons.activeSelf);
		Assert.Equal("Swarm", menu.gModeText.text);
		// Each entry is mode:score:lives after one more press; starting at Swarm, eight presses
		// pass all seven modes and wrap back to Elimination, with ∞ shown for unlimited lives.
		foreach (string mode in new[] { "Elimination:10:∞", "King Of The Hill:60:∞", "Capture The Flag:3:∞", "Dodgeball:1:1", "Infected:120:1", "Drone Ball:3:∞", "Swarm:1:1", "Elimination:10:∞" }) {
			Do("MainMenu.ChangeGamemode");
			string[] d = mode.Split(':');
			Assert.Equal(d[0], menu.gModeText.text);
			Assert.Equal("Score To Win : " + d[1], menu.scoreText.text);
			Assert.Equal("Lives : " + d[2], menu.livesText.text);
		}
		// From Elimination's defaults this sets score 11 and lives 2, because the first press
		// moves off ∞ straight to 1; it also turns teams on and infinite ammo on and picks the
		// Random gun system.
		Do("MainMenu.ChangeScoreToWin 1", "MainMenu.ChangeLives 1", "MainMenu.ChangeLives 1", "MainMenu.UseTeams", "MainMenu.UseAmmo", "MainMenu.ChangeGunSystem", "MainMenu.BackToMain");
		Assert.False(menu.hostOptions.activeSelf);
		Assert.True(menu.mainButtons.activeSelf);
		Host(0);
		Assert.Equal(1, SceneManager.ActiveScene);
		Assert.Equal(1, PlayerPrefs.GetInt("Host"));
		Assert.Equal("Elimination", PlayerPrefs.GetString("Gamemode"));
		// The values 11, 2, Random and True are the score, lives, gun system and teams set above.
		Assert.Equal("Garden,11,2,Random,True,Tripleshot,0,5,False,0,5,1", PlayerPrefs.GetString("Rules"));
		Assert.Equal("Ace", PlayerPrefs.GetString("Name"));

		// The return through the confirm step takes about a second, so the wait must end before
		// the new menu is looked up.
		Do("GameManager.ReturnToMenu", "GameManager.ConfirmedToMenu", "wait 1.2");
		menu = Find<MainMenu>();
		Assert.Equal("Elimination", menu.gModeText.text);
		Assert.Equal("Score To Win : 11", menu.scoreText.text);
		Assert.Equal("Lives : 2", menu.livesText.text);
		Assert.Equal("Spawn on Map Randomly", menu.gunText.text);
		Assert.Equal("Teams : On", menu.teamsText.text);
		Assert.Equal("Infinite Ammo : On", menu.ammoText.text);
		Assert.Equal("Ace", menu.playerName.text);
		// Sandbox loads the game scene directly, with its own mode and a Rules string that begins
		// with World.
		Do("MainMenu.Sandbox");
		Assert.Equal(1, SceneManager.ActiveScene);
		Assert.Equal("Sandbox", PlayerPrefs.GetString("Gamemode"));
		Assert.StartsWith("World,", PlayerPrefs.GetString("Rules"));
		NoErrors();
	}

	[Fact]
	public void M3_UnlocksSpendLensesAndStopWhenAllAreOwned() {
		MainMenu menu = Find<MainMenu>();
		// With no lenses the unlock is refused and the buy panel is offered instead.
		Do("MainMenu.UnlockColor");
		Assert.True(menu.notEnoughLenses.enabled);
		Assert.True(menu.buyMoreLenses.activeSelf);
		// Closing the store without a product and then claiming Chef gives 300 lenses, so the next
		// colour unlock leaves 290, which makes one colour cost 10.
		Do("MainMenu.BuyMoreLenses none", "MainMenu.ShowCodeInput true", "set MainMenu.specialCode Chef", "MainMenu.EnteredCode", "MainMenu.UnlockColor");
		Assert.Equal("290", menu.lensesText.text);
		string[] colors = PlayerPrefs.GetString("UnlockedColors").Split(',');
		Assert.Equal(5, colors.Length);
		Assert.True(menu.colorUnlocked.enabled);
		// The demo drone previews the newly unlocked colour, which is the fifth entry in the list.
		Assert.Equal("Colors/" + colors[4], menu.demoDrone.GetComponent<MeshRenderer>().material.name);

		// Of these 25 tries, 24 buy the remaining colours (29 in all) for 240 lenses, leaving 290
		// - 240 = 50; the last try finds nothing left, shows hasAllColors and spends nothing.
		Do(Enumerable.Repeat("MainMenu.UnlockColor", 25).ToArray());
		Assert.True(menu.hasAllColors.activeSelf);
		Assert.Equal("50", menu.lensesText.text);
		Assert.Equal(29, PlayerPrefs.GetString("UnlockedColors").Split(',').Distinct().Count());
		// A costume costs 50, which takes the balance to 0; the new costume is the third entry,
		// after None and Battle Armor.
		Do("MainMenu.UnlockCostume");
		Assert.Equal("0", menu.lensesText.text);
		Assert.True(menu.costumeUnlocked.enabled);
		string costume = PlayerPrefs.GetString("UnlockedCostumes").Split(',')[2];
		Assert.True(menu.demoDrone.transform.Find("Costumes").Find(costume).gameObject.activeSelf);
		NoErrors();
	}

	[Fact]
	public void M4_CodesGiveTheirRewardOnce() {
		MainMenu menu = Find<MainMenu>();
		Do("MainMenu.ShowCodeInput true");
		Assert.True(menu.specialCode.gameObject.activeSelf);
		Assert.False(menu.mainButtons.activeSelf);
		// A valid code hides the input and adds its lenses to the count shown.
		Do("set MainMenu.specialCode Chef", "MainMenu.EnteredCode");
		Assert.False(menu.specialCode.gameObject.activeSelf);
		Assert.Equal("300", menu.lensesText.text);
		// Chef again and Pizza add nothing, so the balance stays at 300; FoxCastz grants the Fox
		// Ears costume instead of lenses.
		foreach (string code in new[] { "Chef", "Pizza", "FoxCastz" })
			Do("MainMenu.ShowCodeInput true", "set MainMenu.specialCode " + code, "MainMenu.EnteredCode");
		Assert.Equal(300, PlayerPrefs.GetInt("Lenses"));
		Assert.Equal("None,Battle Armor,Fox Ears", PlayerPrefs.GetString("UnlockedCostumes"));
		Assert.True(menu.costumeUnlocked.enabled);
		Assert.True(menu.demoDrone.transform.Find("Costumes").Find("Fox Ears").gameObject.activeSelf);
		NoErrors();
	}

	[Fact]
	public void M5_NoAdMeansNoWatchAdButtonAndNoLenses() {
		// With no ad ready, the button stays hidden and a click earns no lenses.
		Do("MainMenu.ClickedWatchAd");
		MainMenu menu = Find<MainMenu>();
		Assert.False(menu.watchAdButton.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("Lenses"));
		Assert.Equal("0", menu.lensesText.text);
		NoErrors();
	}

	[Fact]
	public void M6_StoreDeclinesAndAnyProductClosesTheBuyMenu() {
		MainMenu menu = Find<MainMenu>();
		// Without purchase approval, no pack and no "later" adds lenses, yet each choice closes
		// the panel and brings back the main buttons.
		foreach (string product in new[] { "100", "550", "2250", "later" }) {
			Do("MainMenu.ShowBuyMenu");
			Assert.True(menu.buyMoreLenses.activeSelf);
			Assert.False(menu.mainButtons.activeSelf);
			Do("MainMenu.BuyMoreLenses " + product);
			Assert.False(menu.buyMoreLenses.activeSelf);
			Assert.True(menu.mainButtons.activeSelf);
		}
		Assert.Equal(0, PlayerPrefs.GetInt("Lenses"));
		Assert.Equal("0", menu.lensesText.text);
		NoErrors();
	}

	[Fact]
	public void M7_TutorialAndCreditsShowOnePageAtATime() {
		MainMenu menu = Find<MainMenu>();
		Do("MainMenu.ShowTutorial true");
		Assert.True(menu.tutorial.activeSelf);
		Assert.False(menu.mainButtons.activeSelf || menu.droneCust.activeSelf || menu.menuDrone.activeSelf);
		// Unlike the tutorial, credits leave the main buttons and drone visible; paging back from
		// the first page stays on page 1.
		Do("MainMenu.ShowTutorial false", "MainMenu.ShowCredits true", "MainMenu.ChangeCreditsPage -1");
		Assert.False(menu.tutorial.activeSelf);
		Assert.True(menu.mainButtons.activeSelf && menu.menuDrone.activeSelf);
		Assert.True(menu.credits.gameObject.activeSelf);
		// Children 1 to 7 are the pages and exactly one is enabled at a time; the repeated 7 shows
		// that paging past the last page stays there.
		foreach (int page in new[] { 1, 2, 3, 4, 5, 6, 7, 7 }) {
			Assert.Equal(new[] { page }, Enumerable.Range(1, 7).Where(i => menu.credits.GetChild(i).GetComponent<Text>().enabled));
			Do("MainMenu.ChangeCreditsPage 1");
		}
		Do("MainMenu.ShowCredits false");
		Assert.False(menu.credits.gameObject.activeSelf);
		NoErrors();
	}

	[Fact]
	public void M8_JoinGameOpensTheGameSceneAsAClient() {
		// Joining writes Host as 0 and saves the name, then loads the game scene without starting
		// a server or a local drone.
		Do("set MainMenu.playerName Bo", "MainMenu.JoinGame");
		Assert.Equal(1, SceneManager.ActiveScene);
		Assert.Equal(0, PlayerPrefs.GetInt("Host"));
		Assert.Equal("Bo", PlayerPrefs.GetString("Name"));
		Assert.True(Find<CustomNetworkHUD>().returnToMenu.activeSelf);
		Assert.False(NetworkServer.active);
		Assert.Null(Session.LocalDrone());
		NoErrors();
	}
}
