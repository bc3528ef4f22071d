/*
 * Plays the game's sound effects and background music through two Unity audio sources: a system
 * source for one-shot clips and a background source for the music track. The public one-shot
 * methods all go through playOneShot, which plays nothing and returns 0 while the global sound
 * manager reports playback as disallowed or while game-history replay is on. Setting the replay
 * flag or calling changeSoundConfig starts or stops the background track under the same two
 * conditions. The component registers itself with GlobalSoundMgr in Awake and unregisters in
 * OnDestroy, and instance() finds and caches the scene's component lazily.
 */
using System.Collections.Generic;
using UnityEngine;
using GameModel;
using GameBase;

public class AudioSourceMgr : MonoBehaviour, IAudioSource
{
    public AudioSource m_SystemAudio;
    public AudioSource m_BackgroundAudio;

    public AudioClip[] m_BackClips;
    public AudioClip m_DealCardClip;
    public AudioClip m_GetCardClip;
    public AudioClip m_OutCardClip;
    public AudioClip m_ClockWarningClip;
    public AudioClip m_MoneyChangedClip;
    public AudioClip m_UpgradeClip;
    public AudioClip m_WinNoneClip;
    public AudioClip m_WinCheersClip;
    public AudioClip m_ShowWinPaiClip;
    public AudioClip m_BalanceClip;
    public AudioClip m_ShowBottomClip;
    public AudioClip[] m_WinSmileClip;
    public AudioClip m_CardSortClip;
    public AudioClip m_AddExpClip;
    public AudioClip m_StartGameClip;
    public AudioClip m_PointerEnterClip;
    public AudioClip m_PointerExitClip;

    /// <summary>
    /// When true, one-shots are suppressed and the background track is stopped; it is written only
    /// through the isPlayingGameHistory setter.
    /// </summary>
    private bool m_IsPlayingGameHistory;

    private DialectManager m_DialectMgs = new DialectManager();

    public class TActionType
    {
        public const string Chi = "Chi";
        public const string Peng = "Peng";
        public const string Bi = "Bi";
        public const string Ti = "Ti";
        public const string Pao = "Pao";
        public const string Wei = "Wei";
        public const string Hu = "Hu";
        public const string HuangZhuang = "HuangPai";
        public const string Kan = "Kan";

        /// <summary>
        /// Filled lazily on the first lookup, while the count is still zero; it then holds exactly
        /// the four entries added in InitHuaYangActionType.
        /// </summary>
        private static Dictionary<THuaYang, string> m_HuaYangActionType = new Dictionary<THuaYang, string>();

        private static void InitHuaYangActionType()
        {
            m_HuaYangActionType.Add(THuaYang.hyPaoShuang, "PaoShuang");
            m_HuaYangActionType.Add(THuaYang.hyQiDui, "XiaoQiDui");
            m_HuaYangActionType.Add(THuaYang.hyShuangLong, "ShuangLong");
            m_HuaYangActionType.Add(THuaYang.hyWuFu, "WuFu");
        }

        /// <summary>
        /// A key other than the four mapped ones makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static string GetHuaYangActionType(THuaYang key)
        {
            if(m_HuaYangActionType.Count == 0)
            {
                InitHuaYangActionType();
            }

            Debug.Log("GetHuaYangActionType:" + key);
            return m_HuaYangActionType[key];
        }
    }

    #region Instance
    /// <summary>
    /// Cached instance; g_IsDone becomes true only once a component has been found, so instance()
    /// keeps searching the scene on every call until one exists.
    /// </summary>
    static private AudioSourceMgr g_SourceMsg = null;
    static private bool g_IsDone = false;

    // Use this for initialization
    void Awake()
    {
        GlobalSoundMgr.instance().registerSource(this);
    }

    void Start()
    {

    }

    void Update()
    {
    }

    void OnDestroy()
    {
        GlobalSoundMgr.instance().unregisterSource(this);

        // Clearing the cache makes the next instance() call search the scene again instead of
        // returning the destroyed component.
        g_SourceMsg = null;
        g_IsDone = false;
    }
    #endregion

    #region Main Func

    /// <summary>
    /// Returns the clip whose name matches clipName ignoring case; with no match it falls back to
    /// the first element, and a null or empty array yields null.
    /// </summary>
    private AudioClip getAudioClip(AudioClip[] clips, string clipName) 
    {
        if(clips != null && clips.Length > 0)
        {
            foreach(var clip in clips)
            {
                if(clip != null && SysImport.strIsEqualIgnoreCase(clipName, clip.name))
                {
                    return clip;
                }
            }

            return clips[0];
        }
        return null;
    }

    /// <summary>
    /// Returns 0 without playing when sound is disabled globally or history replay is on; otherwise
    /// returns whatever GlobalSoundMgr.playOneShot returns.
    /// </summary>
    private float playOneShot(AudioSource source, AudioClip clip)
    {
        if(GlobalSoundMgr.instance().isCanPlaying && !m_IsPlayingGameHistory)
        {
            return GlobalSoundMgr.playOneShot(source, clip);
        }
        return 0;
    }

    /// <summary>
    /// Plays on the per-seat source at index (int)st and returns the clip length in seconds;
    /// disabled sound, a null clip, a null source array or slot, or a seat index past the array end
    /// all return 0.
    /// </summary>
    private float playPlayerOneShot(TSeatType st, AudioSource[] sources, AudioClip clip)
    {
        if (GlobalSoundMgr.instance().isCanPlaying && !m_IsPlayingGameHistory)
        {
            var n = (int)st;
            if (clip != null && sources != null && n < sources.Length && sources[n] != null)
            {
                sources[n].PlayOneShot(clip);
                return clip.length;
            }
        }

        return 0;
    }

