/*
 * Runs one stickman archer's gameplay side: power-up pickups, being hit, health, freezing and
 * death, on top of the animated ragdoll driven by StickmanArcherController. Awake loads the
 * prefabs and sounds from Resources and wires three inputs: the archer's arrow trigger events feed
 * pickups, the health bar's death event feeds die(), and a damage receiver on the stickman feeds
 * beHit. Hits and pickups change health and spawn effect prefabs. Death goes from die() to
 * die(body, impulse), which hands the ragdoll to the archer controller, drains health, raises
 * onDie and may drop a coin reward. Most entry points check archer.alive first, so a dead
 * character ignores later hits, pickups and repeated deaths.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StickmanArcherCharacter : MonoBehaviour {
	public float destroyDelay;
	public string[] x2DamageName;

	[NonSerialized] public HealthController health;
	Transform healthUpAnimation;

	[NonSerialized]
	public StickmanArcherController archer;
	FreezeElement freeze;
	ShieldController shield;
	CoinTakeController coinTake;

	public bool dieforCoin;

	bool m_frozen;
	bool headShot = false; 
	/// <summary>
	/// The events fire before m_frozen is stored, so a listener that reads frozen during onFreeze
	/// or onUnfreeze still sees the old value.
	/// </summary>
	public bool frozen {
		set {
			// The stickman's Animation is paused for as long as the character is frozen.
			archer.anim.enabled = !value;
			if (value)
				onFreeze.Invoke();
			else
				onUnfreeze.Invoke();
			m_frozen = value;
		}
		get {
			return m_frozen;
		}
	}
	RectTransform blood;
	Transform headshotTip;
	AudioClip behit;
	AudioClip dieClip;
	AudioSource mySource;

	[NonSerialized]
	public UnityEngine.Events.UnityEvent onDie = new UnityEngine.Events.UnityEvent ();
	[NonSerialized]
	public UnityEngine.Events.UnityEvent onFreeze = new UnityEngine.Events.UnityEvent ();
	[NonSerialized]
	public UnityEngine.Events.UnityEvent onUnfreeze = new UnityEngine.Events.UnityEvent ();

	void Awake () {
		mySource = gameObject.AddComponent<AudioSource> ();
		mySource.volume = 1;
		behit = Resources.Load ("behit", typeof(AudioClip)) as AudioClip;
		dieClip = Resources.Load ("die", typeof(AudioClip)) as AudioClip;

		coinTake = (Resources.Load ("CoinTake", typeof(Transform)) as Transform).GetComponent<CoinTakeController> ();
		freeze = (Resources.Load ("freeze", typeof(Transform)) as Transform).GetComponent<FreezeElement> ();
		shield = (Resources.Load ("shield", typeof(Transform)) as Transform).GetComponent<ShieldController> ();
		health = transform.Find ("Health").GetComponent<HealthController> ();
		archer = transform.Find ("Stickman").GetComponent<StickmanArcherController> ();
		blood = Resources.Load ("Blood", typeof(RectTransform)) as RectTransform;
		headshotTip = Resources.Load ("HeadshotTip", typeof(Transform)) as Transform;
		healthUpAnimation = Resources.Load ("HealthUpAnimation", typeof(Transform)) as Transform;

		archer.onArrowTriggerEnter.AddListener (OnArrowTriggerEnter);
		health.onDie.AddListener (() => {
			die();
		});
		// Hits reach beHit through a damage receiver added at runtime to the stickman's object,
		// not to this one.
		archer.gameObject.AddComponent<CharacterDamageReceiver> ().onBeHit.AddListener (beHit);
	}

	void Start () {
		onUnfreeze.AddListener (archer.idle);

		// Every Image under the character has raycasting turned off, so its graphics never catch
		// UI pointer events.
		foreach (var i in  GetComponentsInChildren<Image>()) {
			i.raycastTarget = false;
		}
	}

	public bool forceUseItem = true;
	/// <summary>
	/// A HealthItemController pickup restores up to maximumHealth at once. Any other pickup is
	/// matched by its lower-cased name, checked in order shield, health, freeze, superarrow, so a
	/// name holding two keywords takes the first. With forceUseItem the effect applies at once and
	/// the pickup is destroyed; otherwise the item panel takes it with a 0.7 second duration.
	/// </summary>
	void OnArrowTriggerEnter(GameObject obj, Collider2D col) {
		if (col.GetComponent<HealthItemController> ()) {
			var healthItem = col.GetComponent<HealthItemController> ();
			healthItem.setOwner (gameObject);
			addHealth (health.maximumHealth);
		} else {
			var ip = GameObject.FindObjectOfType<ItemPanelController> ();
			var name = col.transform.name.ToLower ();
			float dur = 0.7f;
			if (forceUseItem) {
				if (name.Contains ("shield")) {
					addShield (true, 5f);
					GameObject.Destroy (col.gameObject);
				} else if (name.Contains ("health")) {
					addHealth (100);
					GameObject.Destroy (col.gameObject);
				} else if (name.Contains ("freeze")) {
					freezeEnemy (true);
					GameObject.Destroy (col.gameObject);
				} else if (name.Contains ("superarrow")) {
					superArrow ();
					GameObject.Destroy (col.gameObject);
				}
			} else {
				if (name.Contains ("shield"))
					ip.takeShieldItem (col.transform, dur);
				else if (name.Contains ("health"))
					ip.takeHealthItem (col.transform, dur);
				else if (name.Contains ("freeze"))
					ip.takeFreezeItem (col.transform, dur);
				else if (name.Contains ("superarrow"))
					ip.takeSuperArrowItem (col.transform, dur);
			}
		}
	}

	/// <summary>
	/// Dead archers make no sound; time is reset to 0 so a new hit restarts the clip even if the
	/// last one is still playing.
	/// </summary>
	void beHitSoundPlay(bool dying = false) {
		if (!archer.alive)
			return;
		mySource.time = 0;
		mySource.clip = dying? dieClip: behit;
		mySource.Play ();
	}

	/// <summary>
	/// Freezes every other character whose tag differs from this one's and returns true if at least
	/// one was frozen.
	/// </summary>
	public bool freezeEnemy(bool force = false)
	{
		if (!archer.alive)
			return false;
		bool frozeAny = false;
		foreach (var i in FindObjectsOfType<StickmanArcherCharacter> ()) {
			if (i != this && !i.tag.Equals(tag))
				if (i.addFreeze (force))
					frozeAny = true;
		}
		return frozeAny;
	}

	private object lockObj = new object();
	/// <summary>
	/// Without force, an existing shield among the children makes this return false; with force,
	/// old shields are destroyed so only the new one, with its given duration, remains. Shares
	/// lockObj with beHit.
	/// </summary>
	public bool addShield(bool force = false, float duration = 5f)
	{
		lock (lockObj) {
			if (!archer.alive)
				return false;
			var s = transform.GetComponentInChildren<ShieldController> ();
			if (s != null && !force)
				return false;
			destroyComponent (typeof(ShieldController));
			var o = UniGOFunc.Instantiate (shield.transform, transform).GetComponent<ShieldController> ();
			o.duration = duration;
			return true;
		}
	}

	/// <summary>
	/// Without force an already frozen character is skipped; otherwise any old freeze effect is
	/// removed before a fresh one is added.
	/// </summary>
	public bool addFreeze(bool force = false)
	{
		if (!archer.alive)
			return false;
		if (!force && frozen)
			return false;
		destroyComponent (typeof(FreezeElement));
		UniGOFunc.Instantiate (freeze.transform, transform);
		return true;
	}

	/// <summary>
	/// Refuses when health is already full. The pop-up goes under the nearest Canvas at the top
	/// centre of the stickman's rect and is destroyed after 5 seconds.
	/// </summary>
	public bool addHealth (float hp)
	{
		if (!archer.alive)
			return false;
		if (health.currentHealth >= health.maximumHealth)
			return false;
		health.addHealth (hp);

		var healthUp = UniGOFunc.Instantiate (healthUpAnimation, UniGOFunc.getParent (transform, typeof(Canvas)));
		healthUp.position = archer.transform.TransformPoint( new Vector2 (archer.rectTransform.rect.center.x, archer.rectTransform.rect.max.y));
		GameObject.Destroy (healthUp.gameObject, 5f);
		return true;
	}

	public bool superArrow() {
		if (!archer.alive)
			return false;
		// Values above 100 mark an active super arrow, so a second pickup does nothing until the
		// bow's arrow damage drops again.
		if (archer.bow.arrowDamage > 100)
			return false;
		archer.bow.arrowDamage = 200;
		return true;
	}

	/// <summary>
	/// Damage is tripled when the hit collider's name or its parent's name is listed in
	/// x2DamageName: 40 becomes 120. That hit also shows the headshot tip and sets headShot, which
	/// raises the coin reward on death.
	/// </summary>
	void beHit (float damage, Collision2D col) {
		lock (lockObj) {
			if (UniversalFunc.isExist (col.collider.transform.name, x2DamageName) ||
			    UniversalFunc.isExist (col.collider.transform.parent.name, x2DamageName)) {
				damage *= 3;
				headShotTip ();
				headShot = true;
			}
			// Kept for die(), which builds the death impulse from this collision.
			lastHitCol = col;

			RectTransform bloodObj = UniGOFunc.Instantiate (blood, col.contacts [0].point, Quaternion.identity, col.collider.transform);
			BloodController bl = bloodObj.GetComponent<BloodController> ();
			// The blood points along the hit's relative velocity, with the sign flipped according
			// to which way the stickman faces.
			bl.transform.rotation = Quaternion.FromToRotation (Vector2.right, 
				(archer.transform.localScale.x < 0 ? 1 : -1) * col.relativeVelocity);
			bl.duration = (health.currentHealth - damage <= 0) ? 0.13f : 0.12f;
			// Scales with damage: 70 damage gives 2 * 70 / 140 = 1.0.
			bl.rateOverTimeScale = 2.0f * damage / 140f;

			// The hit sound is skipped on a lethal hit, leaving the sound to the death path.
			if (health.currentHealth - damage > 0)
				beHitSoundPlay ();
			archer.beHit ();
			GameObject.Destroy (bloodObj.gameObject, bl.duration + bl.lifeTime);
			// Health is reduced only after the steps above, which read the health as it was before
			// the hit.
			health.addHealth (-damage);
		}
	}

	public void headShotTip() {
		var ht = UniGOFunc.Instantiate (headshotTip, transform);
		RectTransform rt = GetComponent<RectTransform> ();
		// The tip is placed 30 units beyond the rect's left or right edge at its top, on the side
		// picked by the stickman's facing.
		if (archer.transform.localScale.x < 0)
			ht.position = rt.TransformPoint (new Vector2 (rt.rect.min.x - 30, rt.rect.max.y));
		else
			ht.position = rt.TransformPoint (new Vector2 (rt.rect.max.x + 30, rt.rect.max.y));
	}

	private Collision2D lastHitCol = null;
	/// <summary>
	/// With a recorded hit the impulse is the hit's relative velocity plus 50 upward, scaled by a
	/// random 1 to 1.7: (100, 0) at 1.3 gives (130, 65). With no hit, no body is pushed and (50,
	/// 50) is passed on.
	/// </summary>
	public void die () {
		destroyComponent (typeof(ShieldController));
		destroyComponent (typeof(FreezeElement));
		if (lastHitCol != null) {
			Rigidbody2D body = lastHitCol.rigidbody;
			Vector2 b = UnityEngine.Random.Range (1f, 1.7f) * (lastHitCol.relativeVelocity + new Vector2 (0, 50f));
			die (body, b);
		} else
			die (null, new Vector2 (50, 50));
	}
	public void die(Rigidbody2D dieBody, Vector2 impulse) {
		if (!archer.alive)
			return;
		stopMove ();

		// The sound must play before archer.die, because beHitSoundPlay does nothing once
		// archer.alive is false.
		beHitSoundPlay (true);
		archer.gameObject.SetActive (false);
		archer.gameObject.SetActive (true);
		archer.die (dieBody, impulse);
		// Health is drained in full whatever is left, so the bar reads zero after a death from any
		// cause.
		health.addHealth (-health.maximumHealth);
		onDie.Invoke ();
		// The coin only spawns during play, 35 units above the stickman's top centre, and is worth
		// 15 after a headshot or 10 otherwise.
		if (dieforCoin && PlayingSceneController.playing) {
			var ct = UniGOFunc.Instantiate (coinTake.transform, UniGOFunc.getParent (transform, typeof(Canvas))).GetComponent<CoinTakeController> ();
			ct.transform.position = archer.rectTransform.TransformPoint (
				new Vector2 (archer.rectTransform.rect.center.x, archer.rectTransform.rect.max.y) + new Vector2(0, 35));
			if (headShot) {
				ct.cost = 15;
			} else
				ct.cost = 10;
		}
		// A negative destroyDelay keeps the character object after death.
		if (destroyDelay >= 0)
			GameObject.Destroy (gameObject, destroyDelay);
	}

	/// <summary>
	/// Destroys the whole GameObject of every component of the given type found under this
	/// transform, not just the component.
	/// </summary>
	void destroyComponent(Type type)
	{
		foreach (var i in transform.GetComponentsInChildren(type)) {
			GameObject.Destroy (i.gameObject);
		}
	}

	/// <summary>
	/// Removes the movement components on this object itself, so it stops moving when it dies.
	/// </summary>
	void stopMove() {
		foreach (var i in GetComponents<MovableObject> ())
			GameObject.Destroy (i);
		foreach (var i in GetComponents<iTween> ())
			GameObject.Destroy (i);
	}
}
