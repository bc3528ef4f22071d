/*
 * Drives the room's avatar models. Each frame a timer counts down, and when it runs out a random
 * valid seat character plays a show clip chosen by sex, then falls back to a random idle clip.
 * Seat types index PlayerCharacter directly. The static Instance is the last component of this
 * type whose Awake ran.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameBase;

public class RoomPlayerAvatar : MonoBehaviour
{

    public List<CombineCharacter> PlayerCharacter;
    public Vector2 AvatarAnimDuration = new Vector2(10f, 20f);
    public Vector3 RotateAngle = new Vector3(7f, 0f, 0f);
    private static readonly string csRoomPlayerAvatarName = "PlayersAvatar";
    private static RoomPlayerAvatar m_RoomPlayerAvatar = null;
    /// <summary>
    /// Starts at 0, so the first Update already schedules an animation.
    /// </summary>
    private float m_nextAnimTime = 0f;

    void Awake()
    {
        m_RoomPlayerAvatar = this;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        UpdateAnimation();
    }

    void UpdateAnimation()
    {
        m_nextAnimTime -= Time.deltaTime;
        if(m_nextAnimTime < 0)
        {
            // With the default (10, 20), the next show comes 10 to 20 seconds later.
            m_nextAnimTime = Random.Range(AvatarAnimDuration.x, AvatarAnimDuration.y);
            int idx = Random.Range(0, PlayerCharacter.Count);
            int seekCounter = 0;
            // Probes seats forward with wrap-around from the random start. It gives up for this
            // round once every seat has been checked without finding a valid one, and the timer
            // has already been reset.
            while (!PlayerCharacter[idx].isValid)
            {
                idx = (idx + 1) % PlayerCharacter.Count;
                ++seekCounter;
                if (seekCounter > PlayerCharacter.Count)
                    return;
            }
            StartCoroutine(PlayAnimation(PlayerCharacter[idx]));
        }
    }

    void PlayIdleAnimation(CombineCharacter character)
    {
        if (!character.isValid)
            return;
        AnimationClip idleClip = character.refCharacterCfg.getRandomAnimation(character.IsRobot, LandlordAvatarsCfgs.AvatarAnimations[0]);
        character.crossFadeQueued(idleClip, 0.1f);
    }

    IEnumerator PlayAnimation(CombineCharacter character)
    {
        string clipName = (character.sex == TSex.sxMale) ? "FashionShow" : "pass";
        AnimationClip clip = character.refCharacterCfg.animation.GetClip(clipName);
        character.crossFade(clip, 0.1f, PlayMode.StopAll);
        // Hands back to an idle clip 0.1 s before the show clip ends.
        yield return new WaitForSeconds(clip.length - 0.1f);
        PlayIdleAnimation(character);
    }
    public void UpdatePlayerAvatar(TSeatType st, TAvatarType avatar, TSex sex)
    {
        // The seat type's numeric value is the list index.
        CombineCharacter character = PlayerCharacter[(int)st];
        if (!character.isValid)
        {
            // A seat with no model gets one built and tilted by RotateAngle once; later calls only
            // update the avatar.
            character.createAvatar(sex, avatar, 0);
            character.refCharacter.transform.localEulerAngles = RotateAngle;
            Debug.LogWarning(character.refCharacter.transform.localEulerAngles);
        }
        Debug.LogWarning(character.refCharacter.transform.localEulerAngles);
        character.updateAvatar(avatar);
        Debug.LogWarning(character.refCharacter.transform.localEulerAngles);
        PlayIdleAnimation(character);
    }

    public void Clear(TSeatType st)
    {
        PlayerCharacter[(int)st].clearAll();
    }

    public static RoomPlayerAvatar Instance
    {
        get
        {
            return m_RoomPlayerAvatar;
        }
    }

    public static void Remove()
    {
        if (m_RoomPlayerAvatar != null)
        {
            GameObject.Destroy(m_RoomPlayerAvatar.gameObject);
        }
    }
}
