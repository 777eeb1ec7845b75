/*
 * Bomb that explodes on its first solid contact. Awake adds an AudioSource and a
 * TriggerEnterExitCallback2D that forwards trigger entries to OnBoomCollision. That handler runs
 * calculateExplosion once, shows the Exploder and Image children and removes the bomb after a
 * second. The explosion destroys an arrow that set it off and calls die on any
 * StickmanArcherCharacter overlapping the Exploder circle that has no ShieldController below it,
 * and the sound is picked by whether that happened.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Events;

public class BoomController : MonoBehaviour {
    bool _onBoomCollider=false;
    public string[] ignoreTags;
    public AudioClip freeExplode;
    public AudioClip damageExplode;
    void Awake() {
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.volume = 0.6f;
        TriggerEnterExitCallback2D trigger = gameObject.AddComponent<TriggerEnterExitCallback2D>();
        // ignoreTags is copied here, so it must be set before Awake, as inspector values are.
        trigger.ignoreTags = ignoreTags;
        trigger.onTriggerEnter.AddListener(new UnityAction<GameObject, Collider2D>(OnBoomCollision));
    }
    private void OnBoomCollision(GameObject bomb, Collider2D collider) {
        // Trigger colliders never set off the bomb; once it has gone off, _onBoomCollider makes
        // later entries return.
        if (collider.isTrigger)
        {
            return;
        }
        if (_onBoomCollider)
        {
            return;
        }
        _onBoomCollider = true;
        bool killed = calculateExplosion(collider);
        Transform boom = transform.Find("Exploder");
         Transform image = transform.Find("Image");
         GetComponent<Image>().enabled = false;
         boom.gameObject.SetActive(true);
         image.gameObject.SetActive(true);
         // The exploder child goes after 0.2 s and the whole bomb after 1 s, while the sound
         // plays.
         Destroy(boom.gameObject, 0.2f);
         Destroy(gameObject,1);
         if (killed)
         {
             audioSource.PlayOneShot(damageExplode);
         }
         else {
             audioSource.PlayOneShot(freeExplode);
         }
    }
    AudioSource audioSource;
    bool calculateExplosion(Collider2D hitCollider) {

        bool killed = false;
        if (hitCollider.transform.GetComponent<ArrowController>() != null)
        {
            Destroy(hitCollider.gameObject);
        }
        var exploder = transform.Find("Exploder");
        CircleCollider2D cir = exploder.GetComponent<CircleCollider2D>();

        Vector2 center = cir.transform.TransformPoint(cir.offset);
        // Scaled by lossyScale.x only: radius 2 at scale 1.5 covers 3 world units.
        float radius = cir.radius * cir.transform.lossyScale.x;
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(center, radius);
        foreach (Collider2D collider in hitColliders)
        {
            var stickMan = UniGOFunc.getParent(collider.transform, typeof(StickmanArcherCharacter)).GetComponent<StickmanArcherCharacter>();
            if (stickMan != null)
            {
                ShieldController shield = stickMan.GetComponentInChildren<ShieldController>();
                if (shield == null)
                {
                    // Passes the offset from the bomb to the collider; die is called once for each
                    // overlapping collider of an unshielded character.
                    stickMan.die(null, collider.transform.position - transform.position);
                    killed = true;
                }

            }
        }
        return killed;
    }
}
