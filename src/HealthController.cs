/*
 * Keeps health clamped between zero and maximumHealth, scales the child "Top" bar's width to the
 * remaining fraction, and raises onDie once when health reaches zero.
 */
using UnityEngine;
using UnityEngine.Events;

public class HealthController : MonoBehaviour {
	public float maximumHealth;
	[System.NonSerializedAttribute]
	public float currentHealth;
	private RectTransform healthBar;
	public UnityEvent onDie = new UnityEvent();
	void Awake () {
		currentHealth = maximumHealth;
		healthBar = transform.Find ("Top").GetComponent<RectTransform>();
		updateUI ();
	}

	public void addHealth(float health){
		// Nulling onDie after death makes every later call return early, so death fires only once.
		if (onDie == null || currentHealth <= 0)return;
		currentHealth += health;


		currentHealth= Mathf.Clamp (currentHealth, 0F, maximumHealth);
		updateUI ();
		if (currentHealth<=0) {
			onDie.Invoke ();
			onDie = null;
		}
	}

	void updateUI(){
		// For example, 30 of 120 health gives an x scale of 0.25.
		healthBar.localScale = new Vector2 (currentHealth / maximumHealth, 1F);
	}
}
