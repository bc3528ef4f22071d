/*
 * Drives the animation and auto rotation of the character model that the base class holds in
 * m_Character. When doOnGenerator runs, it stops playback and sorts the model's animation states
 * by name prefix into startPose, idle and FashionShow groups, each with its own layer and blend
 * mode. It then replays the enable step, which cross-fades to a random start pose. Init can start
 * an idle clip; after that, Update counts down a random multiple of that clip's length, picks a
 * new idle clip each time the countdown expires, and advances the auto rotation every frame.
 * PlayDressUpAnimation cross-fades to a random FashionShow clip unless one is already enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using NgDataType;
using GameBase.EngineImport;

namespace GameBase
{
    namespace Avatar
    {
        public class BaseCharacter : AvatarBase
        {
            /// <summary>
            /// Seconds left before Update picks the next idle clip; it is only counted down while
            /// m_IsPlayingIdle is set.
            /// </summary>
            private float m_IdleRemainSec = 0;
            /// <summary>
            /// Set only by Init, and only when an idle clip was found; Update never changes it.
            /// </summary>
            private bool m_IsPlayingIdle = false;
            /// <summary>
            /// These three values are read once, in Awake, by AutoRotation.init; changing them
            /// later has no effect through this class.
            /// </summary>
            public float m_AutoRotationSpeedY = 60f;
            public float m_AutoReverseSpeedY = 100f;
            public float m_AutoRotationDelayTimeS = 0.1f;
            /// <summary>
            /// Maps a category name to animation state names. doOnGenerator rebuilds it and
            /// clearAll empties it; a category with no matching state has no key at all.
            /// </summary>
            Dictionary<string, List<string>> m_AnimationsMap = new Dictionary<string, List<string>>();
            AutoRotation m_AutoRotation = new AutoRotation();

            void Awake()
            {
                m_AutoRotation.init(m_AutoRotationSpeedY,m_AutoReverseSpeedY,Vector3.up,Vector3.zero, m_AutoRotationDelayTimeS);
            }

            void OnEnable()
            {
                // The model may not exist yet; doOnGenerator calls OnEnable again once the
                // animation map is built.
                if (m_Character == null)
                {
                    return;
                }
                // Stopping first keeps the start pose from mixing with whatever was playing
                // before.
                m_Character.animation.Stop();
                AnimationClip clip = getRandomAnimation("startPose");
                if (clip != null)
                {
                    crossFade(clip,0.1f, PlayMode.StopAll);
                }
            }

            void Update()
            {
                if (m_Character == null)
                {
                    return;
                }
                // Rotation uses the smoothed frame time, while the idle countdown below uses the
                // raw Time.deltaTime.
                m_AutoRotation.update(Time.smoothDeltaTime, m_Character.transform);
                if (m_IsPlayingIdle)
                {
                    m_IdleRemainSec -= Time.deltaTime;
                    if (m_IdleRemainSec <= 0)
                    {
                        AnimationClip clip = getRandomAnimation("idle");
                        if (clip != null)
                        {
                            // Example: a 2 s clip gives a wait of 2 to 20 s before the next pick,
                            // and the same clip may be picked again. If no idle clip exists, the
                            // countdown stays at or below zero and the lookup repeats every frame.
                            m_IdleRemainSec = clip.length * Random.Range(1f, 10f);
                            crossFade(clip,0.1f, PlayMode.StopAll);
                        }
                    }
                }
            }
            int getAnimationCount(string category)
            {
                // A missing key and a null list both count as zero clips.
                int cnt = (m_AnimationsMap.ContainsKey(category) && m_AnimationsMap[category] != null) ? m_AnimationsMap[category].Count : 0;
                return cnt;
            }

            AnimationClip getRandomAnimation(string category)
            {
                if (m_Character == null)
                {
                    return null;
                }
                string animName = string.Empty;
                int cnt = getAnimationCount(category);
                if (cnt > 0)
                {
                    // The integer Range excludes its upper bound, so idx runs from 0 to cnt-1.
                    int idx = UnityEngine.Random.Range(0, cnt);
                    animName = m_AnimationsMap[category][idx];
                }
                // Returns null when the category is empty; otherwise the clip is looked up by
                // state name on the model's Animation component.
                return string.IsNullOrEmpty(animName) ? null : m_Character.animation.GetClip(animName);
            }

            void setAnimationParams(AnimationState state, AnimationBlendMode blendMode, int layer)
            {
                state.layer = layer;
                state.blendMode = blendMode; 
            }
            void addAnimation(string category, string name)
            {
                if (!m_AnimationsMap.ContainsKey(category))
                {
                    m_AnimationsMap[category] = new List<string>();
                }
                m_AnimationsMap[category].Add(name);
            }
            /// <summary>
            /// Runs in this order: stop playback, clear the map, reclassify every state, then
            /// replay the start pose.
            /// </summary>
            protected override void doOnGenerator()
            {
                m_Character.animation.Stop();
                m_AnimationsMap.Clear();
                // Prefix tests are case-sensitive and the first matching branch wins. States that
                // match no prefix are neither listed nor changed. Idle states go on layer 1 as
                // additive, so they add on top of the layer 0 start pose.
                foreach (AnimationState state in m_Character.animation)
                {
                    if (state.name.StartsWith("startPose"))
                    {
                        setAnimationParams(state, AnimationBlendMode.Blend, 0);
                        addAnimation("startPose", state.name);
                    }
                    else if (state.name.StartsWith("idle"))
                    {
                        setAnimationParams(state, AnimationBlendMode.Additive, 1);
                        addAnimation("idle",state.name);
                    }
                    else if (state.name.StartsWith("FashionShow"))
                    {
                        setAnimationParams(state, AnimationBlendMode.Blend, 3);
                        addAnimation("FashionShow", state.name);
                    }
                }
                // Re-runs the enable logic now that the map is filled, so a start pose plays right
                // away.
                OnEnable();
            }
            public override void clearAll()
            {
                base.clearAll();
                m_AnimationsMap.Clear();
                m_AutoRotation.reset();
            }
            public void Init(bool needIdle)
            {
                if (m_Character == null)
                {
                    return;
                }
                // Resetting here means Init(false) also stops any running idle countdown.
                m_IdleRemainSec = 0;
                m_IsPlayingIdle = false;
                if (needIdle)
                {
                    AnimationClip clip = getRandomAnimation("idle");
                    if (clip != null)
                    {
                        m_IsPlayingIdle = true;
                        m_IdleRemainSec = clip.length * Random.Range(1f, 10f);
                        // Blend fades this clip's weight to 1 over 0.5 s without stopping other
                        // states. Later idle changes in Update use crossFade with StopAll instead.
                        m_Character.animation.Blend(clip.name, 1f, 0.5f);
                    }
                }
            }
            /// <summary>
            /// True while any FashionShow state is enabled; false when no model exists or no
            /// FashionShow state was found.
            /// </summary>
            bool isDressUpRunning
            {
                get
                {
                    if (m_Character == null)
                    {
                        return false;
                    }
                    if (!m_AnimationsMap.ContainsKey("FashionShow"))
                    {
                        return false;
                    }
                    List<string> animations = m_AnimationsMap["FashionShow"];
                    foreach (string name in animations)
                    {
                        if (m_Character.animation[name].enabled)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            public void createAvatar(TSex gender, TAvatarType avatarType)
            {
                createAvatar(gender, avatarType, false);
            }

            public void createRandomAvatar(TSex gender)
            {
                createRandomAvatar(gender, false);
            }

            public void PlayDressUpAnimation()
            {
                if (m_Character == null)
                {
                    return;
                }
                // Keeps a dress-up clip from being restarted while one is still running.
                if (isDressUpRunning)
                {
                    return;
                }

                AnimationClip clip = getRandomAnimation("FashionShow");
                crossFade(clip, 0.3f,PlayMode.StopAll);
            }

            /// <summary>
            /// Reads false whenever no model exists, and a value set without a model is ignored.
            /// </summary>
            public bool isAutoChrRotation
            {
                get
                {
                    return (m_Character != null && m_AutoRotation.isAutoRotation);
                }
                set
                {
                   if(m_Character != null)
                   {
                       m_AutoRotation.isAutoRotation = value;
                   }
                }
            }
        }
    }
}
