using UnityEngine;
using UnityEngine.Networking;

public class Cham : NetworkBehaviour 
{
	public CharacterController controller;
	int direction = 1;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Only the server moves the target. Clients skip this movement.
		if (isServer) 
		{
	
			float z = Mathf.Abs(transform.localPosition.z);
			controller.Move (transform.right * Time.deltaTime * direction);

			// Direction flips once local z passes 7 on either side while moving outwards, so the
			// target moves back and forth.
			if (Mathf.Abs(transform.localPosition.z) > 7f && Mathf.Abs(transform.localPosition.z) > z) {
				direction = direction * -1;
			}
		} else
			return;
		
	}

	void OnCollisionEnter(Collision collision)
	{
		if (collision.collider.tag == "Projectile") {

			// The shooter's team comes from the Health component on the projectile's source
			// object.
			string shootersTeam = collision.collider.GetComponent<CustomProjectile> ().source.GetComponent<Health> ().teamColor;

			// Only the first three characters of this object's name are compared with the
			// shooter's team.
			if (shootersTeam == this.name.Substring(0,3)) 
			{
				GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().Resurrect ("Red");
			} else if (shootersTeam.Substring (0, 3) == this.name.Substring (0, 3))
				GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().Resurrect ("Blue");
		}

	}
}
