/*
 * Spawns networked players for a LAN game. On the machine whose PlayerPrefs "Host" is 1,
 * OnServerAddPlayer reads the comma-separated "Rules" string, finds the chosen map's spawn marker
 * and creates a Player prefab there. The player is either offset at random near the marker or
 * placed at a fixed far position, depending on the rules. OnClientConnect requests the player that
 * triggers this server-side spawn.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class CustomNetManager : NetworkManager
{

    /// <summary>
    /// Leaving the body empty keeps the base NetworkManager's scene-change handling from running.
    /// </summary>
    public override void OnClientSceneChanged(NetworkConnection conn)
    {

    }


    public override void OnClientConnect(NetworkConnection conn)
    {

        // Asks the server for a player with controller id 0, which arrives in OnServerAddPlayer as
        // playerControllerId.
        ClientScene.AddPlayer(client.connection, 0);

    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        if (PlayerPrefs.GetInt("Host") == 1)
        {
            Transform temp =  transform;
            Vector3 newGuy;
            // rules[0] names the map and rules[4] is parsed as a bool; for example
            // "Jungle,x,x,x,False" spawns at the jungle marker with a random offset.
            string[] rules = PlayerPrefs.GetString("Rules").Split(',');
            GameManager manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

            switch(rules[0])
            {
                case "Garden":
                    // Each map's spawn marker is the third child of its first child; a map name
                    // that matches no case leaves temp at this object's own transform.
                    temp = manager.garden.transform.GetChild(0).GetChild(2);
                    break;
                case "Castle":
                    temp = manager.castle.transform.GetChild(0).GetChild(2);
                    break;
                case "City":
                    temp = manager.city.transform.GetChild(0).GetChild(2);
                    break;
                case "SkiLift":
                    temp = manager.skiLift.transform.GetChild(0).GetChild(2);
                    break;
                case "Jungle":
                    temp = manager.jungle.transform.GetChild(0).GetChild(2);
                    break;
                case "Arena":
                    temp = manager.arena.transform.GetChild(0).GetChild(2);
                    break;
            }

            bool rounded = bool.Parse(rules[4]);
            if (!rounded)
            {
                newGuy = temp.position;
                // Integer Range excludes its maximum, so each axis shifts by a whole number from
                // -3 to 2.
                newGuy.x += UnityEngine.Random.Range(-3, 3);
                newGuy.z += UnityEngine.Random.Range(-3, 3);
                GameObject player = (GameObject)Instantiate(Resources.Load("Prefabs/Player", typeof(GameObject)), newGuy, temp.rotation);
                NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
            } else
            {
                GameObject player = (GameObject)Instantiate(Resources.Load("Prefabs/Player", typeof(GameObject)), new Vector3(100, 0,100), temp.rotation);
                NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
            }

            temp.gameObject.SetActive(false);
        }
    }
}
