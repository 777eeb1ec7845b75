/*
 * Turns a stickman's child hierarchy into a ragdoll at Awake and later switches its physics on and
 * off. It collects all descendant objects, stores their joint setup as the "normal" aspect, and
 * gives each part named after colliderName a capsule collider. The stickman's colliders are then
 * kept from colliding with each other. Hinge limits are offset by each part's starting angle and
 * mirrored when the stickman is flipped. Other components call beStatic, enableJoints, freeze and
 * applyAspect to move between a posed figure and a loose body.
 */
using UnityEngine;
using System.Collections.Generic;

public class StickmanStartGenerator : MonoBehaviour {

	public static string colliderName = "Stickman";
	public GameObject[] childs;
	public Collider2D[] colliders;
	Dictionary<string, JointUtility.StickmanJoint[]> aspects = new Dictionary<string, JointUtility.StickmanJoint[]>();
	/// <summary>
	/// Set by both limit passes, so the offset in updateJointLimit runs at most once, and not at
	/// all after a mirror.
	/// </summary>
	bool flip = false;

	void Awake()
	{
		childs = UniGOFunc.getAllChildren (gameObject);

		addAspect ("normal", JointUtility.getAllJoint (childs, colliderName));

		var colliders = getAllChildByName (childs, colliderName);
		foreach (var i in colliders) {
			addCapsuleCollider (i.transform);
		}

		var cs = getAllTransformOfComponent (childs, typeof(Collider2D));
		this.colliders = UniGOFunc.getAllCollider2D (cs, false);
		ignoreAllCollider (this.colliders);
		updateJointLimit ();
		if (transform.localScale.x < 0)
			flipJointLimit ();
	}

	void Start()
	{
	}

	Quaternion inverse(Quaternion a, Quaternion b){
		Quaternion l =  a * Quaternion.Inverse(b);
		return Quaternion.Inverse (l) * b;
	}

	public void addAspect(string name, GameObject obj) {
        // Dictionary.Add throws if the name is already registered.
        aspects.Add (name,  JointUtility.getAllJoint (UniGOFunc.getAllChildren (obj), colliderName));
	}
	public void addAspect(string name, JointUtility.StickmanJoint[] joints) {
        aspects.Add (name, joints);
	}

	public bool applyAspect(string name) {
		if (!aspects.ContainsKey (name)) {
			Debug.LogError ("Wrong Aspect \"name\" at applyAspect");
			return false;
		}
		JointUtility.applyJoints (gameObject, aspects [name]);
		return true;
	}

	/// <summary>
	/// Static bodies hold their pose exactly; Dynamic ones fall under physics.
	/// </summary>
	public void beStatic(bool val) {
		var a = getAllTransformOfComponent (childs, typeof(Rigidbody2D));
		foreach (var i in a) {
			i.GetComponent<Rigidbody2D> ().bodyType = val ? RigidbodyType2D.Static : RigidbodyType2D.Dynamic;
		}
	}

	/// <summary>
	/// With false, every body is constrained with FreezeAll and its joint disabled; true releases
	/// both.
	/// </summary>
	public void enableJoints(bool val) {
		var a = getAllTransformOfComponent (childs, typeof(Rigidbody2D));
		foreach (var i in a) {
			var rb = i.GetComponent<Rigidbody2D> ();
			if (rb != null) {
				if (val) {
					rb.constraints = RigidbodyConstraints2D.None;
				} else {
					rb.constraints = RigidbodyConstraints2D.FreezeAll;
				}
			}
			var joint = i.GetComponent<Joint2D> ();
			if (joint != null) {
				joint.enabled = val;
			}
		}
	}

	/// <summary>
	/// Setting both hinge limits to 0 locks each joint at its reference angle.
	/// </summary>
	public void freeze() {
		var a = getAllTransformOfComponent (childs, typeof(HingeJoint2D));
		foreach (var i in a) {
			var j = i.GetComponent<HingeJoint2D> ();
			if (j != null) {
				JointAngleLimits2D b =  j.limits;
				b.min = b.max = 0;
				j.limits = b;
			}
		}
	}

