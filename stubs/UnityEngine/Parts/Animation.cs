// Stand-in of the Unity engine (4.6): legacy Animation (AnimationState, AnimationClip, AnimationEvent and
// their enums) and Animator (AnimationInfo). Nothing moves: what is played is recorded (UnityRuntime.Log)
// and clip states advance with time, so "is it still playing" and clip lengths answer as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4,
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2,
    }

    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1,
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
        BasedOnRenderers = 1,
        BasedOnClipBounds = 2,
        BasedOnUserBounds = 3,
    }

    public sealed class AnimationEvent
    {
        public AnimationEvent()
        {
            functionName = string.Empty;
            stringParameter = string.Empty;
        }

        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public string functionName { get; set; }
        public float time { get; set; }
        public AnimationState animationState { get; internal set; }
    }

    /// <summary>A clip: a name, a length (1 s for placeholders), a wrap mode and its events.</summary>
    public sealed class AnimationClip : Object
    {
        /// <summary>Length of a clip the engine makes up for a placeholder (seconds).</summary>
        public const float PlaceholderLength = 1f;

        private List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationClip()
        {
            length = PlaceholderLength;
            frameRate = 30f;
        }

        /// <summary>Seconds. Settable here so a host can give a placeholder clip its real length.</summary>
        public float length { get; set; }
        public float frameRate { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); }
        }

        /// <summary>
        /// Events are only stored: nothing here calls functionName when a clip passes an event's
        /// time, unlike Unity, which sends it to the scripts on the object, so animationState also
        /// stays unset.
        /// </summary>
        public void AddEvent(AnimationEvent evt)
        {
            if (evt != null)
            {
                m_Events.Add(evt);
            }
        }
    }

    /// <summary>
    /// A clip's playing state. Its time follows the clock (Time.time × speed) while enabled; a state that
    /// doesn't loop stops by itself at the end of its clip (enabled turns false, time back to 0).
    /// </summary>
    public sealed class AnimationState
    {
        private Animation m_Owner;   // not readonly: Instantiate remaps it to the clone
        private bool m_Playing;
        private float m_BaseTime;   // state time at m_Since
        private float m_Since;      // Time.time when m_BaseTime was taken
        private float m_Speed = 1f;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            m_Owner = owner;
            this.clip = clip;
            this.name = name;
            weight = 0f;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }

        public float speed
        {
            get { return m_Speed; }
            set { m_BaseTime = RawTime; m_Since = Time.time; m_Speed = value; }
        }

        public float length { get { return clip != null ? clip.length : 0f; } }

        private bool Loops
        {
            get
            {
                WrapMode mode = EffectiveWrapMode;
                return mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever;
            }
        }

        private float RawTime
        {
            get { return m_Playing ? m_BaseTime + (Time.time - m_Since) * m_Speed : m_BaseTime; }
        }

        // A non-looping state that has run past its end stops now.
        private void CheckEnd()
        {
            if (!m_Playing || Loops)
            {
                return;
            }
            float t = RawTime;
            if ((m_Speed >= 0f && t >= length) || (m_Speed < 0f && t <= 0f))
            {
                m_Playing = false;
                m_BaseTime = 0f;
                weight = 0f;
            }
        }

        /// <summary>Whether the state plays.</summary>
        public bool enabled
        {
            get { CheckEnd(); return m_Playing; }
            set
            {
                CheckEnd();
                if (value == m_Playing)
                {
                    return;
                }
                m_BaseTime = RawTime;
                m_Since = Time.time;
                m_Playing = value;
            }
        }

        public float time
        {
            get
            {
                CheckEnd();
                float t = RawTime;
                if (m_Playing && Loops && length > 0f && EffectiveWrapMode != WrapMode.ClampForever)
                {
                    t %= length;
                }
                return t;
            }
            set
            {
                m_BaseTime = value;
                m_Since = Time.time;
            }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal WrapMode EffectiveWrapMode
        {
            get
            {
                if (wrapMode != WrapMode.Default) return wrapMode;
                if (m_Owner != null && m_Owner.wrapMode != WrapMode.Default) return m_Owner.wrapMode;
                return clip != null ? clip.wrapMode : WrapMode.Default;
            }
        }
    }

    /// <summary>
    /// Legacy animation component. An Animation that was given no clips (a placeholder from a prefab
    /// that isn't written) answers any clip name with a placeholder clip of AnimationClip.PlaceholderLength
    /// seconds, so scripts that expect the prefab's clips go on; once a clip is added with AddClip, unknown
    /// names answer null, as in Unity.
    /// </summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> m_States = new List<AnimationState>();   // Instantiate copies the states
        private readonly List<KeyValuePair<string, float>> m_Queue = new List<KeyValuePair<string, float>>();
        private bool m_HoldsClips;
        [NonSerialized] private bool m_Pumping;
        private AnimationClip m_Clip;

        public bool playAutomatically { get; set; } = true;
        public AnimationCullingType cullingType { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }

        private string Owner { get { return gameObject != null ? gameObject.name : name; } }

        /// <summary>The default clip (placeholder animations make one named after the object).</summary>
        public AnimationClip clip
        {
            get
            {
                if (m_Clip == null && !m_HoldsClips)
                {
                    m_Clip = Find(Owner, true)?.clip;
                }
                return m_Clip;
            }
            set { m_Clip = value; }
        }

        public bool isPlaying
        {
            get { Pump(); return AnyEnabled(); }
        }

        public AnimationState this[string name] { get { return Find(name, true); } }

        private AnimationState Find(string name, bool createForPlaceholder)
        {
            if (name == null)
            {
                return null;
            }
            Pump();
            foreach (AnimationState s in m_States)
            {
                if (s.name == name)
                {
                    return s;
                }
            }
            if (createForPlaceholder && !m_HoldsClips)
            {
                AnimationClip placeholder = new AnimationClip { name = name };
                AnimationState state = new AnimationState(this, placeholder, name);
                m_States.Add(state);
                return state;
            }
            return null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                return;
            }
            m_HoldsClips = true;
            AnimationState old = Find(newName, false);
            if (old != null)
            {
                m_States.Remove(old);
            }
            m_States.Add(new AnimationState(this, clip, newName));
            if (m_Clip == null)
            {
                m_Clip = clip;
            }
        }

        public void RemoveClip(string clipName)
        {
            m_States.RemoveAll(s => s.name == clipName);
        }

        public void RemoveClip(AnimationClip clip)
        {
            m_States.RemoveAll(s => s.clip == clip);
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = Find(name, true);
            return s != null ? s.clip : null;
        }

        public int GetClipCount()
        {
            return m_States.Count;
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = Find(name, false);
            return s != null && s.enabled;
        }

        public IEnumerator GetEnumerator()
        {
            return m_States.ToArray().GetEnumerator();
        }

        private void Log(string what)
        {
            UnityRuntime.Log("Animation " + Owner + ": " + what);
        }

        private void StopOthers(AnimationState keep, PlayMode mode)
        {
            foreach (AnimationState s in m_States)
            {
                if (s != keep && (mode == PlayMode.StopAll || s.layer == keep.layer) && s.enabled)
                {
                    s.enabled = false;
                    s.time = 0f;
                    s.weight = 0f;
                }
            }
        }

        private bool Start(string animation, PlayMode mode, string verb)
        {
            AnimationState s = Find(animation, true);
            if (s == null)
            {
                Log(verb + " " + animation + " (no such clip)");
                return false;
            }
            StopOthers(s, mode);
            if (!s.enabled)
            {
                s.time = 0f;
            }
            s.enabled = true;
            s.weight = 1f;
            m_Queue.RemoveAll(q => q.Key == animation);
            Log(verb + " " + animation);
            return true;
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }

        public bool Play(PlayMode mode)
        {
            AnimationClip c = clip;
            return c != null && Play(FindNameOf(c), mode);
        }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        public bool Play(string animation, PlayMode mode) { return Start(animation, mode, "play"); }

        private string FindNameOf(AnimationClip c)
        {
            foreach (AnimationState s in m_States)
            {
                if (s.clip == c) return s.name;
            }
            AddClipKeepingMode(c);
            return c.name;
        }

        private void AddClipKeepingMode(AnimationClip c)
        {
            bool holds = m_HoldsClips;
            AddClip(c, c.name);
            m_HoldsClips = holds;
        }

        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }

        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }

        /// <summary>
        /// fadeLength is ignored and the clip starts at once at full weight through Start, unlike
        /// Unity, which fades it in and the other states out over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Start(animation, mode, "cross-fade to"); }

        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }

        public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }

        /// <summary>
        /// The weight jumps to targetWeight at once and fadeLength is ignored, unlike Unity, which
        /// moves the weight there over fadeLength seconds.
        /// </summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState s = Find(animation, true);
            if (s == null)
            {
                Log("blend " + animation + " (no such clip)");
                return;
            }
            if (!s.enabled)
            {
                s.time = 0f;
            }
            s.enabled = true;
            s.weight = targetWeight;
            Log("blend " + animation);
        }

        public AnimationState CrossFadeQueued(string animation) { return CrossFadeQueued(animation, 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }

        public AnimationState CrossFadeQueued(string animation, float fadeLength) { return CrossFadeQueued(animation, fadeLength, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }

        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return CrossFadeQueued(animation, fadeLength, queue, PlayMode.StopSameLayer); }

        /// <summary>
        /// fadeLength is dropped and the clip's own state is returned, unlike Unity, which creates
        /// a new copy of the state for each queued play so a clip can be queued behind itself.
        /// </summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode)
        {
            return Queue(animation, queue, mode, "cross-fade to");
        }

        public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }

        public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }

        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            return Queue(animation, queue, mode, "play");
        }

        // A queued clip starts when the clips playing now have finished (or at once with PlayNow / nothing playing).
        private AnimationState Queue(string animation, QueueMode queue, PlayMode mode, string verb)
        {
            AnimationState s = Find(animation, true);
            if (s == null)
            {
                Log("queue " + animation + " (no such clip)");
                return null;
            }
            if (queue == QueueMode.PlayNow || !AnyEnabled())
            {
                Start(animation, mode, verb);
            }
            else
            {
                m_Queue.Add(new KeyValuePair<string, float>(animation, (float)mode));
                Log("queue " + animation);
            }
            return s;
        }

        public void Stop()
        {
            m_Queue.Clear();
            foreach (AnimationState s in m_States)
            {
                s.enabled = false;
                s.time = 0f;
                s.weight = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = Find(name, false);
            if (s != null)
            {
                s.enabled = false;
                s.time = 0f;
                s.weight = 0f;
            }
        }

        public void Rewind()
        {
            foreach (AnimationState s in m_States) s.time = 0f;
        }

        public void Rewind(string name)
        {
            AnimationState s = Find(name, false);
            if (s != null) s.time = 0f;
        }

        /// <summary>
        /// Does nothing, unlike Unity, which applies the current pose of the enabled states to the
        /// object's transforms.
        /// </summary>
        public void Sample() { }

        // Starts the first queued clip once nothing plays any more (checked whenever the component is used).
        private void Pump()
        {
            if (m_Queue.Count == 0 || m_Pumping)
            {
                return;
            }
            m_Pumping = true;
            try
            {
                if (!AnyEnabled())
                {
                    KeyValuePair<string, float> next = m_Queue[0];
                    m_Queue.RemoveAt(0);
                    Start(next.Key, (PlayMode)(int)next.Value, "play queued");
                }
            }
            finally
            {
                m_Pumping = false;
            }
        }

        private bool AnyEnabled()
        {
            foreach (AnimationState s in m_States)
            {
                if (s.enabled) return true;
            }
            return false;
        }
    }

    /// <summary>One clip playing in an Animator layer (Unity 4 API).</summary>
    public struct AnimationInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    /// <summary>
    /// Mecanim animator without a controller: it keeps the parameters scripts set and records each
    /// change ("Animator &lt;object&gt;: trigger X", "... X = true"); GetCurrentAnimationClipState answers
    /// no clips (the controller asset is not written).
    /// </summary>
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }

        private void Log(string what)
        {
            UnityRuntime.Log("Animator " + (gameObject != null ? gameObject.name : name) + ": " + what);
        }

        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
            Log("trigger " + name);
        }

        public void ResetTrigger(string name)
        {
            m_Triggers.Remove(name);
        }

        /// <summary>Whether a trigger is set and not yet reset (a stand-in query, for hosts and tests).</summary>
        public bool IsTriggerSet(string name)
        {
            return m_Triggers.Contains(name);
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
            Log(name + " = " + (value ? "true" : "false"));
        }

        public bool GetBool(string name)
        {
            bool v;
            return m_Bools.TryGetValue(name, out v) && v;
        }

        public void SetInteger(string name, int value)
        {
            m_Ints[name] = value;
            Log(name + " = " + value);
        }

        public int GetInteger(string name)
        {
            int v;
            return m_Ints.TryGetValue(name, out v) ? v : 0;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float v;
            return m_Floats.TryGetValue(name, out v) ? v : 0f;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1);
        }

        /// <summary>
        /// Only records the call: layer is ignored and no state changes, unlike Unity, which
        /// switches the layer's current state to stateName.
        /// </summary>
        public void Play(string stateName, int layer)
        {
            Log("play " + stateName);
        }

        public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex)
        {
            return new AnimationInfo[0];
        }

        public AnimationInfo[] GetNextAnimationClipState(int layerIndex)
        {
            return new AnimationInfo[0];
        }
    }
}
