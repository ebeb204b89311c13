// Scene 0, the menu: MainMenu with its store and sound, and every object its fields name.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class MenuScene {
	public static void Build() {
		GameObject root = Obj("Main Menu");
		MainMenu menu = Add<MainMenu>(root);
		Add<IAPManager>(root);
		Add<AudioSource>(root);
		// The comma-separated costume names are read through reflection from the private
		// costumeList field of the MainMenu just added, so both drones below get one child per
		// name in that list.
		string costumeList = (string)typeof(MainMenu).GetField("costumeList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);

		// The drone on show, wearing the first-run look, and the one that shows an unlock.
		menu.menuDrone = Obj("Menu Drone", root);
		menu.core = Renderer(menu.menuDrone);
		menu.quad = Renderer(Obj("Quad", menu.menuDrone));
		// The shown drone's costume child named "None" is the only one left active; the demo drone
		// passes null, and since Split never yields null, every one of its costume children starts
		// hidden.
		menu.costumes = Costumes(menu.menuDrone, costumeList, "None");
		menu.demoDrone = Obj("Demo Drone", root);
		Renderer(menu.demoDrone);
		Renderer(Obj("Quad", menu.demoDrone));
		Costumes(menu.demoDrone, costumeList, null);
		menu.demoDrone.SetActive(false);

		// The main screen: looks, buttons, the name field, lenses and the messages.
		menu.droneCust = Obj("Drone Customization", root);
		menu.mainButtons = Obj("Main Buttons", root);
		InputField nameField = Add<InputField>(Obj("Name Field", menu.mainButtons));
		// The chained assignment makes one label both the name field's text component and
		// menu.playerName, so text typed into the field is what the menu reads as the name.
		menu.playerName = nameField.textComponent = Label("Name", nameField.gameObject, "");
		menu.watchAdButton = Label("Watch Ad", menu.mainButtons, "Watch an ad for lenses").gameObject;
		menu.lensesText = Label("Lenses", root, "0");
		menu.notEnoughLenses = Label("Not Enough Lenses", root, "Not enough lenses");
		menu.colorUnlocked = Label("Color Unlocked", root, "Color unlocked!");
		menu.costumeUnlocked = Label("Costume Unlocked", root, "Costume unlocked!");
		// The three messages start hidden.
		menu.notEnoughLenses.enabled = menu.colorUnlocked.enabled = menu.costumeUnlocked.enabled = false;
		menu.hasAllColors = Panel(root, "Has All Colors", "You have every color");
		menu.hasAllCostumes = Panel(root, "Has All Costumes", "You have every costume");
		menu.buyMoreLenses = Panel(root, "Buy More Lenses", "Buy lenses: 100, 550 or 2250");
		menu.tutorial = Panel(root, "Tutorial", "Tutorial");
		GameObject code = Obj("Code Field", root);
		menu.specialCode = Add<InputField>(code);
		menu.specialCode.textComponent = Label("Code", code, "");
		code.SetActive(false);

		// The credits: child 0 the title, then pages 1 to 7, the first one shown.
		menu.credits = Obj("Credits", root).transform;
		// Eight labels: i = 0 is the title "Credits", i = 1 to 7 read "Credits page 1" to "Credits
		// page 7", and only i = 0 and i = 1 start enabled.
		for (int i = 0; i < 8; i++)
			Label("Page " + i, menu.credits.gameObject, i == 0 ? "Credits" : "Credits page " + i).enabled = i < 2;
		menu.credits.gameObject.SetActive(false);

		// The host options, each dropdown holding the label it writes.
		GameObject options = menu.hostOptions = Obj("Host Options", root);
		menu.gModeText = Label("Game Mode", options, "");
		menu.gunText = Label("Gun System", options, "");
		menu.scoreText = Label("Score To Win", options, "");
		menu.livesText = Label("Lives", options, "");
		menu.teamsText = Label("Teams", options, "");
		menu.ammoText = Label("Infinite Ammo", options, "");
		menu.swarmDescription = Panel(options, "Swarm Description", "Survive the waves together");
		menu.mapDropdown = Obj("Map Dropdown", options);
		menu.mapText = Label("Map", menu.mapDropdown, "Garden");
		menu.gunDropdown = Obj("Start Gun Dropdown", options);
		menu.startGun = Label("Start Gun", menu.gunDropdown, "Pistol");
		menu.maxHpDropdown = Obj("Max Health Dropdown", options);
		menu.maxHp = Label("Max Health", menu.maxHpDropdown, "Max Health : 100");
		menu.speedDropdown = Obj("Top Speed Dropdown", options);
		menu.topSp = Label("Top Speed", menu.speedDropdown, "Top Speed : 0");
		menu.accelerDropDown = Obj("Acceleration Dropdown", options);
		menu.accel = Label("Acceleration", menu.accelerDropDown, "Acceleration : 0");
		menu.numOfBotsDropDown = Obj("Bots Dropdown", options);
		menu.numOfBots = Label("Bots", menu.numOfBotsDropDown, "# of Bots : 0");
		menu.modifiers = Obj("Modifiers", options);
		menu.botDifficulty = Add<Slider>(Obj("Bot Difficulty", options));
		menu.botDifficulty.value = 1f;
		options.SetActive(false);
		// Fill runs last, so it only gives placeholder children to the public engine-type fields
		// that are still null after every assignment above.
		Fill(menu);
	}

	static MeshRenderer Renderer(GameObject go) {
		MeshRenderer r = Add<MeshRenderer>(go);
		// `as Material` leaves the renderer's material null if the loaded asset is not a Material.
		r.material = Resources.Load("Colors/Red") as Material;
		return r;
	}

	// One child per costume name, only the worn one shown.
	static Transform Costumes(GameObject drone, string names, string worn) {
		Transform costumes = Obj("Costumes", drone).transform;
		// Each comma-separated segment becomes a child of that name, including an empty one from
		// two commas in a row.
		foreach (string name in names.Split(','))
			Obj(name, costumes).SetActive(name == worn);
		return costumes;
	}

	static GameObject Panel(GameObject parent, string name, string text) {
		// The panel is the label's own GameObject, deactivated so that the menu shows it with
		// SetActive.
		GameObject panel = Label(name, parent, text).gameObject;
		panel.SetActive(false);
		return panel;
	}
}
