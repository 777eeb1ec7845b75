/*
 * Relays each hit's damage and collision unchanged to every listener on onBeHit.
 */
using UnityEngine;
using UnityEngine.Events;

public class CharacterDamageReceiver : MonoBehaviour {
	[System.Serializable]
	public class DamageEvent : UnityEvent<float,Collision2D>{
	}
	public DamageEvent onBeHit = new DamageEvent();

	public void beHit(float damage,Collision2D collision){
		onBeHit.Invoke (damage,collision);
	}
}
