/*
 * Hands an item to its first claimant; any later setOwner call returns false.
 */
using UnityEngine;

public class ItemInterface : MonoBehaviour {
	public GameObject owner;


	public virtual bool setOwner(GameObject owner) {
		if (this.owner != null) {
			return false;
		}
		this.owner = owner;
		return true;
	}
}
