/*
 * Static per-gun stat tables keyed by the same display name that Gun keeps in gunName. Each method
 * is a switch over that name and returns a fixed fallback for any name it does not list. A
 * misspelled or new name therefore silently gets default stats rather than an error. The tables
 * differ in coverage: DroneBall has a fire rate and accuracy but no projectile prefab, and
 * GetMaxAmmo gives it 0. Only twelve names have burst and delay entries, and only five have fire
 * sounds.
 */
using UnityEngine;

public class GunStats : MonoBehaviour {

	/// <summary>
	/// Listed values range from .65 for The Fist to 2.5 for Four Shotguns and Raptor Pods.
	/// </summary>
	public static float GetFireRate(string gunName) {
		switch (gunName) {
			case "Pistol":
			return .75f;
			break;
			case "Tripleshot":
			return .9f;
			break;
			case "The Fist":
			return .65f;
			break;
			case "Tracer":
			return .7f;
			break;
			case "SMG":
			return 2f;
			break;
			case "Shotgun":
			return 1.5f;
			break;
			case "Crossbow":
			return 1.2f;
			break;
			case "Clustershot":
			return 1.2f;
			break;
			case "Lightning Gun":
			return 1.1f;
			break;
			case "Plasma Gun":
			return 1.25f;
			break;
			case "Net Gun":
			return 1.2f;
			break;
			case "Spear Gun":
			return .8f;
			break;
			case "Sniper Rifle":
			return 1f;
			break;
			case "Auto Shotgun":
			return .75f;
			break;
			case "Ak47":
			return 1.25f;
			break;
			case "Rail Gun":
			return 1.35f;
			break;
			case "Howitzer":
			return 1.25f;
			break;
			case "Laser":
			return 1.25f;
			break;
			case "Grenade Launcher":
			return .8f;
			break;
			case "Swarmer":
			return 1.2f;
			break;
			case "Flamethrower":
			return 1.1f;
			break;
			case "Four Shotguns":
			return 2.5f;
			break;
			case "Shaka":
			return 1.25f;
			break;
			case "Bomb":
			return 1.2f;
			break;
			case "Fireworks":
			return 1f;
			break;
			case "Fusion Pump":
			return 1.1f;
			break;
			case "Cannon":
			return 1.75f;
			break;
			case "Missile Pods":
			return 2f;
			break;
			case "Raptor Pods":
			return 2.5f;
			break;
			case "Coconut Cannon":
			return .8f;
			break;
			case "Gatling Gun":
			return 1.7f;
			break;
			case "Hydrant":
			return 1.1f;
			break;
			case "Beees":
			return 1.5f;
			break;
			case "Chopper":
			return 1.5f;
			break;
			case "Ballista":
			return .8f;
			break;
			case "Plasma Cannon":
			return 1.2f;
			break;
			case "DodgeFist":
			return 1f;
			break;
			case "DroneBall":
			return 1.25f;
			break;
			case "DBShaka":
			return 1f;
			break;
		}
		// Unknown names get 10, four times the largest listed rate, so they stand out.
		return 10;
	}

