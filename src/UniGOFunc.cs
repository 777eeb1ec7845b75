using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class UniGOFunc {

	// t or its nearest ancestor holding a component of type, else the topmost ancestor.
	public static Transform getParent(Transform t, Type type) {
		while (t.GetComponent (type) == null && t.parent != null)
			t = t.parent;
		return t;
	}

	public static T Instantiate<T>(T original, Transform parent) where T : Object {
		return Object.Instantiate (original, parent);
	}

	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
		return Object.Instantiate (original, position, rotation, parent);
	}

	// Every descendant at any depth, inactive ones too, without go itself.
	public static GameObject[] getAllChildren(GameObject go) {
		List<GameObject> list = new List<GameObject> ();
		addChildren (go.transform, list);
		return list.ToArray ();
	}

	static void addChildren(Transform t, List<GameObject> list) {
		foreach (Transform c in t) {
			list.Add (c.gameObject);
			addChildren (c, list);
		}
	}

	public static Collider2D[] getAllCollider2D(GameObject[] objects, bool children) {
		List<Collider2D> list = new List<Collider2D> ();
		foreach (GameObject go in objects)
			list.AddRange (children ? go.GetComponentsInChildren<Collider2D> (true) : go.GetComponents<Collider2D> ());
		return list.ToArray ();
	}

	// The live canvas drawn on top.
	public static Canvas upperCanvas() {
		Canvas top = null;
		foreach (Canvas c in Object.FindObjectsOfType<Canvas> ())
			if (top == null || c.sortingOrder > top.sortingOrder)
				top = c;
		return top;
	}

	// Adds a T and copies the fields the game's classes declare that Unity would serialize
	// (public or [SerializeField]); private runtime state stays as the copy's own Awake set it.
	public static T CopyComponent<T>(T original, GameObject destination) where T : MonoBehaviour {
		T copy = destination.AddComponent<T> ();
		for (Type type = typeof(T); type != typeof(MonoBehaviour); type = type.BaseType)
			foreach (FieldInfo f in type.GetFields (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				if (f.IsPublic || f.IsDefined (typeof(SerializeField), false))
					f.SetValue (copy, f.GetValue (original));
		return copy;
	}
}
