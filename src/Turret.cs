/*
 * Drives a unit's attacks on the server. Update measures the distance to the target and checks
 * four independent cooldowns: melee, primary fire, missiles and minion spawning. A range of 0
 * turns an attack off, and each cooldown is rate times fireRateStat. A triggered attack waits
 * attackDelay, then either spawns projectile prefabs through Shoot and SpawnBullets, or runs a
 * beam that raycasts ten times for direct damage. Clients get the attack animation and the beam
 * visuals through RPCs. An ammo of -1 never runs down; an ammo of 0 halts every attack.
 */
using UnityEngine;
using System.Collections;
using DigitalRuby.LightningBolt;
using UnityEngine.Networking;

public class Turret : NetworkBehaviour 
{
	public GameObject target;
	private Vector3 targetPosition;
    public Transform turret;

	public bool deathOnContact;
	public float meleeDam;
	public bool isParticle;
	public string projectile;
	public string missile;

	public float meleeRange;
	public float fireRange;
	public float missileRange;

	public float meleeRate;
	public float fireRate;
	public float missileRate;

	[HideInInspector]
	public float nextMelee;
	[HideInInspector]
	public float nextFire;
	[HideInInspector]
	public float nextMissile;

	public float gunAcc = 1f;
	public float misAcc = 1f;
	public int gunBurst = 1;
	public int misBurst = 1;
	public float gunDelay = 1f;
	public float misDelay = 1f;

	public bool mobileSpawner; 
	public bool isEnemy; 

	public float spawnRange; 
	public float nextSpawn;
	public float spawnRate = 3;

	public int ammo = -1;
	public int maxAmmo = 1;

	public float fireRateStat = 1;
	public float attackDelay = 0f;

	public ParticleSystem particles;
	public AudioSource shootSound;

	public GameObject lightning;
	public Animator anim;
	public string gunName;
	/// <summary>
	/// These hold the running beam and visual coroutines so that a new start can stop the old one
	/// first.
	/// </summary>
	IEnumerator beam, effect;

	void Start()
	{
        // Without a separate turret part, the unit itself is turned to aim, and shots start from
        // its own position.
        if (turret == null)
        {
            turret = transform;
        }
	}


	// Update is called once per frame
	void Update () 
	{
		// Disabling stops later frames, but the rest of this frame still runs.
		if(GetComponent<Health>().health <= 0)
		{
			enabled = false;
		}

        if (target == null || !isServer)
			return;

		// The target is projected onto y 0; Shoot and ActivateParticles aim at this stored point.
		targetPosition = target.transform.position;
		targetPosition.y = 0;

		// SpawnBullets and FireRaptors only decrement ammo when it is positive or non-negative, so
		// a negative value means unlimited; at exactly 0, melee and spawning stop too.
		if (ammo == 0)
			return;

		// Each check uses its own timer, so melee, gun, missile and spawn can all fire in the same
		// frame.
		if (Time.time > nextMelee && meleeRange > 0 && Vector3.Distance(transform.position, targetPosition) < meleeRange) 
		{
			if (anim != null)
				RpcAttackAnimation ();
			// With meleeRate 2 and fireRateStat 0.5, the next melee is allowed 1 second later; a
			// lower fireRateStat means faster attacks.
			nextMelee = Time.time + meleeRate * fireRateStat;
			StartCoroutine(MeleeAttack());
		}

		if (Time.time > nextFire && fireRange > 0 && Vector3.Distance(transform.position, targetPosition) < fireRange) 
		{
			if (anim != null)
				RpcAttackAnimation ();
			nextFire = Time.time + fireRate * fireRateStat;
			StartCoroutine(PrimaryAttack());
		}

		if (Time.time > nextMissile && missileRange > 0 && Vector3.Distance(transform.position, targetPosition) < missileRange) 
		{
			if (anim != null)
				RpcAttackAnimation ();
			// The missile name "Raptor" switches to the multi-target swarm salvo; both paths use
			// the same cooldown.
			if (missile != "Raptor")
			{
				nextMissile = Time.time + missileRate * fireRateStat;
				StartCoroutine (SecondaryAttack ());
			}
			else
			{
				nextMissile = Time.time + missileRate * fireRateStat;
				StartCoroutine (FireRaptors ());
			}

		}

		if (Time.time > nextSpawn && spawnRange > 0 && Vector3.Distance(transform.position, targetPosition) < spawnRange) 
		{
			if (anim != null)
				RpcAttackAnimation ();
			nextSpawn = Time.time + spawnRate * fireRateStat;
			// A unit with spawnRange above 0 needs a Spawner component.
			GetComponent<Spawner> ().ForceCheck ();
		}
	}

