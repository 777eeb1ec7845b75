// Stand-in for Unity's animation, audio, sprite, particle and trail components (headless: state only, nothing drawn or heard).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class AnimationClip : Object
    {
        public float length = 1;

        internal AnimationClip() { }
    }

    public class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public class Sprite : Object
    {
        internal Sprite() { }
    }

    public class AnimationState
    {
        public string name;
        public int layer;
        public float speed = 1;
        public float normalizedTime;
        public WrapMode wrapMode;
        public float length = 1;
        internal bool playing;
    }

    public class Animation : Behaviour
    {
        public string[] clips = new string[0];
        [NonSerialized] List<AnimationState> states = new List<AnimationState>();
        [NonSerialized] string lastPlayed;

        public AnimationState this[string name] { get { return State(name); } }

        AnimationState State(string name)
        {
            foreach (var c in clips)
                if (states.Find(s => s.name == c) == null) states.Add(new AnimationState { name = c });
            return states.Find(s => s.name == name);
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            float length = clip.length;
            if (Array.IndexOf(clips, newName) < 0) clips = new List<string>(clips) { newName }.ToArray();
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { name = newName, length = length });
        }

        // As Unity: stops the other clips of the same layer; a clip already playing is not rewound.
        public bool Play(string animation)
        {
            var state = State(animation);
            if (state == null)
            {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (var s in states)
                if (s != state && s.layer == state.layer) Stop(s);
            // Nothing advances normalizedTime in this stub, so a played clip stays playing until
            // stopped; in Unity a clip that does not loop stops at its end.
            state.playing = true;
            if (gameObject.IsLive && gameObject.activeInHierarchy) lastPlayed = animation;
            return true;
        }

        public void Stop(string name)
        {
            var state = State(name);
            if (state != null) Stop(state);
        }

        static void Stop(AnimationState s)
        {
            s.playing = false;
            s.normalizedTime = 0;
        }

        public bool IsPlaying(string name)
        {
            var state = State(name);
            return state != null && state.playing;
        }

        /// <summary>
        /// Does nothing here; Unity's Animation.Sample applies the current state of the animations
        /// to the object.
        /// </summary>
        public void Sample() { }

        internal override string Describe() { return lastPlayed == null ? null : "anim: " + lastPlayed; }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        // The animation events of the clips that a bool's value starts, as the scene names them: "bool=value:method".
        public string[] events = new string[0];

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            var key = name + "=" + (value ? "true" : "false") + ":";
            foreach (var e in events)
                if (e.StartsWith(key)) gameObject.SendMessage(e.Substring(key.Length));
        }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }

        internal override string Describe()
        {
            var on = bools.Where(b => b.Value).Select(b => b.Key).ToArray();
            return on.Length == 0 ? null : "animator: " + string.Join(",", on);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        /// <summary>
        /// Nothing in this stub reads playOnAwake, so unlike Unity a source does not start its clip
        /// when the object wakes.
        /// </summary>
        public bool playOnAwake = true;
        [NonSerialized] public float time;
        [NonSerialized] string lastPlayed;
        [NonSerialized] int count;

        public void Play() { Record(clip); }
        public void PlayOneShot(AudioClip clip) { Record(clip); }
        public void Stop() { time = 0; }

        void Record(AudioClip c)
        {
            if (c == null || !gameObject.IsLive || !gameObject.activeInHierarchy) return;
            if (lastPlayed == c.name) count++;
            else { lastPlayed = c.name; count = 1; }
        }

        internal override string Describe()
        {
            if (lastPlayed == null) return null;
            return "audio: " + lastPlayed + (count > 1 ? " x" + count : "");
        }
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // The modules are handles, as in Unity: setting a property on a copy changes the system.
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get { return system.duration; } set { system.duration = value; } }
            public MinMaxCurve startLifetime { get { return system.startLifetime; } set { system.startLifetime = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get { return system.rateOverTime; } set { system.rateOverTime = value; } }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem system;
            internal CollisionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.collisionEnabled; } set { system.collisionEnabled = value; } }
        }

        // Unity's defaults for a new system.
        float duration = 5;
        MinMaxCurve startLifetime = 5;
        MinMaxCurve rateOverTime = 10;
        bool collisionEnabled;
        [NonSerialized] bool playing;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(this); } }

        public void Play() { if (gameObject.IsLive && gameObject.activeInHierarchy) playing = true; }
        public void Stop() { playing = false; }

        // As Unity's play-on-awake default: a system starts each time its object becomes active, and stops when it goes inactive.
        void OnEnable() { Play(); }
        void OnDisable() { playing = false; }

        internal override string Describe() { return playing ? "particles: playing" : null; }
    }

    public class TrailRenderer : Component { }
}
