/*
 * Drives one avatar's legacy Animation component in a card game. It sorts the avatar's clips into
 * categories, picks random clips per category, and keeps an additive idle loop running from
 * Update. The public getters call updateAnimations first. That method rebuilds the category lists
 * only when the robot flag changes or nothing is cached, so the lists hold either robot-supported
 * or free-supported clips. Animation events fired by clips are forwarded to the delegate given to
 * setDelegate and are dropped while it is null. reset assigns a layer and blend mode to each clip
 * state and looks up the magic-card anchors that the magic show and hide events pass along.
 */
using UnityEngine;
using System.Collections.Generic;
using ChinesePokerAI;
using TSceneBase;
using GameBase;
using GameBase.Avatar;
using GameBase.EngineImport;
using Generic.Store;
using Generic.NativePlugins;
using Generic.Store.ViewModels;
using Generic.Store.UIModules;

public class CharacterCfg : MonoBehaviour
{
    /// <summary>
    /// All of DummyMagicCard0 to DummyMagicCard3 must be found under the transform before any
    /// anchor is kept.
    /// </summary>
    public const int MaxMagicCardCount = 4;

    private const string DummyMagicCard = "DummyMagicCard";

    protected IAvatarsEvent m_DelegateBase = null;
    protected bool m_IsDone = false;

    private Transform[] m_MagicCardParents = null;
    /// <summary>
    /// Playing clip names keyed by single-bit card combination, filled only by
    /// resetSupportPlayingAnimations.
    /// </summary>
    private Dictionary<TCardCombination, List<string>> m_ClassifyPlayingAnimations = new Dictionary<TCardCombination, List<string>>();
    /// <summary>
    /// Clip names for the non-play categories such as pass or win. While this is empty,
    /// updateAnimations rebuilds on every call.
    /// </summary>
    private Dictionary<string, List<string>> m_ClassifySupportAnimations = new Dictionary<string, List<string>>();
    /// <summary>
    /// Seconds until the next idle clip is chosen. Update counts it down only while m_IsPlayingIdle
    /// is set.
    /// </summary>
    private float m_IdleRemainSec = 0f;
    private bool m_IsPlayingIdle = false;
    /// <summary>
    /// Robot flag that the cached lists were built for. A call with a different flag clears and
    /// rebuilds them.
    /// </summary>
    private bool m_IsRobot = false;  

	void Update () 
    {
        if (m_IsPlayingIdle)
        {
            m_IdleRemainSec -= Time.deltaTime;
            // When the countdown expires, a new idle clip is cross-faded in and held for 1 to 10
            // times its length, so a 2 s clip waits 2 to 20 s. If no idle clip is found, the
            // countdown stays at or below zero and the lookup repeats every frame.
            if (m_IdleRemainSec <= 0f)
            {
                AnimationClip clip = getRandomAnimation("idle");
                if (clip != null)
                {
                    m_IdleRemainSec = clip.length * Random.Range(1f, 10f);
                    animation.CrossFade(clip.name, 0.1f);
                }
            }
        }
	}

    public void setDelegate(IAvatarsEvent evtDelegate)
    {
        m_DelegateBase = evtDelegate;
    }

    /// <summary>
    /// Does its work only while m_IsDone is false, then sets it, so later calls do nothing while
    /// the flag stays true. Playback stops before the anchors are refreshed and each state gets its
    /// layer.
    /// </summary>
    public void reset()
    {
        if (!m_IsDone)
        {
            m_IsDone = true;
            animation.Stop();
            didResetAvatar();
            foreach (AnimationState state in animation)
            {
                resetAvatarAnimation(state);
            }
        }
    }

    private IAvatarsEvent refDelegate
    {
        get { return m_DelegateBase; }
    }


    /// <summary>
    /// Animation event receivers, which Unity calls by method name from events placed in the clips.
    /// Each forwards to the delegate together with this avatar.
    /// </summary>
    private void poseToPlayEvent(AnimationEvent avt)
    {
        if (refDelegate != null)
        {
            refDelegate.poseToPlayEvent(avt, this);
        }
    }

