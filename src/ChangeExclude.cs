using UnityEngine;

/// <summary>
/// Marker only: raycastTarget skips any Text or Image that carries this component.
/// </summary>
public class ChangeExclude : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
