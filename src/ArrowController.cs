/*
 * Simulates a UI-space arrow as a 2D physics body that is launched, turned to face its flight, and
 * then either sticks into what it hits or keeps bouncing. Awake loads sounds and sprites and
 * leaves the arrow idle with physics off, and a shot call turns simulation on and applies one
 * impulse. While it flies, Update keeps the last three transforms and adds torque toward the
 * velocity. A collision reads that history to find the entry point and a piercing score. Above a
 * sharpness-based threshold the arrow is moved into the target, parented to it, stripped of its
 * physics components and reported through onHit. A coroutine timer, restarted on the shot and on
 * sticking, destroys the arrow unless destroyDelay is negative.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class ArrowController : MonoBehaviour
{
    /// <summary>
    /// Shared by every arrow; each adds its colliders in Awake and removes them when it sticks
    /// (Fixed destroys them) or in OnDestroy.
    /// </summary>
    static List<Collider2D> allColliders = new List<Collider2D>();
    private Rigidbody2D rb2d;
    public Sprite arrowHitImage;
    Sprite superArrowHitImage;
    Sprite superArrowImage;
    public string[] ignoreTags;
    public string[] collidableTags;
    [System.NonSerialized]
    public  ArrowStatus status;
    /// <summary>
    /// Higher sharpness lowers the stick threshold in hit, which is 0.1 / sharpness; at 2, a
    /// piercing score above 0.05 is enough.
    /// </summary>
    public float sharpness = 1;
    /// <summary>
    /// Fraction of the arrow's scaled width that it is pushed past the hit point when it sticks,
    /// multiplied by the piercing score unless alwaysMaxPiercing is set.
    /// </summary>
    public float piercing = 0.3f;
    public float lifeTime = 10;
    /// <summary>
    /// Caps only the force computed from a target point in shot(force, shotPoint); the fallback
    /// force argument passes uncapped.
    /// </summary>
    public float maxForce = 800;
    TransformRecord transformRecord;
    [System.NonSerialized]
    public float _damage=100;
    Image image;
    TrailRenderer trail;
    AudioClip shootSound;
    AudioClip hitSound;
    AudioSource audioSource;
    Transform flashTransform;
    bool _onCollider = false;
    public bool arrowFixedIsTrigger=true;
    /// <summary>
    /// Scales the torque that turns the arrow toward its velocity in Update.
    /// </summary>
    float flyingRotationAdaptability = 150;
    /// <summary>
    /// Relative speed at or above which the speed part of the piercing score reaches 1.
    /// </summary>
    float fullPiercingSpeed = 800;
    /// <summary>
    /// When set, the arrow goes the full piercing depth whatever the score; the score still decides
    /// whether it sticks.
    /// </summary>
    public  bool alwaysMaxPiercing=false;
    /// <summary>
    /// Seconds until the arrow is destroyed, counted from the shot and counted again from sticking;
    /// a negative value starts no timer.
    /// </summary>
    public  float destroyDelay;
    /// <summary>
    /// Handle of the pending destroy timer, kept so invokeDestroy can cancel it before starting
    /// another.
    /// </summary>
    Coroutine destroyCoroutine;

    [System.Serializable]
    public class ArrowEvent : UnityEvent<float, ArrowController, Collision2D> { }
    /// <summary>
    /// Raised after the arrow sticks, with its damage, the arrow itself and the collision.
    /// </summary>
    public ArrowEvent onHit = new ArrowEvent();

    public enum ArrowStatus
    {
        idle,
        simulating,
        fixedjoint
    }

    /// <summary>
    /// The setter only upgrades sprites. Above 100, an arrow showing arrowHitImage gets the super
    /// hit sprite, and any other arrow gets the super flying sprite with its flash child shown. A
    /// value of 100 or less leaves the sprites as they are. It reads image, so it must run after
    /// Awake.
    /// </summary>
    public float damage
    {
        get
        {
            return this._damage;
        }
        set
        {
            this._damage = value;
            if (this._damage > 100)
            {
                if (this.image.sprite != this.arrowHitImage)
                {
                    this.image.sprite = this.superArrowImage;
                    if (flashTransform)
                    {
                        flashTransform.gameObject.SetActive(true);
                    }
                }
                else
                {
                    this.image.sprite = this.superArrowHitImage;
                }
            }
        }
    }
    private void Awake()
    {
        flashTransform = transform.Find("fire arrow");
        hitSound = Resources.Load("arrowConnect", typeof(AudioClip)) as AudioClip;
        shootSound = Resources.Load("shoot", typeof(AudioClip)) as AudioClip;
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
        audioSource.volume = 0.4f;
        superArrowImage = Resources.Load("SuperArrow", typeof(Sprite)) as Sprite;
        this.superArrowHitImage = Resources.Load("SuperArrowhit", typeof(Sprite)) as Sprite;
        trail = transform.Find("Trail").GetComponent<TrailRenderer>();
        trail.gameObject.SetActive(false);
        image = GetComponent<Image>();
        rb2d = GetComponent<Rigidbody2D>();
        // Three snapshots, all of the current transform at first, so hit has a history before the
        // first Update.
        this.transformRecord = new TransformRecord(3, transform);
        // Idle uses rb2d and the FixedJoint2D, so it comes after the GetComponent calls.
        Idle();
        var pRect = GetComponent<RectTransform>();
        // Puts the center of mass 80% of the way from the left edge to the right edge at
        // mid-height, toward the local +x the arrow flies along; for a rect from -50 to 50 this is
        // x = 30.
        rb2d.centerOfMass = Vector2.Lerp(new Vector2(pRect.rect.min.x, pRect.rect.center.y), new Vector2(pRect.rect.max.x, pRect.rect.center.y), 0.8f); 
        foreach(Collider2D collider in getColliders())
        {
            allColliders.Add(collider);
        }
    }
    void Start()
    {
        // Runs once, so only objects carrying these tags at Start are excluded; ones tagged later
        // still collide.
        ignoreTagsCollision(ignoreTags);
        
    }
    /// <summary>
    /// Pairs every collider on this object with every collider on every object bearing one of the
    /// tags, and tells Physics2D to skip collisions between each pair.
    /// </summary>
    void ignoreTagsCollision(string[] strs)
    {
        Collider2D[] cols=GetComponents<Collider2D>();
        foreach (Collider2D col in cols)
        {
            foreach (string tag in strs)
            {
                 GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);
                 foreach (GameObject obj in objs)
                 {
                     Collider2D[] cols2 = obj.GetComponents<Collider2D>();
                     foreach (Collider2D col2 in cols2)
                     {
                         Physics2D.IgnoreCollision(col, col2);
                     }
                 }
            }
            
        }
    }
    IEnumerator autoDestroy(float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }
    Collider2D[] getColliders()
    {
        return UniGOFunc.getAllCollider2D(new GameObject[] { gameObject },false);
    }
    void Update()
    {

        // While paused, neither the history nor the steering changes.
        if (Time.timeScale == 0)
        {

            return;
        }
        if (status == ArrowStatus.simulating&&!_onCollider)
        {
            // One snapshot per frame, so the three records span the last two frames of flight.
            transformRecord.updateRecord();
        }
        if (_onCollider)
        {
            Debug.Log("It Update while collider Enter");
        }
        if (status == ArrowStatus.simulating)
        {
            var velocity = rb2d.velocity;
            // Below speed 5 no steering torque is applied.
            if (velocity.magnitude > 5)
            {
                float targetAngle = UniversalFunc.vector2toQuaternion(rb2d.velocity, 0f).eulerAngles.z;
                float selfAngle = transform.eulerAngles.z;
                float scaleAngle = offsetOfAngle(selfAngle, targetAngle);
                // Torque grows with the angle error, the speed and the error fraction: a 90° error
                // at speed 10 gives 10 * 150 * 0.5 = 750 times its sign.
                rb2d.AddTorque(Mathf.Sign(scaleAngle) * rb2d.velocity.magnitude * flyingRotationAdaptability * (Mathf.Abs(scaleAngle) / 180), ForceMode2D.Force);
            }
        }

    }
    /// <summary>
    /// Returns goal minus origin wrapped into [-180, 180), the signed shortest turn: origin 350 and
    /// goal 10 give -160, then 200 after adding 360, then 20.
    /// </summary>
    float offsetOfAngle(float origin, float goal)
    {
        float angle = goal - origin + 180;
        if (angle >= 360)
        {
            angle %= 360;
        }
        if (angle < 0)
        {
            angle %= 360;
            angle += 360;
        }
        angle -= 180;
        return angle;
    }
    /// <summary>
    /// Resting state from Awake: no physics simulation, joint off, colliders as triggers.
    /// </summary>
    void Idle()
    {
        this.status = ArrowStatus.idle;
        rb2d.simulated = false;
        GetComponent<FixedJoint2D>().enabled = false;
        enableTrigger(true);
    }

    /// <summary>
    /// When shotPoint is a number, getForceByVector gives a force from the offset to it, the
    /// current facing and scaled gravity, and only its magnitude is used, capped at maxForce. A NaN
    /// point or a NaN result falls back to the given force.
    /// </summary>
    public void shot(float force,Vector3 shotPoint)
    {
        if (float.IsNaN(shotPoint.x) || float.IsNaN(shotPoint.y))
        {
            shot(force);
            return;
        }

        Vector2 trans = transform.rotation * Vector3.right;
        Vector2 force2=getForceByVector(trans, shotPoint - transform.position, Physics2D.gravity*rb2d.gravityScale);
        if (!( float.IsNaN(force2.x)|| float.IsNaN(force2.y))){
            shot(Mathf.Min(force2.magnitude, maxForce));
        }else{
            shot(force);
        }
    }
    /// <summary>
    /// The direction is divided by its length and scaled by force times mass, so the impulse
    /// changes the velocity by exactly force whatever the mass. The colliders become solid, the
    /// trail shows and the destroy timer starts; forces of 20 or less launch silently.
    /// </summary>
    void shot(float force)
    {
        this.status = ArrowStatus.simulating;
        rb2d.simulated = true;
        Vector2 trans = transform.TransformPoint(new Vector2(10, 0)) - transform.position;
        float scale = force / trans.magnitude;
        rb2d.AddForce(new Vector2(trans.x * scale, trans.y * scale) * rb2d.mass,ForceMode2D.Impulse);
        GetComponent<FixedJoint2D>().enabled = false;
        enableTrigger(false);
        trail.gameObject.SetActive(true);
        if (destroyDelay >= 0)
        {
            invokeDestroy(destroyDelay);
        }
        if (force > 20)
        {
            audioSource.PlayOneShot(shootSound);
        }

    }
    /// <summary>
    /// Sets the final state and sprite (the super hit sprite above 100 damage), then removes the
    /// joint, rigidbody and all colliders, taking them out of allColliders, so only the parent
    /// assigned in hit carries the arrow. Unity destroys components at frame end, so the later
    /// loops still find them.
    /// </summary>
    void Fixed(Collider2D collider)
    {
        this.status = ArrowStatus.fixedjoint;
        var fixedJoint = GetComponent<FixedJoint2D>();
        fixedJoint.autoConfigureConnectedAnchor = false;
        if (collider.attachedRigidbody)  //  if target object has a rigidbody , we attach to this body
        {
            fixedJoint.anchor = Vector2.zero;
            fixedJoint.connectedAnchor = collider.attachedRigidbody.transform.InverseTransformPoint(transform.position);
            fixedJoint.connectedBody = collider.attachedRigidbody;
        }
        else
        {
            // Without a body, connectedAnchor holds the arrow's world position.
            fixedJoint.connectedAnchor = transform.position;
        }

        if (damage > 100)
        {
            image.sprite = this.superArrowHitImage;
        }
        else
        {
            image.sprite = arrowHitImage;
        }
        trail.gameObject.SetActive(false);
        fixedJoint.enabled = true;
        enableTrigger(arrowFixedIsTrigger);
        Destroy(gameObject.GetComponent<FixedJoint2D>());
        Destroy(gameObject.GetComponent<Rigidbody2D>());
        Destroy(gameObject.GetComponent<Collider2D>());
        gameObject.layer = 13;
        // The hit sound plays only for targets without a rigidbody.
        if (collider.attachedRigidbody == null)
            audioSource.PlayOneShot(hitSound);
        foreach (Collider2D col in GetComponents<Collider2D>())
        {
            allColliders.Remove(col);
            Destroy(col);
        }
        foreach (Joint2D col in GetComponents<Joint2D>())
        {
            Destroy(col);
        }
        foreach (Rigidbody2D col in GetComponents<Rigidbody2D>())
        {
            Destroy(col);

        }
        // The particle system goes at once, and the flash object after 0.3 s; an arrow without
        // the flash child has neither.
        if (flashTransform)
        {
            Destroy(flashTransform.GetComponent<ParticleSystem>());
            Destroy(flashTransform.gameObject, 0.3f);
        }
        Destroy(trail.gameObject, 1);
        
    }

    /// <summary>
    /// Handles only FixedJoint2D breaks. It reparents the arrow to the Canvas that
    /// UniGOFunc.getParent finds and makes the colliders solid. A new, disabled FixedJoint2D copies
    /// the old joint's settings, with infinities replaced. Status goes back to simulating, so hit
    /// can stick the arrow again.
    /// </summary>
    void OnJointBreak2D(Joint2D joint)
    {

        FixedJoint2D f = joint as FixedJoint2D;
        if (f == null)
        {
            return;
        }

        Debug.Log("break");
        transform.SetParent(UniGOFunc.getParent(transform, typeof(Canvas)));
        enableTrigger(false);
        FixedJoint2D fixedJoint = gameObject.AddComponent<FixedJoint2D>();
        fixedJoint.connectedBody = f.connectedBody;
        fixedJoint.enabled = false;
        fixedJoint.frequency = outInfinity(f.frequency);
        fixedJoint.dampingRatio = outInfinity(f.dampingRatio);
        fixedJoint.breakForce = outInfinity(f.breakForce);
        fixedJoint.breakTorque = outInfinity(f.breakTorque);
        status = ArrowStatus.simulating;

    }
    /// <summary>
    /// Maps both positive and negative infinity to float.MaxValue; other values pass through.
    /// </summary>
    float outInfinity(float f)
    {
        if (float.IsInfinity(f))
        {
            return float.MaxValue;
        }
        return f;
    }
    void enableTrigger(bool isTrigger)
    {
        foreach(Collider2D collider in gameObject.GetComponents<Collider2D>())
        {
            collider.isTrigger = isTrigger;
        }
    }
    /// <summary>
    /// _onCollider is true only while hit runs.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        _onCollider = true;
        hit(collision);
        _onCollider = false;
    }
    StickmanArcherController shieldOwner=null;
    /// <summary>
    /// Decides whether a collision embeds the arrow. It needs at least two recorded transforms,
    /// skips colliders whose tag UniversalFunc.isExist finds in collidableTags, and skips colliders
    /// under the archer who owns a shield this arrow has touched.
    /// </summary>
    private void hit(Collision2D collision)
    {
        if (this.transformRecord==null||this.transformRecord.records == null||this.transformRecord.records.Length <= 1)
        {
            return;
        }
        // shieldOwner persists, so once the arrow has touched a shield it never sticks in that
        // shield's archer.
        if (collision.collider.tag.Equals("Shield"))
        {
            shieldOwner = collision.collider.transform.parent.GetComponentInChildren<StickmanArcherController>();
        }
        
        if(UniversalFunc.isExist(collision.collider.tag,collidableTags)){
            return;
        }
        if (
            shieldOwner != null
            && collision.collider.GetComponentInParent<StickmanArcherController>() == shieldOwner
           )
        {

            return;
        }


        Vector2 relativeVelocity = collision.relativeVelocity;
        var colRB = collision.collider.attachedRigidbody;
        Vector2 origin=this.transformRecord.records[0].position;
        // Ray from the oldest snapshot through the newest, extended to twice that span; if it
        // misses this collider, getHitPoint returns goal and the first contact point is used
        // instead.
        Vector2 goal = Vector2.LerpUnclamped(this.transformRecord.records[0].position, this.transformRecord.records[this.transformRecord.records.Length - 1].position, 2);
        Vector2 hitPoint = getHitPoint(origin,goal,collision.collider.gameObject);
        if (hitPoint == goal) {
            hitPoint = collision.contacts[0].point;
        }
        Quaternion recordedRot = this.transformRecord.records[this.transformRecord.records.Length - 1].rotation;
        // The velocity may point either way along the shaft, so the angle is folded into 0..90.
        float angleOfArrowAndVelocity = Quaternion.Angle(Quaternion.FromToRotation(Vector2.right,relativeVelocity), recordedRot);
        if (angleOfArrowAndVelocity > 90)
        {
            angleOfArrowAndVelocity = 180 - angleOfArrowAndVelocity;
        }
        // Piercing score is (min(speed, 800) / 800)^0.95 times ((90 - angle) / 90)^4. At speed 400
        // and 30 degrees that is about 0.518 × 0.198 ≈ 0.102, just above the 0.1 threshold at
        // sharpness 1.
        float speedAdd = Mathf.Pow(Mathf.Min(fullPiercingSpeed, relativeVelocity.magnitude) / fullPiercingSpeed,0.95f);
        float angleAdd = Mathf.Pow(((90 - angleOfArrowAndVelocity) / 90),4);
        float add = speedAdd * angleAdd;
        if (add > 0.1f/sharpness)
        {
            // Only a flying arrow sticks; an idle or already fixed one returns here.
            if (status != ArrowStatus.simulating)
            {
                return;
            }
            this.status = ArrowStatus.fixedjoint;
            // Restores the facing recorded before impact, undoing any spin the collision gave.
            gameObject.transform.rotation = recordedRot;
            RectTransform rect= GetComponent<RectTransform>();
            // Depth past the hit point: score 0.1, piercing 0.3, width 100 and scale 1 move the
            // arrow 3 units forward along its facing.
            float offset = (alwaysMaxPiercing?1:add) * piercing * rect.rect.width * transform.lossyScale.x;
            transform.position = hitPoint + ((Vector2)(transform.rotation * (new Vector2(offset, 0))));
            // Parented to the collider's rigidbody object when there is one, so the arrow follows
            // the moving body.
            transform.SetParent((colRB!=null&&colRB.transform!=null)?colRB.transform: collision.collider.transform);
            Fixed(collision.collider);
            if (destroyDelay >= 0)
            {
                invokeDestroy(destroyDelay);
            }
            onHit.Invoke(damage, this, collision);
        }
    }
    /// <summary>
    /// Builds a launch vector from the offset dis, the gravity gForce and the facing's x/y ratio k;
    /// shot reads only its magnitude. A negative value under the square root gives NaN, which shot
    /// treats as unusable.
    /// </summary>
    private Vector2 getForceByVector(Vector2 trans, Vector2 dis, Vector2 gForce)
    {
        float x1 = dis.x;
        float y1 = dis.y;
        float k = trans.x / trans.y;
        float gx = gForce.x;
        float gy = gForce.y;
        float bigV2 = Mathf.Sqrt(-2 * (x1 - y1 * k) / (gy * k - gx));
        float forceY = ((y1 / bigV2) - (gy * bigV2) / 2)*k;
        float forceX = forceY / k;
        return new Vector2(forceY,forceX);
    }
    public void stopDestroy()
    {
        if(destroyCoroutine!=null)
            StopCoroutine(destroyCoroutine);
        destroyCoroutine = null;

    }
    /// <summary>
    /// Cancels any pending timer first, so only the most recent delay applies.
    /// </summary>
    public void invokeDestroy(float delay)
    {
        stopDestroy();
        destroyCoroutine = StartCoroutine(Destroy(delay));

    }
    /// <summary>
    /// Coroutine overload of Destroy; the inner call with a GameObject resolves to Object.Destroy.
    /// </summary>
    IEnumerator Destroy(float delay) {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }
    #region calculate Hit point
    /// <summary>
    /// Returns the point where the ray from origin to goal meets a collider on obj itself, or goal
    /// when none does.
    /// </summary>
    Vector2 getHitPoint(Vector2 origin,Vector2 goal,GameObject obj)
    {
        Vector2 direction = goal - origin;
        RaycastHit2D[] hits=Physics2D.RaycastAll(origin, direction, direction.magnitude);
        foreach (RaycastHit2D h in hits)
        {
            if (h.collider.transform.gameObject == obj)
            {
                return h.point;
            }
        }
        return goal;
    }
    #endregion

    private class TransformStatus
    {
        public Vector3 position;
        public Quaternion rotation;
        public TransformStatus(Transform targetStatus)
        {
            this.position = targetStatus.position;
            this.rotation = targetStatus.rotation;
        }
    }
    /// <summary>
    /// Fixed-length history: updateRecord drops records[0], shifts the rest down and appends the
    /// current transform, so records[0] is the oldest and the last entry the newest.
    /// </summary>
    private class TransformRecord {
        public TransformStatus[] records;
        private Transform origin;
        public TransformRecord(int length, Transform _origin)
        {
            this.records = new TransformStatus[length];
            origin = _origin;
            for (int i = 0; i < this.records.Length; i++)
            {
                this.records[i] = new TransformStatus(_origin);
            }
        }
        public void updateRecord() {
            records[0] = null;
            for (int i = 0; i < this.records.Length - 1; i++)
            {
                this.records[i] = this.records[i + 1];
            }
            records[records.Length - 1] = new TransformStatus(origin);
        }
    }
    /// <summary>
    /// Takes the arrow's remaining colliders out of the shared list; after sticking, Fixed has
    /// already removed them.
    /// </summary>
    private void OnDestroy() {
        foreach(Collider2D collider in getColliders())
        {
            allColliders.Remove(collider);
        }
   }
}
