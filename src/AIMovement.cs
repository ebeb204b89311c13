using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AIMovement : NetworkBehaviour
{
    // movement stuff
    public CharacterController controller;
    public Health health;
    public GameObject target;
    public bool flyer;
    public bool stayByHome;
    public Vector3 dest;
    public Vector3 home;

    // stats
    public bool aggressive = true;
    public float aggroRange = 2;
    public float speed = 0.3f;
    public float wanderRange = 3;
    public float stopRange = 0.5f;

    // animator
    public Animator anim;
    public Vector3 customRotation;

    void Start()
    {
        // look in the custom direction in the inspector
        if (customRotation != Vector3.zero)
        {
            transform.rotation = Quaternion.Euler(customRotation);
        }

        // only run on server
        if (!isServer)
        {
            enabled = false;
        }

        // find some stuff for movement
        controller = GetComponent<CharacterController>();
        health = GetComponent<Health>();
        dest = transform.position;

        // move in a random direction
        dest.x += UnityEngine.Random.Range(-wanderRange, wanderRange);
        dest.z += UnityEngine.Random.Range(-wanderRange, wanderRange);

        // keep local position if flying
        if (flyer)
        {
            dest.y = 0;
        }
        if (stayByHome)
        {
            home = transform.position;
        }
        // start the movement coroutine
        StartCoroutine(AggroWander());
    }

    void Update()
    {
        // keep y constant
        dest.y = transform.position.y;

        // stop moving if dead
        if (GetComponent<Health>().health <= 0)
        {
            enabled = false;
        }

        // destroy if off the map
        if (transform.position.y < -1)
        {
            target = null;
            NetworkServer.Destroy(gameObject);
        }

        if (target != null)
        {
            // head towards our target
            dest = target.transform.position;
            dest.y = transform.position.y;

            // go home if too far from land
            if (stayByHome)
            {
                // Leash radius is half again the wander range: with wanderRange 3 the target is
                // dropped beyond 4.5 units from home.
                if (Vector3.Distance(transform.position, home) > wanderRange * 1.5f)
                {
                    target = null;
                    GetComponent<Turret>().target = null;
                    dest = home;
                    dest.y = transform.position.y;
                }
            }
        }
        // change target to a player if using swarm gamemode
        else if (GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().gamemode == "Swarm" && GameObject.FindGameObjectWithTag("Player") != null)
        {
            var players = GameObject.FindGameObjectsWithTag("Player");
            // The int overload of Random.Range excludes the max, so the index is 0 to Length-1;
            // the tag check above guarantees at least one player.
            target = players[UnityEngine.Random.Range(0, players.Length)];
        }

        // head towards our target
        if (Vector3.Distance(transform.position, dest) > stopRange)
        {
            // stop if no speed
            if (speed == 0)
            {
                // Returning here also skips the walk animation and the flyer height reset below.
                return;
            }
            transform.LookAt(dest);
            if (flyer)
            {
                // Move applies no gravity and moves at once, so the step is scaled by the frame
                // time; speed 0.3 moves 1.5 units a second (0.03 per 0.02 s frame) times speedMod.
                controller.Move(transform.forward * (speed * 5f * Time.deltaTime) * health.speedMod);
            }
            else
            {
                // SimpleMove takes units per second and applies gravity itself.
                controller.SimpleMove(transform.forward * speed * health.speedMod);
            }

            // trigger walk anim if one is assigned
            if (anim != null)
            {
                anim.SetBool("Walk", true);
            }
        }

        // reached dest
        else if (anim != null)
        {
            anim.SetBool("Walk", false);
        }

        // reset 0 position if flying
        if (flyer)
        {
            // Flyers are pinned to y = 0 every frame.
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        }
    }

    IEnumerator AggroWander()
    {
        // begin after a random delay to avoid the function being called twice
        yield return new WaitForSeconds(UnityEngine.Random.Range(3, 6));
        GameObject closest = null;

        // look for targets
        if (aggressive)
        {
            // find the closest player
            var len = aggroRange;
            // len starts at aggroRange, so only players strictly inside that range can be picked.
            foreach(GameObject player in GameObject.FindGameObjectsWithTag("Player"))
            {
                // get the distance to the player
                var tempDist = Vector3.Distance(player.transform.position, transform.position);
                // find the closest player
                if(tempDist < len)
                {
                    len = tempDist;
                    closest = player;
                }
            }
        }

        // forget dest and move to the target
        if (closest != null && GetComponent<Turret>() != null)
        {
            target = closest;
            GetComponent<Turret>().target = target;
        }
        
        // keep wandering if we don't have a destination
        else if (target == null)
        {
            // wander around a bit
            if (Vector3.Distance(transform.position, dest) <= stopRange)
            {
                // wander near home if stayByHome is on
                if (stayByHome)
                {
                    // move in a random direction near home
                    dest = home;
                    dest.x += UnityEngine.Random.Range(-wanderRange, wanderRange);
                    dest.z += UnityEngine.Random.Range(-wanderRange, wanderRange);
                    dest.y = transform.position.y;
                }
                else
                {
                    // move in a random direction
                    dest = transform.position;
                    dest.x += UnityEngine.Random.Range(-wanderRange, wanderRange);
                    dest.z += UnityEngine.Random.Range(-wanderRange, wanderRange);
                }

                // keep at ground level if flying
                if (flyer)
                {
                    dest.y = 0;
                }
            }
        }
        // restart the wander coroutine
        StartCoroutine(AggroWander());
    }

    // for when something launches the zombie
    public void AddForce(Vector3 force)
    {
        StartCoroutine(Forced(force));
    }

    IEnumerator Forced(Vector3 force)
    {
        // disable controller while launching
        GetComponent<CharacterController>().enabled = false;
        GetComponent<Rigidbody>().useGravity = false;
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().AddForce(force);
        yield return new WaitForSeconds(0.5f);
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Rigidbody>().useGravity = true;
        GetComponent<CharacterController>().enabled = true;
    }
}
