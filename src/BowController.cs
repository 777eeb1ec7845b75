/*
 * Drives a bow drawn from UI RectTransforms: an "Arrow" child shows the loaded arrow, and two
 * string segments ("Line" and a copy made at runtime) run from the arrow to the panel's top-left
 * and bottom-left corners. pullTheBow moves the arrow back and re-stretches both strings. shot
 * hides the loaded arrow, spawns a flying ArrowController from the prefab under the enclosing
 * Canvas, and starts a coroutine that shows the loaded arrow again after arrowLoadingTime. Setting
 * arrowDamage swaps the loaded arrow's look, and shot hands that damage to the fired arrow.
 * onTheWorld detaches the bow, releases a last arrow and lets physics move the bow. Awake must run
 * first, since every other member uses the references it fills.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BowController : MonoBehaviour {

	#region arrow information
	private RectTransform panel;

	private RectTransform arrow;

	public ArrowController arrowPrefab;
	public float arrowLoadingTime;
	public float destroyTime;
	#endregion

	#region bow information
	private RectTransform line;
	private RectTransform lineCopy;

	public float pullSize = 20;
	#endregion

	private Sprite spriteNormal;
	private Sprite spriteSuper;
	private StickmanArcherCharacter sac;
	private ParticleSystem fireEffect;

	private float _arrowDamage = 100;
	public float arrowDamage
	{
		get
		{
			return _arrowDamage;
		}
		// Uses arrow, so it needs Awake to have run. Values above 100 show the super sprite and an
		// active fire effect, and values of 100 or less restore the startup sprite and hide the
		// effect. The effect is cloned from fireEffect only once; later calls find it again
		// because the search includes inactive children.
		set
		{
			if(value > 100)
			{
				arrow.GetComponent<Image>().sprite = spriteSuper;

				ParticleSystem e = arrow.GetComponentInChildren<ParticleSystem>(true);
				if(e == null)
				{
					e = Instantiate(fireEffect.transform, arrow).GetComponent<ParticleSystem>();
				}
				e.gameObject.SetActive(true);
			}else{
				arrow.GetComponent<Image>().sprite = spriteNormal;

				ParticleSystem e = arrow.GetComponentInChildren<ParticleSystem>(true);
				if(e != null)
				{
					e.gameObject.SetActive(false);
				}
			}
			_arrowDamage = value;
		}
	}

	void Awake()
	{
		fireEffect = Resources.Load("arrowfireeffect", typeof(ParticleSystem)) as ParticleSystem;
		spriteSuper = Resources.Load("SuperArrow", typeof(Sprite)) as Sprite;
		// The bow stays out of the physics simulation until onTheWorld turns it into a free body.
		GetComponent<Rigidbody2D>().simulated = false;
		panel = GetComponent<RectTransform>();
		arrow = transform.Find("Arrow").GetComponent<RectTransform>();

		// The startup sprite is kept so the setter can restore it after a super charge.
		spriteNormal = arrow.GetComponent<Image>().sprite;

		line = transform.Find("Line").GetComponent<RectTransform>();
		
		// The second string is a clone of Line under the same parent, given the same sibling index
		// so it draws at the same depth; pullTheBow positions both strings.
		lineCopy = Instantiate(line, line.parent);
		lineCopy.SetSiblingIndex(line.GetSiblingIndex());
		
		pullTheBow(0);
		sac = UniGOFunc.getParent(transform, typeof(StickmanArcherCharacter)).GetComponent<StickmanArcherCharacter>();
	}

	#region for event
	[Serializable]
	public class TriggerEvent2D : UnityEvent<GameObject, Collider2D>
	{
	}

	public TriggerEvent2D onArrowTriggerEnter = new TriggerEvent2D();

	private void OnArrowTriggerEnter(GameObject g, Collider2D c)
	{
		onArrowTriggerEnter.Invoke(g, c);
	}

	/// <summary>
	/// On each hit, removes every component on the fired arrow that implements
	/// ColliderCallbackInterface.
	/// </summary>
	private void OnArrowHit(float damage, ArrowController ac, Collision2D c)
	{
		foreach(ColliderCallbackInterface j in ac.GetComponents<ColliderCallbackInterface>())
		{
			Destroy(j);
		}
	}
	#endregion

	#region about bow
	/// <summary>
	/// Negative percentages are ignored. The arrow's local x is the panel's left edge minus
	/// pullSize*percentage, so with pullSize 20 and percentage 0.5 it sits 10 units left of the
	/// edge. Each string is then re-laid from the arrow to one left corner of the panel.
	/// </summary>
	public void pullTheBow(float percentage)
	{
		if(percentage < 0)
		{
			return;
		}
		arrow.localPosition = new Vector2(panel.rect.min.x - pullSize*percentage, panel.rect.center.y);
		Vector2 maxVec = new Vector2(panel.rect.min.x, panel.rect.max.y);
		Vector2 minVec = panel.rect.min;
		setLine(line, arrow.localPosition, maxVec);
		setLine(lineCopy, arrow.localPosition, minVec);
	}

	/// <summary>
	/// World position of the middle of the arrow's right edge, that is, its tip.
	/// </summary>
	public Vector2 arrowSpikePosition()
	{
		return arrow.TransformPoint(new Vector2(arrow.rect.max.x, arrow.rect.center.y));
	}

	/// <summary>
	/// Does nothing while the loaded arrow is hidden, so calls made during a reload fire no extra
	/// arrow. The fired arrow goes on layer ArrowA when the archer is on StickmanA, and on ArrowB
	/// otherwise.
	/// </summary>
	public void shot(float force, Vector3 target)
	{
		if(!arrow.gameObject.activeSelf)
		{
			return;
		}
		arrow.gameObject.SetActive(false);

		RectTransform newArrow = genNewArrow(UniGOFunc.getParent(transform, typeof(Canvas)));
		if(sac.archer.gameObject.layer == LayerMask.NameToLayer("StickmanA"))
		{
			newArrow.gameObject.layer = LayerMask.NameToLayer("ArrowA");
		}else{
			newArrow.gameObject.layer = LayerMask.NameToLayer("ArrowB");
		}
		ArrowController ac = newArrow.GetComponent<ArrowController>();

		ac.shot(force, target);

		StartCoroutine(reloadArrow(arrowLoadingTime));
		ac.onHit.AddListener(arrowHit);
		// The shot arrow takes the current damage before it is reset to 100, so a super charge
		// applies to this one arrow only.
		ac.damage = this.arrowDamage;
		arrowDamage = 100;
	}

	/// <summary>
	/// The new arrow is rotated along the loaded arrow's tail-to-tip vector. It is placed at the
	/// loaded arrow's position, moved forward by its own width along its rotated x axis.
	/// </summary>
	private RectTransform genNewArrow(Transform parent)
	{
		RectTransform newArrow = Instantiate(arrowPrefab.transform, parent).GetComponent<RectTransform>();

		newArrow.GetComponent<ArrowController>().onHit.AddListener(OnArrowHit);

		newArrow.rotation = UniversalFunc.vector2toQuaternion(
		arrow.TransformPoint(new Vector2(arrow.rect.max.x, arrow.rect.center.y))
		- arrow.TransformPoint(new Vector2(arrow.rect.min.x, arrow.rect.center.y)), 0);
		
		newArrow.position = arrow.position + newArrow.TransformVector(new Vector2(newArrow.rect.max.x - newArrow.rect.min.x, 0));
		
		newArrow.gameObject.AddComponent<TriggerEnterExitCallback2D>().onTriggerEnter.AddListener(OnArrowTriggerEnter);
		
		Collider2D c = newArrow.GetComponent<Collider2D>();
		// The fired arrow ignores every collider in ignoreList and the owner's shield collider.
		foreach(Collider2D j in ignoreList)
		{
			Physics2D.IgnoreCollision(c, j);
		}
		if(sac != null && sac.GetComponentInChildren<ShieldController>() != null)
		{
			Physics2D.IgnoreCollision(c, sac.GetComponentInChildren<ShieldController>().GetComponent<Collider2D>());
		}

		return newArrow;
	}

	/// <summary>
	/// Only colliders under a CharacterDamageReceiver take damage. For those, the arrow's pending
	/// destruction is cancelled before the damage and collision are passed on.
	/// </summary>
	public void arrowHit(float damage, ArrowController ac, Collision2D c) {
		Transform ct = UniGOFunc.getParent(c.collider.transform, typeof(CharacterDamageReceiver));
		CharacterDamageReceiver receiver = ct.GetComponent<CharacterDamageReceiver>();
		if(receiver == null) return;

		ac.stopDestroy();
		receiver.beHit(damage, c);
	}
	#endregion

	#region ignore collider

	[NonSerialized]
	public List<Collider2D> ignoreList = new List<Collider2D>();
	IEnumerator unIgnoreCollider(float delay, Collider2D[] cs)
	{
		yield return new WaitForSeconds(delay);
	}
	#endregion

	#region reload arrow
	/// <summary>
	/// Showing the loaded arrow again makes shot and isShootable work again.
	/// </summary>
	IEnumerator reloadArrow(float delay)
	{
		yield return new WaitForSeconds(delay);
		arrow.gameObject.SetActive(true);
	}
	#endregion

	#region util
	/// <summary>
	/// Puts the segment's pivot at l1, turns it toward l2 and sets its width to the distance: l1
	/// (0,0) and l2 (3,4) give a width of 5.
	/// </summary>
	private void setLine(RectTransform line, Vector2 l1, Vector2 l2)
	{
		Vector2 v = l2 - l1;
		line.localPosition = l1;
		line.localRotation = UniversalFunc.vector2toQuaternion(v, 0);
		line.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, v.magnitude);
	}
	#endregion

	public bool isShootable()
	{
		return arrow.gameObject.activeSelf;
	}

	/// <summary>
	/// StopAllCoroutines keeps a pending reload from showing the loaded arrow again, since that
	/// arrow is destroyed below. The bow is moved under the Canvas so it moves apart from the
	/// character. The last arrow's impulse is scaled by mass and gravityScale, and the bow's
	/// impulse by mass only. A negative destroyTime keeps the bow in the scene.
	/// </summary>
	public void onTheWorld(Vector2 exertBowForce, Vector2 exertArrowForce)
	{
		StopAllCoroutines();

		Transform canvas = UniGOFunc.getParent(transform, typeof(Canvas));
		transform.SetParent(canvas);

		RectTransform newArrow = genNewArrow(canvas);

		ArrowController ac = newArrow.GetComponent<ArrowController>();

		ac.shot(0, new Vector2(float.NaN, float.NaN));
		ac.onHit.AddListener(arrowHit);
		Rigidbody2D arrowBody = ac.GetComponent<Rigidbody2D>();
		arrowBody.AddForce(exertArrowForce * arrowBody.mass * arrowBody.gravityScale, ForceMode2D.Impulse);

		Rigidbody2D bowBody = GetComponent<Rigidbody2D>();
		bowBody.simulated = true;
		bowBody.constraints = RigidbodyConstraints2D.None;
		bowBody.AddForce(exertBowForce * bowBody.mass, ForceMode2D.Impulse);

		pullTheBow(0);
		
		Destroy(arrow.gameObject);

		if(destroyTime >= 0)
		{
			Destroy(gameObject, destroyTime);
		}
	}
}