    private void magicPlayingStartEvt(AnimationEvent avt)
    {
        if (refDelegate != null)
        {
            refDelegate.magicPlayingStartEvent(avt, this);
        }
    }

    private void magicShowCardEvt(AnimationEvent avt)
    {
        if (refDelegate != null)
        {
            // m_MagicCardParents is null here unless all four anchors were found by the last
            // reset.
            refDelegate.magicShowCardEvent(avt, m_MagicCardParents, this);
        }
    }

    private void magicHideCardEvt(AnimationEvent avt)
    {
        if (refDelegate != null)
        {
            refDelegate.magicHideCardEvent(avt, m_MagicCardParents, this);
        }
    }

    private void catchCardsEvent(AnimationEvent avt)
    {
        if (refDelegate != null)
        {
            refDelegate.catchCards(avt, this);
        }
    }

    private void throwCardsEvent(AnimationEvent avt)
    {
        if (refDelegate != null)
        {
            refDelegate.throwCards(avt, this);
        }
    }

    private void foldCardsEvent(AnimationEvent avt)
    {
        if (refDelegate != null)
        {
            refDelegate.foldCards(avt, this);
        }
    }

    private void discardEvent(AnimationEvent avt)
    {
        if (refDelegate != null)
        {
            refDelegate.discardEvent(avt, this);
        }
    }

    /// <summary>
    /// Keeps the array only when every anchor is found. A single miss sets m_MagicCardParents to
    /// null and returns false.
    /// </summary>
    private bool findMagicCardParents()
    {
        Transform[] dummyTransArray = new Transform[MaxMagicCardCount];
        int successFlag = 0;
        for (int i = 0; i < MaxMagicCardCount; ++i)
        {
            UnityImport.findChildByName(DummyMagicCard + i.ToString(), this.transform, true, out dummyTransArray[i]);
            if (dummyTransArray[i] != null)
            {
                ++successFlag;
            }
        }

        if (successFlag == MaxMagicCardCount)
        {
            m_MagicCardParents = dummyTransArray;
        }
        else
        {
            m_MagicCardParents = null;
        }
        return (m_MagicCardParents != null);
    }

    /// <summary>
    /// Returns an empty string when no clip is cached for the combination. For cbBomb and cbRocket
    /// a clip is returned only when isBombExploded is true; for every other combination the flag is
    /// ignored.
    /// </summary>
    private string getRandomPlayingAnimation(TCardCombination cardsComb, bool isBombExploded)
    {
        if (m_ClassifyPlayingAnimations.ContainsKey(cardsComb) && m_ClassifyPlayingAnimations[cardsComb].Count > 0)
        {
            List<string> playingAnimations = m_ClassifyPlayingAnimations[cardsComb];
            bool canPlayBomb = (cardsComb != TCardCombination.cbBomb && cardsComb != TCardCombination.cbRocket);
            if (canPlayBomb || isBombExploded)
            {
                return playingAnimations[Random.Range(0, playingAnimations.Count)];
            }
        }

        return string.Empty;
    }

    private void setAnimationParams(AnimationState state, AnimationBlendMode blendMode, int layer)
    {
        state.layer = layer;
        state.blendMode = blendMode;
    }

    /// <summary>
    /// Appends to supportedAnimations each name that the extra config marks as supported for this
    /// game object's name and clip type. Entries already in the list are kept.
    /// </summary>
    private void resetSupportAnimations(string[] animationArray, string clipType, 
                                       ref List<string> supportedAnimations)
    {
        AnimationExtraConfigs cfgs = AnimationExtraConfigs.instance();
        foreach (string node in animationArray)
        {
            if (cfgs.getAnimationIsSupported(gameObject.name, node, clipType))
            {
                supportedAnimations.Add(node);
            }
        }
    }