	/// <summary>
	/// Listed values lie between .7 (Four Shotguns) and 1. Most guns return 1, as does any unknown
	/// name.
	/// </summary>
	public static float GetAccuracy(string gunName) {
		switch (gunName) {
			case "Pistol":
			return .98f;
			break;
			case "Tripleshot":
			return .96f;
			break;
			case "The Fist":
			return 1f;
			break;
			case "Tracer":
			return .85f;
			break;
			case "SMG":
			return .92f;
			break;
			case "Shotgun":
			return .85f;
			break;
			case "Crossbow":
			return 1f;
			break;
			case "Clustershot":
			return .85f;
			break;
			case "Lightning Gun":
			return 1f;
			break;
			case "Plasma Gun":
			return .91f;
			break;
			case "Net Gun":
			return 1f;
			break;
			case "Spear Gun":
			return 1f;
			break;
			case "Sniper Rifle":
			return 1f;
			break;
			case "Auto Shotgun":
			return .9f;
			break;
			case "Ak47":
			return .88f;
			break;
			case "Rail Gun":
			return .95f;
			break;
			case "Howitzer":
			return .98f;
			break;
			case "Laser":
			return .98f;
			break;
			case "Grenade Launcher":
			return 1f;
			break;
			case "Swarmer":
			return 1f;
			break;
			case "Flamethrower":
			return 1f;
			break;
			case "Four Shotguns":
			// This is the lowest accuracy in the table. Four Shotguns also has the largest burst,
			// 20, shared with Gatling Gun.
			return .7f;
			break;
			case "Shaka":
			return 1f;
			break;
			case "Bomb":
			return 1f;
			break;
			case "Fireworks":
			return 1f;
			break;
			case "Fusion Pump":
			return 1f;
			break;
			case "Cannon":
			return 1f;
			break;
			case "Missile Pods":
			return 1f;
			break;
			case "Raptor Pods":
			return 1f;
			break;
			case "Coconut Cannon":
			return 1f;
			break;
			case "Gatling Gun":
			return .95f;
			break;
			case "Hydrant":
			return 1f;
			break;
			case "Beees":
			return 1f;
			break;
			case "Chopper":
			return 1f;
			break;
			case "Ballista":
			return 1f;
			break;
			case "Plasma Cannon":
			return 1f;
			break;
			case "DodgeFist":
			return 1f;
			break;
			case "DroneBall":
			return 1f;
			break;
			case "DBShaka":
			return 1f;
			break;
		}
		return 1;
	}

	/// <summary>
	/// Any name not listed returns 1. The twelve names listed here are exactly the ones listed in
	/// GetDelay.
	/// </summary>
	public static int GetBurst(string gunName) {
		switch (gunName) {
			case "Tripleshot":
			return 3;
			break;
			case "Tracer":
			return 4;
			break;
			case "SMG":
			return 10;
			break;
			case "Shotgun":
			return 5;
			break;
			case "Clustershot":
			return 8;
			break;
			case "Plasma Gun":
			return 4;
			break;
			case "Auto Shotgun":
			return 8;
			break;
			case "Ak47":
			return 5;
			break;
			case "Laser":
			return 3;
			break;
			case "Beees":
			return 5;
			break;
			case "Four Shotguns":
			// Paired with GetDelay's 0 for this name, all 20 come at once, unlike Gatling Gun's 20
			// at .08 apart.
			return 20;
			break;
			case "Gatling Gun":
			return 20;
			break;
		}
		return 1;
	}

	/// <summary>
	/// Unlisted names return 0, as do Tracer, Shotgun, Clustershot, Auto Shotgun and Four Shotguns.
	/// For example, Tripleshot pairs a burst of 3 with .1.
	/// </summary>
	public static float GetDelay(string gunName) {
		switch (gunName) {
			case "Tripleshot":
			return .1f;
			break;
			case "Tracer":
			return 0f;
			break;
			case "SMG":
			return .08f;
			break;
			case "Shotgun":
			return 0f;
			break;
			case "Clustershot":
			return 0f;
			break;
			case "Plasma Gun":
			return .14f;
			break;
			case "Auto Shotgun":
			return 0f;
			break;
			case "Ak47":
			return .12f;
			break;
			case "Laser":
			return .2f;
			break;
			case "Beees":
			// At 5, this is far above every other delay, the next largest being Laser's .2.
			return 5f;
			break;
			case "Four Shotguns":
			return 0f;
			break;
			case "Gatling Gun":
			return .08f;
			break;
		}
		return 0f;
	}
	
