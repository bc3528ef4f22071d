/*
 * Plays the create-avatar screen's background music and holds its button sound clips. It also
 * keeps a lazily found static reference to the scene's instance. Awake registers the component
 * with GlobalSoundMgr. OnDestroy unregisters it and resets the cached lookup, so the next scene
 * that loads finds its own instance.
 */
#region

using GameBase;
using UnityEngine;

#endregion

namespace Components.CreateAvatar
{
    public class CreateAvatarAudioSources : MonoBehaviour, IAudioSource
    {
        public AudioSource m_BackgroundAudio;
        public AudioSource m_SystemAudio;

        public AudioClip m_BackgroundClip;
        public AudioClip m_ButtonClickedClip;
        public AudioClip m_ButtonUpClip;
        private static CreateAvatarAudioSources g_SourceMsg;

        /// <summary>
        /// Set only after a lookup has found an object. While it is false, instance() searches the
        /// scene again on every call.
        /// </summary>
        private static bool g_IsDone;

        private void Awake()
        {
            GlobalSoundMgr.instance().registerSource(this);
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

        private void OnDestroy()
        {
            GlobalSoundMgr.instance().unregisterSource(this);
            g_SourceMsg = null;
            g_IsDone = false;
        }

        public static CreateAvatarAudioSources instance()
        {
            if (!g_IsDone)
            {
                g_SourceMsg =
                    (CreateAvatarAudioSources) FindObjectOfType(typeof (CreateAvatarAudioSources));
                // When no object exists yet, the flag stays false and null is returned, so the
                // next call searches again.
                g_IsDone = g_SourceMsg != null;
            }

            return g_SourceMsg;
        }

        public void playingBackground()
        {
            if (m_BackgroundAudio != null)
            {
                // The clip is assigned even when GlobalSoundMgr reports that playing is off; only
                // the Play call is skipped.
                m_BackgroundAudio.clip = m_BackgroundClip;

                if (GlobalSoundMgr.instance().isCanPlaying)
                {
                    m_BackgroundAudio.Play();
                }
            }
        }

        public void changeSoundConfig(bool isCanPlaying)
        {
            GlobalSoundMgr.processBackgroundMusic(m_BackgroundAudio, isCanPlaying);
        }
    }
}