	void Shoot(string prefab, float acc = 1, int burst = 1, float delay = 0.1f)
	{
		// A dead target is dropped, from the AIPlayer as well if it shares it, and this shot is
		// skipped.
		if (target != null && target.GetComponent<Health>() != null && target.GetComponent<Health>().health <= 0)
        {
            if (GetComponent<AIPlayer>() != null && GetComponent<AIPlayer>().target == target)
            {
                GetComponent<AIPlayer>().target = null;
            }
            target = null;
            return;
        }
        turret.transform.LookAt(targetPosition);
		StartCoroutine(SpawnBullets(prefab, acc, burst, delay));

	}

	IEnumerator SpawnBullets(string prefab, float acc, int burst, float delay)
	{
		if (shootSound != null && shootSound.clip != null)
			shootSound.Play ();
		
		for (int i = 0; i < burst; i++) 
		{
			// Limited ammo ends the burst at 0; unlimited ammo skips the count entirely.
			if (ammo >= 0) 
			{
				if (ammo <= 0) 
				{
					ammo = 0;
					break;
				}
				ammo--;
			}
			// Spread grows as accuracy falls: acc 0.8 gives up to ±10 degrees on yaw and roll, and
			// acc 1 gives none; pitch is always 0.
			Quaternion aimD = Quaternion.Euler(0f, turret.transform.eulerAngles.y + Random.Range(-(1f - acc) * 50F, (1f - acc) * 50F),
				turret.transform.eulerAngles.z + Random.Range(-(1f - acc) * 50F, (1f - acc) * 50F));
            Vector3 pos = turret.position;
            pos.y = 0;
			// Projectiles start at ground height, 0.2 units ahead of the turret along the aim.
			var proj = Instantiate (Resources.Load (prefab, typeof(GameObject)), pos + aimD * Vector3.forward * 0.2f, aimD) as GameObject;
			// The prefab must carry Projectile or CustomProjectile so that hits can be credited to
			// this unit.
			if (proj.GetComponent<Projectile> () != null)
				proj.GetComponent<Projectile> ().source = gameObject;
			else
				proj.GetComponent<CustomProjectile> ().source = gameObject;
			NetworkServer.Spawn (proj);

			// With delay 0, no wait happens, so the whole burst spawns in one frame.
			if (delay > 0)
				yield return new WaitForSeconds (delay * fireRateStat);
		}
	}

	IEnumerator FireRaptors()
	{
		// One sweep, radius 3 and length 8, is taken up front and reused for every salvo.
		RaycastHit[] hits = Physics.SphereCastAll (turret.transform.position, 3, turret.transform.forward, 8);
		int count = 0;

		for (int j = 0; j < misBurst; j++) 
		{
			// Each salvo sends at most four swarmers, one per valid hit, each given that collider
			// as its target.
			count = 0;
			foreach(RaycastHit hit in hits)
			{
				if (count < 4) 
				{
					// Enemies are valid targets only when this unit is an AIPlayer; one destroyed since the
					// sweep is skipped.
					if (hit.collider != null && (hit.collider.tag == "Player" || (hit.collider.tag == "Enemy" && GetComponent<AIPlayer>() != null))) 
					{
						if (hit.collider.gameObject != gameObject) 
						{
							// A negative ammo count means unlimited; the salvo ends when ammo runs out.
							if (ammo == 0)
								yield break;
							if (ammo > 0)
								ammo--;
							count++;
							var proj = Instantiate (Resources.Load ("Prefabs/Projectiles/Enemy Swarmer", typeof(GameObject)), transform.position + turret.transform.forward * 0.5f, turret.transform.rotation) as GameObject;
							proj.GetComponent<CustomProjectile> ().source = gameObject;
							proj.GetComponent<CustomProjectile> ().target = hit.collider.gameObject;
							NetworkServer.Spawn (proj);
							yield return new WaitForSeconds (0.2f);	
						}

					}
				}
				else
					break;
			}

			// Salvos are 0.2 s apart, on top of 0.2 s between missiles.
			yield return new WaitForSeconds (0.2f);	
		}
	}

