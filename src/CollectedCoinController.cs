/*
 * Flies a coin object from one transform to another with iTween as a collect effect. Awake hides
 * the object, so a template stays invisible until collectedCoinAnimation activates it.
 */
using UnityEngine;

public class CollectedCoinController : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        this.gameObject.SetActive(false);
	}
    
    public void collectedCoinAnimation(
        Transform coin,
        Transform from,
        Transform target,
        float moveTime,
        float fadeInTime,
        float propelTime,
        bool autoDeleted = false
        )
    {
        // Clears the coin's earlier tweens so a reused coin doesn't run two moves at once.
        foreach (iTween e in coin.GetComponents<iTween>()) Destroy(e);
        
        // MoveFrom with time 0 puts the coin at from.position at once; MoveTo then carries it
        // linearly to the target over propelTime.
        iTween.MoveFrom(coin.gameObject, from.position, 0);
        iTween.MoveTo(coin.gameObject, iTween.Hash("position", target.position, "easeType", "linear", "time", propelTime));
        coin.gameObject.SetActive(true);
        for (int i = 0; i < coin.childCount;i++){
            var c = coin.GetChild(i);
            // Each child slides to its parent's origin over fadeInTime, gathering the pieces onto
            // the coin.
            iTween.MoveTo(c.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "easeType", "linear", "time", fadeInTime));
           
        }
        

        this.gameObject.SetActive(true);

        if(autoDeleted)
        {
            // The destroy delay equals propelTime, the end of the move.
            Destroy(coin.gameObject, propelTime);
        }
    }
}
