/*
 * Starts LAN play when the scene loads. If PlayerPrefs "Host" is 1, it becomes host and announces
 * itself through discovery. Otherwise it listens for broadcasts and shows a return-to-menu button
 * until one arrives. A received broadcast sets the manager's address and starts repeated client
 * connection attempts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class CustomNetworkHUD : NetworkBehaviour
{
    public CustomNetManager NM;
    public CustomDiscovery ND;

    public Canvas networkHud;
    public GameObject returnToMenu;

    private void Start()
    {

        if (PlayerPrefs.GetInt("Host") == 1)
        {
            HostLan();
        } else
        {
            Debug.Log("Return to menu should display");
            returnToMenu.SetActive(true);
            JoinLan();
        }


    }

    public void ClickedStartClient()
    {
        NM.StartMatchMaker();

        StartCoroutine(JoinGame());
    }

    void OnMatchJoined()
    {
    }

    void OnMatchCreate()
    {
    }

    void OnLevelWasLoaded(int level)
    {
    }

    public void HostLan()
    {

        // Any running client or server is shut down first, so StartHost only runs once neither is
        // active and no matchmaker exists.
        if (NetworkClient.active)
        {
            NetworkClient.ShutdownAll();
        }

        if (NetworkServer.active)
        {
            NetworkServer.Shutdown();
        }

        if (!NetworkClient.active && !NetworkServer.active && NM.matchMaker == null)
        {
            NM.StartHost();
        }
        ND.Initialize();
        ND.StartAsServer();
    }

    public void JoinLan()
    {
        if (NetworkClient.active && !NetworkServer.active && NM.matchMaker == null)
        {
        }
        Debug.Log(NetworkClient.active + "," + NetworkServer.active + "," + ND.running);
        Debug.Log(ND.hostId);
        ND.Initialize();
        ND.StartAsClient();
    }

    public void ReceivedBroadcast(string fromAddress, string data)
    {
        // The broadcast's data is ignored; only the sender's address is used as the host to
        // connect to.
        returnToMenu.SetActive(false);
        NM.networkAddress = fromAddress;
        StartCoroutine(KeepTrying());
    }

    IEnumerator KeepTrying()
    {
        NM.StartClient();
        yield return new WaitForSeconds(1);
        if (!NetworkClient.active)
        {
            StartCoroutine(KeepTrying());
            Debug.Log("Keep Trying");
        }
    }
    public void ReturnToMenu()
    {
        GetComponent<AudioSource>().Play();
        SceneManager.LoadScene(0);
    }

}
