/*
 * Keeps a networked ball in play and scores goals when it reaches a net. It remembers who last
 * touched it, either a player directly or the source of a projectile. On the server, a net contact
 * reports an objective for that hitter, sends every player back to spawn, recentres the ball and
 * plays the score sound on clients.
 */
using UnityEngine;
using UnityEngine.Networking;

public class DroneBall : NetworkBehaviour
{
    public GameManager manager;
    public GameObject lastHitter;
    
    // Use this for initialization
    void Start()
    {
        if (isServer)
        {
            manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (isServer)
        {
            // A ball that falls below y -5 is lifted to y 0.2 at the same x and z.
            if(transform.position.y<-5)
            {
                transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
            }
        }
    }
    private void OnCollisionEnter(Collision collision)
    {
        if(collision.collider.tag=="Player")
        {
            lastHitter = collision.collider.gameObject; 
            
        } else if(collision.collider.tag=="Projectile")
        {
            lastHitter = collision.collider.GetComponent<CustomProjectile>().source;
        }
        else if(collision.collider.tag=="Net" && isServer)
        {
            // Only the server, where manager is found, scores and resets.
            // A net named "Blue" scores for Blue; any other net scores for Red.
            if (collision.collider.name == "Blue")
            {
                manager.Objective("Blue", 1, lastHitter);
            } else
            { 
                manager.Objective("Red", 1, lastHitter);
            }
            
            foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
            {
                player.GetComponent<Health>().BackToSpawn();
            }
            // Clearing the velocity before moving the ball to (0, 0.15, 0) keeps it from carrying
            // its old speed into the restart.
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            transform.position = new Vector3(0, 0.15f, 0f);
            RpcPlayScore();
        }
    }


    [ClientRpc]
    void RpcPlayScore()
    {
        GetComponent<AudioSource>().Play();
    }

}
