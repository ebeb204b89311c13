using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the host afresh, at the menu, with a reset world; it plays through Do as a player
// types, and ends with no error logged.
public abstract class GameTest {
	protected GameTest() {
		Session.Start();
	}

	protected static string Do(params string[] lines) {
		return string.Join("\n", lines.Select(Session.Do).Where(s => s != ""));
	}

	protected static T Find<T>() where T : Component {
		return Engine.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
	}

	protected static GameObject[] Tagged(string tag) {
		return GameObject.FindGameObjectsWithTag(tag);
	}

	protected static void NoErrors() {
		Assert.Equal(0, Engine.ErrorCount);
	}

	// Hosts a match from the menu: the name typed if given, HostGame, page clicks of ChangeGamemode from Swarm
	// (1 Elimination, 2 King Of The Hill, 3 Capture The Flag, 4 Dodgeball, 5 Infected, 6 Drone Ball), the lines
	// before the first for the match (GameManager), HostStart, then the rest; returns the local drone.
	protected static GameObject Host(string name, int page, params string[] lines) {
		if (name != null)
			Do("set MainMenu.playerName " + name);
		int menu = lines.TakeWhile(l => !l.Contains("GameManager.")).Count();
		Do(Enumerable.Repeat("MainMenu.ChangeGamemode", page).Prepend("MainMenu.HostGame").Concat(lines.Take(menu))
			.Append("MainMenu.HostStart").Concat(lines.Skip(menu)).ToArray());
		return Me();
	}

	protected static GameObject Host(int page, params string[] lines) {
		return Host(null, page, lines);
	}

	protected static GameObject Me() {
		return Session.LocalDrone();
	}

	protected static GameObject[] Bots() {
		return Tagged("Player").Where(p => p.GetComponent<AIPlayer>() != null).ToArray();
	}

	protected static T Spawn<T>(string path, Vector3 at, Vector3 facing = default) where T : Component {
		GameObject prefab = Resources.Load(path) as GameObject;
		return Object.Instantiate(prefab, at, facing == default ? Quaternion.identity : Quaternion.LookRotation(facing)).GetComponent<T>();
	}

	protected static string F(float v) {
		return v.ToString("0.##", CultureInfo.InvariantCulture);
	}

	// The line that puts the mouse on a point.
	protected static string Aim(Vector3 at) {
		return "aim " + F(at.x) + " " + F(at.z);
	}

	// A tenth of a second flying towards a point, letting go of the axes on it.
	protected static void Steer(Vector3 to) {
		Vector3 d = to - Me().transform.position;
		d.y = 0;
		d = d.magnitude < 0.3f ? Vector3.zero : d.normalized;
		Do("axis Forward " + F(d.z), "axis Right " + F(d.x), "wait 0.1");
	}

	// Steers towards a target (or a point off it) for that long, or until that close and then lets go of the axes.
	protected static void FlyTo(Transform to, float seconds, float within = 0, Vector3 off = default) {
		for (float t = 0; t < seconds && Vector3.Distance(Me().transform.position, to.position + off) > within; t += 0.1f)
			Steer(to.position + off);
		if (within > 0)
			Do("axis Forward 0", "axis Right 0");
	}

	protected static Transform ShownHill(GameManager gm) {
		return gm.activeMap.transform.Find("Hills").Cast<Transform>().Single(h => h.GetComponent<MeshRenderer>().enabled);
	}
}
