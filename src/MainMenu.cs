/*
 * Drives the main menu: it loads the saved drone color and costume, shows the host-game rules
 * editor, and unlocks cosmetics with a lens currency that PlayerPrefs holds. Start reads back the
 * last saved "Gamemode" and "Rules" keys by cycling the same mode and gun-system steppers the
 * buttons use until the saved values come up, then rebuilds the labels. HostStart writes those
 * keys back in the same comma-separated field order and loads scene 1. Rule values live partly in
 * fields and partly only in label text, so the steppers, Start and HostStart must agree on each
 * label's format. Most handlers also load and play a short sound clip.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.Advertisements;

/// <summary>
/// Menu controller whose public methods are wired to UI buttons. It keeps the unlock lists,
/// selection indexes and current host rules in fields and mirrors them in PlayerPrefs.
/// </summary>
public class MainMenu : MonoBehaviour {
	public GameObject companyLogo;
	public Transform costumes;
	public MeshRenderer core, quad;
	/// <summary>
	/// Unlocked color and costume names, split from the comma-separated PlayerPrefs strings. They
	/// are reloaded after each unlock.
	/// </summary>
	string[] allColor, allCostumes;
	/// <summary>
	/// Indexes into allColor and allCostumes. SelectColor and SelectCostume wrap them at both ends.
	/// </summary>
	int colorPage, costumePage;
	public GameObject DCALabel;
	public GameObject menuDrone;
	public GameObject droneCust, mainButtons, hostOptions;
	public GameObject gunDropdown, maxHpDropdown, speedDropdown, accelerDropDown, mapDropdown, numOfBotsDropDown, modifiers;
	public Text gModeText, mapText, scoreText, livesText, teamsText, ammoText;
	public Text gunText, startGun, maxHp, topSp, accel, numOfBots;
	public Slider botDifficulty;
	string col = "Red", cos = "None";
	[HideInInspector]
	public string gamemode = "Elimination";
	[HideInInspector]
	public string gunmode = "Spawn on Map Normally";
	[HideInInspector]
	public int ScoreToWin = 1;
	[HideInInspector]
	public int lives = -1;
	[HideInInspector]
	public bool teamsAllowed = true;
	[HideInInspector]
	public string playerSpawnGun = "Pistol";
	[HideInInspector]
	public bool canToggleInfiniteAmmo = true;
	[HideInInspector]
	public bool usingAmmo = true;
	/// <summary>
	/// Index of the current mode in ChangeGamemode's switch, from 0 to 6.
	/// </summary>
	int gamePage = 0;
	int gunSystem = 0;
	[HideInInspector]
	public bool teams;
	public Text playerName;
	/// <summary>
	/// The last rules string written by HostStart, split into its fields.
	/// </summary>
	public string[] results;
	/// <summary>
	/// Master list of every costume. Unlocks draw from the entries missing from the
	/// "UnlockedCostumes" pref, so each name must match a child object under a costumes transform.
	/// </summary>
	string costumeList = "None,Angel,Bat,Battle Armor,Bear Ears,Football,Beer Pong Table,Bindenhurg,Black Dragon,Blue Dragon,Blue Shell,Bones," +
						 "Bunny Ears,Burger,Cage,Chinook,Chug Hat,Officer,Bull,Crocodile,Cruiser,Spikey,Demon,DJ Monkey,Drone Dog,Outback,F22," +
						 "Fox Ears,Fro,Fu Man Shoo,Gecko,Giraffe,Gladiator,Green Dragon,Hazmat,23,Leprechaun,Murica',Panda,Parrot,Piggy,Racer," +
						 "Punk,Rasta,Raver,Red Dragon,Samurai,Scorpion,Scum Bag,Shades,Shark,Ship,Pirate,Skeeter,Sombrero,Space Monkey,Surfer,Swat,Taco,Sir,Turtle Shell,UFO,Uncle,Unicorn,V8,Viking,Wasp,Boaty McBoatface";
	/// <summary>
	/// Scratch list that UnlockCostume fills and then empties on each purchase.
	/// </summary>
	public List<string> lockedCostumes = new List<string>();

	/// <summary>
	/// Master list of every color. Each name is also loaded as a material from Resources/Colors.
	/// </summary>
	string colorList = "Red,Blue,Yellow,Green,Aqua,Blood,Brown,Forest,Grass,Gray,Orange,Purple,Snow,Wood,Camo,Snow Camo,Pink,White,Sorbet,Green Gradient,Red Gradient,Pink Gradient,Blue Gradient,Orange Gradient,Sky,Sun,Midnight,Lemon Lime,Murica";
	public List<string> lockedColors = new List<string>();
	public Text lensesText, notEnoughLenses, colorUnlocked, costumeUnlocked;
	public GameObject demoDrone, buyMoreLenses, watchAdButton, tutorial;
	public GameObject hasAllColors, hasAllCostumes, swarmDescription;
	public InputField specialCode;
	public Transform credits;
	[HideInInspector]
	public int creditsPage = 1;

	/// <summary>
	/// Removes any network manager object, then restores prefs and rules. The lookup by name runs
	/// after the lookup by tag, so the name match wins if both exist.
	/// </summary>
	void Start() {
		GameObject networkmanager = null;
		if (GameObject.FindGameObjectWithTag("NetworkManager") != null)
			networkmanager = GameObject.FindGameObjectWithTag("NetworkManager");
		if (GameObject.Find("Network Manager"))
			networkmanager = GameObject.Find("Network Manager");
		if (networkmanager != null)
			Destroy(networkmanager);

		// First run: seed the currency, the claimed-codes list and the starter unlocks. The
		// selection indexes stay at 0 and the scene's default materials are left in place.
		if (!PlayerPrefs.HasKey("UnlockedColors")) {
			PlayerPrefs.SetString("ClaimedCodes", "None");
			PlayerPrefs.SetInt("Paid", 0);
			PlayerPrefs.SetFloat("Version", 1f);
			PlayerPrefs.SetInt("Lenses", 0);
			PlayerPrefs.SetString("UnlockedColors","Red,Blue,Yellow,Green");
			PlayerPrefs.SetString("UnlockedCostumes", "None,Battle Armor");
			PlayerPrefs.SetString("Color", "Red");
			PlayerPrefs.SetString("Costume", "None");
			allColor = (PlayerPrefs.GetString("UnlockedColors").Split(',') as string[]);
			allCostumes = (PlayerPrefs.GetString("UnlockedCostumes").Split(',') as string[]);
		} else {
			allColor = (PlayerPrefs.GetString("UnlockedColors").Split(',') as string[]);
			allCostumes = (PlayerPrefs.GetString("UnlockedCostumes").Split(',') as string[]);
			col = PlayerPrefs.GetString("Color");
			// Starting at -1 means the first forward step lands on index 0. The saved color itself
			// may sit at any index in allColor.
			colorPage = -1;
			core.material = Resources.Load("Colors/" + col) as Material;
			quad.material = Resources.Load("Colors/" + col) as Material;

			cos = PlayerPrefs.GetString("Costume");
			costumePage = -1;
			foreach (Transform c in costumes) {
				if (c.name == cos)
					c.gameObject.SetActive(true);
				else
					c.gameObject.SetActive(false);
			}
		}

		if (PlayerPrefs.HasKey("Name")) {
			Debug.Log(PlayerPrefs.GetString("Name"));
			playerName.transform.parent.GetComponent<InputField>().text = PlayerPrefs.GetString("Name");
		}

		// Page 8 plus the increment inside ChangeGamemode passes 6, so it wraps to page 0 (Swarm)
		// and sets up a known starting state.
		gamePage = 8;
		ChangeGamemode();

		// Sandbox is not one of the seven modes ChangeGamemode cycles through, so the loop below
		// could never reach it; Swarm is used in its place.
		if (PlayerPrefs.GetString("Gamemode") == "Sandbox")
			PlayerPrefs.SetString("Gamemode", "Swarm");
		// Steps through the modes until the label matches the saved one. Each step resets that
		// mode's defaults, and the saved rules below then overwrite them.
		if (PlayerPrefs.HasKey("Gamemode")) {
			while (gamemode != PlayerPrefs.GetString("Gamemode"))
				ChangeGamemode();
		}
		if (PlayerPrefs.HasKey("Rules")) {
			// Field order matches HostStart: map, score, lives, gun mode, teams, start gun, top
			// speed, acceleration, ammo flag, health steps, bot count, difficulty.
			string[] results = (PlayerPrefs.GetString("Rules").Split(',') as string[]);
			// "World" is the map that Sandbox stores, so the map label keeps the current mode's
			// default instead.
			if (results[0] != "World")
				mapText.text = results[0];
			ScoreToWin = int.Parse(results[1]);
			scoreText.text = "Score To Win : " + ScoreToWin.ToString();
			lives = int.Parse(results[2]);
			// A negative saved value steps down once, which in modes with a lives case clamps to
			// -1 and shows the infinity label.
			if (lives < 0)
				ChangeLives(-1);
			else {
				// A step of 0 leaves a positive count unchanged, 100 included, but refreshes the
				// label. Modes without a lives case leave the value untouched.
				ChangeLives(0);
			}
			// ChangeGunSystem returns early in Swarm, so the gun mode is not cycled there.
			if (gamemode != "Swarm") {
				while (gunmode != results[3])
					ChangeGunSystem();
			}
			teams = bool.Parse(results[4]);
			if (teams)
				teamsText.text = "Teams : On";
			else
				teamsText.text = "Teams : Off";
			startGun.text = results[5];
			topSp.text = "Top Speed : " + int.Parse(results[6]);
			accel.text = "Acceleration : " + int.Parse(results[7]);
			usingAmmo = bool.Parse(results[8]);
			if (usingAmmo)
				ammoText.text = "Infinite Ammo : Off";
			else
				ammoText.text = "Infinite Ammo : On";
			// The pref stores health as 25-point steps above 100. For example, 2 becomes "Max
			// Health : 150", which HostStart turns back into 2.
			maxHp.text = "Max Health : " + (100 + 25 * int.Parse(results[9]));
			numOfBots.text = "# of Bots : " + int.Parse(results[10]);
			// Both sides use the invariant culture, so the decimal point parses the same way on
			// every system locale.
			botDifficulty.value = float.Parse(results[11], CultureInfo.InvariantCulture);
		}

		lensesText.text = "" + PlayerPrefs.GetInt("Lenses");
		StartCoroutine(ShowLogo());
	}

	/// <summary>
	/// The rewarded-ad button is shown only while an ad is ready, and this is checked every frame.
	/// </summary>
	void Update () {
		if (Advertisement.IsReady())
			watchAdButton.SetActive(true);
		else
			watchAdButton.SetActive(false);
	}

	/// <summary>
	/// dir is the step, +1 or -1. The chosen color is applied to both renderers and saved at once.
	/// </summary>
	public void SelectColor (int dir) {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Color") as AudioClip;
		GetComponent<AudioSource>().Play();
		// Wraps at both ends. For example, with 4 colors, 3 + 1 becomes 0 and 0 - 1 becomes 3.
		colorPage += dir;
		if (colorPage < 0)
			colorPage = allColor.Length - 1;
		if (colorPage >= allColor.Length)
			colorPage = 0;
		col = allColor[colorPage];
		core.material = Resources.Load("Colors/" + col) as Material;
		quad.material = Resources.Load("Colors/" + col) as Material;
		PlayerPrefs.SetString("Color", col);
	}

	/// <summary>
	/// Same stepping as SelectColor. Costumes are shown by turning on only the child whose name
	/// equals the chosen entry.
	/// </summary>
	public void SelectCostume(int dir) {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Costume") as AudioClip;
		GetComponent<AudioSource>().Play();
		costumePage += dir;
		if (costumePage < 0)
			costumePage = allCostumes.Length - 1;
		if (costumePage >= allCostumes.Length)
			costumePage = 0;
		cos = allCostumes[costumePage];
		// A name with no matching child turns every costume off.
		foreach (Transform c in costumes) {
			if (c.name == cos)
				c.gameObject.SetActive(true);
			else
				c.gameObject.SetActive(false);
		}
		PlayerPrefs.SetString("Costume", cos);
	}

	/// <summary>
	/// Sets a free-play setup with map "World", no teams, then hosts it straight away with the
	/// other rules as they stand.
	/// </summary>
	public void Sandbox() {
		gamemode = "Sandbox";
		mapText.text = "World";
		teams = false;
		HostStart();
	}

	public void HostGame() {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
		GetComponent<AudioSource>().Play();
		droneCust.SetActive(false);
		mainButtons.SetActive(false);
		hostOptions.SetActive(true);
		DCALabel.SetActive(false);
	}

	/// <summary>
	/// Reads some rules back from label text, saves everything to prefs, stores the player name,
	/// and loads scene 1 as host.
	/// </summary>
	public void HostStart() {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Boop") as AudioClip;
		GetComponent<AudioSource>().Play();
		// Only the last character is read, so these labels must end in a single digit, such as
		// "Top Speed : 0" or "Acceleration : 5".
		int tS = int.Parse(topSp.text.Substring(topSp.text.Length - 1, 1));
		int aC = int.Parse(accel.text.Substring(accel.text.Length - 1, 1));
		// Takes the last three characters as health. "Max Health : 150" gives (150 - 100) / 25 =
		// 2.
		int mH = (int.Parse(maxHp.text.Substring(maxHp.text.Length - 3, 3)) - 100) / 25;
		int nOB = int.Parse(numOfBots.text.Substring(numOfBots.text.Length - 1, 1));
		float s = botDifficulty.value;
		PlayerPrefs.SetInt("Host", 1);
		PlayerPrefs.SetString("Gamemode", gamemode);
		// Start splits this string on commas, so no field value may contain a comma.
		PlayerPrefs.SetString("Rules", mapText.text + "," + ScoreToWin.ToString() + "," + lives.ToString() + "," + gunmode + "," + teams.ToString() + "," + startGun.text
			+ "," + tS + "," + aC + "," + usingAmmo + "," + mH + "," + nOB + "," + s.ToString(CultureInfo.InvariantCulture));
		results = (PlayerPrefs.GetString("Rules").Split(',') as string[]);
		if (!string.IsNullOrEmpty(playerName.text)) {
			PlayerPrefs.SetString("Name", playerName.text);
		}
		// An empty name field leaves any earlier saved name in place.
		SceneManager.LoadScene(1);
	}

	/// <summary>
	/// Stores a Host flag of 0 and loads the same scene as HostStart, without writing any rules.
	/// </summary>
	public void JoinGame() {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Boop") as AudioClip;
		GetComponent<AudioSource>().Play();
		PlayerPrefs.SetInt("Host", 0);
		droneCust.SetActive(false);
		mainButtons.SetActive(false);
		if (!string.IsNullOrEmpty(playerName.text)) {
			PlayerPrefs.SetString("Name", playerName.text);
		}
		SceneManager.LoadScene(1);
	}

	public void BackToMain() {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
		GetComponent<AudioSource>().Play();
		hostOptions.SetActive(false);
		droneCust.SetActive(true);
		mainButtons.SetActive(true);
		DCALabel.SetActive(true);
	}

	/// <summary>
	/// Moves to the next of seven modes and applies its defaults. Start also calls this in a loop
	/// to reach a saved mode.
	/// </summary>
	public void ChangeGamemode() {
		swarmDescription.SetActive(false);
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
		GetComponent<AudioSource>().Play();
		// Wraps 6 back to 0, so the order is Swarm, Elimination, King Of The Hill, Capture The
		// Flag, Dodgeball, Infected, Drone Ball.
		gamePage++;
		if (gamePage > 6)
			gamePage = 0;
		// The stats gun mode keeps the modifier panels hidden. Otherwise they are shown again
		// here, and each case below hides the ones its mode does not use.
		if (gunmode != "Stats") {
			modifiers.SetActive(true);
			gunDropdown.SetActive(true);
			speedDropdown.SetActive(true);
			accelerDropDown.SetActive(true);
			maxHpDropdown.SetActive(true);
		}
		mapDropdown.SetActive(true);
		numOfBotsDropDown.SetActive(true);
		botDifficulty.gameObject.SetActive(true);
		// Each case sets a field to the opposite of the wanted value before calling UseTeams or
		// UseAmmo, because those flip it when flipping is allowed and only refresh the label when
		// it is not.
		switch (gamePage) {
			case 0:
				gamemode = "Swarm";
				gunmode = "Stats";
				gunText.text = "Enemies drop guns and upgrades";
				mapText.text = "Garden";
				ScoreToWin = 1;
				lives = 1;
				teamsAllowed = false;
				// Teams can't be toggled here, so UseTeams leaves this true and just updates the
				// label.
				teams = true;
				UseTeams();
				modifiers.SetActive(false);
				gunDropdown.SetActive(false);
				speedDropdown.SetActive(false);
				accelerDropDown.SetActive(false);
				maxHpDropdown.SetActive(false);
				numOfBotsDropDown.SetActive(false);
				botDifficulty.gameObject.SetActive(false);
				canToggleInfiniteAmmo = false;
				usingAmmo = true;
				startGun.text = "Pistol";
				topSp.text = "Top Speed : 0";
				accel.text = "Acceleration : 0";
				numOfBots.text = "# of Bots : 0";
				botDifficulty.value = 1f;
				UseAmmo();
				swarmDescription.SetActive(true);
				break;
			case 1:
				// Here teams = true followed by UseTeams gives teams off, and usingAmmo = false
				// followed by UseAmmo gives ammo counted.
				gamemode = "Elimination";
				ScoreToWin = 10;
				lives = -1;
				ChangeLives(0);
				ChangeScoreToWin(0);
				teamsAllowed = true;
				teams = true;
				UseTeams();
				// Advances the gun mode one step from wherever the previous mode left it. Coming
				// from Swarm's stats mode it becomes the normal map spawn.
				ChangeGunSystem();
				canToggleInfiniteAmmo = true;
				usingAmmo = false;
				UseAmmo();
				topSp.text = "Top Speed : 0";
				accel.text = "Acceleration : 5";
				numOfBots.text = "# of Bots : 5";
				startGun.text = "Tripleshot";
				break;
			case 2:
				gamemode = "King Of The Hill";
				mapText.text = "Garden";
				ScoreToWin = 60;
				lives = -1;
				teamsAllowed = true;
				teams = false;
				UseTeams();
				canToggleInfiniteAmmo = true;
				usingAmmo = false;
				UseAmmo();
				break;
			case 3:
				gamemode = "Capture The Flag";
				mapText.text = "Garden";
				ScoreToWin = 3;
				lives = -1;
				teamsAllowed = true;
				teams = false;
				UseTeams();
				canToggleInfiniteAmmo = true;
				usingAmmo = false;
				UseAmmo();
				break;
			case 4:
				gamemode = "Dodgeball";
				mapText.text = "Arena";
				mapDropdown.SetActive(false);
				ScoreToWin = 1;
				teamsAllowed = false;
				teams = true;
				UseTeams();
				modifiers.SetActive(false);
				gunDropdown.SetActive(false);
				speedDropdown.SetActive(false);
				accelerDropDown.SetActive(false);
				maxHpDropdown.SetActive(false);
				canToggleInfiniteAmmo = false;
				maxHp.text = "Max Health : 100";
				usingAmmo = true;
				UseAmmo();
				startGun.text = "DodgeFist";
				topSp.text = "Top Speed : 0";
				accel.text = "Acceleration : 5";
				gunmode = "Start";
				gunText.text = "Start Gun Only";
				gunSystem = 2;
				lives = 1;
				livesText.text = "Lives : 1";
				break;
			case 5:
				gamemode = "Infected";
				mapText.text = "Garden";
				mapDropdown.SetActive(true);
				gunText.text = "Start Gun Only";
				gunSystem = 2;
				startGun.text = "Pistol";
				ScoreToWin = 120;
				lives = 1;
				livesText.text = "Lives : 1";
				teamsAllowed = false;
				teams = true;
				UseTeams();
				canToggleInfiniteAmmo = false;
				usingAmmo = false;
				UseAmmo();
				break;
			case 6:
				gamemode = "Drone Ball";
				mapText.text = "Arena";
				mapDropdown.SetActive(false);
				ScoreToWin = 3;
				lives = -1;
				livesText.text = "Lives : ∞";
				teamsAllowed = false;
				teams = true;
				UseTeams();
				modifiers.SetActive(false);
				gunDropdown.SetActive(false);
				speedDropdown.SetActive(false);
				accelerDropDown.SetActive(false);
				maxHpDropdown.SetActive(false);
				canToggleInfiniteAmmo = false;
				usingAmmo = false;
				UseAmmo();
				startGun.text = "DBShaka";
				topSp.text = "Top Speed : 0";
				accel.text = "Acceleration : 5";
				gunmode = "Start";
				break;
		}
		// A step of 0 clamps the new defaults into range and refreshes both labels.
		ChangeLives(0);
		ChangeScoreToWin(0);
		gModeText.text = gamemode;
	}

	/// <summary>
	/// dir is usually +1 or -1. Modes without a case keep their value and only get the label
	/// refreshed.
	/// </summary>
	public void ChangeScoreToWin(int dir) {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
		GetComponent<AudioSource>().Play();
		// King Of The Hill moves in 10s between 10 and 300, and Infected in 30s between 30 and
		// 300. For example, 290 + 10 gives 300, and 300 + 10 stays at 300.
		switch (gamemode) {
			case "Elimination":
				ScoreToWin = Mathf.Clamp(ScoreToWin + dir, 1, 50);
				break;
			case "King Of The Hill":
				ScoreToWin = Mathf.Clamp(ScoreToWin + (dir * 10), 10, 300);
				break;
			case "Capture The Flag":
				ScoreToWin = Mathf.Clamp(ScoreToWin + dir, 1, 15);
				break;
			case "Dodgeball":
				break;
			case "Cops And Robbers":
				break;
			case "Infected":
				ScoreToWin = Mathf.Clamp(ScoreToWin + (dir * 30), 30, 300);
				break;
			case "Swarm":
				break;
			case "Drone Ball":
				ScoreToWin = Mathf.Clamp(ScoreToWin + dir, 1, 10);
				break;
		}
		scoreText.text = "Score To Win : " + ScoreToWin;
	}

	/// <summary>
	/// Steps lives inside -1 to 100 and skips 0. For example, 1 - 1 gives 0, which becomes -1
	/// (infinite), and -1 + 1 gives 0, which becomes 1.
	/// </summary>
	public void ChangeLives(int dir) {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
		GetComponent<AudioSource>().Play();
		switch (gamemode) {
			case "Elimination":
				lives = Mathf.Clamp(lives + dir, -1, 100);
				if (lives == 0) {
					if (dir > 0)
						lives = 1;
					else
						lives = -1;
				}
				break;
			case "King Of The Hill":
				lives = Mathf.Clamp(lives + dir, -1, 100);
				if (lives == 0) {
					if (dir > 0)
						lives = 1;
					else
						lives = -1;
				}
				break;
			case "King Of The Kill":
				lives = Mathf.Clamp(lives + dir, -1, 100);
				if (lives == 0) {
					if (dir > 0)
						lives = 1;
					else
						lives = -1;
				}
				break;
			case "Capture The Flag":
				lives = Mathf.Clamp(lives + dir, -1, 100);
				if (lives == 0) {
					if (dir > 0)
						lives = 1;
					else
						lives = -1;
				}
					break;
			case "Dodgeball":
				break;
			case "Cops And Robbers":
				break;
			case "Infected":
				break;
			case "Swarm":
				break;
		}
		// Any value of 0 or below is shown as infinite.
		if (lives > 0)
			livesText.text = "Lives : " + lives;
		else
			livesText.text = "Lives : ∞";
	}

	/// <summary>
	/// Flips teams only when the mode allows it. Either way it rewrites the label from the current
	/// value.
	/// </summary>
	public void UseTeams() {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
		GetComponent<AudioSource>().Play();
		if (teamsAllowed)
			teams = !teams;
		if (teams)
			teamsText.text = "Teams : ON";
		else
			teamsText.text = "Teams : OFF";
	}

	/// <summary>
	/// Same pattern as UseTeams: it flips only when canToggleInfiniteAmmo is set, and the label is
	/// the inverse of usingAmmo.
	/// </summary>
	public void UseAmmo() {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
		GetComponent<AudioSource>().Play();
		if (canToggleInfiniteAmmo)
			usingAmmo = !usingAmmo;
		if (usingAmmo)
			ammoText.text = "Infinite Ammo : Off";
		else
			ammoText.text = "Infinite Ammo : On";
	}

	/// <summary>
	/// Cycles through the four gun modes. In the modes listed below it does nothing beyond the
	/// sound, so it leaves their fixed gun mode untouched.
	/// </summary>
	public void ChangeGunSystem() {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
		GetComponent<AudioSource>().Play();
		if (gamemode != "Dodgeball" && gamemode != "Cops And Robbers" && gamemode != "Swarm" && gamemode != "Drone Ball") {
			modifiers.SetActive(true);
			gunDropdown.SetActive(true);
			speedDropdown.SetActive(true);
			accelerDropDown.SetActive(true);
			maxHpDropdown.SetActive(true);
		} else
			return;
		// The order is Stats, Spawn, Random, Start and back to Stats. Start's restore loop depends
		// on this closed cycle to reach a saved value.
		switch (gunmode) {
			case "Stats":
				gunmode = "Spawn";
				gunText.text = "Spawn on Map Normally";
				break;
			case "Spawn":
				gunmode = "Random";
				gunText.text = "Spawn on Map Randomly";
				break;
			case "Random":
				gunmode = "Start";
				gunText.text = "Start Gun Only";
				break;
			// Moving into stats mode zeroes the speed and acceleration labels and hides their
			// panels. Its gun-drop panel stays visible.
			case "Start":
				gunmode = "Stats";
				gunText.text = "Enemies drop guns and upgrades";
				topSp.text = "Top Speed : 0";
				accel.text = "Acceleration : 0";
				modifiers.SetActive(false);
				speedDropdown.SetActive(false);
				accelerDropDown.SetActive(false);
				maxHpDropdown.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Costs 10 lenses and unlocks one random color that is not yet unlocked. The lenses are
	/// checked before anything else, and nothing is spent when every color is already owned.
	/// </summary>
	public void UnlockColor() {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Purchase") as AudioClip;
		GetComponent<AudioSource>().Play();
		if (PlayerPrefs.GetInt("Lenses") >= 10) {
			bool foundIt = false;
			// Builds lockedColors as colorList minus the unlocked names, with an exact,
			// case-sensitive match.
			foreach (string col1 in colorList.Split(',')) {
				foreach (string col2 in PlayerPrefs.GetString("UnlockedColors").Split(',')) {
					if (col2 == col1) {
						foundIt = true;
						break;
					}
				}
				if (foundIt)
					foundIt = false;
				else
					lockedColors.Add(col1);
			}
			// Every color is already owned, so no lenses are taken.
			if (lockedColors.Count == 0) {
				StartCoroutine(HaveAllColors());
			} else {
				PlayerPrefs.SetInt("Lenses", PlayerPrefs.GetInt("Lenses") - 10);
				lensesText.text = "" + PlayerPrefs.GetInt("Lenses");
				int c = Random.Range(0, lockedColors.Count);
				// allColor is not refreshed here. ShowColorUnlocked reloads it after its 3-second
				// display.
				PlayerPrefs.SetString("UnlockedColors", PlayerPrefs.GetString("UnlockedColors") + "," + lockedColors[c]);
				StartCoroutine(ShowColorUnlocked(lockedColors[c]));
				// The list is emptied so the next purchase rebuilds it from the prefs.
				lockedColors.Clear();
			}
		} else {
			StartCoroutine(NotEnoughLenses());
		}
	}

	/// <summary>
	/// Same flow as UnlockColor, but it costs 50 lenses and draws from costumeList.
	/// </summary>
	public void UnlockCostume() {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Purchase") as AudioClip;
		GetComponent<AudioSource>().Play();
		if (PlayerPrefs.GetInt("Lenses") >= 50) {
			bool foundIt = false;
			foreach (string col1 in costumeList.Split(',')) {
				foreach (string col2 in PlayerPrefs.GetString("UnlockedCostumes").Split(',')) {
					if (col2 == col1) {
						foundIt = true;
						break;
					}
				}
				if (foundIt)
					foundIt = false;
				else
					lockedCostumes.Add(col1);
			}
			if (lockedCostumes.Count == 0) {
				StartCoroutine(HaveAllCostumes());
			} else {
				PlayerPrefs.SetInt("Lenses", PlayerPrefs.GetInt("Lenses") - 50);
				lensesText.text = "" + PlayerPrefs.GetInt("Lenses");
				int c = Random.Range(0, lockedCostumes.Count);
				PlayerPrefs.SetString("UnlockedCostumes", PlayerPrefs.GetString("UnlockedCostumes") + "," + lockedCostumes[c]);
				StartCoroutine(ShowCostumeUnlocked(lockedCostumes[c]));
				Debug.Log(lockedCostumes.Count + " Costumes left");
				lockedCostumes.Clear();
			}
		} else {
			StartCoroutine(NotEnoughLenses());
		}
	}

	/// <summary>
	/// Grants a color without any cost, for redeemed codes. A name that is already unlocked is
	/// ignored, and allColor is refreshed at once.
	/// </summary>
	void UnlockColor(string col) {
		bool foundIt = false;
		foreach (string col2 in PlayerPrefs.GetString("UnlockedColors").Split(',')) {
			if (col == col2) {
				foundIt = true;
				break;
			}
		}
		if (foundIt)
			return;
		PlayerPrefs.SetString("UnlockedColors", PlayerPrefs.GetString("UnlockedColors") + "," + col);
		StartCoroutine(ShowColorUnlocked(col));
		allColor = (PlayerPrefs.GetString("UnlockedColors").Split(',') as string[]);
	}

	/// <summary>
	/// Grants a costume without any cost. It skips duplicates and refreshes allCostumes at once.
	/// </summary>
	void UnlockCostume(string cost) {
		bool foundIt = false;
		foreach (string col2 in PlayerPrefs.GetString("UnlockedCostumes").Split(',')) {
			if (cost == col2) {
				foundIt = true;
				break;
			}
		}
		if (foundIt)
			return;
		PlayerPrefs.SetString("UnlockedCostumes", PlayerPrefs.GetString("UnlockedCostumes") + "," + cost);
		StartCoroutine(ShowCostumeUnlocked(cost));
		allCostumes = (PlayerPrefs.GetString("UnlockedCostumes").Split(',') as string[]);
	}

	IEnumerator HaveAllColors() {
		hasAllColors.SetActive(true);
		yield return new WaitForSeconds(4f);
		hasAllColors.SetActive(false);
	}

	IEnumerator HaveAllCostumes() {
		hasAllCostumes.SetActive(true);
		yield return new WaitForSeconds(4f);
		hasAllCostumes.SetActive(false);
	}

	/// <summary>
	/// Opens the buy menu in place of the customization panels. Only the message text is hidden
	/// after 4 seconds, and BuyMoreLenses or another menu brings the panels back.
	/// </summary>
	IEnumerator NotEnoughLenses() {
		notEnoughLenses.enabled = true;
		buyMoreLenses.SetActive(true);
		droneCust.SetActive(false);
		mainButtons.SetActive(false);
		yield return new WaitForSeconds(4f);
		notEnoughLenses.enabled = false;
	}

	/// <summary>
	/// Adds 50 lenses directly and refreshes the counter.
	/// </summary>
	public void AddLenses() {
		PlayerPrefs.SetInt("Lenses", PlayerPrefs.GetInt("Lenses") + 50);
		lensesText.text = "" + PlayerPrefs.GetInt("Lenses");
	}

	/// <summary>
	/// Shows the new color on a preview drone for 3 seconds while the normal menu is hidden, then
	/// restores the menu.
	/// </summary>
	IEnumerator ShowColorUnlocked(string showColor) {
		demoDrone.GetComponent<MeshRenderer>().material = Resources.Load("Colors/" + showColor) as Material;
		demoDrone.transform.GetChild(0).GetComponent<MeshRenderer>().material = Resources.Load("Colors/" + showColor) as Material;
		demoDrone.SetActive(true);
		colorUnlocked.enabled = true;
		droneCust.SetActive(false);
		mainButtons.SetActive(false);
		menuDrone.SetActive(false);
		yield return new WaitForSeconds(3f);
		demoDrone.SetActive(false);
		colorUnlocked.enabled = false;
		// Reloading here lets the new color take part in SelectColor's cycle.
		allColor = (PlayerPrefs.GetString("UnlockedColors").Split(',') as string[]);
		droneCust.SetActive(true);
		mainButtons.SetActive(true);
		menuDrone.SetActive(true);
	}

	/// <summary>
	/// Same as ShowColorUnlocked, but for a costume. The preview drone needs a "Costumes" child
	/// that holds an object named exactly like the costume.
	/// </summary>
	IEnumerator ShowCostumeUnlocked(string showCostume) {
		demoDrone.SetActive(true);
		demoDrone.transform.Find("Costumes").Find(showCostume).gameObject.SetActive(true);
		costumeUnlocked.enabled = true;
		droneCust.SetActive(false);
		mainButtons.SetActive(false);
		menuDrone.SetActive(false);
		yield return new WaitForSeconds(3f);
		demoDrone.transform.Find("Costumes").Find(showCostume).gameObject.SetActive(false);
		demoDrone.SetActive(false);
		costumeUnlocked.enabled = false;
		allCostumes = (PlayerPrefs.GetString("UnlockedCostumes").Split(',') as string[]);
		droneCust.SetActive(true);
		mainButtons.SetActive(true);
		menuDrone.SetActive(true);
	}

	/// <summary>
	/// Closes the buy menu and hands the purchase to the IAPManager component on this object. Any
	/// other product string only closes the menu.
	/// </summary>
	public void BuyMoreLenses(string product) {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
		GetComponent<AudioSource>().Play();
		buyMoreLenses.SetActive(false);
		droneCust.SetActive(true);
		mainButtons.SetActive(true);
		if (product == "100") {
			GetComponent<IAPManager>().Buy100Lenses();
		}
		else if (product == "550") {
			GetComponent<IAPManager>().Buy550Lenses();
		}
		else if (product == "2250") {
			GetComponent<IAPManager>().Buy2250Lenses();
		}
		else {
			
		}
	}

	/// <summary>
	/// Shows a rewarded video only when one is ready, and the result arrives in HandleAdResult.
	/// </summary>
	public void ClickedWatchAd() {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
		GetComponent<AudioSource>().Play();
		if (Advertisement.IsReady()) {
			var options = new ShowOptions { resultCallback = HandleAdResult };
			Advertisement.Show("rewardedVideo", options);
		}
	}

	/// <summary>
	/// Only a finished view pays out. Skipped and failed views give nothing.
	/// </summary>
	void HandleAdResult (ShowResult result) {
		switch (result) {
			case ShowResult.Finished:
				// The integer Random.Range excludes its upper bound, so the reward is 1 to 5
				// lenses.
				int lenses = Random.Range(1, 6);
				PlayerPrefs.SetInt("Lenses", PlayerPrefs.GetInt("Lenses") + lenses);
				lensesText.text = "" + PlayerPrefs.GetInt("Lenses");
				break;
			case ShowResult.Skipped:
				break;
			case ShowResult.Failed:
				break;
		}
	}

	/// <summary>
	/// Shows the logo for 2 seconds when the menu starts.
	/// </summary>
	IEnumerator ShowLogo() {
		companyLogo.SetActive(true);
		yield return new WaitForSeconds(2f);
		companyLogo.SetActive(false);
	}

	/// <summary>
	/// Switches between the code entry field and the main panels.
	/// </summary>
	public void ShowCodeInput(bool show) {
		specialCode.gameObject.SetActive(show);
		if (show) {
			droneCust.SetActive(false);
			mainButtons.SetActive(false);
		} else {
			droneCust.SetActive(true);
			mainButtons.SetActive(true);
		}
	}

	/// <summary>
	/// Redeems a typed code at most once by checking and then appending to the comma-separated
	/// "ClaimedCodes" pref. Unknown codes do nothing and are not recorded.
	/// </summary>
	public void EnteredCode() {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
		GetComponent<AudioSource>().Play();
		ShowCodeInput(false);
		Debug.Log(specialCode.text);
		bool foundIt = false;
		// The pref is seeded with "None" on first run, so typing that matches here and returns at
		// once.
		foreach (string cod in PlayerPrefs.GetString("ClaimedCodes").Split(',')) {
			if (cod == specialCode.text) {
				foundIt = true;
				break;
			}
		}
		Debug.Log(foundIt);
		if (foundIt)
			return;
		// One code grants a costume through UnlockCostume(string), and another adds 300 lenses.
		// Each is then added to the claimed list so it can't be used again.
		switch (specialCode.text) {
			case "None":
				PlayerPrefs.SetString("ClaimedCodes", PlayerPrefs.GetString("ClaimedCodes") + ",None");
				break;
			case "FoxCastz":
				UnlockCostume("Fox Ears");
				PlayerPrefs.SetString("ClaimedCodes", PlayerPrefs.GetString("ClaimedCodes") + ",FoxCastz");
				break;
			case "Chef":
				PlayerPrefs.SetInt("Lenses", PlayerPrefs.GetInt("Lenses") + 300);
				PlayerPrefs.SetString("ClaimedCodes", PlayerPrefs.GetString("ClaimedCodes") + ",Chef");
				lensesText.text = "" + PlayerPrefs.GetInt("Lenses");
				break;
		}
	}

	/// <summary>
	/// The tutorial replaces the customization panels and the menu drone while it is shown.
	/// </summary>
	public void ShowTutorial(bool show) {
		GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
		GetComponent<AudioSource>().Play();
		tutorial.SetActive(show);
		droneCust.SetActive(!show);
		mainButtons.SetActive(!show);
		menuDrone.SetActive(!show);
	}

	public void ShowCredits(bool show) {
		credits.gameObject.SetActive(show);
	}

	/// <summary>
	/// Hides the current page's text, clamps the index to 1 to 7, and shows the new one. Child 0 is
	/// never toggled, and at either end the same page is hidden and shown again.
	/// </summary>
	public void ChangeCreditsPage(int direction) {
		credits.GetChild(creditsPage).GetComponent<Text>().enabled = false;
		creditsPage = Mathf.Clamp(creditsPage + direction, 1, 7);
		credits.GetChild(creditsPage).GetComponent<Text>().enabled = true;
	}

	/// <summary>
	/// Refreshes the counter from prefs so lens changes made elsewhere, such as purchases, are
	/// shown.
	/// </summary>
	public void UpdateLenses() {
		lensesText.text = "" + PlayerPrefs.GetInt("Lenses");
	}

	/// <summary>
	/// Opens the buy menu and hides the other panels, including the code field.
	/// </summary>
	public void ShowBuyMenu() {
		buyMoreLenses.SetActive(true);
		droneCust.SetActive(false);
		mainButtons.SetActive(false);
		specialCode.gameObject.SetActive(false);
	}
}