    public static AudioSourceMgr instance()
    {
        if (!g_IsDone)
        {
            g_SourceMsg = (AudioSourceMgr)FindObjectOfType(typeof(AudioSourceMgr));
            g_IsDone = g_SourceMsg != null;
        }

        return g_SourceMsg;
    }

    public float playMoneyChanged()
    {
        return playOneShot(m_SystemAudio, m_MoneyChangedClip);
    }

    public float playDealCard()
    {
        return playOneShot(m_SystemAudio, m_DealCardClip);
    }

    public float playGetCard()
    {
        return playOneShot(m_SystemAudio, m_GetCardClip);
    }

    public float playOutCard()
    {
        return playOneShot(m_SystemAudio, m_OutCardClip);
    }

    public float playSortCard()
    {
        return playOneShot(m_SystemAudio, m_CardSortClip);
    }

    public float playWinCheers()
    {
        return playOneShot(m_SystemAudio, m_WinCheersClip);
    }

    /// <summary>
    /// The unknown sex plays nothing and returns 0; other values index m_WinSmileClip by their
    /// integer value.
    /// </summary>
    public float playWinSmile(TSex sex)
    {
        if (sex == TSex.sxUnknown)
        {
            return 0;
        }
        return playOneShot(m_SystemAudio, m_WinSmileClip[(int)sex]);
    }

    public float playWinNone()
    {
        return playOneShot(m_SystemAudio, m_WinNoneClip);
    }

    public float playShowWinCard()
    {
        return playOneShot(m_SystemAudio, m_ShowWinPaiClip);
    }

    public float playShowBottomCard()
    {
        return playOneShot(m_SystemAudio, m_ShowBottomClip);
    }

    public float PlayBalance()
    {
        return playOneShot(m_SystemAudio, m_BalanceClip);
    }

    public float playUpgrade()
    {
        return playOneShot(m_SystemAudio,m_UpgradeClip);
    }

    public float playAddExp()
    {
        return playOneShot(m_SystemAudio, m_AddExpClip);
    }

    public float playClockWarning()
    {
        return playOneShot(m_SystemAudio, m_ClockWarningClip);
    }

    /// <summary>
    /// The index is clamped into the clip array, e.g. with three clips an index of 5 selects
    /// element 2 and -1 selects element 0; a null or empty array leaves the clip null. The source
    /// is stopped and its clip replaced only when the chosen clip differs, then changeSoundConfig
    /// starts or stops it by the global flag.
    /// </summary>
    public void playBackground(int clipIndex)
    {
        if(m_BackgroundAudio != null)
        {
            AudioClip clip = null;
            if (m_BackClips != null && m_BackClips.Length > 0)
            {
                if (clipIndex < 0)
                {
                    clipIndex = 0;
                }

                clipIndex = Mathf.Min(m_BackClips.Length - 1, clipIndex);
                clip = m_BackClips[clipIndex];
            }

            if (clip != m_BackgroundAudio.clip)
            {
                m_BackgroundAudio.Stop();
                m_BackgroundAudio.clip = clip;
            }

            changeSoundConfig(GlobalSoundMgr.instance().isCanPlaying);
        }
    }

    /// <summary>
    /// Lowers the background volume to 0.2; restartGame sets it back to full volume.
    /// </summary>
    public void startGame()
    {
        if (m_BackgroundAudio != null)
        {
            m_BackgroundAudio.volume = 0.2f;
        }
    }

    public void restartGame() 
    {
        if (m_BackgroundAudio != null)
        {
            m_BackgroundAudio.volume = 1f;
        }
    }

    /// <summary>
    /// Needs both a background source and a clip; plays only when isCanPlaying is true and history
    /// replay is off, and stops otherwise.
    /// </summary>
    public void changeSoundConfig(bool isCanPlaying)
    {
        if (m_BackgroundAudio != null && m_BackgroundAudio.clip != null)
        {
            if (isCanPlaying && !m_IsPlayingGameHistory)
            {
                m_BackgroundAudio.Play();
            }
            else
            {
                m_BackgroundAudio.Stop();
            }
        }
    }

    /// <summary>
    /// Write-only; a real change reapplies the background play state, and the new value also gates
    /// every later one-shot.
    /// </summary>
    public bool isPlayingGameHistory
    {
        set
        {
            if(m_IsPlayingGameHistory != value)
            {
                m_IsPlayingGameHistory = value;
                changeSoundConfig(GlobalSoundMgr.instance().isCanPlaying);
            }
        }
    }

    public float playStartGame()
    {
        return playOneShot(m_SystemAudio, m_StartGameClip);
    }

    public float playPointerEnter()
    {
        return playOneShot(m_SystemAudio, m_PointerEnterClip);
    }

    /// <summary>
    /// The clip comes from the dialect manager keyed by sex, region and card number, then passes
    /// through the same playOneShot gate as the fixed clips.
    /// </summary>
    public float playOutCard(string regionId, TSex sex, int cardNo)
    {
        return playOneShot(m_SystemAudio, m_DialectMgs.getCardAudio(sex, regionId, cardNo));
    }

    public float playAction(string regionId, TSex sex, string action)
    {
        return playOneShot(m_SystemAudio, m_DialectMgs.getAudio(sex, regionId, action));
    }

    #endregion
}
