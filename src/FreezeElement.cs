using UnityEngine;

/// <summary>
/// Freezes the parent archer for 3 seconds, mirrored to match the archer's facing.
/// </summary>
public class FreezeElement : MonoBehaviour {
	private StickmanArcherCharacter archer;
	private bool isDestroy;

	// Use this for initialization
	void Start () {
		archer = transform.parent.GetComponent<StickmanArcherCharacter> ();
		archer.frozen = true;

		Vector3 archerScale = archer.archer.transform.localScale;
		// A negative x scale means the archer faces left, so the effect's scale and x offset are
		// flipped to match.
		if (archerScale.x < 0) {
			transform.localScale = new Vector2 (-transform.localScale.x, transform.localScale.y);
			transform.localPosition = new Vector3 (-transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
		}

		Invoke ("destroy", 3);
	}

	public void destroy() {
		// Guards against a second call, so frozen is cleared only once.
		if (isDestroy) {
			return;
		}
		isDestroy = true;
		archer.frozen = false;
		Destroy (gameObject);
	}
}