	/// <summary>
	/// Resources.Load runs on every call and returns null when no asset exists at the path. Several
	/// names share one prefab: Pistol with Tripleshot, and the four shotgun-type guns with Shotgun.
	/// </summary>
	public static GameObject GetProjectilePrefab (string gunName) {
		switch (gunName) {
		case "Pistol":
			return Resources.Load("Prefabs/Projectiles/Pistol") as GameObject;
			break;
		case "Tripleshot":
			return Resources.Load("Prefabs/Projectiles/Pistol") as GameObject;
			break;
		case "The Fist":
			return Resources.Load("Prefabs/Projectiles/Fist") as GameObject;
			break;
		case "Tracer":
			return Resources.Load("Prefabs/Projectiles/Tracer") as GameObject;
			break;
		case "SMG":
            return Resources.Load("Prefabs/Projectiles/SMG") as GameObject;
			break;
		case "Shotgun":
			return Resources.Load("Prefabs/Projectiles/Shotgun") as GameObject;
			break;
		case "Crossbow":
			return Resources.Load("Prefabs/Projectiles/Arrow") as GameObject;
			break;
		case "Clustershot":
			return Resources.Load("Prefabs/Projectiles/Shotgun") as GameObject;
			break;
		case "Lightning Gun":
			// Lightning Gun, Hydrant, Flamethrower, Fusion Pump and Raptor Pods return null here,
			// as do unlisted names such as DroneBall.
			return null;
			break;
            case "Hydrant":
                return null;
                break;
        case "Plasma Gun":
			return Resources.Load("Prefabs/Projectiles/Plasma") as GameObject;
			break;
		case "Net Gun":
			return Resources.Load("Prefabs/Projectiles/Net") as GameObject;
			break;
		case "Spear Gun":
			return Resources.Load("Prefabs/Projectiles/Spear") as GameObject;
			break;
		case "Sniper Rifle":
			return Resources.Load("Prefabs/Projectiles/Sniper") as GameObject;
			break;
		case "Auto Shotgun":
			return Resources.Load("Prefabs/Projectiles/Shotgun") as GameObject;
			break;
		case "Ak47":
			return Resources.Load("Prefabs/Projectiles/Ak47") as GameObject;
			break;
		case "Rail Gun":
			return Resources.Load("Prefabs/Projectiles/Rail") as GameObject;
			break;
		case "Howitzer":
			return Resources.Load("Prefabs/Projectiles/Howitzer") as GameObject;
			break;
		case "Laser":
			return Resources.Load("Prefabs/Projectiles/Laser") as GameObject;
			break;
		case "Grenade Launcher":
			return Resources.Load("Prefabs/Projectiles/Grenade") as GameObject;
			break;
		case "Swarmer":
			return Resources.Load("Prefabs/Projectiles/Swarmer") as GameObject;
			break;
        case "Beees":
            return Resources.Load("Prefabs/Projectiles/Bees") as GameObject;
            break;
        case "Flamethrower":
			return null;
			break;
		case "Four Shotguns":
			return Resources.Load("Prefabs/Projectiles/Shotgun") as GameObject;
			break;
		case "Shaka":
			return Resources.Load("Prefabs/Projectiles/Shaka") as GameObject;
			break;
		case "Bomb":
			return Resources.Load("Prefabs/Projectiles/Bomb") as GameObject;
			break;
		case "Fireworks":
			return Resources.Load("Prefabs/Projectiles/Firework") as GameObject;
			break;
		case "Fusion Pump":
			return null;
			break;
		case "Cannon":
			return Resources.Load("Prefabs/Projectiles/Cannon") as GameObject;
			break;
		case "Missile Pods":
			return Resources.Load("Prefabs/Projectiles/Missile") as GameObject;
			break;
		case "Raptor Pods":
			return null;
			break;
		case "Coconut Cannon":
			return Resources.Load("Prefabs/Projectiles/Coconut") as GameObject;
			break;
		case "Gatling Gun":
			return Resources.Load("Prefabs/Projectiles/Gatling") as GameObject;
			break;
		case "Chopper":
			return Resources.Load("Prefabs/Projectiles/Saw Blade") as GameObject;
			break;
		case "Ballista":
			return Resources.Load("Prefabs/Projectiles/Ballista") as GameObject;
			break;
		case "Plasma Cannon":
			return Resources.Load("Prefabs/Projectiles/Plasma Cannon") as GameObject;
			break;
		case "DodgeFist":
			return Resources.Load("Prefabs/Projectiles/DodgeFist") as GameObject;
			break;
		case "DBShaka":
			return Resources.Load("Prefabs/Projectiles/DBShaka") as GameObject;
			break;
		}
		return null;
	}

