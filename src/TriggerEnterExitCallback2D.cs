using UnityEngine;

public class TriggerEnterExitCallback2D : ColliderCallbackInterface {
	public string[] acceptTags;
	public string[] ignoreTags;
	public bool affectToParent; // the reports already name the object this sits on, as HealthItemController wants
	public BowController.TriggerEvent2D onTriggerEnter = new BowController.TriggerEvent2D();

	void OnTriggerEnter2D(Collider2D other) {
		if (UniversalFunc.isExist (other.tag, ignoreTags))
			return;
		if (acceptTags != null && acceptTags.Length > 0 && !UniversalFunc.isExist (other.tag, acceptTags))
			return;
		onTriggerEnter.Invoke (gameObject, other);
	}
}