    /// <summary>
    /// Robots first take clips supported as robot and fall back to free ones only when none match.
    /// Players take free ones. Returns an empty list when the category has no clips.
    /// </summary>
    private List<string> getSupportAnimations(bool isRobot, string animationCategory)
    {
        List<string> supportedAnimations = new List<string>();
        string[] animationArray = AvatarsAnimations.getAnimations(gameObject, LandlordAvatarsCfgs.AvatarAnimations, animationCategory);
        if (animationArray != null && animationArray.Length > 0)
        {
            if (isRobot)
            {
                resetSupportAnimations(animationArray, "robot", ref supportedAnimations);
                if (supportedAnimations.Count <= 0)
                {
                    resetSupportAnimations(animationArray, "free", ref supportedAnimations);
                }
            }
            else
            {
                resetSupportAnimations(animationArray, "free", ref supportedAnimations);
            }
        }

        return supportedAnimations;
    }

    /// <summary>
    /// Lists for the 16 single-bit keys are created only when some clip has playing params. A clip
    /// is added under each key whose bit is set in its cardCombs; for example, cardCombs 0x5 files
    /// it under keys 1 and 4.
    /// </summary>
    private void resetSupportPlayingAnimations(bool isRobot)
    {
        List<string> fullList = getSupportAnimations(isRobot, "play");
        
        //重新分类
        m_ClassifyPlayingAnimations.Clear();
        foreach (string subAnim in fullList)
        {
            TPlayingAnimationParams pp = LandlordAvatarsCfgs.getPlayingParams(gameObject, subAnim);
            if (pp != null)
            {
                for (int i = 0; i < 16; ++i)
                {
                    int key = 1 << i;
                    TCardCombination cardsComb = (TCardCombination)key;
                    if (!m_ClassifyPlayingAnimations.ContainsKey(cardsComb))
                    {
                        m_ClassifyPlayingAnimations[cardsComb] = new List<string>();
                    }

                    if ((key & pp.cardCombs) == key)
                    {
                        m_ClassifyPlayingAnimations[cardsComb].Add(subAnim);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Categories not named in the switch are never cached, including idle and startPose, so
    /// getRandomAnimation always falls back for them.
    /// </summary>
    private void updateAnimations(bool isRobot)
    {
        if (m_IsRobot != isRobot || m_ClassifySupportAnimations.Count <= 0)
        {
            m_IsRobot = isRobot;
            m_ClassifySupportAnimations.Clear();

            foreach (string aniCategory in LandlordAvatarsCfgs.AvatarAnimations)
            {
                switch (aniCategory)
                {
                    case "play":
                        resetSupportPlayingAnimations(isRobot);
                        break;
                    case "pass":
                    case "discardFirst":
                    case "discardWon":
                    case "discardLose":
                    case "win":
                    case "lose":
                        m_ClassifySupportAnimations[aniCategory] = getSupportAnimations(isRobot, aniCategory);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Picks a random cached name for the category. When none is cached, it asks
    /// AvatarsAnimations.getRandomAnimation. Returns null when no name is found, and GetClip also
    /// returns null for a name the component has no clip for.
    /// </summary>
    private AnimationClip getRandomAnimation(string animationCategory)
    {
        string subStateName = string.Empty;
        if (m_ClassifySupportAnimations.ContainsKey(animationCategory) &&
            m_ClassifySupportAnimations[animationCategory] != null &&
            m_ClassifySupportAnimations[animationCategory].Count > 0)
        {
            int index = Random.Range(0, m_ClassifySupportAnimations[animationCategory].Count);
            subStateName = m_ClassifySupportAnimations[animationCategory][index];
        }

        if (string.IsNullOrEmpty(subStateName))
        {
            subStateName = AvatarsAnimations.getRandomAnimation(gameObject, LandlordAvatarsCfgs.AvatarAnimations, animationCategory);
        }

        if (!string.IsNullOrEmpty(subStateName))
        {
            return animation.GetClip(subStateName);
        }

        return null;
    }

    protected void didResetAvatar()
    {
        findMagicCardParents();
    }

    /// <summary>
    /// Uses the first category, in AvatarAnimations order, that the state name starts with. Poses
    /// blend on layer 0, idle is additive on 1, lookAtCards and turns are additive on 2, and
    /// actions blend on 3. After a first prefix match no later category is tried, so an unhandled
    /// match returns false.
    /// </summary>
    protected bool resetAvatarAnimation(AnimationState state)
    {
        foreach (string aniName in LandlordAvatarsCfgs.AvatarAnimations)
        {
            if (state.name.StartsWith(aniName))
            {
                bool ret = true;
                switch (aniName)
                {
                    case "startPose":
                    case "endPose":
                    case "poseToPlay":
                        setAnimationParams(state, AnimationBlendMode.Blend, 0);
                        break;
                    case "idle":
                        setAnimationParams(state, AnimationBlendMode.Additive, 1);
                        break;
                    case "lookAtCards":
                    case "turnLeft":
                    case "turnRight":
                        setAnimationParams(state, AnimationBlendMode.Additive, 2);
                        break;
                    case "discardFirst":
                    case "discardWon":
                    case "discardLose":
                    case "win":
                    case "lose":
                    case "catchBaseCards":
                    case "play":
                    case "pass":
                    case "double":
                        setAnimationParams(state, AnimationBlendMode.Blend, 3);
                        break;

                    default:
                        ret = false;
                        break;
                }

                return ret;
            }
        }

        return false;
    }

    /// <summary>
    /// Refreshes the caches, then falls back to the clip named play when no qualifying playing clip
    /// exists.
    /// </summary>
    public AnimationClip getPlayingAnimation(bool isRobot, TCardCombination cardsComb, bool isBombExploded)
    {
        updateAnimations(isRobot);
        string subStateName = getRandomPlayingAnimation(cardsComb, isBombExploded);
        if (string.IsNullOrEmpty(subStateName))
        {
            subStateName = "play";
        }

        if (!string.IsNullOrEmpty(subStateName))
        {
            return animation.GetClip(subStateName);
        }

        return null;
    }

    public AnimationClip getRandomAnimation(bool isRobot, string animationCategory)
    {
        updateAnimations(isRobot);
        return getRandomAnimation(animationCategory);
    }

    /// <summary>
    /// Cross-fades a start pose, then blends an idle clip in additively to weight 1 over 0.5 s and
    /// starts the Update countdown. Idle stays off when no idle clip is found.
    /// </summary>
    public void playInitAnimations(bool isRobot)
    {
        updateAnimations(isRobot);

        m_IdleRemainSec = 0f;
        m_IsPlayingIdle = false;
        AnimationClip animationClip = getRandomAnimation("startPose");
        if (animationClip != null)
        {
            animation.CrossFade(animationClip.name, 0.1f);
        }
        animationClip = getRandomAnimation("idle");
        if (animationClip != null)
        {
            m_IsPlayingIdle = true;
            m_IdleRemainSec = animationClip.length * Random.Range(1f, 10f);
            animation.Blend(animationClip.name, 1f, 0.5f);
        }
    }

    public Vector3 getAngleOffset(int seatFlag)
    {
        // Only seats 0 up to minPlayerCount minus one are looked up; Configs sets that count to 4,
        // so seats 0 to 3. Any other value gives Vector3.zero.
        if (seatFlag >= 0 && seatFlag < TOnlineGameInfos.instance().minPlayerCount)
        {
            TSeatType seat = (TSeatType)seatFlag;
            TGenericAnimationParams ap = LandlordAvatarsCfgs.getRotationOffsetParams(gameObject, seat);
            return ap.vcData;
        }

        return Vector3.zero;
    }

    public Vector3 getPosOffset(int seatFlag)
    {
        if (seatFlag >= 0 && seatFlag < TOnlineGameInfos.instance().minPlayerCount)
        {
            TSeatType seat = (TSeatType)seatFlag;
            TGenericAnimationParams ap = LandlordAvatarsCfgs.getPositionOffsetParams(gameObject, seat);
            return ap.vcData;
        }

        return Vector3.zero;
    }
}