	IEnumerator ActivateParticles()
	{
		// Visuals go to clients, while damage stays on the server: ten raycasts, 0.1 ×
		// fireRateStat apart, span about the same time as ShowParticles' 1 × fireRateStat display.
		turret.transform.LookAt(targetPosition);
		RpcShowParticles ();
		// The projectile name selects reach and damage per tick: Lightning Gun 2.5/5, Flamethrower
		// 3/6, Fusion Pump 4/8 and Hydrant 3/2 with a push. So a Lightning Gun beam that lands
		// every tick deals 50.
		if (projectile == "Lightning Gun") 
		{
			for(int i = 0; i < 10; i++)
			{
				RaycastHit hit;
				Debug.DrawRay(turret.transform.position + turret.transform.forward * 0.2f, turret.transform.forward, Color.black,10);
				if (Physics.Raycast(turret.transform.position + turret.transform.forward * 0.2f, turret.transform.forward, out hit, 2.5f))
				{
					print (hit.collider.name);
					if(hit.collider.tag == "Player" || hit.collider.tag == "Enemy") 
					{
						// Tagged colliders are expected to carry Health.
						hit.collider.GetComponent<Health>().GetDamaged(5,gameObject);
					}
				}
				yield return new WaitForSeconds(0.1f * fireRateStat);
			}
		}
		else if (projectile == "Flamethrower") 
		{
			for(int i = 0; i < 10; i++)
			{
				RaycastHit hit;
				if (Physics.Raycast(turret.transform.position + turret.transform.forward * 0.2f, turret.transform.forward, out hit, 3f))
				{
					if(hit.collider.tag == "Player" || hit.collider.tag == "Enemy") 
					{
						hit.collider.GetComponent<Health>().GetDamaged(6,gameObject);
					}
				}
				yield return new WaitForSeconds(0.1f * fireRateStat);
			}
		}
		else if (projectile == "Fusion Pump") 
		{
			for(int i = 0; i < 10; i++)
			{
				RaycastHit hit;
				if (Physics.Raycast(turret.transform.position + turret.transform.forward * 0.2f, turret.transform.forward, out hit, 4f))
				{
					if(hit.collider.tag == "Player" || hit.collider.tag == "Enemy") 
					{
						hit.collider.GetComponent<Health>().GetDamaged(8,gameObject);
					}
				}
				yield return new WaitForSeconds(0.1f* fireRateStat);
			}
		}
		else if (projectile == "Hydrant") 
		{
			for(int i = 0; i < 10; i++)
			{
				RaycastHit hit;
				if (Physics.Raycast(turret.transform.position + turret.transform.forward * 0.2f, turret.transform.forward, out hit, 3f))
				{
					if(hit.collider.tag == "Player" || hit.collider.tag == "Enemy") 
					{
						hit.collider.GetComponent<Health>().GetDamaged(2,gameObject);
						// The push goes to Combat first, then AIMovement, and falls back to a
						// plain Rigidbody.
						if (hit.collider.GetComponent<Combat>() != null) 
						{
							hit.collider.GetComponent<Combat>().AddForce(turret.transform.forward * 20f);
						}
						else if (hit.collider.GetComponent<AIMovement>() != null)
						{
							hit.collider.GetComponent<AIMovement>().AddForce(turret.transform.forward * 20f);
						}
						else
						{
							hit.collider.GetComponent<Rigidbody>().AddForce(turret.transform.forward * 20f);
						}
					}
				}
				yield return new WaitForSeconds(0.1f* fireRateStat);
			}
		}
	}

