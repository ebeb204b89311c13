using System.Collections;

public partial class CustomNetworkHUD {
	IEnumerator JoinGame () {
		// The matchmaker may take a few frames to start.
		while (NM.matchMaker == null)
			yield return null;
		StartCoroutine (KeepTrying ());
	}
}
