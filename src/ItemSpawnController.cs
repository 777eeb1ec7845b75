/*
 * Drops random items from just above this rect's top edge, first after delayFirst and then after
 * random delays between delayRangeMin and delayRangeMax, spawning only while the game is playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemSpawnController : MonoBehaviour {

	public float delayFirst;
	public float delayRangeMin;
	public float delayRangeMax;
	public Transform[] items;
	// Use this for initialization
	void Awake () {
	}

	void Start () {
		StartCoroutine (genNewitem (delayFirst));
	}

	IEnumerator genNewitem(float delay) {
		yield return new WaitForSeconds (delay);
		if (items.Length > 0) {
			genNewitem (items[Random.Range (0, items.Length)]);
		}
		// The loop goes on whether or not an item spawned.
		StartCoroutine (genNewitem (getDelay ()));
	}

	float getDelay() {
		return Random.Range (delayRangeMin, delayRangeMax);
	}


	Transform genNewitem(Transform item) {
		if (PlayingSceneController.playing == false) {
			return null;
		}
		RectTransform parent = GetComponent<RectTransform> ();
		RectTransform rect = item.GetComponent<RectTransform> ();
		Vector2 parentMin = parent.TransformPoint (parent.rect.min);
		Vector2 parentMax = parent.TransformPoint (parent.rect.max);
		Vector2 rectMin = rect.TransformPoint (rect.rect.min);
		Vector2 rectMax = rect.TransformPoint (rect.rect.max);
		Vector2 rectPos = rect.TransformPoint (Vector2.zero);
		// Pivot-to-edge offsets keep the whole item width inside the parent horizontally.
		float x = Random.Range (parentMin.x + (rectPos.x - rectMin.x), parentMax.x + (rectPos.x - rectMax.x));
		// Adding the pivot-to-bottom distance puts the item's bottom edge on the parent's top
		// edge.
		float y = parentMax.y + (rectPos.y - rectMin.y);

		return UniGOFunc.Instantiate (item, new Vector2 (x, y), Quaternion.identity, transform);
	}

}
