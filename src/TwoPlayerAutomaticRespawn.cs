/*
 * Spawns one player for each child respawn point and respawns it after each death. Start records
 * the children as templates and spawns all of them at once. Each spawn waits out its delay, places
 * the character at a random spot inside GenerateArea and gives it a shield when it is a respawn.
 * It then hooks the death event to schedule the next spawn at the same point. setStickmanMove
 * later adds ping-pong movement to living characters that are not moving yet.
 */
using UnityEngine;
using System.Collections;
using System;

public class TwoPlayerAutomaticRespawn : MonoBehaviour {
	private Transform[] respawnPoints;
	public float respawnShieldTime = 3f;

	// Use this for initialization
	void Start () {
		// Children are captured before any spawn, so spawned players parented here never become
		// respawn points.
		respawnPoints = new Transform[transform.childCount];
		for(int i = 0; i < transform.childCount; i++){
			respawnPoints [i] = transform.GetChild (i);
		}
		for (int i = 0; i < respawnPoints.Length; i++) {
			respawn (i, 0);
		}
	}

	void respawn(int point, float time, bool isRespawn = false){
		StartCoroutine(respawnDelay(point, time, isRespawn));
	}

	IEnumerator respawnDelay(int point, float time, bool isRespawn = false){
		yield return new WaitForSeconds(time);

		var player = UniGOFunc.Instantiate (respawnPoints [point], transform);
		var character = player.GetComponentInChildren<StickmanArcherCharacter>(true);
		var generateArea = player.Find ("GenerateArea").GetComponent<RectTransform>();
		var generatePosition = getRandomPosition (generateArea, character.GetComponent<RectTransform> ());
		character.transform.position = generatePosition;
		player.gameObject.SetActive (true);
		if (isRespawn) {
			character.addShield(true, respawnShieldTime);
		}
		// After a death the same point respawns after 2 s with a shield, and the dead player is
		// destroyed after 3 s, so both exist for one second.
		player.GetComponentInChildren<DragConsoleController>().onDie.AddListener(()=>{
			respawn(point, 2, true);
			Destroy(player.gameObject, 3f);
		});
		var gos = UniGOFunc.getAllChildren (player.gameObject);
		foreach (var go in gos) {
			// Every child object sits on layer 13 for half a second and then returns to its
			// previous layer.
			StartCoroutine(setLayer (go, 13, 0.5f));
		}
	}

	IEnumerator setLayer(GameObject go, int layer, float time){
		int oldLayer = go.layer;
		if (go != null) {
			go.layer = layer;
		}
		yield return new WaitForSeconds (time);
		if (go != null) {
			go.layer = oldLayer;
		}
	}

	public void setStickmanMove(){
		var stickmans = GetComponentsInChildren<StickmanArcherCharacter> (true);
		foreach (var stickman in stickmans) {
			if (stickman.GetComponent<MovableObject> () == null) {
				if (stickman.archer == null || stickman.archer.alive) {
					stickmanMove (stickman);
				}
			}
		}
	}

	void stickmanMove(StickmanArcherCharacter stickman){
		if (stickman.GetComponent<MovableObject> () != null) {
			return;
		}
		var move = stickman.gameObject.AddComponent<MovableObject> ();
		// The int overload of Random.Range excludes its upper bound, so active characters get 100
		// to 139 and inactive ones get 120.
		move.speed = stickman.gameObject.activeInHierarchy ? 
			UnityEngine.Random.Range (100,140) : 120;
		move.loopType = iTween.LoopType.pingPong;
		var movePoint = stickman.transform.parent.Find ("StickmanMovePoint");
		movePoint.position = new Vector3(stickman.transform.position.x, movePoint.position.y, movePoint.position.z);
		move.points = movePoint;
	}

	Vector2 getRandomPosition(RectTransform parent, RectTransform child){
		// Half the child's size in world units pulls in the parent's corners so the whole child
		// fits; for example, parent x 0..100 and child width 20 give x in 10..90.
		var offSet = child.TransformVector (child.rect.size/2);
		Vector2 minPosition = parent.TransformPoint (parent.rect.min) + offSet;
		Vector2 maxPosition = parent.TransformPoint (parent.rect.max) - offSet;
		return new Vector2 (UnityEngine.Random.Range (minPosition.x, maxPosition.x), UnityEngine.Random.Range (minPosition.y, maxPosition.y));
	}
}
