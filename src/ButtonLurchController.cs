/*
 * Gives a UI object a press effect. On pointer down it plays a one-shot "Lurch" clip loaded from
 * Resources, plays a "click" sound and raises onTouched; on a completed click it raises onClicked.
 * Awake loads both clips, adds the AudioSource and Animation, and, when animateonEventTrigger is
 * set, wires EventTrigger entries to the two handlers. When that flag is off, Update runs its own
 * hit test against the RectTransform for mouse button 0 and calls the same handlers. PlayAnimation
 * drives the clip by unscaled real time, so the effect still plays while Time.timeScale is 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ButtonLurchController : MonoBehaviour {
    Animation m_Animation;

    AnimationClip m_AnimationClip;

    AudioSource m_AudioSource;
    AudioClip m_AudioClip;

    public UnityEvent onClicked = new UnityEvent();
    public UnityEvent onTouched = new UnityEvent();
    /// <summary>
    /// Read only in Awake and Update, where it selects EventTrigger input or the manual mouse test;
    /// changing it after Awake does not add or remove the trigger entries.
    /// </summary>
    public bool animateonEventTrigger = true;
    /// <summary>
    /// Set when button 0 goes down inside the rect and cleared on every release, so a click needs
    /// both press and release inside.
    /// </summary>
    private bool m_isPress = false;


    void Awake()
    {
        m_AudioClip = Resources.Load("click", typeof(AudioClip)) as AudioClip;
        m_AudioSource = gameObject.AddComponent<AudioSource>();
        m_AudioSource.volume = 1.0f;

        m_AnimationClip = Resources.Load("Lurch", typeof(AnimationClip)) as AnimationClip;

        m_Animation = GetComponent<Animation>();
        if (m_Animation == null)
        {
            m_Animation = gameObject.AddComponent<Animation>();
        }
        // The clip is registered under its own name, and that name is the key for every later
        // lookup of its state.
        m_Animation.AddClip(m_AnimationClip, m_AnimationClip.name);
        m_Animation[m_AnimationClip.name].wrapMode = WrapMode.Once;
        // A high layer gives this state precedence over clips playing on lower layers of the same
        // Animation component.
        m_Animation[m_AnimationClip.name].layer = 100;

        if (animateonEventTrigger)
        {
            if(GetComponent<UnityEngine.UI.Image>()==null)
            {
                var image = gameObject.AddComponent<UnityEngine.UI.Image>();
                // A fully transparent Image gives the object a raycast target, so EventTrigger
                // receives pointer events without anything being drawn.
                image.color = new Color(1, 1, 1, 0);
            }

            var eventTrigger = GetComponent<EventTrigger>();
            if (eventTrigger == null)
            {
                eventTrigger = gameObject.AddComponent<EventTrigger>();
            }

            EventTrigger.Entry entryPointerDown = new EventTrigger.Entry();
            entryPointerDown.eventID = EventTriggerType.PointerDown;
            entryPointerDown.callback.AddListener(onPointerDown);
            // Entries are appended, so triggers already on the object keep working alongside
            // these.
            eventTrigger.triggers.Add(entryPointerDown);

            EventTrigger.Entry entryPointerClick = new EventTrigger.Entry();
            entryPointerClick.eventID = EventTriggerType.PointerClick;
            entryPointerClick.callback.AddListener(onPointerClicked);
            eventTrigger.triggers.Add(entryPointerClick);
        }
        
    }
    private void Update()
    {
        if(!animateonEventTrigger)
        {
            if(Input.GetMouseButtonDown(0))
            {
                RectTransform boundingBox = GetComponent<RectTransform>();
                
                // Assumes a main camera and a canvas whose world space matches it.
                Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector2 minPosition = boundingBox.TransformPoint(boundingBox.rect.min);
                Vector2 maxPosition = boundingBox.TransformPoint(boundingBox.rect.max);
                // Strict comparisons make a press exactly on an edge count as outside; only the
                // two transformed corners are compared, on x and y.
                if (point.x > minPosition.x && point.x < maxPosition.x && point.y > minPosition.y && point.y < maxPosition.y)
                {
                    onPointerDown();
                    m_isPress = true;
                }
                else
                {
                    m_isPress = false;
                }
            }
            if(Input.GetMouseButtonUp(0))
            {
                RectTransform boundingBox = GetComponent<RectTransform>();
                Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector2 minPosition = boundingBox.TransformPoint(boundingBox.rect.min);
                Vector2 maxPosition = boundingBox.TransformPoint(boundingBox.rect.max);
                // Pressing inside, dragging out and releasing outside gives no onClicked;
                // releasing inside after a press outside also gives none.
                if (point.x > minPosition.x && point.x < maxPosition.x && point.y > minPosition.y && point.y < maxPosition.y && m_isPress)
                {
                    onPointerClicked();
                }
                m_isPress = false;
            }
        }
    }
    
    void onPointerClicked(BaseEventData data = null)
    {
        onClicked.Invoke();
    }

    void onPointerDown(BaseEventData data=null)
    {
        // A disabled component ignores presses, but onPointerClicked has no such check, so
        // onClicked still fires.
        if (!enabled) return;
        // Rapid presses restart the lurch from its beginning instead of leaving two coroutines
        // sampling the same state.
        StopAllCoroutines();
        StartCoroutine(PlayAnimation(m_Animation, m_AnimationClip.name, false));
        onTouched.Invoke();
        m_AudioSource.PlayOneShot(m_AudioClip);
    }

    /// <summary>
    /// With reversed set, the clip plays under normal Animation timing and the method returns at
    /// once without calling callback.
    /// </summary>
    public System.Collections.IEnumerator PlayAnimation(Animation animation2D, string name, bool reversed,System.Action callback = null)
    {
        if (reversed)
        {
            animation2D.Play(name);
            yield break;
        }

        var animationState = animation2D[name];
        var isPlaying = true;
        var realTimeStart = 0f;
        var realTimeEnd = 0f;
        var realTimeDelta = 0f;
        var time = 0f;

        animation2D.Play(name);
        realTimeStart = Time.realtimeSinceStartup;
        
        while (isPlaying)
        {
            realTimeEnd = Time.realtimeSinceStartup;
            realTimeDelta = realTimeEnd - realTimeStart;
            // The delta comes from realtimeSinceStartup between iterations, so timeScale does not
            // slow or stop it.
            realTimeStart = realTimeEnd;
            time += realTimeDelta;
            
            // For example, 0.15 s into a 0.3 s clip gives normalizedTime 0.5, and Sample applies
            // that pose immediately.
            animationState.normalizedTime = time / animationState.length;
            animation2D.Sample();


            // A looping clip resets time to 0 and never leaves the loop, so callback is reached
            // only for non-looping clips such as the Once clip set in Awake.
            if (time >= animationState.length)
            {
                if (animationState.wrapMode != WrapMode.Loop)
                {
                    isPlaying = false;
                }
                else
                {
                    time = 0;
                }
            }

            yield return new WaitForEndOfFrame();
            
        }
        // animation ended
        yield return null;

        if (callback != null)
        {
            callback();
        }
    }
}
