/*
 * Finds named attachment points in a character's transform hierarchy and serves them through
 * properties. findLocations clears the map and walks every descendant depth first. It stores each
 * one whose lower-cased name matches one of the seven dummy names. Each property looks up its name
 * and returns null when nothing was found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameBase;

/// <summary>
/// 骨骼动画 需要绑定位置位置集合（头部、出牌位置、展示手牌位置、摆牌到桌前位置、基础牌位置、技能类---不定义父物体，
/// 需要是父对象相对应的\特性）
/// </summary>
public class TAvatarLocations
{
    #region fields
    private const string DummyHead = "dummyhead";
    private const string DummyCardThrow = "dummycardthrow";
    private const string DummyCardFan = "dummycardfan";
    private const string DummyPoseToPlay = "posetoplay";
    private const string DummyCatchBaseCards = "dummycatchbasecards";
    private const string DummyArtifice = "dummyartifice";
    private const string DummyNeck = "dummyneck";

    //保存玩家角色身上必要的结点位置
    private Dictionary<string, Transform> m_TransMap = new Dictionary<string, Transform>();
    #endregion

    public TAvatarLocations()
    {
        clear();
    }

    #region core function
    /// <summary>
    /// Names are compared in lower case, so a child named DummyHead also matches.
    /// </summary>
    private static readonly string[] TransFlags = new string[] { DummyHead,
        DummyCardThrow, DummyCardFan, DummyPoseToPlay, DummyCatchBaseCards,
        DummyArtifice, DummyNeck};
    /// <summary>
    /// Lower-cases the flag so it matches the lower-cased keys stored by locate.
    /// </summary>
    private Transform getTransformByFlag(string flag)
    {
        flag = flag.ToLower();
        if (m_TransMap.ContainsKey(flag))
        {
            return m_TransMap[flag];
        }

        return null;
    }

    /// <summary>
    /// On its own, locate adds to the existing map without clearing it, so entries from an earlier
    /// hierarchy remain unless clear runs first.
    /// </summary>
    public void locate(Transform parent)
    {
        if (parent != null)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                string n = child.name.ToLower();
                if (Array.IndexOf(TransFlags, n) >= 0)
                {
                    // When several descendants share a name, the one visited last in the
                    // depth-first walk wins.
                    m_TransMap[n] = child;
                }
                locate(child);
            }
        }
    }
    #endregion

    #region public function
    public void findLocations(Transform avatarRootTran)
    {
        clear();
        locate(avatarRootTran);
    }

    public void clear()
    {
        m_TransMap.Clear();
    }
    #endregion

    #region property
    public Transform headTran
    {
        get { return getTransformByFlag(DummyHead); }
    }

    public Transform catchPlayedCardsTran
    {
        get { return getTransformByFlag(DummyCardThrow); }
    }

    public Transform catchHandCardsTran
    {
        get { return getTransformByFlag(DummyCardFan); }
    }

    public Transform dealedCardsTran
    {
        get { return getTransformByFlag(DummyPoseToPlay); }
    }

    public Transform catchBaseCardsTran
    {
        get { return getTransformByFlag(DummyCatchBaseCards); }
    }

    public Transform artificeTran
    {
        get
        {
            return getTransformByFlag(DummyArtifice);
        }
    }

    public Transform necklaceTran
    {
        get
        {
            return getTransformByFlag(DummyNeck);
        }
    }
    #endregion
}
