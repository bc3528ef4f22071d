/*
 * Keeps a dress prop resource key and a reward effect for each seat, in three-slot arrays indexed
 * by the seat enum. Each reward effect is destroyed after EffectSec, and a newer effect for a seat
 * replaces the older one. The completion callback fires only for the effect that is still current
 * when its timer ends. GetPropAvatarType turns a seat's stored key into a copy of an avatar with
 * its cloth item swapped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameBase;

public class DressPropsManager : MonoBehaviour
{
    public GameObject RewardEffectPrefab;
    public float EffectSec = 3f;

    public struct TCallback
    {
        public int seatIndex;
        public long money;
    }

    private string[] m_DressPropResources = new string[3];
    private GameObject[] m_RewardEffects = new GameObject[3];

    private static DressPropsManager g_Instance;
    public static DressPropsManager Instance
    {
        get
        {
            if (g_Instance == null)
            {
                g_Instance = new DressPropsManager();
            }

            return g_Instance;
        }
    }

    public void Clear(TSeatType seat)
    {
        m_DressPropResources[(int)seat] = string.Empty;
    }

    public void SetResource(TSeatType seat, string res)
    {
        m_DressPropResources[(int)seat] = res;
    }

    public string GetResource(TSeatType seat)
    {
        return m_DressPropResources[(int)seat];
    }

    private IEnumerator onRewardEffect(GameObject effect, TSeatType seat,
        TCallback callback, UnityEngine.Events.UnityAction<TCallback> onCompletion)
    {
        yield return new WaitForSeconds(EffectSec);
        Destroy(effect);
        // A replaced effect fails this check, so its callback is dropped and the newer effect's
        // slot is left alone.
        if (m_RewardEffects[(int)seat] == effect)
        {
            m_RewardEffects[(int)seat] = null;
            if (onCompletion != null)
            {
                onCompletion(callback);
            }
        }
    }

    public void PlayRewardEffect(TSeatType seat, Transform parent, TCallback callback,
        UnityEngine.Events.UnityAction<TCallback> onCompletion)
    {
        // The previous effect is destroyed at once, without waiting for its timer.
        if (m_RewardEffects[(int)seat] != null)
        {
            Destroy(m_RewardEffects[(int)seat]);
            m_RewardEffects[(int)seat] = null;
        }
        m_RewardEffects[(int)seat] = Instantiate(
            RewardEffectPrefab, parent.position, parent.rotation) as GameObject;
        m_RewardEffects[(int)seat].layer = parent.gameObject.layer;

        StartCoroutine(onRewardEffect(m_RewardEffects[(int)seat], seat, callback, onCompletion));
    }

    /// <summary>
    /// Returns false with dst null when the seat has no prop key or the parsed cloth equals the
    /// cloth src already wears. Otherwise dst is a new copy of src with its cloth category
    /// replaced.
    /// </summary>
    public bool GetPropAvatarType(TSeatType seat, TAvatarType src, out TAvatarType dst)
    {
        dst = null;

        string prop = m_DressPropResources[(int)seat];
        if (string.IsNullOrEmpty(prop))
        {
            return false;
        }

        TAvatarItem dress = new TAvatarItem();
        dress.clear();
        dress.type = "cloth";
        TAvatarDefinitions.parseCombineAvatarKey(prop, ref dress);
        TAvatarItem orgDress = src.getAvatarItemByCategory("cloth");
        if (TAvatarItem.avatarIsEquals(dress, orgDress))
        {
            return false;
        }

        dst = new TAvatarType();
        dst.assign(src);
        dst.setAvatarItemByCategory("cloth", dress);
        
        return true;
    }
}
