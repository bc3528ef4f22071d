/*
 * Plays a talking character that shows a message as timed subtitles. SubtitleList splits the
 * message into text and pause parts, and Update advances m_Index through them. During a text part
 * it loops random one-shot Speak clips over the idle loop; during a pause it waits, and a touch
 * release skips the current part. After the last part the text panel is hidden and
 * OnSubtitlesCompletionEvent fires. Init, or resetAnimation for a restart, must supply the message
 * before parsing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GameBase;
using GameBase.EngineImport;

namespace Components.NPC
{
    public class NpcAnimation : MonoBehaviour, IAudioSource
    {
        protected const string csSpeakAnimation = "Speak";
        protected const string csIdle = "Idle";
        protected const string RichTextPattern = @"<[^>]*>";

        [System.Serializable]
        public class TOnSubtitlesCompletionEvent : UnityEvent
        {

        }

        [System.Serializable]
        public class TOnLateUpdateEvent : UnityEvent<TMouseState>
        {

        }

        public AudioClip AudioNpcStartClip;
        public GameObject TextBack;
        public Text TextMessage;
        public GameObject MessageBoxParent;
        public AudioSource EffectAudioSource;

        public GameObject m_Npc;
        public Camera m_Camera;

        public string m_Message = string.Empty;
        public float m_SpeakIntervalSec = 0.1f;
        public float m_DefaultIdleSec = 1.5f;
        [HideInInspector]
        public TOnSubtitlesCompletionEvent OnSubtitlesCompletionEvent = new TOnSubtitlesCompletionEvent();
        [HideInInspector]
        public TOnLateUpdateEvent OnLateUpdateEvent = new TOnLateUpdateEvent();

        protected SubtitleList m_SubtitleList = new SubtitleList();
        /// <summary>
        /// Starts at -1 before the first part and equals partCount once all parts are played, which
        /// stops Update's processing.
        /// </summary>
        protected int m_Index = -1;
        protected List<string> m_SpeakAnimations = new List<string>();
        protected float m_ElapsedSec = 0.0f;
        protected TSubtitle m_SubtitlePart;
        /// <summary>
        /// Time a text part stays up, rounded to whole Speak clip plays.
        /// </summary>
        protected float m_CurContentTotalSec;
        /// <summary>
        /// Index into m_SpeakAnimations of the clip playing for the current text part.
        /// </summary>
        protected int m_SpeadAnimationIndex;

        /// <summary>
        /// Each skip callback gets seconds: the remaining time of the skipped text or pause, or the
        /// full length of a pause skipped on entry.
        /// </summary>
        public UnityAction<float> OnTextPartSkipEvent;
        public UnityAction<float> OnIdlePartSkipEvent;
        public UnityAction<float> OnNextIdlePartSkipEvent;


        #region Unity methods

        private void Awake()
        {
            GlobalSoundMgr.instance().registerSource(this);
        }

        private void OnDestroy()
        {
            GlobalSoundMgr.instance().unregisterSource(this);
        }

        // Use this for initialization
        void Start()
        {
            resetSubtitleList();
            initNpcAnimations();
            nextSubtitlesPart(TMouseState.tsNone);
        }

        // Update is called once per frame
        protected virtual void Update()
        {
            TMouseState state = SingleTouchManage.getState();

            if (m_Index >= 0 && m_Index < m_SubtitleList.partCount)
            {
                // All part timing uses smoothDeltaTime, so durations follow the smoothed frame
                // time.
                m_ElapsedSec += Time.smoothDeltaTime;

                if (m_SubtitlePart.isText)
                {
                    processCurrentTextPart(state);
                }
                else
                {
                    processCurrentIdlePart(state);
                }
            }

            // Runs every frame, also after completion, so OnLateUpdateEvent listeners always see
            // the touch state.
            onUpdate(state);
        }

        protected virtual void onUpdate(TMouseState state)
        {
            OnLateUpdateEvent.Invoke(state);
        }

        #endregion

        protected virtual void onCurrentTextPartSkip()
        {
            if (OnTextPartSkipEvent != null)
            {
                // Nothing is reported when the text has already used its full time.
                if (m_ElapsedSec < m_CurContentTotalSec)
                {
                    OnTextPartSkipEvent(m_CurContentTotalSec - m_ElapsedSec);
                }
            }
        }

        protected virtual void onCurrentIdlePartSkip()
        {
            if (OnIdlePartSkipEvent != null)
            {
                OnIdlePartSkipEvent(m_SubtitlePart.intervalSec - m_ElapsedSec);
            }
        }

        protected virtual void onNextIdlePartSkip()
        {
            if (OnNextIdlePartSkipEvent != null)
            {
                OnNextIdlePartSkipEvent(m_SubtitlePart.intervalSec);
            }
        }

        protected virtual void processSubtitlesCompletion(TMouseState touchState)
        {
            TextMessage.text = string.Empty;
            TextBack.SetActive(false);
            OnSubtitlesCompletionEvent.Invoke();
        }

        /// <summary>
        /// Only stores the message and resets the index; parsing happens in Start, so this must run
        /// before the first frame after instantiation.
        /// </summary>
        public void Init(string message)
        {
            m_Message = message;
            m_Index = -1;

            playOneShot(AudioNpcStartClip);
            m_Npc.animation.Stop();
        }

        public int SubtitleIndex
        {
            get { return m_Index; }
        }

        public int SubtitleCount
        {
            get { return m_SubtitleList.partCount; }
        }

        /// <summary>
        /// Counts visible characters by removing anything between &lt; and &gt;, so
        /// "&lt;b&gt;Hi&lt;/b&gt;" gives 2; null, empty or tag-only text gives 0.
        /// </summary>
        protected int getPlainTextLength(string richText)
        {
            if (!string.IsNullOrEmpty(richText))
            {
                string plainText = Regex.Replace(richText, RichTextPattern, string.Empty);
                if (!string.IsNullOrEmpty(plainText))
                {
                    return plainText.Length;
                }
            }

            return 0;
        }

        /// <summary>
        /// Appends a pause of m_DefaultIdleSec when the message ends with text, so the last line
        /// stays on screen before completion. The parser merges neighbouring parts of one kind, so
        /// this never creates two pauses in a row. An empty message gives no parts and no pause.
        /// </summary>
        protected void resetSubtitleList()
        {
            m_SubtitlePart.reset();
            m_SubtitleList.parse(m_Message);

            TSubtitle lastPart = new TSubtitle();
            if (m_SubtitleList.getPart(m_SubtitleList.partCount - 1, out lastPart) && lastPart.isText)
            {
                TSubtitle addPart = new TSubtitle();
                addPart.reset();
                addPart.isText = false;
                addPart.intervalSec = m_DefaultIdleSec;
                m_SubtitleList.addPart(addPart);
            }
        }

        /// <summary>
        /// A touch release jumps the clip to its end and moves straight on. Otherwise each Speak
        /// clip plays once; when it stops, either the part's time is used up and the next part
        /// starts, or another random Speak clip restarts from its beginning.
        /// </summary>
        protected void processCurrentTextPart(TMouseState touchState)
        {
            AnimationState curState = m_Npc.animation[m_SpeakAnimations[m_SpeadAnimationIndex]];

            if (touchState == TMouseState.tsUp)
            {
                curState.time = curState.length;
                m_Npc.animation.Stop(curState.name);

                onCurrentTextPartSkip();

                m_ElapsedSec = 0.0f;

                nextSubtitlesPart(touchState);
            }
            else
            {
                if (!curState.enabled)
                {
                    if (m_ElapsedSec >= m_CurContentTotalSec)
                    {
                        m_ElapsedSec = 0.0f;
                        nextSubtitlesPart(touchState);
                    }
                    else
                    {
                        curState.normalizedTime = 0.0f;
                        m_SpeadAnimationIndex = UnityEngine.Random.Range(0, m_SpeakAnimations.Count);
                        m_Npc.animation.CrossFade(m_SpeakAnimations[m_SpeadAnimationIndex], 0.1f, PlayMode.StopSameLayer);
                    }
                }
            }
        }

        /// <summary>
        /// Time-out is checked before the tap, so a release on the frame the pause ends advances
        /// without a skip report.
        /// </summary>
        protected void processCurrentIdlePart(TMouseState touchState)
        {
            if (m_ElapsedSec >= m_SubtitlePart.intervalSec)
            {
                m_ElapsedSec = 0.0f;
                nextSubtitlesPart(touchState);
            }
            else if (touchState == TMouseState.tsUp)
            {
                onCurrentIdlePartSkip();

                m_ElapsedSec = 0.0f;

                nextSubtitlesPart(touchState);
            }
        }

        protected void initNpcAnimations()
        {
            m_Npc.animation.Stop();
            m_SpeakAnimations.Clear();

            // Idle loops on layer 0 while Speak clips play additively on layer 1, so talking
            // motion is layered over the idle pose.
            AnimationState idle = m_Npc.animation[csIdle];
            idle.wrapMode = WrapMode.Loop;
            idle.blendMode = AnimationBlendMode.Blend;
            idle.layer = 0;
            m_Npc.animation.Blend(csIdle);

            foreach (AnimationState state in m_Npc.animation)
            {
                // A case-insensitive prefix match collects the Speak clips; text parts index this
                // list, so the NPC needs at least one.
                if (state.name.StartsWith(csSpeakAnimation, true, null))
                {
                    // WrapMode.Once makes the clip stop at its end, which processCurrentTextPart
                    // detects through curState.enabled.
                    state.wrapMode = WrapMode.Once;
                    state.blendMode = AnimationBlendMode.Additive;
                    state.layer = 1;
                    state.enabled = true;
                    state.normalizedTime = 0.0f;
                    m_SpeakAnimations.Add(state.name);
                }
            }
        }

        protected void nextSubtitlesPart(TMouseState touchState)
        {
            m_Index++;

            TSubtitle task;
            if (m_SubtitleList.getPart(m_Index, out task))
            {
                m_SubtitlePart = task;
                if (m_SubtitlePart.isText)
                {
                    m_SpeadAnimationIndex = UnityEngine.Random.Range(0, m_SpeakAnimations.Count);

                    AnimationState curState = m_Npc.animation[m_SpeakAnimations[m_SpeadAnimationIndex]];
                    TextMessage.text = !string.IsNullOrEmpty(m_SubtitlePart.text) ? m_SubtitlePart.text : string.Empty;


                    // Text time is m_SpeakIntervalSec per visible character, at least one clip,
                    // rounded to whole clips, minus 0.1 s. With 0.1 s per character, 23 characters
                    // and a 1.0 s clip, that is 2.3 s, factor 2 and a total of 1.9 s. The time is
                    // therefore up when the second clip stops.
                    float rawContentTotalSec = m_SpeakIntervalSec * getPlainTextLength(m_SubtitlePart.text);
                    rawContentTotalSec = Mathf.Max(rawContentTotalSec, curState.length);
                    float factor = Mathf.Round(rawContentTotalSec / curState.length);
                    m_CurContentTotalSec = factor * curState.length - 0.1f;

                    curState.normalizedTime = 0.0f;
                    m_Npc.animation.CrossFade(curState.name, 0.1f, PlayMode.StopSameLayer);
                }
                else
                {
                    // A release that ended a text part also skips the pause after it. The
                    // recursion goes one step, as pauses are never adjacent.
                    if (touchState == TMouseState.tsUp)
                    {
                        onNextIdlePartSkip();

                        nextSubtitlesPart(touchState);
                    }
                }
            }
            else
            {
                processSubtitlesCompletion(touchState);
            }
        }

        #region IAudioSource methods

        /// <summary>
        /// Returns GlobalSoundMgr.playOneShot's value, or 0 without playing when the sound manager
        /// reports playing is off.
        /// </summary>
        public float playOneShot(AudioClip clip)
        {
            if (GlobalSoundMgr.instance().isCanPlaying)
            {
                return GlobalSoundMgr.playOneShot(EffectAudioSource, clip);
            }
            else
            {
                return 0.0f;
            }
        }

        public void changeSoundConfig(bool isCanPlaying)
        {

        }

        #endregion

        /// <summary>
        /// Restarts with a new message on an NPC whose Start has already run: it clears time, stops
        /// all clips, then repeats Start's steps.
        /// </summary>
        public void resetAnimation(string message)
        {
            m_ElapsedSec = 0.0f;

            m_Index = -1;
            m_Message = message;
            m_Npc.animation.Stop();

            resetSubtitleList();
            initNpcAnimations();
            nextSubtitlesPart(TMouseState.tsNone);
        }

        public static NpcAnimation CreateNpc()
        {
            GameObject npcPrefab = Resources.Load<GameObject>("Npc");
            GameObject obj = (GameObject)GameObject.Instantiate(npcPrefab);
            return obj.GetComponent<NpcAnimation>();
        }


        /// <summary>
        /// Returns null when Resources has no prefab of that name.
        /// </summary>
        public static GameObject CreateNpcAnimation(string res)
        {
            GameObject animPrefab = Resources.Load<GameObject>(res);

            return animPrefab != null ? (GameObject)GameObject.Instantiate(animPrefab) : null;
        }
    }
}
