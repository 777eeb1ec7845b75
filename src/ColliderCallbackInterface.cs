using UnityEngine;

public class ColliderCallbackInterface : MonoBehaviour {
}
