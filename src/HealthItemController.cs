/*
 * A pickup that, when an accepted tag enters its trigger, finds the StickmanArcherCharacter above
 * the collider, claims ownership and heals it by its maximum health, destroying itself once
 * claimed.
 */
using UnityEngine;

public class HealthItemController : ItemInterface {

	public string[] acceptTags;

	void Awake() {
		TriggerEnterExitCallback2D triggerEnterExitCallback = gameObject.AddComponent<TriggerEnterExitCallback2D> ();
		triggerEnterExitCallback.affectToParent = true;
		triggerEnterExitCallback.acceptTags = acceptTags;
		triggerEnterExitCallback.onTriggerEnter.AddListener (onHealthItemCollide);
	}
		
	public void onHealthItemCollide(GameObject item, Collider2D collider2D) {

		StickmanArcherCharacter stickmanArcherCharacter = UniGOFunc.getParent (collider2D.transform, typeof(StickmanArcherCharacter)).GetComponent<StickmanArcherCharacter> ();

		if (stickmanArcherCharacter != null) {
			setOwner (stickmanArcherCharacter.gameObject);
			stickmanArcherCharacter.addHealth (stickmanArcherCharacter.health.maximumHealth);
		}
	}

	/// <summary>
	/// This hides rather than overrides the base, so calls through an ItemInterface reference skip
	/// the Destroy.
	/// </summary>
	public new bool setOwner (GameObject owner)
	{
		bool isSuccess = base.setOwner (owner);
		if (isSuccess) {
			Destroy (gameObject);
		}
		return isSuccess;
	}
}
