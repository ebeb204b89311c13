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
}
