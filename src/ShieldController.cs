/*
 * A timed shield attached under a StickmanArcherCharacter, mirrored to match the archer's facing,
 * that plays its hide animation one second before it is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShieldController : MonoBehaviour {
	public float duration = 5;
	Collider2D iCollider2D;
	StickmanArcherCharacter archer;

	void Awake() {
		iCollider2D = GetComponent<Collider2D> ();
	}

	void Start () {
		archer = transform.parent.GetComponent<StickmanArcherCharacter> ();

		Vector3 archerScale = archer.archer.transform.localScale;
		// A negative x scale means the archer faces the other way, so scale and offset are
		// flipped.
		if (archerScale.x < 0) {
			transform.localScale = new Vector2 (-transform.localScale.x, transform.localScale.y);
			transform.localPosition = new Vector3 (-transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
		}

		StartCoroutine (animHide (duration - 1));
		Destroy (gameObject, duration);
	}

	IEnumerator animHide(float second) {
		yield return new WaitForSeconds (second);
		Animator animator = GetComponent<Animator> ();
		if (animator != null) {
			animator.SetBool ("show", false);
		}
	}


}
