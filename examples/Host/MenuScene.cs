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
		string costumeList = (string)typeof(MainMenu).GetField("costumeList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);

		// The drone on show, wearing the first-run look, and the one that shows an unlock.
		menu.menuDrone = Obj("Menu Drone", root);
		menu.core = Renderer(menu.menuDrone);
		menu.quad = Renderer(Obj("Quad", menu.menuDrone));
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
		menu.playerName = nameField.textComponent = Label(nameField.gameObject, "Name", "");
		menu.watchAdButton = Label(menu.mainButtons, "Watch Ad", "Watch an ad for lenses").gameObject;
		menu.lensesText = Label(root, "Lenses", "0");
		menu.notEnoughLenses = Label(root, "Not Enough Lenses", "Not enough lenses");
		menu.colorUnlocked = Label(root, "Color Unlocked", "Color unlocked!");
		menu.costumeUnlocked = Label(root, "Costume Unlocked", "Costume unlocked!");
		menu.notEnoughLenses.enabled = menu.colorUnlocked.enabled = menu.costumeUnlocked.enabled = false;
		menu.hasAllColors = Panel(root, "Has All Colors", "You have every color");
		menu.hasAllCostumes = Panel(root, "Has All Costumes", "You have every costume");
		menu.buyMoreLenses = Panel(root, "Buy More Lenses", "Buy lenses: 100, 550 or 2250");
		menu.tutorial = Panel(root, "Tutorial", "Tutorial");
		GameObject code = Obj("Code Field", root);
		menu.specialCode = Add<InputField>(code);
		menu.specialCode.textComponent = Label(code, "Code", "");
		code.SetActive(false);

		// The credits: child 0 the title, then pages 1 to 7, the first one shown.
		menu.credits = Obj("Credits", root).transform;
		for (int i = 0; i < 8; i++)
			Label(menu.credits.gameObject, "Page " + i, i == 0 ? "Credits" : "Credits page " + i).enabled = i < 2;
		menu.credits.gameObject.SetActive(false);

		// The host options, each dropdown holding the label it writes.
		GameObject options = menu.hostOptions = Obj("Host Options", root);
		menu.gModeText = Label(options, "Game Mode", "");
		menu.gunText = Label(options, "Gun System", "");
		menu.scoreText = Label(options, "Score To Win", "");
		menu.livesText = Label(options, "Lives", "");
		menu.teamsText = Label(options, "Teams", "");
		menu.ammoText = Label(options, "Infinite Ammo", "");
		menu.swarmDescription = Panel(options, "Swarm Description", "Survive the waves together");
		menu.mapDropdown = Obj("Map Dropdown", options);
		menu.mapText = Label(menu.mapDropdown, "Map", "Garden");
		menu.gunDropdown = Obj("Start Gun Dropdown", options);
		menu.startGun = Label(menu.gunDropdown, "Start Gun", "Pistol");
		menu.maxHpDropdown = Obj("Max Health Dropdown", options);
		menu.maxHp = Label(menu.maxHpDropdown, "Max Health", "Max Health : 100");
		menu.speedDropdown = Obj("Top Speed Dropdown", options);
		menu.topSp = Label(menu.speedDropdown, "Top Speed", "Top Speed : 0");
		menu.accelerDropDown = Obj("Acceleration Dropdown", options);
		menu.accel = Label(menu.accelerDropDown, "Acceleration", "Acceleration : 0");
		menu.numOfBotsDropDown = Obj("Bots Dropdown", options);
		menu.numOfBots = Label(menu.numOfBotsDropDown, "Bots", "# of Bots : 0");
		menu.modifiers = Obj("Modifiers", options);
		menu.botDifficulty = Add<Slider>(Obj("Bot Difficulty", options));
		menu.botDifficulty.value = 1f;
		options.SetActive(false);
		Fill(menu);
	}

	static MeshRenderer Renderer(GameObject go) {
		MeshRenderer r = Add<MeshRenderer>(go);
		r.material = Resources.Load("Colors/Red") as Material;
		return r;
	}

	// One child per costume name, only the worn one shown.
	static Transform Costumes(GameObject drone, string names, string worn) {
		Transform costumes = Obj("Costumes", drone).transform;
		foreach (string name in names.Split(','))
			Obj(name, costumes).SetActive(name == worn);
		return costumes;
	}

	static Text Label(GameObject parent, string name, string text) {
		Text t = Add<Text>(Obj(name, parent));
		t.text = text;
		return t;
	}

	static GameObject Panel(GameObject parent, string name, string text) {
		GameObject panel = Label(parent, name, text).gameObject;
		panel.SetActive(false);
		return panel;
	}
}
