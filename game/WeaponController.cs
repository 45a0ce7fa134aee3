/*
 * Applies melee hits when this weapon's trigger touches a collider on the configured layer. The
 * attackAvailable flag acts as a cooldown: each hit clears it, and UpdateAttackAvailable sets it
 * again useDelay seconds later through Invoke. Enemy weapons go through ShowHitEffect, while hero
 * weapons only strike while the static heroAttack flag is set, and ShowHitEffectGameObject clears
 * that flag, so each setting allows one hero hit. Each hit spawns hitPrefab, plays a random weapon
 * sound and sends ApplyDamage with damage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponController : MonoBehaviour
{
	public string layer;
	public LayerMask hitMask;
	public float damage;
	public Transform hitPrefab;
	public AudioClip[] weaponSounds;
	public bool attackAvailable;
	public float useDelay = 1.5f;
	public bool heroWeapon; 
	/// <summary>
	/// Shared by every instance; the code here only clears it, after each hero hit.
	/// </summary>
	public static bool heroAttack = false; 

	/// <summary>
	/// Collider from the latest trigger entry, kept for the methods started by name, which take no
	/// arguments.
	/// </summary>
	Collider other;

	// Use this for initialization
	void Start ()
	{
		gameObject.layer = 0;
		audio.volume = StateKeeper.Instance.FXVolume;

		attackAvailable = true; 

		if (heroWeapon)
			useDelay = 0.3F; 
	}

	void OnTriggerEnter (Collider _other)
	{
		if ( _other.gameObject.layer != LayerMask.NameToLayer (layer) || !attackAvailable)
			return;

		if (heroWeapon && !heroAttack) //for hero weapon we dont attack on double click  
			return; 


		other = _other;
		if (!heroWeapon)
			StartCoroutine ("ShowHitEffect");
		else
			StartCoroutine ("showHeroAttack"); 
	}

	public IEnumerator ShowHitEffect ()
	{
		if (other == null || !attackAvailable)
			return null; 
			
		attackAvailable = false; 
		// Point half a unit from this weapon's center toward the target's center.
		Vector3 hitPoint = collider.bounds.center + ( other.bounds.center - collider.bounds.center ).normalized * 0.5f;

		Debug.Log ("Show effect");

		HeroController hero = other.GetComponent<HeroController>(); 
		
		// Spawns the effect unless the target is the hero and the hero is blocking.
		if ( hero != null && !HeroController.Instance.IsBlocking || hero == null )
		    Instantiate (hitPrefab, hitPoint, Quaternion.identity );
		
		audio.clip = weaponSounds[Random.Range(0, weaponSounds.Length)];
		audio.Play ();

		other.gameObject.SendMessage ("ApplyDamage", damage);
		other = null;

		Invoke ("UpdateAttackAvailable", useDelay); 
		return null;
	}

	IEnumerator showHeroAttack ()
	{
		Debug.Log ("Show hero attack"); 

		ShowHitEffectGameObject (other.gameObject); 

		return null; 
	}

	public void ShowHitEffectGameObject (GameObject enemyGO)
	{
		
		if ( !attackAvailable || enemyGO.GetComponent<EnemyController> ().currentHealth <= 0 )
			return; 

		Debug.Log ("Force attack " + enemyGO.GetComponent<EnemyController> ().currentHealth   ); 
		heroAttack = false; 
		attackAvailable = false; 

		CapsuleCollider enemyCollider = enemyGO.GetComponent<CapsuleCollider> (); 

		Vector3 deltOffset = new Vector3 ( Random.Range(-0.3F, 0.3F), Random.Range(-0.3F, 0.3F)   ); 
		// Point half a unit from the enemy's center toward the weapon, with up to 0.3 of random
		// jitter in x and y.
		Vector3 hitPoint = enemyCollider.bounds.center + ( collider.bounds.center + deltOffset - enemyCollider.bounds.center ).normalized * 0.5f;
		
		Instantiate (hitPrefab, hitPoint, Quaternion.identity );
		
		audio.clip = weaponSounds[Random.Range(0, weaponSounds.Length)];
		audio.Play ();
		 
		enemyGO.SendMessage ("ApplyDamage", damage);
		
		Invoke ("UpdateAttackAvailable", useDelay); 

	}
	
	
	void UpdateAttackAvailable ()
	{
		attackAvailable = true; 
	}
}

[System.Serializable]
public enum BattleAction
{
	IDLE,ADVANCE, RETREAT, ATTACK, BLOCK, SPECIAL
}