	/// <summary>
	/// Limits are mirrored through zero: [-30, 60] becomes [-60, 30]. Awake runs this after
	/// updateJointLimit, so the range mirrored is the offset one.
	/// </summary>
	void flipJointLimit()
	{
		var a = getAllTransformOfComponent (childs, typeof(HingeJoint2D));
		foreach (var i in a) {
			var j = i.GetComponent<HingeJoint2D> ();
			JointAngleLimits2D b =  j.limits;
			float min = b.min;
			float max = b.max;
			b.min = -max;
			b.max = -min;
			j.limits = b;
		}
		flip = true;
	}

	void updateJointLimit()
	{
		if (flip)
			return;
		var a = getAllTransformOfComponent (childs, typeof(HingeJoint2D));
		foreach (var i in a) {
			var j = i.GetComponent<HingeJoint2D> ();
			var rt = i.transform.Find (colliderName).GetComponent<RectTransform> ();
			JointAngleLimits2D b =  j.limits;
			// Each limit is shifted by the part's starting z angle so the range is measured from
			// its resting pose.
			float angle = getZAngle (rt.localRotation.z, rt.localRotation.eulerAngles.z);
			b.min = b.min + angle;
			b.max = b.max + angle;
			j.limits = b;
		}
		flip = true;
	}
	/// <summary>
	/// Uses the sign of the quaternion's z to return a signed angle: a rotation of -10 degrees,
	/// whose eulerAngles.z is 350 and whose z is negative, returns -10.
	/// </summary>
	float getZAngle(float x, float xA)
	{
		if (x >= 0)
			return xA;
		return xA - 360;
	}

	GameObject[] getAllChildByName(GameObject[] childs, string name, bool exactly = true)
	{
		List<GameObject> a = new List<GameObject> ();
		foreach (var i in childs) {
			// An exact match is case-sensitive; the non-exact match is a case-insensitive
			// substring test.
			if (exactly ? i.name.Equals (name) : i.name.ToLower ().Contains (name.ToLower ()))
				a.Add (i);
		}
		return a.ToArray ();
	}

	GameObject[] getAllTransformOfComponent (GameObject[] tr, System.Type tp) {
		List<GameObject> a = new List<GameObject>();
		foreach (var i in tr) {
			if (i.GetComponent (tp) != null)
				a.Add (i);
		}
		return a.ToArray();
	}

	/// <summary>
	/// A part that already has a non-capsule collider keeps it unchanged. The capsule covers the
	/// rect with rounded ends: a 100 by 20 rect gives a 120 by 20 horizontal capsule.
	/// </summary>
	void addCapsuleCollider(Transform trn)
	{
		CapsuleCollider2D cc = trn.GetComponent<CapsuleCollider2D> ();
		if (cc == null) {
			if(trn.GetComponent<Collider2D> () != null)
				return;
			cc = trn.gameObject.AddComponent<CapsuleCollider2D> ();
		}
		RectTransform rt = trn.GetComponent<RectTransform> ();
		cc.offset = rt.rect.center;
		cc.direction = CapsuleDirection2D.Horizontal;
		cc.size = new Vector2 (rt.rect.width + rt.rect.height, rt.rect.height);
	}

	/// <summary>
	/// Every pair is visited once; a pair is ignored only when both objects are active.
	/// </summary>
	void ignoreAllCollider(Collider2D[] cols)
	{
		for (int i = 0; i < cols.Length - 1; i++)
			for (int i2 = i + 1; i2 < cols.Length; i2++) {
				if (cols [i].gameObject.activeInHierarchy && cols [i].gameObject.activeSelf
					&& cols [i2].gameObject.activeInHierarchy && cols [i2].gameObject.activeSelf)
					Physics2D.IgnoreCollision (cols [i], cols [i2]);
			}
	}
}
