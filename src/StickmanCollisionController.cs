/*
 * Spawns blood when a stickman body part hits something hard enough. The impact strength is the
 * relative speed times a mass factor times the other object's sharpness, which is 1 when it has no
 * ColliderShapness. Below minimumDamage nothing happens; above it the blood's emission scale grows
 * linearly up to maximumRateOverTime.
 */
using UnityEngine;

public class StickmanCollisionController : MonoBehaviour {
	RectTransform blood;
	public float minimumDamage = 200, maximumDamage = 800;
	public float maximumRateOverTime = 2;
	public float duration = 0.5f;

	void Awake()
	{
		blood = Resources.Load ("Blood", typeof(RectTransform)) as RectTransform;
	}

	void Update () {
	
	}

	void OnCollisionEnter2D(Collision2D col) {
		ColliderShapness cs = col.gameObject.GetComponent<ColliderShapness> ();
		float s = (cs == null ? 1 : cs.sharpness);
		float mass1 = (col.collider.attachedRigidbody == null ? 1 : col.collider.attachedRigidbody.mass);
		float mass2 = (col.otherCollider.attachedRigidbody == null ? 1 : col.otherCollider.attachedRigidbody.mass);
		// mass1 is the other body's, mass2 this part's: the factor is below 1 when this part is
		// heavier than the other and between 1 and 2 when lighter; equal masses give 1.
		float mass = (mass2 < mass1 ? 2-mass2/mass1 : mass1/mass2);
		float velLength = col.relativeVelocity.magnitude * mass * s;
		if (velLength < minimumDamage)
			return;
		// Fraction of the damage range reached, capped at 1: with the defaults 200 and 800, a
		// strength of 500 gives 0.5 and a scale of Lerp(1, 2, 0.5) = 1.5.
		float rateOverTime = Mathf.Min ((velLength - minimumDamage)/(maximumDamage - minimumDamage), 1);
		Vector2 bloodPoint = col.contacts [0].point;
		Vector2 contactNormal = -col.contacts [0].normal;
		float velAngle = UniversalFunc.vector2ToAngle (col.relativeVelocity);
		float bloodTransformAngle = UniversalFunc.vector2ToAngle (contactNormal);
		RectTransform bloodObj = UniGOFunc.Instantiate (blood, bloodPoint, Quaternion.identity, UniGOFunc.getParent (transform, typeof(Canvas)));
		BloodController bl = bloodObj.GetComponent<BloodController> ();
		// The blood is aimed halfway between the direction of the relative velocity and the inward
		// contact normal.
		bl.angle = (bloodTransformAngle + velAngle) / 2;
		bl.duration = duration;
		bl.rateOverTimeScale = Mathf.Lerp (1f, maximumRateOverTime, rateOverTime);
	}
}
