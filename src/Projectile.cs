/*
 * A networked shot pushed along its forward axis by its Rigidbody. Only the server keeps Update
 * running and turns on the collider. Each frame it casts a ray or a sphere 0.5 units ahead, pushes
 * any rigidbody it hits, and damages Player or Enemy targets other than its source. A spent shot
 * is moved to y = -50 rather than destroyed. Timer then lets it fall and destroys it.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class Projectile : NetworkBehaviour {
    [HideInInspector]
	public GameObject source;
	[HideInInspector]
	public GameObject lastTargetStruck;
	[HideInInspector]
	public Rigidbody body;
	public float speed;
	public float damage;
	public float lifeSpan;
	public float force;
    /// <summary>
    /// Filled by whichever cast Update runs, and read in the same frame.
    /// </summary>
    RaycastHit hit;
    public bool canPenetrate;
    public bool needsSphereCast;
	public Collider collider;
	void Start () {
		if (GetComponent<AudioSource>() != null) {
			foreach (AudioSource audio in GetComponents<AudioSource>()) {
				// PlayerPrefs.GetFloat returns 0 when "EffectsVol" has never been saved, which
				// mutes the shot.
				audio.volume = PlayerPrefs.GetFloat("EffectsVol");
			}
		}

		// Clients disable this component, so only the server detects hits and applies damage.
		if (!isServer) {
			enabled = false;
		} else {
			if (collider != null) {
				collider.enabled = true;
			}
		}
		body.velocity = transform.forward * speed;
		StartCoroutine(Timer());
	}

	void Update () {
		// Knockback fades by 100 units per second. A force of 50 is gone after about half a
		// second.
		if (force > 0) {
			force -= Time.deltaTime * 100;
		}

        if (!needsSphereCast)
        {

            if (Physics.Raycast(transform.position, transform.forward, out hit, .5f))
            {
                if (hit.collider.GetComponent<Rigidbody>() != null)
                {
                    // Targets with Health get a plain forward-and-up push. Other rigidbodies get
                    // twice the force as an impulse along the shot's own up axis.
                    if (hit.collider.GetComponent<Health>() != null)
                    {
                        hit.collider.GetComponent<Rigidbody>().AddForce(transform.forward * force + Vector3.up * force);
                    }
                    else
                    {
                        hit.collider.GetComponent<Rigidbody>().AddForce(transform.forward * force * 2 + transform.up * force * 2, ForceMode.Impulse);
                    }
                }

                if (hit.collider.tag == "Player" || hit.collider.tag == "Enemy")
                {
                    // The last target struck is not hurt again while the short ray still touches
                    // it on later frames.
                    if (hit.collider.gameObject != source && hit.collider.gameObject != lastTargetStruck)
                    {
                        hit.collider.GetComponent<Health>().GetDamaged(damage, source);
                        lastTargetStruck = hit.collider.gameObject;

                        if (canPenetrate)
                        {
                            // Each hit on a penetrating shot leaves 60% of the damage and 90% of
                            // the speed. Starting at 10 damage, the hits deal 10, 6, 3.6, 2.16 and
                            // 1.296. The fifth leaves 0.78, which is below 1, so the shot is
                            // removed.
                            damage *= .6f;
                            speed *= .9f;
                            body.velocity = transform.forward * speed;
                            if (damage < 1)
                            {
                                transform.position = new Vector3(transform.position.x, -50f, transform.position.z);
                            }
                        }
                        else
                        {
                            transform.position = new Vector3(transform.position.x, -50f, transform.position.z);
                        }
                    }
                }
                else
                {
                    // Hitting anything that is not a Player or an Enemy ends the shot, even one
                    // that can penetrate.
                    transform.position = new Vector3(transform.position.x, -50f, transform.position.z);
                }
            }

        }else
        {
            // The 0.35-radius sphere catches targets a thin ray would miss. Here every rigidbody
            // gets the same plain forward push.
            if (Physics.SphereCast(transform.position, .35f, transform.forward, out hit, .5f))
            {
                if (hit.collider.GetComponent<Rigidbody>() != null)
                {
                    hit.collider.GetComponent<Rigidbody>().AddForce(transform.forward * force);
                }

                if (hit.collider.tag == "Player" || hit.collider.tag == "Enemy")
                {
                    if (hit.collider.gameObject != source && hit.collider.gameObject != lastTargetStruck)
                    {
                        Debug.Log(hit.collider);
                        hit.collider.GetComponent<Health>().GetDamaged(damage, source);
                        lastTargetStruck = hit.collider.gameObject;

                        if (canPenetrate)
                        {
                            damage *= .6f;
                            speed *= .9f;
                            body.velocity = transform.forward * speed;
                            if (damage < 1)
                            {
                                transform.position = new Vector3(transform.position.x, -50f, transform.position.z);
                            }
                        }
                        else
                        {
                            transform.position = new Vector3(transform.position.x, -50f, transform.position.z);
                        }
                    }
                }
                else
                {
                    transform.position = new Vector3(transform.position.x, -50f, transform.position.z);
                }
            }
        }
	}

	/// <summary>
	/// Once lifeSpan has passed, the shot gets drag and gravity so it drops. One second later it is
	/// destroyed on this instance only.
	/// </summary>
	IEnumerator Timer () {
		yield return new WaitForSeconds(lifeSpan);
		body.drag = 1.5f;
		body.useGravity = true;
		body.constraints = RigidbodyConstraints.FreezeRotation;
		yield return new WaitForSeconds(1f);
		Destroy (this.gameObject);
	}
}
