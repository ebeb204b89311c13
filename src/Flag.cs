/*
 * Runs a capture-the-flag flag on every machine. Each frame it finds the local player and aims
 * that player's Target and Objective pointer objects. It also shows a pickup prompt when the
 * player stands nearby and detects when a carried flag reaches its capture point. A flag counts as
 * carried while it is parented. A capture reports an objective on the server, plays a sound and
 * destroys the flag. The colour is set on the server and pushed to clients by RPC, and a dropped
 * flag left unparented is removed after 20 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Flag : NetworkBehaviour
{
    public MeshRenderer mesh;
    public Canvas display;
    public string flagColor = "Neutral";
    public GameObject player;
    public GameObject capPoint;
    public GameObject targetPointer, objectivePointer;
    bool captured;
    IEnumerator reset;

    // Update is called once per frame
    void Update()
    {
        if(transform.parent==null && player != null)
        {
            if (player.GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                // The prompt appears only for a neutral flag or another team's flag, within 1.5
                // units, turned to face the local camera.
                if (flagColor != player.GetComponent<Health>().teamColor || flagColor == "Neutral")
                {
                    display.enabled = Vector3.Distance(transform.position, player.transform.position) < 1.5f;
                    if (display.worldCamera == null)
                        display.worldCamera = player.GetComponent<Movement>().cam;
                    display.transform.rotation = player.GetComponent<Movement>().cam.transform.rotation;
                }
            }
        }
        else
            display.enabled = false;

        if(targetPointer == null) // this should only happen if it is local tho becuase of the pickup function
        {
            // Until the pointers are found, the flag searches all players each frame for the local
            // one; the objective pointer is enabled only for team-coloured flags.
            foreach (GameObject p in GameObject.FindGameObjectsWithTag("Player"))
            {
                if (p.GetComponent<NetworkIdentity>().isLocalPlayer)
                {
                    player = p;
                    targetPointer = p.transform.Find("Target").gameObject;
                    objectivePointer = p.transform.Find("Objective").gameObject;
                    targetPointer.SetActive(true);
                    if(flagColor=="Blue"||flagColor=="Red")
                    {
                        objectivePointer.SetActive(true);
                    }
                }
            }
        }
        else
        {
            // A neutral flag points the local player at the flag, or at the capture point once
            // that player carries it.
            if (flagColor == "Neutral")
            {
                if (transform.parent == null)
                {
                    targetPointer.transform.LookAt(transform.position);
                }
                else if (transform.parent.gameObject == player)
                {
                    targetPointer.transform.LookAt(capPoint.transform.position);
                }
                else
                {
                    targetPointer.transform.LookAt(transform.position);
                }
            }
            else
            {
                // For a team flag, a player on that team tracks it with the objective pointer.
                // Others track it with the target pointer until they carry it, and then look at
                // the capture point.
                if (player.GetComponent<Health>().teamColor == flagColor)
                {
                    Debug.Log("obj pointer should point to " + flagColor);
                    objectivePointer.transform.LookAt(transform.position);
                    // if the flag is at my team sspawn look at the flag
                } else if (transform.parent == null || transform.parent.gameObject != targetPointer.transform.root.gameObject)
                {
                    targetPointer.transform.LookAt(transform.position);
                } else
                {
                    targetPointer.transform.LookAt(capPoint.transform.position);
                }
            }
        }

        if(capPoint==null)
        {
            // The capture point is the child of the active map tagged CapturePoint whose name
            // matches flagColor; for example, a Blue flag uses the point named Blue.
            foreach (Transform t in GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().activeMap.transform)
                if (t.tag == "CapturePoint" && t.name==flagColor)
                    capPoint = t.gameObject;
        }
        else if (transform.parent != null && Vector3.Distance(transform.position, capPoint.transform.position) < 1 && !captured)
        {
            // Only the server reports the capture, crediting whoever is carrying the flag;
            // captured stops it from reporting again while the sound plays.
            if (isServer)
                GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().Objective("Capture", 1, transform.parent.gameObject);
            if (flagColor == "Neutral")
            {
                targetPointer.SetActive(false);
                
            } else
            {
                if (player.GetComponent<Health>().teamColor == flagColor)
                {
                    objectivePointer.SetActive(false);
                }
                else
                {
                    targetPointer.SetActive(false);
                }
            }

            captured = true;
            StartCoroutine(PlayCaptureSound());
        }
        }

    public void PickupFlag()
    {
        foreach (GameObject p in GameObject.FindGameObjectsWithTag("Player"))
            if (p.GetComponent<NetworkIdentity>().isLocalPlayer)
                p.GetComponent<Stats>().PickupItem(gameObject);
    }

   

    public void SetFlagColor(string color)
    {
        RpcSetFlag(color);
    }

    [ClientRpc]
    void RpcSetFlag(string color)
    {
        flagColor = color;

        // The material is loaded by name from a Resources folder path, for example Colors/Red for
        // a red flag.
        mesh.material = Resources.Load("Colors/"+flagColor) as Material; // set on server, give to clients
    }

    public void FlagDropped()
    {
        // A new drop starts a new 20 s window.
        if (reset != null)
            StopCoroutine(reset);
        reset = FlagReset();
        StartCoroutine(reset);
    }
    IEnumerator FlagReset()
    {
        yield return new WaitForSeconds(20);
        // A flag picked up again within the 20 seconds has a parent and is kept.
        if (transform.parent == null)
            NetworkServer.Destroy(gameObject);
    }

    [Server]
    public void Redraw()
    {
        // Re-sends the server's current colour through the same RPC, so clients reapply flagColor
        // and its material.
        SetFlagColor(flagColor);
    }



    IEnumerator PlayCaptureSound()
    {
        GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/FlagCap") as AudioClip;
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(1f);
        // The one-second wait lets the capture sound start before the server removes the flag on
        // every machine.
        NetworkServer.Destroy(gameObject);
    }

    public void PlayStolen()
    {

        RpcPlayStolen();
    }

    [ClientRpc]
    void RpcPlayStolen()
    {

            GetComponent<AudioSource>().Play();

    }
}
