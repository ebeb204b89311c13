/*
 * Runs the enemy waves on the server. StartSwarm fills a queue with two enemy names and starts
 * Spawn. Spawn waits spawnSpeed seconds, then spawns the next queued enemy at a random child spawn
 * point, as long as fewer than maxEnemies enemies are alive. It targets that enemy at a random
 * player and scales its modifiers by the wave. Once the queue is used up, the wave advances: the
 * cap and pace tighten, one name is appended, the index resets and the GameManager is told. Both
 * branches restart the coroutine, so the cycle repeats on every pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class Swarm : NetworkBehaviour 
{
	public string[] enemies;
	public List<string> enemyQueue;
	public int maxEnemies = 5;
	public float spawnSpeed = 2;
	public int wave;
	public int enemyIndex;
	GameManager gm;

	void Start()
	{
		gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
	}

	public void StartSwarm()
	{
		enemyQueue = new List<string>();
		// Integer Random.Range excludes its upper bound, so both starting entries come from the
		// first two names in enemies.
		enemyQueue.Add(enemies[Random.Range(0, 2)]);
		enemyQueue.Add(enemies[Random.Range(0, 2)]);
		StartCoroutine(Spawn());
	}
    
	IEnumerator Spawn()
	{
		yield return new WaitForSeconds(spawnSpeed);
        
		if (enemyIndex < enemyQueue.Count)
		{
			// At the cap, the index stays put and the same queued enemy is tried again after the
			// next wait.
			if (GameObject.FindGameObjectsWithTag("Enemy").Length < maxEnemies)
			{
				Transform spawnPoint = transform.GetChild(Random.Range(0, transform.childCount));
				var newPlayer = Instantiate(Resources.Load(enemyQueue[enemyIndex]), spawnPoint.position, spawnPoint.rotation) as GameObject;
                
				NetworkServer.Spawn(newPlayer);
                newPlayer.GetComponent<Health>().teamColor = "Swarm";
                GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
                
                
                
				
					if (players.Length > 0)
					{
						int index = Random.Range(0, players.Length);
						if (players[index] != null)
						{
							newPlayer.GetComponent<AIMovement>().target = players[index];
							newPlayer.GetComponent<Turret>().target = players[index];
						}
					}
				// At wave 10, for example, armorMod drops by 0.1, damageMod rises by 0.2 and
				// speedMod rises by 0.25; the speed bonus stops growing past wave 50.
				newPlayer.GetComponent<Health>().armorMod -= ((float)wave) * 0.01f;
				newPlayer.GetComponent<Health>().damageMod += ((float) wave) * 0.02f;
				if(wave <= 50)
					newPlayer.GetComponent<Health>().speedMod += ((float)wave) * 0.025f;
				// The index advances with each spawn, with or without a player to target.
				enemyIndex++;
			}

			StartCoroutine(Spawn());
		}
		else
		{
			wave++;
            if (wave <= 50)
            {
                // The cap grows with the wave, e.g. wave 13 gives 5 + (int)(13 / 1.3) = 15.
                maxEnemies = 5 + (int)((float)wave / 1.3f);
                // The drop grows each wave, so the total shrinks quickly; it stops at 0.1 s.
                spawnSpeed = Mathf.Max(spawnSpeed - ((float)wave * 0.01f), 0.1f);
            }
			
			// Every tenth wave appends the last name in enemies and sends the wave to clients;
			// other waves pick from all names but the last, since the upper bound is exclusive.
			if (wave % 10 == 0)
            {
                enemyQueue.Add(enemies[enemies.Length - 1]);
                RpcCheckAchievements(wave);
            }
			else
            {
                enemyQueue.Add(enemies[Random.Range(0, enemies.Length - 1)]);
            }
			
			// Each wave replays the whole queue from the start, so it is one enemy longer than the
			// wave before.
			enemyIndex = 0;
			gm.UpdateWave(wave);
			StartCoroutine(Spawn());
		}
	}

    [ClientRpc]
    void RpcCheckAchievements(int wave)
    {
        GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        if (gm.kills >= 1000)
        {
        }
        switch (wave)
        {
            case 30:
                break;
            case 50:
                break;
            case 100:
                break;
        }
    }
}
