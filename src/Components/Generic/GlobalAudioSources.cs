/*
 * Provides the shared interface sounds through one lazily created object that survives scene
 * loads. The object registers itself with GlobalSoundMgr on Awake and unregisters on destroy,
 * clearing the static reference, so the next instance() call loads a new copy. Each play method
 * plays a clip once through the AudioSource on the same GameObject.
 */
using UnityEngine;
using GameBase;

namespace Components.Generic
{
    public class GlobalAudioSources : MonoBehaviour, IAudioSource
    {
        public AudioClip m_MessageClip;
        public AudioClip m_ButtonDownClip;
        public AudioClip m_ButtonUpClip;

        private const string GlobalAudioSourcesName = "GlobalAudioSources";
        private static GlobalAudioSources g_SoundMsg = null;

        private void Awake()
        {
            GlobalSoundMgr.instance().registerSource(this);
        }

        private void OnDestroy()
        {
            GlobalSoundMgr.instance().unregisterSource(this);
            if (g_SoundMsg == this)
            {
                g_SoundMsg = null;
            }
        }
   
        /// <summary>
        /// Loads and instantiates the prefab only when no live instance exists, and keeps it across
        /// scene loads with DontDestroyOnLoad.
        /// </summary>
        public static GlobalAudioSources instance()
        {
            if (g_SoundMsg == null)
            {
                GameObject prefab = (GameObject)Resources.Load(GlobalAudioSourcesName);

                GameObject obj = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
                GameObject.DontDestroyOnLoad(obj);
                g_SoundMsg = obj.GetComponent<GlobalAudioSources>();
            }
            return g_SoundMsg;
        }

        public void playButtonDown()
        {
            GlobalSoundMgr.playOneShot(GetComponent<AudioSource>(), m_ButtonDownClip);
        }

        public void playButtonUp()
        {
            GlobalSoundMgr.playOneShot(GetComponent<AudioSource>(), m_ButtonUpClip);
        }

        public void playMessage()
        {
            GlobalSoundMgr.playOneShot(GetComponent<AudioSource>(), m_MessageClip);
        }

        public void changeSoundConfig(bool isCanPlaying)
        {
        }    
    }
}
