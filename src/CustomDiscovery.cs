/*
 * Stops discovery on the first received broadcast and hands its sender address and data to the
 * attached CustomNetworkHUD.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CustomDiscovery : NetworkDiscovery {

	public CustomNetworkHUD netHud;

	// Use this for initialization
	void Start () {
		netHud = GetComponent<CustomNetworkHUD> ();
	}
	
	public override void OnReceivedBroadcast (string fromAddress, string data)
	{
		base.StopBroadcast ();
		netHud.ReceivedBroadcast (fromAddress,data);
	}
}
