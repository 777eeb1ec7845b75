/*
 * Moves the object at a fixed speed to the first child of points, then along all of them with the
 * chosen loop type.
 */
using UnityEngine;

public class MovableObject : MonoBehaviour {
	public float speed;
	public iTween.LoopType loopType = iTween.LoopType.loop;
	public Transform points;

	Transform[] pointList;
	// Use this for initialization
	void Start () {
		pointList = new Transform[points.childCount];

		for (int i = 0; i < points.childCount; i++) {
			pointList [i] = points.GetChild (i);
		}

		// iTween calls move by name once this first leg ends.
		iTween.MoveTo (gameObject, iTween.Hash ("position", pointList [0].position, "movetopath", false, "speed", speed, "easeType", "linear", "oncomplete", "move"));

	}

	void move() {
		// Path time is its length over speed: waypoints (0,0), (30,0), (30,40) give 70 / 120 ≈
		// 0.58 s.
		float time = distance (pointList) / speed;
		iTween.MoveTo (gameObject, iTween.Hash ("path", pointList, "movetopath", false, "time", time, "looptype", loopType, "easeType", "linear", "onupdate", "itweenupdate"));
	}
	float distance(Transform[] wayPoints) {
		float total = 0;
		for (int i = 1; i < wayPoints.Length; i++) {
			total += (wayPoints [i].position - wayPoints [i - 1].position).magnitude;
		}
		return total;
	}




}
