// The host: loads the menu, runs the frames and turns each typed command into a click or input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Session {
	// The change events the scenes wire to their sliders and input fields.
	static readonly Dictionary<string, string> changed = new Dictionary<string, string> {
		{ "GameManager.effectsVolSlider", "ChangedEffectsVolume" },
		{ "GameManager.musicVolSlider", "ChangedMusicVolume" },
		{ "GameManager.wingmanName", "ChangeWingmanName" }
	};

	// The clicks that a button carries, and the text whose parent is that button: while it is
	// disabled, the click does nothing.
	static readonly Dictionary<string, string> buttons = new Dictionary<string, string> {
		{ "GameManager.StartGame", "startGameButtonText" }
	};

	/// <summary>
	/// Prefabs are registered before the scenes because GameScene.Build copies Prefabs' fields into
	/// GameManager; the fixed seed makes the same commands replay the same run.
	/// </summary>
	public static void Start(int seed = 1) {
		Engine.Reset();
		UnityEngine.Random.InitState(seed);
		Prefabs.Register();
		Engine.RegisterScene(0, MenuScene.Build);
		Engine.RegisterScene(1, GameScene.Build);
		SceneManager.LoadScene(0);
		Frames();
	}

	// A command takes a few frames: time for a scene it opens to start.
	static void Frames() {
		Engine.Run(0.1f);
	}

	/// <summary>
	/// Bots also carry the Player tag, so the NetworkIdentity check picks the drone this host
	/// controls; in the menu there is none and null comes back.
	/// </summary>
	public static GameObject LocalDrone() {
		foreach (GameObject x in GameObject.FindGameObjectsWithTag("Player"))
			if (x.GetComponent<NetworkIdentity>() != null && x.GetComponent<NetworkIdentity>().isLocalPlayer)
				return x;
		return null;
	}

	public static string Do(string line) {
		// The split keeps at most two parts, the command and the rest: "set MainMenu.playerName
		// Bob Smith" gives "set" and "MainMenu.playerName Bob Smith", and Set splits that again
		// into the field and "Bob Smith".
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		string rest = words.Length > 1 ? words[1] : null;
		switch (words[0]) {
			case "set":
				string[] set = rest.Split(' ', 2);
				// A command with no rest leaves rest null, and the throw is reported by Main as an
				// incomplete command.
				return Set(set[0], set.Length > 1 ? set[1] : "");
			case "axis":
				string[] axis = rest.Split(' ');
				Input.SetAxis(axis[0], Number(axis[1]));
				return "";
			case "aim":
				string[] at = rest.Split(' ');
				Input.mousePosition = new Vector3(Number(at[0]), Number(at[1]), 0);
				return "";
			case "fire":
				// Any word but "on" releases the button.
				Input.SetMouseButton(rest == "on");
				return "";
			case "broadcast":
				NetworkDiscovery.DeliverBroadcast(rest, "");
				Frames();
				return "";
			case "wait":
				Engine.Run(Number(rest));
				return "";
			case "show":
				return Show();
			case "prefs":
				// Sorted by key so that the output is the same from run to run.
				return string.Join("\n", PlayerPrefs.All.OrderBy(p => p.Key).Select(p => p.Key + " = " + p.Value));
		}
		// Anything else is a Type.Method click.
		return Click(words[0], rest);
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same under any locale; a bad number throws a
	/// FormatException, which Main reports.
	/// </summary>
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// A click: the public method of the component nearest to the local drone.
	static string Click(string name, string arg) {
		string[] parts = name.Split('.');
		if (parts.Length != 2)
			return "Unknown command: " + name;
		Component c = Nearest(parts[0]);
		if (c == null)
			return "No active " + parts[0];
		// Whether an argument was given decides the parameter count, zero or one; among overloads
		// with that count, the first one found wins.
		MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == parts[1] && x.GetParameters().Length == (arg == null ? 0 : 1));
		if (m == null)
			return parts[0] + " has no public " + parts[1] + (arg == null ? "()" : "(argument)");
		// For GameManager.StartGame, the field startGameButtonText names a label whose parent
		// "Start Button" carries the Button whose enabled flag is checked here.
		if (buttons.TryGetValue(name, out string label) && !((Component)c.GetType().GetField(label).GetValue(c)).transform.parent.GetComponent<Button>().enabled)
			return name + ": the button is disabled";
		try {
			// The argument text is converted to the parameter's type, so "3" becomes an int.
			m.Invoke(c, arg == null ? null : new object[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
		} catch (TargetInvocationException e) {
			Debug.LogException(e.InnerException);
		}
		Frames();
		return "";
	}

	// Types into an input field, moves a slider or sets a text, then calls its change event.
	static string Set(string name, string value) {
		string[] parts = name.Split('.');
		Component c = parts.Length == 2 ? Nearest(parts[0]) : null;
		if (c == null)
			return "No active " + parts[0];
		FieldInfo f = c.GetType().GetField(parts[1]);
		if (f == null)
			return parts[0] + " has no field " + parts[1];
		object target = f.GetValue(c);
		// A Text under an InputField stands for that field: setting MainMenu.playerName types into
		// the name field rather than overwriting its label.
		if (target is Text text && text.transform.parent != null && text.transform.parent.GetComponent<InputField>() != null)
			target = text.transform.parent.GetComponent<InputField>();
		if (target is Slider slider)
			slider.value = Number(value);
		else if (target is InputField field)
			field.text = value;
		else if (target is Text shown)
			shown.text = value;
		else
			return parts[1] + " is not an input field, slider or text";
		// A change event goes through Click, which runs the frames itself.
		if (changed.TryGetValue(name, out string method))
			return Click(parts[0] + "." + method, null);
		Frames();
		return "";
	}

	static Component Nearest(string typeName) {
		// The type is found by simple name among the Component types of the game's assembly.
		Type type = typeof(MainMenu).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
		if (type == null)
			return null;
		GameObject drone = LocalDrone();
		Component best = null;
		// Among the matching components on active objects, the one closest to the local drone
		// wins; with no drone, the first one found is kept, since && binds tighter than ||.
		foreach (GameObject go in Engine.Objects)
			if (go.activeInHierarchy)
				foreach (Component c in go.GetComponents<Component>())
					if (type.IsInstanceOfType(c) && (best == null || drone != null && Distance(c, drone) < Distance(best, drone)))
						best = c;
		return best;
	}

	static float Distance(Component c, GameObject drone) { return Vector3.Distance(c.transform.position, drone.transform.position); }

	// A disabled canvas draws none of the texts under it.
	static bool Drawn(Transform t) {
		// Walks up from the object to the root.
		for (; t != null; t = t.parent)
			if (t.GetComponent<Canvas>() != null && !t.GetComponent<Canvas>().enabled)
				return false;
		return true;
	}

	// The scene, what it shows and who is in it.
	static string Show() {
		StringBuilder s = new StringBuilder("Scene " + SceneManager.ActiveScene);
		foreach (GameObject go in Engine.Objects)
			foreach (Text t in go.GetComponents<Text>())
				if (go.activeInHierarchy && t.enabled && t.text != "" && Drawn(go.transform))
					s.Append("\n" + go.name + ": " + t.text.Replace("\n", " "));
		foreach (string tag in new[] { "Player", "Enemy" })
			foreach (GameObject go in GameObject.FindGameObjectsWithTag(tag)) {
				Health h = go.GetComponent<Health>();
				Combat combat = go.GetComponent<Combat>();
				Turret turret = go.GetComponent<Turret>();
				string gun = combat != null ? combat.gunType : turret != null ? turret.gunName : "none";
				// A Combat shows its counts only while usingAmmo; a Turret with negative ammo
				// shows ∞.
				string ammo = combat != null ? (combat.usingAmmo ? combat.ammo + "/" + combat.maxAmmo : "∞") : turret != null && turret.ammo >= 0 ? turret.ammo + "/" + turret.maxAmmo : "∞";
				// The player's own name is shown when set, otherwise the object's name.
				s.Append("\n" + tag + " " + (string.IsNullOrEmpty(h.playName) ? go.name : h.playName) + (go == LocalDrone() ? " (you)" : "") + ": team " + h.teamColor
					+ ", health " + h.health + "/" + h.maxHealth + ", lives " + h.lives + ", at " + go.transform.position + ", gun " + gun + ", ammo " + ammo);
			}
		return s.ToString();
	}
}

public static class Program {
	public static void Main() {
		Session.Start();
		string line;
		// The loop ends when the game asks to quit or the input ends.
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
			string result;
			try {
				result = Session.Do(line);
			} catch (FormatException) {
				result = "Not a number: " + line;
			} catch (Exception) {
				result = "Incomplete command: " + line;
			}
			if (result != "")
				Console.WriteLine(result);
		}
	}
}
