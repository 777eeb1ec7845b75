using UnityEngine;

public class ColliderShapness : MonoBehaviour {
	public float sharpness = 1;
}
