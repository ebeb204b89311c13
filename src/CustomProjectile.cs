/*
 * Drives a fired projectile. Its flight, damage and explosions are resolved on the server, while
 * clients mostly see effects. Start sets the velocity or locks onto a target ahead, and Update
 * steers homing shots. OnCollisionEnter applies hit damage and makes the projectile stick or fall.
 * Timer enables collisions after a delay and ends the flight. Explode detonates either right away
 * or, for projectiles stuck in a target, after explDelay, and RpcExplode shows the blast on
 * clients.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


public class CustomProjectile : NetworkBehaviour
{
    public GameObject source;
    public GameObject target;
    public Rigidbody body;
    public float speed, damage, lifeSpan;
    public float explDelay, explRadius, explDamage, starter;
    public float turnRate;
    public bool isHoming, doesExplode, outOfFuel, sticksToTarget, isSaw;
    public bool isBallista;
    Quaternion setRot;
    bool exploding;

    public ParticleSystem trail, explosion;
    public AudioSource impact, explode;
    public MeshRenderer mesh;
    public new Collider collider;


    private void Start()
    {
        if(GetComponent<AudioSource>() != null)
        {
            AudioSource[] voice = GetComponents<AudioSource>();
            foreach(AudioSource source in voice)
            {
                // Every AudioSource on the projectile takes its volume from the EffectsVol setting
                // in PlayerPrefs.
                source.volume = source.volume = PlayerPrefs.GetFloat("EffectsVol");
            }
        }

        // Collisions stay off until Timer has waited starter seconds.
        body.detectCollisions = false;

        // Unity still sends collision messages to disabled behaviours, which is why
        // OnCollisionEnter checks isServer again.
        if (!isServer)
            enabled = false; // since it's just a projectile projection or something
        else if (collider != null)
            collider.enabled = true;

        if (!isHoming)
            body.velocity = transform.forward * speed;
        else
        {
            RaycastHit hit;

            // A sphere of radius 1 swept 100 units forward checks the first thing it hits; only a
            // Player or Enemy becomes the target, and only when no target was set beforehand.
            if (target == null && Physics.SphereCast(transform.position, 1, transform.forward, out hit, 100f))
            {
                if (hit.collider.tag == "Player" || hit.collider.tag == "Enemy")
                {
                    target = hit.collider.gameObject;

                    StartCoroutine(Homing());
                }
            }
        }
        StartCoroutine(Timer());
    }

    private void Update()
    {
        if (isHoming && !outOfFuel)
        {
            if (target != null)
            {
                setRot = Quaternion.LookRotation(target.transform.position - transform.position);
                // The lerp factor is deltaTime times turnRate, so turnRate 5 at 50 fps closes 10%
                // of the remaining angle each frame; speed is then reapplied along the new
                // heading.
                transform.rotation = Quaternion.Lerp(transform.rotation, setRot, Time.deltaTime * turnRate);
                body.velocity = transform.forward * speed;
            }
            else
            {
                body.velocity = transform.forward * speed;
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (name.Contains("Fist") && collision.collider.name.Contains("Fist"))
            Debug.Log("Fist bump");

       
            // Projectile-on-projectile contacts and every client stop here; only the server
            // resolves hits.
            if (!isServer || collision.collider.tag == "Projectile")
                return;

        if(impact != null)
            impact.Play();
        
        // The impact sound still plays when the shooter is hit, but the shooter takes no other
        // effect.
        if (collision.collider.gameObject == source)
            return;
        
        if (!isSaw)
        {
            if (sticksToTarget) // since this doesn't need to keep track, it's faster on clients too
            {
                if (collision.collider.tag == "Player" || collision.collider.tag == "Enemy")
                {
                    // Parenting to the victim and making the body kinematic carries the projectile
                    // along with that victim.
                    transform.parent = collision.collider.transform; 

                    body.isKinematic = true;
                    body.detectCollisions = false;
                    body.useGravity = false;
                    body.velocity = Vector3.zero;
                }
            }
            else
            {
                body.drag = 0.8f;
                body.useGravity = true;
                body.constraints = RigidbodyConstraints.None;
            }
        }

        if ((collision.collider.tag == "Player" || collision.collider.tag == "Enemy") && collision.collider.gameObject != source)
            collision.collider.GetComponent<Health>().GetDamaged(damage, source);

        if (isSaw)
            body.drag *= 1;
        else
            body.drag = 1.5f;
        // Each hit halves the damage for the next one, so a base of 20 deals 20, then 10, then 5.
        damage *= 0.5f;

        if(doesExplode && !exploding)
        {
            // Only the first collision starts the explosion; later bounces leave it be.
            exploding = true;
            StartCoroutine(Explode());
        }
    }
    
    IEnumerator Homing()
    {
        yield return new WaitForSeconds(1f);
        // Homing steers for the first second. After that it alternates half a second unlocked and
        // half a second locked; with lifeSpan 3 the loop runs three times, about three seconds.
        GameObject temp = target;
        target = null;
        for (int i = 0; i < lifeSpan; i++)
        {
            yield return new WaitForSeconds(0.5f);
            target = temp;
            yield return new WaitForSeconds(0.5f);
            target = null;
        }
    }

    IEnumerator Timer()
    {
        yield return new WaitForSeconds(starter);

        body.detectCollisions = true; // give a little time for the player to throw it forward before enabling collisions

        // With starter 0.2 and lifeSpan 5, collisions turn on at 0.2 s and an unparented
        // projectile starts to fall at 5 s.
        yield return new WaitForSeconds(lifeSpan - starter);
        if(transform.parent == null)
        {
            body.drag = 0.8f;
            body.useGravity = true; // gravity is turned off sometimes to prevent dissapintment?
            body.constraints = RigidbodyConstraints.None; // sometimes if it bounces too much the constraints keep it from bouncing
            if (isSaw)
                body.detectCollisions = false;
        }
        yield return new WaitForSeconds(2);
        // Two seconds after that, non-exploding projectiles are destroyed; exploding ones remain
        // and only stop steering through outOfFuel.
        if (!isHoming && !doesExplode)
            Destroy(gameObject);
        if (isHoming && !doesExplode)
            Destroy(gameObject);
        outOfFuel = true;

    }

    public void TriggerExplosion()
    {
        // Stopping Timer and Homing and clearing sticksToTarget sends Explode straight into its
        // immediate branch.
        StopAllCoroutines();
        sticksToTarget = false; // just so the collider stuff doesnt mess with things
        StartCoroutine(Explode());
    }


    IEnumerator Explode()
    {
        if (!sticksToTarget)
        {
            RpcExplode();
            body.detectCollisions = false;
            foreach (Collider col in Physics.OverlapSphere(transform.position, explRadius))
            {
                if (col.tag == "Player" || col.tag == "Enemy")
                {
                    // Damage is explDamage * explRadius / distance, with distance clamped to at
                    // least 1. With explDamage 10 and radius 5, a target at 2 units takes 25, and
                    // anything closer than 1 unit takes 50.
                    float distanceMod = Vector3.Distance(col.transform.position, transform.position);
                    if (distanceMod < 1)
                        distanceMod = 1;
                    if (col.gameObject != source)
                        col.GetComponent<Health>().GetDamaged(explDamage * explRadius / distanceMod, source);
                }
            }
            // Pushback waits one frame after the damage pass and then affects every rigidbody in
            // range, not only Player or Enemy.
            yield return new WaitForSeconds(0);

            foreach (Collider col in Physics.OverlapSphere(transform.position, explRadius))
            {
                if (col.GetComponent<Rigidbody>() != null)
                {
                    float distanceMod = Vector3.Distance(col.transform.position, transform.position);
                    if (distanceMod < 1)
                        distanceMod = 1;
                    col.GetComponent<Rigidbody>().AddExplosionForce(explDamage, transform.position, explRadius);
                }
                    }
            yield return new WaitForSeconds(2);
            Destroy(gameObject);
        }
        else // Ballista projectile
        {
            yield return new WaitForSeconds(explDelay);
            RpcExplode();

            // A stuck ballista bolt sets off every other exploding projectile that shares its
            // parent; each of those explodes at once through TriggerExplosion.
            if (isBallista && transform.parent != null)
                foreach (Transform t in transform.parent)
                    if (t.tag == "Projectile" && 
                        t.GetComponent<CustomProjectile>() != null && 
                        t.gameObject != this.gameObject &&
                        t.GetComponent<CustomProjectile>().doesExplode)
                    {
                        t.GetComponent<CustomProjectile>().TriggerExplosion();
                        Debug.Log("Triggered Explosion!");
                    }

            body.detectCollisions = false;
            foreach (Collider col in Physics.OverlapSphere(transform.position, explRadius))
            {
                if (col.tag == "Player" || col.tag == "Enemy")
                {
                    float distanceMod = Vector3.Distance(col.transform.position, transform.position);
                    if (distanceMod < 1)
                        distanceMod = 1;
                    if (col.gameObject != source)
                        col.GetComponent<Health>().GetDamaged(explDamage * explRadius / distanceMod, source);
                    // In this branch only Player and Enemy colliders are pushed, using ten times
                    // explDamage as the force.
                    col.GetComponent<Rigidbody>().AddExplosionForce(explDamage * 10, transform.position, explRadius);
                }
            }
            yield return new WaitForSeconds(2);
            Destroy(gameObject);
        }
    }

    [ClientRpc]
    void RpcExplode()
    {
        if (trail != null)
            trail.Stop();
        if (explosion != null)
            explosion.Play();
        if (mesh != null)
            mesh.enabled = false;
        if (explode != null)
            explode.Play();
    }

}
