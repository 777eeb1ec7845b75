/*
 * Drives one stickman's animation and bow and switches it to a ragdoll when it dies. Start keeps
 * the limb bodies static with frozen joints, sets the animation layers and passes the bow's arrow
 * trigger events on through onArrowTriggerEnter. While alive, setBow and bowling set the bow and
 * pull poses by normalized time, and shot fires and returns to idle. die freezes the pose, turns
 * the physics loose, throws the bow away and clears alive, after which the bow and shot methods do
 * nothing.
 */
using UnityEngine;
using System.Collections;

public class StickmanArcherController : MonoBehaviour {

	[System.NonSerialized]
	public StickmanStartGenerator startGenerator;
	[System.NonSerialized]
	public Animation anim;

	public BowController bow;
	public float destroyDelay;
	[System.NonSerialized]
	public RectTransform rectTransform;

	public BowController.TriggerEvent2D onArrowTriggerEnter = new BowController.TriggerEvent2D();

	string idleAnim = "Idle";
	string bowing = "Bowing";
	string pulling = "Pulling";
	string behit = "beHit";

	[System.NonSerialized]
	public bool alive = true;

	// Use this for initialization
	void Start () {
		startGenerator = GetComponent<StickmanStartGenerator> ();
		rectTransform = GetComponent<RectTransform> ();

		startGenerator.enableJoints (false);
		anim = GetComponent<Animation> ();
		// Bowing and pulling get speed 0, so they only move when setBow sets their normalizedTime.
		// Hit reactions sit on the highest layer, 3, over the bow poses.
		anim [bowing].layer = 2;
		anim [bowing].speed = 0;
		anim [pulling].layer = 1;
		anim [pulling].speed = 0;
		anim [behit].layer = 3;

		bow.onArrowTriggerEnter.AddListener (OnArrowTriggerEnter);
		// The stickman's own colliders are added to the bow's ignore list.
		foreach (var i in startGenerator.colliders)
			bow.ignoreList.Add (i);
		startGenerator.beStatic (true);
	}
	
	void OnArrowTriggerEnter(GameObject obj, Collider2D col) {
		onArrowTriggerEnter.Invoke (obj, col);
	}

	public void beHit() {
		anim.Play (behit);
	}

	public void setBow(float bowTime, float pullTime)
	{
		if (!alive)
			return;
		// The bow poses are started only once per draw; later calls just move their frames.
		if (!anim.IsPlaying (pulling)) {
			anim.Play (pulling);
			anim.Play (bowing);
			anim.Stop (idleAnim);
		}

		// Negative times leave that pose unchanged; others are clamped to [0, 1], so 1.4 becomes
		// 1.
		if (bowTime >= 0)
			anim [bowing].normalizedTime = Mathf.Max (0, Mathf.Min (1, bowTime));
		if (pullTime >= 0)
			anim [pulling].normalizedTime = Mathf.Max (0, Mathf.Min (1, pullTime));
	}
		
	public void idle()
	{
		anim.Stop (bowing);
		anim.Stop (pulling);
		anim.Play (idleAnim);
	}

	public IEnumerator stopAnimation(bool val, float wait)
	{
		yield return new WaitForSeconds (wait);
		anim.enabled = !val;
	}

	/// <summary>
	/// The idle pose is fixed at frame 0 and the Animation is turned off 0.02 seconds later,
	/// leaving the limbs to the now dynamic bodies and free joints.
	/// </summary>
	public void die(Rigidbody2D body, Vector2 impulse) {
        if (!alive) {
            return;
        }
        startGenerator.beStatic(false);
        alive = false;
        anim.Play(idleAnim);
        anim[idleAnim].speed = 0;
        anim[idleAnim].normalizedTime = 0;
        StartCoroutine(stopAnimation(true, 0.02f));
        if (body != null)
            body.AddForce(impulse, ForceMode2D.Impulse);

        float minBowForce = 20, maxBowForce = 50;
        float minArrowForce = 20, maxArrowForce = 30;
        float bowForce = Random.Range(minBowForce, maxBowForce);
        float arrowForce = Random.Range(minArrowForce, maxArrowForce);
        float bowForceAngle = Random.Range(-45f, 60f);
        float arrowForceAngle = Random.Range(135f, 45f);
        // When impulse.x is below 90 both throw angles are mirrored about the vertical, so 30
        // degrees becomes 150.
        if (impulse.x < 90)
        {
            bowForceAngle = 180 - bowForceAngle;
            arrowForceAngle = 180 - arrowForceAngle;
        }
        bow.onTheWorld(Quaternion.Euler(0, 0, bowForceAngle) * new Vector2(bowForce, 0), Quaternion.Euler(0, 0, arrowForceAngle) * new Vector2(arrowForce, 0));
        startGenerator.enableJoints(true);
        // Moves the ragdoll under the nearest Canvas so it is no longer a child of its current
        // parent.
        transform.SetParent(UniGOFunc.getParent(transform, typeof(Canvas)));
        if (destroyDelay >= 0)
            Destroy(gameObject, destroyDelay);
    }

    int randomSign() {
		return (Random.Range (0, 100) % 2 == 0) ? 1 : -1;
	}

	public void shot(float force, Vector3 target) {
		if (!alive)
			return;
		// A negative force skips firing, but the archer still returns to idle.
		if (force >= 0) {
			bow.shot (force, target);
			bow.pullTheBow (0);
		}
		idle ();
	}

    public void bowling(float bowTime, float pullTime) {
		if (!alive)
			return;
		bow.pullTheBow (bowTime);
		setBow (pullTime, bowTime);
	}
}
