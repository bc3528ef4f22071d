/*
 * Plays item sound effects, either on a shared source or on a per-seat source, from a single
 * instance created from a prefab in Resources. Every play checks the global sound switch in
 * GlobalSoundMgr and the replay flag set through InGameHistory. Sounds are therefore muted during
 * a game replay without touching the sources.
 */
using UnityEngine;

using GameBase;

namespace Components.GameProp
{
    public class PropAudioManager : MonoBehaviour, IAudioSource
    {
        /// <summary>
        /// Resources path of the prefab; the prefab must carry this component, since CreateInstance
        /// fetches it with GetComponent.
        /// </summary>
        private const string csRes = "PropAudioManager";
        
        public AudioSource GenericSource;
        /// <summary>
        /// Indexed by seat number; the seat methods expect an index inside this array.
        /// </summary>
        public AudioSource[] Sources;
        public AudioClip RewardSuccClip;
        public AudioClip RewardFailClip;
        public AudioClip ClickedClip;
        public AudioClip UpgradeClip;
        public AudioClip RevivalClip;
        public AudioClip LaunchedClip;
        public AudioClip ExpiredClip;

        private bool m_InGameHistory = false;
        
        #region Instance Interface
        private static PropAudioManager g_Instance = null;

        public static bool ExistInstance
        {
            get { return g_Instance != null; }
        }
        
        /// <summary>
        /// Creates the instance on the first call and returns that same one until it is destroyed.
        /// </summary>
        public static PropAudioManager CreateInstance()
        {
            if (g_Instance == null)
            {
                GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(csRes)) as GameObject;
                g_Instance = go.GetComponent<PropAudioManager>();
            }
            
            return g_Instance;
        }
        #endregion        
		
		private void OnDestroy()
		{
			// Only the current instance clears the static reference, so destroying another copy
			// leaves it intact.
			if (g_Instance == this)
            {
                g_Instance = null;
            }		
		}
		
        /// <summary>
        /// Does nothing; whether sound may play is read from GlobalSoundMgr at each play instead.
        /// </summary>
        public void changeSoundConfig(bool isCanPlaying)
        {}

        /// <summary>
        /// Returns the clip length in seconds when it plays, and 0 when sound is off or a replay is
        /// running; the callers here ignore the value.
        /// </summary>
        private float playOneShot(AudioClip clip)
        {
            if (GlobalSoundMgr.instance().isCanPlaying && m_InGameHistory == false)
            {
                GenericSource.PlayOneShot(clip);
                
                return clip.length;
            }

            return 0.0f;
        }
        
        private float playOneShot(int seat, AudioClip clip)
        {
            // A null clip is skipped here, so a seat event with no assigned clip stays silent.
            if (GlobalSoundMgr.instance().isCanPlaying && m_InGameHistory == false && clip != null)
            {
                Sources[seat].PlayOneShot(clip);
                
                return clip.length;
            }

            return 0.0f;
        }
        
        public void PlayClicked()
        {
            playOneShot(ClickedClip);
        }
        
        public void PlayReward(int seat, bool succ)
        {
            playOneShot(seat, succ == false ? RewardFailClip : RewardSuccClip);
        }
        
        public void PlayUpgrade(int seat)
        {
            playOneShot(seat, UpgradeClip);
        }
        
        public void PlayLaunched(int seat)
        {
            playOneShot(seat, LaunchedClip);
        }
        
        public void PlayRevival(int seat)
        {
            playOneShot(seat, RevivalClip);
        }
        
        public void PlayExpired(int seat)
        {
            playOneShot(seat, ExpiredClip);
        }

        // 道具面板（PropScene）不分座位，用公共音源播放。
        public void PlayUpgrade()
        {
            playOneShot(UpgradeClip);
        }

        public void PlayLaunched()
        {
            playOneShot(LaunchedClip);
        }

        public void PlayRevival()
        {
            playOneShot(RevivalClip);
        }

        public void PlayExpired()
        {
            playOneShot(ExpiredClip);
        }

        /// <summary>
        /// Write-only; true mutes every play until it is set back to false.
        /// </summary>
        public bool InGameHistory
        {
            set
            {
                if (m_InGameHistory != value)
                {
                    m_InGameHistory = value;
                }
            }
        }
    }
}
