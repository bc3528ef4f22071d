/*
 * Routes per-seat updates to the RoomPlayerInfoSprite at index (int)seat in PlayerInfos, so the
 * array must follow TSeatType order. It also keeps RoomPlayerAvatar in step. Null info is ignored,
 * and an avatar with empty base info clears that seat's avatar.
 */
using UnityEngine;
using GameBase;
using UnityEngine.UI;

public class RoomPlayerInfoManager : MonoBehaviour {

    public RoomPlayerInfoSprite[] PlayerInfos;

    public void PlayAddExpAnimation(TSeatType st, TGrade oldGrade, TGrade newGrade)
    {
        StartCoroutine(PlayerInfos[(int)st].PlayGradeExpAnimation(oldGrade, newGrade));
    }

    public void UpdatePlayerInfo(TSeatType st, TCharacterBase info)
    {
        if(info == null)
        {
            return;
        }

        PlayerInfos[(int)st].UpdateInfo(info);

        UpdatePlayerAvatar(st, info.m_Avatar, info.m_Sex);
    }

    public void PlayerOut(TSeatType st)
    {
        PlayerInfos[(int)st].PlayerOut();

        RoomPlayerAvatar.Instance.Clear(st);
    }

    /// <summary>
    /// Resets every info panel but, unlike PlayerOut, leaves RoomPlayerAvatar untouched.
    /// </summary>
    public void ClearAll()
    {
        foreach(var e in PlayerInfos)
        {
            e.PlayerOut();
        }
    }

    public void UpdatePlayerAvatar(TSeatType st, TAvatarType avatar, TSex sex)
    {
        if(avatar == null)
        {
            return;
        }
        if(!avatar.isEmptyBaseInfo())
        {
            RoomPlayerAvatar.Instance.UpdatePlayerAvatar(st, avatar, sex);
        }
        else
        {
            RoomPlayerAvatar.Instance.Clear(st);
        }
    }

    public void UpdateMoney(TSeatType st, long money)
    {
        PlayerInfos[(int)st].UpdateMoney(money);
    }

    public void AddMoney(TSeatType st, long changeMoney, bool isAnim)
    {
        PlayerInfos[(int)st].AddMoney(changeMoney, isAnim);
    }
}
