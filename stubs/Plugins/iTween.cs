// Stand-in for the iTween tweening library: a small working replacement written from the game's calls (linear only).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum LoopType { none, loop, pingPong }

	// What the tween was asked for (plain fields, so a copied object keeps its tween).
	string kind;                 // "move", "scale", "shake" or "value"
	float delay, time = -1, speed = -1;
	bool isLocal;
	LoopType loopType;
	string onComplete, onUpdate;
	Vector3 toPosition;
	Transform[] path;
	float scaleX = float.NaN, scaleY = float.NaN, scaleZ = float.NaN;
	Vector3 amount;
	float from, to;

	// Running state.
	bool started, finished, forward = true;
	float elapsed, duration;
	Vector3[] points;
	Vector3 startValue, endValue;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		var t = Add(target, "move", args);
		if (args["position"] != null) t.toPosition = (Vector3)args["position"];
		t.path = args["path"] as Transform[];
		if (args["islocal"] != null) t.isLocal = (bool)args["islocal"];
		if (args["speed"] != null) t.speed = Convert.ToSingle(args["speed"]);
		if (args["looptype"] != null) t.loopType = (LoopType)args["looptype"];
	}

	// The object jumps to `position` now and moves back to where it was over `time`.
	public static void MoveFrom(GameObject target, Vector3 position, float time)
	{
		Vector3 back = target.transform.position;
		target.transform.position = position;
		MoveTo(target, Hash("position", back, "time", time));
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		var t = Add(target, "scale", args);
		if (args["x"] != null) t.scaleX = Convert.ToSingle(args["x"]);
		if (args["y"] != null) t.scaleY = Convert.ToSingle(args["y"]);
		if (args["z"] != null) t.scaleZ = Convert.ToSingle(args["z"]);
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Add(target, "shake", Hash("time", time)).amount = amount;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		var t = Add(target, "value", args);
		t.from = Convert.ToSingle(args["from"]);
		t.to = Convert.ToSingle(args["to"]);
	}

	static iTween Add(GameObject target, string kind, Hashtable args)
	{
		// A new move (or shake) replaces the one already running on the object.
		if (kind == "move" || kind == "shake") {
			foreach (var old in target.GetComponents<iTween>()) {
				if (old.kind != kind || old.finished) continue;
				if (kind == "shake" && old.started) old.transform.position = old.startValue;
				old.finished = true;
				Destroy(old);
			}
		}
		var t = target.AddComponent<iTween>();
		t.kind = kind;
		if (args["time"] != null) t.time = Convert.ToSingle(args["time"]);
		if (args["delay"] != null) t.delay = Convert.ToSingle(args["delay"]);
		t.onComplete = args["oncomplete"] as string;
		t.onUpdate = args["onupdate"] as string;
		return t;
	}

	void Update()
	{
		if (finished) return;
		if (!started) {
			delay -= Time.deltaTime;
			if (delay > 0) return;
			Begin();
			started = true;
		} else {
			elapsed += Time.deltaTime;
		}

		if (elapsed >= duration && loopType != LoopType.none && duration > 0) {
			elapsed -= duration;
			if (loopType == LoopType.pingPong) forward = !forward;
		}
		float p = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
		Apply(forward ? p : 1 - p);

		if (p >= 1 && loopType == LoopType.none) {
			finished = true;
			if (onComplete != null) gameObject.SendMessage(onComplete);
			Destroy(this);
		}
	}

	void Begin()
	{
		if (kind == "move") {
			Vector3 current = isLocal ? transform.localPosition : transform.position;
			if (path != null) {
				// The tween runs in straight segments through the path points, where real iTween
				// bends a path into a smooth curve through them, so both positions and the
				// speed-based duration differ from the library's.
				points = new Vector3[path.Length + 1];
				for (int i = 0; i < path.Length; i++)
					points[i + 1] = isLocal ? path[i].localPosition : path[i].position;
			} else {
				points = new Vector3[2];
				points[1] = toPosition;
			}
			points[0] = current;
			duration = speed > 0 ? Length(points) / speed : time;
		} else {
			duration = time;
			if (kind == "scale") {
				startValue = transform.localScale;
				endValue = new Vector3(float.IsNaN(scaleX) ? startValue.x : scaleX,
					float.IsNaN(scaleY) ? startValue.y : scaleY,
					float.IsNaN(scaleZ) ? startValue.z : scaleZ);
			}
			if (kind == "shake") startValue = transform.position;
		}
	}

	void Apply(float p)
	{
		if (kind == "move") {
			Vector3 v = PointAt(p);
			if (isLocal) transform.localPosition = v; else transform.position = v;
			if (onUpdate != null) gameObject.SendMessage(onUpdate);
		} else if (kind == "scale") {
			transform.localScale = Vector3.Lerp(startValue, endValue, p);
		} else if (kind == "shake") {
			// Each frame this picks a fresh offset anywhere within the full amount, while real
			// iTween's shake shrinks as it runs.
			transform.position = p >= 1 ? startValue : startValue + new Vector3(
				UnityEngine.Random.Range(-amount.x, amount.x),
				UnityEngine.Random.Range(-amount.y, amount.y),
				UnityEngine.Random.Range(-amount.z, amount.z));
		} else {
			float value = from + (to - from) * p;
			if (onUpdate != null) gameObject.SendMessage(onUpdate, value);
		}
	}

	static float Length(Vector3[] pts)
	{
		float total = 0;
		for (int i = 1; i < pts.Length; i++) total += (pts[i] - pts[i - 1]).magnitude;
		return total;
	}

	// The point at fraction p of the way along the polyline, by distance.
	Vector3 PointAt(float p)
	{
		float left = Length(points) * p;
		for (int i = 1; i < points.Length; i++) {
			float segment = (points[i] - points[i - 1]).magnitude;
			if (left <= segment && segment > 0) return Vector3.Lerp(points[i - 1], points[i], left / segment);
			left -= segment;
		}
		return points[points.Length - 1];
	}
}