	[ClientRpc]
	void RpcShowParticles()
	{
		// Stopping the older display keeps its timed shutdown from cutting the new beam short.
		if (effect != null)
			StopCoroutine (effect);
		effect = ShowParticles ();
		StartCoroutine (effect);
	}

	IEnumerator ShowParticles()
	{
		// The Lightning Gun uses the lightning object instead of particles, so it passes without
		// them; note that visuals key on gunName while damage keys on projectile.
		if (particles != null || gunName == "Lightning Gun") 
		{
            Debug.Log("HEre");
			switch (gunName)
			{
			case "Lightning Gun": 
				lightning.SetActive(true);
				shootSound.clip = Resources.Load ("Sounds/Weapons/Lightning") as AudioClip;
				shootSound.Play ();
				break;
				
			case "Flamethrower": 
				shootSound.clip = Resources.Load ("Sounds/Weapons/Flamethrower") as AudioClip;
				shootSound.Play ();
				particles.Play ();
				break;
				
			case "Fusion Pump":
				shootSound.clip = Resources.Load ("Sounds/Weapons/Fusion Laser") as AudioClip;
				shootSound.Play ();
				particles.Play ();
				break;
				
			case "Hydrant": 
				shootSound.clip = Resources.Load ("Sounds/Weapons/Hydrant") as AudioClip;
				shootSound.Play ();
				particles.Play ();
				break;
			}
			
			// The effect, sound and lightning are turned off together after 1 × fireRateStat
			// seconds.
			yield return new WaitForSeconds (1 * fireRateStat);
			
			if (lightning != null)
				lightning.SetActive (false);
			if (particles != null)
				particles.Stop ();
			if (shootSound != null)
				shootSound.Stop ();
		}
	}

	[ClientRpc]
	void RpcAttackAnimation()
	{
		StartCoroutine (AttackAnimation ());
	}

	/// <summary>
	/// Attack is held true for 0.2 s so the animator can pick up the change.
	/// </summary>
	IEnumerator AttackAnimation()
	{
		anim.SetBool ("Attack", true);
		yield return new WaitForSeconds (0.2f);
		anim.SetBool ("Attack", false);
	}

	IEnumerator MeleeAttack()
	{
		yield return new WaitForSeconds(attackDelay);

		// The melee hit also damages the attacker, with the target as the source. With
		// deathOnContact the attacker takes maxHealth + 1; otherwise it takes a quarter, e.g. 25
		// of 100. This happens even when the target is gone.
		if (meleeDam > 0 && target != null) 
		{
			target.GetComponent<Health>().GetDamaged(meleeDam, gameObject);	
		}
		if (deathOnContact) 
		{
			GetComponent<Health>().GetDamaged(GetComponent<Health>().maxHealth + 1, target);	
		}
		else 
		{
			GetComponent<Health>().GetDamaged(GetComponent<Health>().maxHealth / 4, target);	
		}
	}

	IEnumerator PrimaryAttack()
	{
		// The target may change or die during attackDelay; Shoot checks for a dead one.
		yield return new WaitForSeconds(attackDelay);

		// Beam weapons raycast directly; other weapons load the prefab "Prefabs/Projectiles/" plus
		// the projectile name.
		if (isParticle) 
		{
			// The running beam stops before the next one starts.
			if (beam != null)
				StopCoroutine (beam);
			beam = ActivateParticles ();
			StartCoroutine (beam);
		}
		else 
		{
			Shoot ("Prefabs/Projectiles/" + projectile, gunAcc, gunBurst, gunDelay);
		}
	}	

	IEnumerator SecondaryAttack()
	{
		yield return new WaitForSeconds(attackDelay);

		// Missiles reuse Shoot with the missile's accuracy, burst size and delay.
		Shoot ("Prefabs/Projectiles/" + missile, misAcc, misBurst, misDelay);
	}	
}