	/// <summary>
	/// Only five names have a clip. Shotgun and Auto Shotgun share one through the stacked cases,
	/// and every other name returns null.
	/// </summary>
	public static AudioClip GetFireSound (string gunName) {
		switch (gunName) {
		case "Shotgun":
		case "Auto Shotgun":
			return Resources.Load ("Sounds/Weapons/Shotgun") as AudioClip;
			break;
		case "Tracer":
			return Resources.Load ("Sounds/Weapons/Tracer") as AudioClip;
			break;
		case "Clustershot":
			return Resources.Load ("Sounds/Weapons/Clustershot") as AudioClip;
			break;
		case "Four Shotguns":
			return Resources.Load ("Sounds/Weapons/Quad Shotgun") as AudioClip;
			break;
		}
		return null;
	}

	/// <summary>
	/// Gun.PickupGun compares against this value. Because unlisted names get 0, a player with 0 or
	/// more ammo never counts as below the maximum, so same-gun top-ups do nothing.
	/// </summary>
	public static int GetMaxAmmo(string gunName) {
		switch (gunName) {
			case "Pistol":
			return 15;
			break;
			case "Tripleshot":
			return 45;
			break;
			case "The Fist":
			return 15;
			break;
			case "Tracer":
			return 60;
			break;
			case "SMG":
			return 150;
			break;
			case "Shotgun":
			return 75;
			break;
			case "Crossbow":
			return 15;
			break;
			case "Clustershot":
			return 120;
			break;
			case "Lightning Gun":
			return 100;
			break;
			case "Plasma Gun":
			return 60;
			break;
			case "Net Gun":
			return 15;
			break;
			case "Spear Gun":
			return 15;
			break;
			case "Sniper Rifle":
			return 15;
			break;
			case "Auto Shotgun":
			return 120;
			break;
			case "Ak47":
			return 75;
			break;
			case "Rail Gun":
			return 15;
			break;
			case "Howitzer":
			return 15;
			break;
			case "Laser":
			return 45;
			break;
			case "Grenade Launcher":
			return 15;
			break;
			case "Swarmer":
			return 15;
			break;
			case "Flamethrower":
			return 100;
			break;
			case "Four Shotguns":
			// Four Shotguns and Gatling Gun share the largest capacity, 300.
			return 300;
			break;
			case "Shaka":
			return 15;
			break;
			case "Bomb":
			return 15;
			break;
			case "Fireworks":
			return 15;
			break;
			case "Fusion Pump":
			return 100;
			break;
			case "Cannon":
			return 15;
			break;
			case "Missile Pods":
			return 15;
			break;
			case "Raptor Pods":
			return 60;
			break;
			case "Coconut Cannon":
			return 30;
			break;
			case "Gatling Gun":
			return 300;
			break;
			case "Hydrant":
			return 100;
			break;
			case "Beees":
			return 75;
			break;
			case "Chopper":
			return 15;
			break;
			case "Ballista":
			return 15;
			break;
			case "Plasma Cannon":
			return 15;
			break;
			case "DodgeFist":
			// DodgeFist at 3 and DBShaka at 1 are the smallest capacities in the table.
			return 3;
			break;
			case "DBShaka":
			return 1;
			break;
		}
		return 0;
	}
}
