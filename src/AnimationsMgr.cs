/*
 * Debug screen, drawn each frame with immediate-mode GUI, for previewing a random avatar's
 * animations and marking which game situations each animation suits. The sex button switches
 * between female and male and rebuilds the avatar. Each situation category then gets a column of
 * clip buttons, drawn from its own screen rect. Each clip button has a row of toggles beside it
 * that read and write the shared AnimationExtraConfigs settings, keyed by the current character
 * prefab's name.
 */
using UnityEngine;
using LitJson;
using GameBase;
using GameBase.Avatar;

public class AnimationsMgr : MonoBehaviour {

    const float Item_Interval = 10.0f;
    //屏幕边字间距

    public CombineCharacter m_Avatar;
    public Rect m_SexRc;
    public Rect m_AnimationTypeRect;
    public Rect m_PlayingSrcRect;     // 出完牌时的动作列表起始坐标
    public Rect m_FoldSrcRect;        // 过牌动作起始坐标
    

    public Rect m_WinSrcRect;
    public Rect m_LoseSrcRect;
    public Rect m_DiscardWonFirstSrcRect;
    public Rect m_DiscardWonSecondSrcRect;
    public Rect m_DiscardLoseSrcRect;

    //------------------------------------------
    private GameBase.TSex m_Sex;

    private void Awake()
    {
        // The shared configuration is fetched here, before the first OnGUI pass reads or writes
        // it.
        AnimationExtraConfigs.instance();

        // On first run m_Sex still holds the enum's default value, so the first avatar uses that
        // sex.
        m_Avatar.createRandomAvatar(m_Sex, -1);
        m_Avatar.refCharacterCfg.playInitAnimations(false);
    }

    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {

    }

    void OnGUI()
    {
        changeSex();
        editAnimationConfigs();
    }

    private UnityEngine.GameObject getCharacterPrefab()
    {
        return TCharacterCategories.getCharacterPrefab(m_Sex);
    }

    void editAnimationConfigs(string animationCategory, Rect srcItemRect)
    {
        string[] animations = AvatarsAnimations.getAnimations(getCharacterPrefab(), LandlordAvatarsCfgs.AvatarAnimations, animationCategory);

        for (int i = 0; i < animations.Length; i++)
        {
            Rect itemRect = srcItemRect;
            // Rows stack downward from the category's start rect, one row height plus
            // Item_Interval apart: with a height of 30, row 2 sits 80 units below the start.
            itemRect.y = srcItemRect.y + i * (srcItemRect.height + Item_Interval);

            Rect typeItemRect = m_AnimationTypeRect;
            // The toggles begin Item_Interval to the right of the clip button, and each later
            // toggle moves right by its own width plus 3.
            typeItemRect.x = itemRect.x + itemRect.width + Item_Interval;
            typeItemRect.y = itemRect.y;

            for (int j = 0; j < AnimationExtraConfigs.AnimationType.Length; j++)
            {
                string animationType = AnimationExtraConfigs.AnimationType[j];

                bool isSupported = AnimationExtraConfigs.instance().getAnimationIsSupported(getCharacterPrefab().name, animations[i], animationType);

                bool value = GUI.Toggle(typeItemRect, isSupported, animationType);

                // The setting is written only when the user flips a toggle, not on every GUI pass.
                if (value != isSupported)
                {
                    AnimationExtraConfigs.instance().setAnimationSupportedType(getCharacterPrefab().name, animations[i], animationType, value);
                }

                typeItemRect.x += typeItemRect.width + 3.0f;
            }

            // Clicking a clip's name queues it on the avatar with a 0.3 crossfade, so the current
            // motion can blend into it.
            if (GUI.Button(itemRect, animations[i]))
            {
                UnityEngine.AnimationClip clip = m_Avatar.refCharacter.animation.GetClip(animations[i]);
                m_Avatar.crossFadeQueued(clip, 0.3f);
            }
        }
    }

    /// <summary>
    /// Each category is drawn from its own start rect, so the seven columns overlap unless those
    /// rects are set apart in the Inspector.
    /// </summary>
    void editAnimationConfigs()
    {
		editAnimationConfigs("play", m_PlayingSrcRect);
		editAnimationConfigs("pass", m_FoldSrcRect);
		editAnimationConfigs("win", m_WinSrcRect);
		editAnimationConfigs("lose", m_LoseSrcRect);
		editAnimationConfigs("discardFirst", m_DiscardWonFirstSrcRect);
		editAnimationConfigs("discardWon", m_DiscardWonSecondSrcRect);
		editAnimationConfigs("discardLose", m_DiscardLoseSrcRect);
    }

    void changeSex()
    {
        // The button shows the current sex. Any value other than female switches to female, and
        // after either switch the avatar is rebuilt and its initial animations play again.
        if (GUI.Button(m_SexRc, m_Sex.ToString()))
        {
            if (m_Sex == GameBase.TSex.sxFemale)
            {
                m_Sex = GameBase.TSex.sxMale;
            }
            else
            {
                m_Sex = GameBase.TSex.sxFemale;
            }

            m_Avatar.createRandomAvatar(m_Sex, -1);
            m_Avatar.refCharacterCfg.playInitAnimations(false);
        }
    }
}
