/*
 * Turns a drag on a UI panel into aiming and shooting for an archer. The public startDrag,
 * Dragging and stopDrag choose a finger touching the panel, or fall back to the mouse, and pass
 * its world point to private overloads. During a drag, two pointers and a line show the drag, and
 * onDragging, wired in Start to the archer's bowling, reports a 0–1 power and a 0–1 aim value. On
 * release, onShootable, wired to the archer's shot, receives a force, or −1 if the drag was too
 * short. Freezing hides the pointers and stops both events, and the archer's death raises onDie
 * and destroys the console.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DragConsoleController : MonoBehaviour {
	#region console information
	/// <summary>
	/// Lengths are in the same world units as the pointer positions. Power rises from 0 at the
	/// minimum to 1 at the maximum.
	/// </summary>
	public float minimumDragDistance = 50;
	public float maximumDragDistance = 300;
	/// <summary>
	/// The window of drag angles, in degrees, that maps to aim values 0 to 1. It is mirrored when
	/// the archer faces left.
	/// </summary>
	public float minimumAngle = -50.1f;
	public float maximumAngle = 49.9f;

	/// <summary>
	/// The release force is minForce + power*maxForce, so the defaults give 200 to 600; a power of
	/// 0.5 gives 400.
	/// </summary>
	public float minForce = 200;
	public float maxForce = 400;

    
    private BowController bow;
    #endregion

    #region shot
    public StickmanArcherCharacter archerCharacter;
    #endregion

    #region drag console
    private RectTransform panel;

	private RectTransform start;
	private RectTransform end;
	private RectTransform cLine;
	#endregion

	private Animator animator;

    private AudioClip aimingSound;
    private AudioSource aimingAudioSource;

    void Awake()
    {
        aimingSound = Resources.Load("aiming", typeof(AudioClip)) as AudioClip;

        // A dedicated source, rewound and played at each drag start.
        aimingAudioSource = gameObject.AddComponent<AudioSource>();
        aimingAudioSource.volume = 1f;
        aimingAudioSource.clip = aimingSound;
    }

    void Start () {
		panel = GetComponent<RectTransform>();
		start = transform.Find("Pointer-Start").GetComponent<RectTransform>();
		end = transform.Find("Pointer-End").GetComponent<RectTransform>();
		cLine = transform.Find("Line").GetComponent<RectTransform>();
		animator = GetComponent<Animator>();

		showContent(false);

        bow = archerCharacter.archer.bow;
        onShootable.AddListener(archerCharacter.archer.shot);
        onDragging.AddListener(archerCharacter.archer.bowling);
        archerCharacter.health.onDie.AddListener(onStickmanArcherDie);
        archerCharacter.onFreeze.AddListener(freeze);
        archerCharacter.onUnfreeze.AddListener(unFreeze);
	}

    void freeze()
    {
        showContent(false);
    }
    void unFreeze()
    {
        if (inDragging)
        {
            showContent(true);
        }
    }

    void onStickmanArcherDie()
    {
        onDie.Invoke();
        Destroy(gameObject);
    }

    /// <summary>
    /// Keeps the objects whose name equals s exactly, or, with exactly false, contains s ignoring
    /// case.
    /// </summary>
    GameObject[] getAllChildByName(GameObject[] gs, string s, bool exactly = true)
    {
        List<GameObject> l = new List<GameObject>();
        for(int i = 0; i < gs.Length; ++i)
        {
            if (!exactly ? gs[i].name.ToLower().Contains(s.ToLower()) : gs[i].name.Equals(s))
            {
                l.Add(gs[i]);
            }
        } 
        return l.ToArray();
    }
	
	#region drag console
    /// <summary>
    /// fingerId of the touch that owns the drag, or -1 when there is none.
    /// </summary>
    int myTouch = -1;
    public UnityEvent onDie = new UnityEvent();
    public void startDrag()
    {
        Vector2 v = mousePosition();

        aimingAudioSource.time = 0;
        aimingAudioSource.Play();

        // Scans the touches from last to first and takes the first one that lies inside the
        // panel's rect. If no touch matches, getTouch returns an ended touch and the mouse
        // position is used.
        for(int i = Input.touches.Length-1; i >= 0; --i)
        {
            
            Touch t = Input.touches[i];
            if(panel.rect.Contains(panel.InverseTransformPoint(Camera.main.ScreenToWorldPoint(t.position))))
            {
                myTouch = t.fingerId;
                break;
            }
        }
        Touch touch = getTouch(myTouch);
        if (!isEnded(touch))
        {
            v = Camera.main.ScreenToWorldPoint(touch.position);
        }
        startDrag(v);
    }

    public void Dragging()
    {
        Vector2 v = mousePosition();

        Touch touch = getTouch(myTouch);

        if (!isEnded(touch))
        {
            v = Camera.main.ScreenToWorldPoint(touch.position);
        }
        Dragging(v); 
    }

    public void stopDrag()
    {
        Vector2 v = mousePosition();

        Touch touch = getTouch(myTouch);

        if (!isEnded(touch))
        {
            v = Camera.main.ScreenToWorldPoint(touch.position);
        }
        stopDrag(v);
        myTouch = -1;
    }

    /// <summary>
    /// When no touch has this id, returns a made-up ended touch, so callers fall back to the mouse.
    /// </summary>
    Touch getTouch(int id)
    {
        foreach(Touch t in Input.touches)
        {
            if(t.fingerId == id)
            {
                return t;
            }
        }
        return new Touch() { phase = TouchPhase.Ended };
    }
    bool isEnded(Touch t)
    {
        return t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
    }

    /// <summary>
    /// Set only when the bow could shoot at drag start. Dragging and release are ignored otherwise.
    /// </summary>
    bool inDragging;

	void startDrag (Vector2 v)
	{
        if (!bow.isShootable())
        {
            return;
        }
        inDragging = true;

        // A frozen archer still starts a drag, but the pointers stay hidden until unFreeze.
        if(!archerCharacter.frozen)
        {
            showContent(true);
        }
		dragStart = v;
	}
	void Dragging (Vector2 v)
	{
        if (!inDragging)
        {
            return;
        }

		setLine(dragStart, v);
	}

    [Serializable]
	public class ShotEvent : UnityEvent<float, Vector3>
	{
	}
	void stopDrag (Vector2 v)
	{
        if (!inDragging)
        {
            return;
        }
        inDragging = false;

		showContent(false);

        // Points from the release point back to the start, opposite to the finger's motion.
        Vector2 drag = dragStart - v;

        Vector2 rv = getValue(drag);
        float force = minForce + rv.x * maxForce;
        if (!archerCharacter.frozen && onShootable != null)
        {
            // A drag shorter than minimumDragDistance sends -1 as the force. The target is always
            // NaN.
            onShootable.Invoke(drag.magnitude >= minimumDragDistance ? force : -1, new Vector3(float.NaN, float.NaN));
        }
    }
	#endregion
	
	void showContent (bool t)
	{
		start.gameObject.SetActive(t);
		end.gameObject.SetActive(t);
		cLine.gameObject.SetActive(t);
	}

	Vector2 mousePosition()
	{
		return Camera.main.ScreenToWorldPoint(Input.mousePosition);
	}

	#region about draging
	private Vector2 dragStart;

    /// <summary>
    /// The line's width is divided by lossyScale.x to turn the world length into a local size. The
    /// animator's "shootable" flag follows the minimum drag distance, and drags under 0.1 units
    /// send no onDragging.
    /// </summary>
    private void setLine(Vector2 v1, Vector2 v2)
    {
        Vector2 drag = v1 - v2;
        start.position = v1;
        end.position = v2;
        cLine.position = v1;

        cLine.rotation = UniversalFunc.vector2toQuaternion(drag, 0);
        cLine.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, drag.magnitude/cLine.lossyScale.x);
        animator.SetBool("shootable", drag.magnitude >= minimumDragDistance);

        Vector2 rv = getValue(drag);
        if (!archerCharacter.frozen && onDragging != null)
        {
            if ((v1 - v2).magnitude >= 0.1f)
            {
                onDragging.Invoke(rv.x, rv.y);
            }
        }
    }

    /// <summary>
    /// The sign of the archer's x scale chooses the mapping: 0 or positive uses the normal one,
    /// negative uses the mirrored one.
    /// </summary>
    private Vector2 getValue(Vector2 v)
    {
        Transform t = archerCharacter.archer.transform;
        bool b = t.localScale.x >= 0;
        return b ? getValueNormal(v) : getInverseValue(v);
    }

    /// <summary>
    /// With the defaults, a drag of 175 gives power (175-50)/250 = 0.5. The aim value is (offset
    /// from the window centre + half the window) / window, so an offset of 0 gives 0.5 and an
    /// offset of half the window gives 1, clamped to 0–1.
    /// </summary>
    private Vector2 getValueNormal(Vector2 v)
    {
        float power = Mathf.Max(0, Mathf.Min(1, (v.magnitude - minimumDragDistance) / (maximumDragDistance - minimumDragDistance)));
        float realAngle = UniversalFunc.vector2ToAngle(v);
        float center = (maximumAngle + minimumAngle) / 2;
        float realAngle2 = UniversalFunc.offsetOfAngle(realAngle, center) + (maximumAngle - minimumAngle) / 2;
        float value = realAngle2 / (maximumAngle - minimumAngle);

        float off = UniversalFunc.offsetOfAngle(realAngle, center);
        if (off >= 0 && Mathf.Abs(value) > 1)
        {
            value = 1;
        }
        else if (off < 0 && Mathf.Abs(value) < 0)
        {
            value = 0;
        }

        return new Vector2(power, Mathf.Clamp(value, 0, 1));
    }

    /// <summary>
    /// Angles are mirrored as 180 minus each angle, so the defaults give 230.1 and 130.1. The
    /// window width becomes -100, so the value is 0.5 - offset/100, which reverses direction and
    /// keeps 0 at the mirrored minimum side.
    /// </summary>
    private Vector2 getInverseValue(Vector2 v)
    {
        float minimumAngle2 = 180 - minimumAngle;
        float maximumAngle2 = 180 - maximumAngle;

        float power = Mathf.Max(0, Mathf.Min(1, (v.magnitude - minimumDragDistance) / (maximumDragDistance - minimumDragDistance)));
        float realAngle = UniversalFunc.vector2ToAngle(v);
        float center = (maximumAngle2 + minimumAngle2) / 2;
        float realAngle2 = UniversalFunc.offsetOfAngle(realAngle, center) + (maximumAngle2 - minimumAngle2) / 2;
        float value = realAngle2 / (maximumAngle2 -  minimumAngle2);


        float off = UniversalFunc.offsetOfAngle(realAngle, center);
        if (off < 0 && Mathf.Abs(value) > 1)
        {
            value = 1;
        }
        else if (off >= 0 && Mathf.Abs(value) < 0)
        {
            value = 0;
        }
        return new Vector2(power, Mathf.Clamp(value, 0, 1));
    }
	#endregion



    #region for event
    [Serializable]
	public class DSingleEvent : UnityEvent<float, float>
	{
	}

	#region event
	
	/// <summary>
	/// Receives the force (or -1) and the target position.
	/// </summary>
	public ShotEvent onShootable = new ShotEvent();

	/// <summary>
	/// Not serialized, so its listeners are added only in code, in Start.
	/// </summary>
	[NonSerialized]
    public DSingleEvent onDragging = new DSingleEvent();
    #endregion
    #endregion
}
