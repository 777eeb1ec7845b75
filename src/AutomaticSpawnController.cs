/*
 * Spawns a stickman cloned from the first child at a random spot inside this rect, and spawns
 * another two seconds after each one dies. A spot is redrawn up to ten times while it overlaps any
 * child, and the death handler strips movement components before raising onAStickmanDie. With
 * isStickmanMove set, each clone also patrols ping-pong between the waypoints under the shared
 * StickmanMovePoint.
 */
using UnityEngine;

public class AutomaticSpawnController : MonoBehaviour {
	AutomaticStickmanController stickarcherController;
	public UnityEngine.Events.UnityEvent onAStickmanDie = new UnityEngine.Events.UnityEvent();

	public bool isStickmanMove = false;
	Transform stickmanMovePoint;

	void Awake() {
		// Clones copy this template, so superHealth's change reaches only later spawns.
		stickarcherController = transform.GetChild (0).GetComponent<AutomaticStickmanController>();
    }

	// Use this for initialization
	void Start () {
		stickmanMovePoint = transform.Find ("StickmanMovePoint");
		Invoke ("spawnStickarcher", 0);
	}

	void spawnStickarcher() {
		RectTransform parent = GetComponent<RectTransform> ();
		RectTransform rect = stickarcherController.GetComponent<RectTransform> ();

		Vector3 spawnStickarcherPos = getRandomPosition (parent, rect);

		//Check Overlap
		RectTransform[] children = getChildren (transform);
		// Earlier clones and the template are children too, so all of them count as obstacles;
		// after ten retries an overlapping spot is used anyway.
		int numOfCheck = 0;
		while (isOverlap (spawnStickarcherPos, rect, children) && numOfCheck < 10) {
			numOfCheck++;
			spawnStickarcherPos = getRandomPosition (parent, rect);
		}
		AutomaticStickmanController stickarcher = UniGOFunc.Instantiate (stickarcherController.transform, transform).GetComponent<AutomaticStickmanController>();
		stickarcher.gameObject.SetActive (true);
		// The centre's world offset is subtracted so that the rect's centre, not its pivot, lands
		// on the chosen spot.
		stickarcher.transform.position = spawnStickarcherPos - transform.TransformVector(rect.rect.center);
		stickarcher.onDie.AddListener (delegate() {
			oldStickarcherDie (stickarcher);
		});

		if (isStickmanMove) {
			MovableObject movableObject = stickarcher.gameObject.AddComponent<MovableObject> ();
			movableObject.speed = 120;
			movableObject.loopType = iTween.LoopType.pingPong;
			Transform movePoints = stickmanMovePoint;
			// The shared move point is slid to this clone's x, which moves its child waypoints
			// too, before MovableObject reads them in its Start.
			movePoints.position = new Vector3 (stickarcher.transform.position.x, movePoints.position.y, movePoints.position.z);
			movableObject.points = movePoints;

		}
	}

	public static RectTransform[] getChildren(Transform parent) {
		RectTransform[] rects = new RectTransform[parent.transform.childCount];

		for (int i = 0; i < parent.transform.childCount; i++) {
			rects [i] = parent.transform.GetChild (i).GetComponent<RectTransform>();
		}

		return rects;
	}


	bool isOverlap(Vector3 pos, RectTransform rect, RectTransform[] children) {
		foreach (RectTransform child in children) {
			if (isOverlap (pos, rect, child)) {
				return true;
			}
		}
		return false;
	}

	bool isOverlap(Vector3 pos, RectTransform rect, RectTransform child) {
		// pos is a world point where the rect's centre goes (as spawnStickarcher places it), so the
		// corners' offsets from the centre are added as world vectors rather than points.
		Vector2 rectMin = pos + rect.TransformVector (rect.rect.min - rect.rect.center);
		Vector2 rectMax = pos + rect.TransformVector (rect.rect.max - rect.rect.center);
		Vector2 childMin = child.TransformPoint (child.rect.min);
		Vector2 childMax = child.TransformPoint (child.rect.max);

		// Touching edges count as overlap: x 0..10 against 10..20 passes since 10 >= 10.
		if (rectMax.x >= childMin.x && rectMin.x <= childMax.x && rectMax.y >= childMin.y && rectMin.y <= childMax.y) {
			return true;
		}
		return false;
	}

	Vector2 getRandomPosition(RectTransform parent, RectTransform rect) {
		// Half the template size, in parent scale, insets both bounds: parent x 0..100 and
		// half-width 10 give x in 10..90.
		Vector3 rectSizeOnParent = parent.TransformVector (rect.rect.size / 2);
		Vector2 min = parent.TransformPoint (parent.rect.min) + rectSizeOnParent;
		Vector2 max = parent.TransformPoint (parent.rect.max) - rectSizeOnParent;
		return new Vector2 (Random.Range (min.x, max.x), Random.Range (min.y, max.y));
	}

	void oldStickarcherDie(AutomaticStickmanController child) {

		if (child.GetComponent<MovableObject> () != null) {
			Destroy (child.GetComponent<MovableObject> ());
			foreach (iTween component in child.GetComponents<iTween>()) {
				Destroy (component);
			}
		}
		onAStickmanDie.Invoke ();
		Invoke ("spawnStickarcher", 2);
	}

	/// <summary>
	/// Raises the template's maximumHealth from 200 to 300 once, and returns false if it is not
	/// 200.
	/// </summary>
	public bool superHealth() {
		HealthController controller = stickarcherController.GetComponentInChildren<HealthController> (true);
		if (controller.maximumHealth == 200) {
			controller.maximumHealth = 300;
			return true;
		}
		return false;
	}


}
