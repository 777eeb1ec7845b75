/*
 * Drives a computer-controlled archer. On a repeating timer it finds a rival by tag, picks a bow
 * angle and launch force, and starts timed coroutines that turn the bow, pull the string and
 * release an arrow at a point on the rival's rect. Freeze and unfreeze events on the archer cancel
 * and restart that timer. The archer's death raises onDie and removes this component. Most shots
 * aim outside the target, and a perfect shot comes once a shot counter reaches a random threshold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AutomaticStickmanController : MonoBehaviour {

	/// <summary>
	/// These bounds feed the integer Random.Range, whose upper value is exclusive, so the
	/// perfect-shot threshold is drawn from 3 to 5.
	/// </summary>
	public static int perfectShotCountMin = 3;
	public static int perfectShotCountMax = 6;
	public static float shootDelay = 4.5f;

	[System.NonSerializedAttribute]
	public StickmanArcherCharacter archer;
	public string[] rivalsTag;
	public float minForce = 200;
	public float maxForce = 400;
	public float minNAngle = 0.3f;
	public float maxNAngle = 1f;
	private StickmanArcherCharacter rival;
	private Transform firePoint;
	int shootCount = 0;
	int minChance = 3;
	/// <summary>
	/// Counts shots since the last perfect one and starts at 1, so with a threshold of at least 3
	/// the first two shots always miss.
	/// </summary>
	int chance = 1;
	public float minimumAngle = -50.1f;
	public float maximumAngle = 49.9f;
	[System.NonSerializedAttribute]
	public UnityEvent onDie = new UnityEvent ();
	// Use this for initialization
	void Start () {
		archer = GetComponent<StickmanArcherCharacter> ();
		// Takes the first generated child named exactly "Hand_HHHAND" (case-sensitive); the [0]
		// index throws if the archer has none.
		firePoint = getAllChildByName (archer.archer.GetComponent<StickmanStartGenerator>().childs, "Hand_HHHAND")[0].transform;
		archer.onDie.AddListener(onStickmanArcherDie);
		updateRival ();
		minChance = Random.Range (3, 6);
		orderShootable();

		archer.onFreeze.AddListener (orderFreeze);
		archer.onUnfreeze.AddListener (orderShootable);
	}


	void orderShootable(){
		// Cancelling first keeps a repeated unfreeze from stacking a second repeating timer on the
		// running one.
		orderFreeze ();
		InvokeRepeating ("orderShot", 0.5f, shootDelay);
	}
	void orderFreeze(){
		// Stopping the coroutines also drops shot steps still waiting, so a freeze stops a pending
		// pull or release.
		StopAllCoroutines ();
		CancelInvoke ();
	}
	void onStickmanArcherDie(){
		onDie.Invoke ();
		// Removes only this component, which also ends its invokes and coroutines; the archer
		// object stays.
		Destroy (this);
	}
	void updateRival(){
		// A cached rival is kept until Unity reports it destroyed. Tags are tried in order, and
		// the first tagged object carrying a StickmanArcherCharacter wins.
		if (rival == null) {
			foreach (string tag in rivalsTag) {
				var r = GameObject.FindGameObjectWithTag (tag);
				if (r != null) {
					rival = r.GetComponent<StickmanArcherCharacter> ();
					if (rival != null) {
						break;
					}
				}
			}
		}
	}
    void orderShot()
    {
		if (!PlayingSceneController.playing) {
			return;
		}
		updateRival ();
		if (rival == null) {
			return;
		}
        float r = UnityEngine.Random.Range(0.0f, 1F);
        // Force spans minForce to minForce + maxForce; with the defaults, r = 0.5 gives 200 + 200
        // = 400.
        float f = minForce + r * maxForce;
        float turnAngle = UnityEngine.Random.Range(minNAngle, maxNAngle);

        // A rival no more than 100 units below this archer, or one riding a MovableObject, gets a
        // fixed turn of 0.5.
        if (rival.archer.transform.position.y >= archer.transform.position.y - 100F || rival.GetComponentInParent<MovableObject>() != null)
        {
            turnAngle = 0.5F;
        }
        // This runs after the check above, so a stationary archer placed above 100 local units
        // gets a fresh random angle instead.
        if (archer.GetComponentInParent<MovableObject>() == null)
        {
            if (archer.transform.localPosition.y>100F)
            {
                turnAngle = UnityEngine.Random.Range(minNAngle, maxNAngle);
            }
        }
		shootCount++;
		float accuracy = 0.0f;
		// After a perfect shot, chance restarts at 1. The next two shots miss, the third hits only
		// on a draw of 3, and chance 5 always hits.
		if (chance >= UnityEngine.Random.Range (perfectShotCountMin, perfectShotCountMax)) {
            chance = 0;
            minChance = UnityEngine.Random.Range(3, 6);
            // accuracy 1 picks a point anywhere on the target; -1 makes getRandomPosition pick a point
            // outside it.
            accuracy = 1f;
		} else {
			accuracy = -1f;
		}

        chance++;
        StartCoroutine (orderShot(turnAngle, f, 1f, 1f, rival.archer.transform, accuracy));
    }

	Vector2 getRandomPosition(RectTransform t,float a){
		var movableObject = t.GetComponentInParent<MovableObject> ();
		if (movableObject == null) {
			RectTransform target = t;
			Vector2 result;
			if (a >= 0) {
				// A non-negative a picks a fraction in [0.5 − a/2, 0.5 + a/2] along the rect's
				// diagonal: a = 1 spans the whole rect, and a = 0 gives its centre.
				result = target.TransformPoint (Vector2.LerpUnclamped (target.rect.min,target.rect.max,Random.Range (0.5f-a*0.5f,0.5f+a*0.5f)));
			} else {
				// ox falls in [a, −a]. A negative ox lands below rect.min and any other lands at
				// or past rect.max; for example, ox = 0.3 gives fraction 1.3.
				var ox = Random.Range (a, -a);
				result = target.TransformPoint (Vector2.LerpUnclamped (target.rect.min,target.rect.max, ox < 0 ?  ox : 1+ox));
			}


			// Only the height is aimed; x is pinned to the target's own position.
			result.x = t.position.x;
			return result;
		}
		// A target on a moving object is aimed at a random point along its path between the two
		// children of "StickmanMovePoint", raised by half the target height; accuracy is ignored here.
		var movePoint = movableObject.transform.parent.Find ("StickmanMovePoint");
		Vector2 size = t.TransformVector (t.rect.size/2);

		Vector2 p1 = movePoint.GetChild (0).position;
		Vector2 p2 = movePoint.GetChild (1).position;
		// Swapping keeps p1 as the lower point before both are raised by half the target's
		// world-space height.
		if (p2.y < p1.y) {
			var tp = p1;
			p1 = p2;
			p2 = tp;
		}
		p1 += new Vector2 (0, size.y);
		p2 += new Vector2 (0, size.y);

		Vector2 start = Vector2.Lerp(p1,p2,Random.Range(0f,1f)) ;

		return start;
	}

	IEnumerator orderShot(float turnAngle, float initVelocity, float bowCharge, float delay, Transform target, float accuracy) {

		// Timeline after this wait: the bow turns over turnTime seconds, the string pulls for
		// 0.3 s beginning at turnTime, and the arrow leaves at turnTime + 0.3 + bowCharge.
		yield return new WaitForSeconds(delay);

		// With turnAngle 0.5, the turn takes 0.25 s, the pull runs from 0.25 to 0.55 s, and
		// release comes at 1.55 s.
		var turnTime = turnAngle/2;
		var pullTime = 0.3f;

		StartCoroutine (bow (turnAngle, turnTime, 0));

		StartCoroutine (pull (1f, pullTime, turnTime));


		StartCoroutine (shot (initVelocity, target,accuracy,turnTime+pullTime+bowCharge));
	}

	IEnumerator bow(float turnAngle,float time,float delay){
		yield return new WaitForSeconds(delay);

		// iTween calls bowingUpdate by name on this GameObject with each tweened value, so
		// renaming that method breaks the tween without a compile error.
		Hashtable ht = new Hashtable();
		ht.Add ("from", 0);
		ht.Add ("to", turnAngle);
		ht.Add ("time", time);
		ht.Add ("easeType", "linear");
		ht.Add ("onupdate", "bowingUpdate");
		iTween.ValueTo(gameObject,ht);
	}
	/// <summary>
	/// The bow angle goes in the second argument with -1 in the first; pullingUpdate uses the
	/// opposite slots.
	/// </summary>
	void bowingUpdate(float value){
		archer.archer.bowling (-1F, value);
	}
	IEnumerator pull(float changeValue,float time,float delay){
		yield return new WaitForSeconds(delay);

		Hashtable ht = new Hashtable();
		ht.Add ("from", 0);
		ht.Add ("to", changeValue);
		ht.Add ("time", time);
		ht.Add ("easeType", "linear");
		ht.Add ("onupdate", "pullingUpdate");
		iTween.ValueTo(gameObject,ht);
	}
	void pullingUpdate(float value){
		archer.archer.bowling (value, -1F);
	}

	IEnumerator shot(float power, Transform target, float accuracy,float interval){
		yield return new WaitForSeconds(interval);

		// Stays NaN on both axes when the target is gone, and is passed to shot unchanged.
		Vector2 startPos = new Vector2(float.NaN,float.NaN);

		if (target != null) {
			startPos = getRandomPosition (target.GetComponent<RectTransform> (), accuracy);
		}

		archer.archer.shot (power, startPos);
	}
	Vector2 getForceByVector(Vector2 direction, Vector2 pointA, Vector2 pointB) {
		float x1 = pointA.x;
		float y1 = pointA.y;
		// b is the x/y ratio of direction, so direction.y must be non-zero. A negative square-root
		// argument makes A, C and D NaN. C/D always equals b.
		float b = direction.x / direction.y;
		float x2 = pointB.x;
		float y2 = pointB.y;

		float A = Mathf.Sqrt(-2F * (x1 - y1 * b) / (y2 * b - x2));
		float C = (y1 / A - y2 * A / 2F) * b;
		float D = C / b;
		return new Vector2 (C, D);
	}
	GameObject[] getAllChildByName(GameObject[] gos,string name,bool equals= true){

		List<GameObject> childs = new List<GameObject> ();
		foreach(GameObject g in gos){
			// With equals false, the match is a case-insensitive substring; otherwise it is an
			// exact, case-sensitive name match.
			if ((!equals && g.name.ToLower ().Contains (name.ToLower ())) || g.name.Equals (name)) {
				childs.Add (g);
			}
		}
		return childs.ToArray();
	}
}
