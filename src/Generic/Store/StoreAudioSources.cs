/*
 * Store sounds through one lazily created object. It registers itself with GlobalSoundMgr on Awake
 * and unregisters on destroy, clearing the static reference, so the next instance() call loads a
 * new copy. It is not kept across scene loads.
 */
using UnityEngine;
using GameBase;

namespace Generic.Store
{
    public class StoreAudioSources : MonoBehaviour, IAudioSource
    {
        public AudioSource m_SystemAudio;
        public AudioClip m_MyDressChangedClip;

        private const string StoreAudioSourcesName = "StoreAudioSources";
        private static StoreAudioSources g_SourceMsg = null;

        private void Awake()
        {
            GlobalSoundMgr.instance().registerSource(this);
        }

        private void OnDestroy()
        {
            GlobalSoundMgr.instance().unregisterSource(this);
            if (g_SourceMsg == this)
            {
                g_SourceMsg = null;
            }
        }

        public static StoreAudioSources instance()
        {
            if (g_SourceMsg == null)
            {
                GameObject prefab = (GameObject)Resources.Load(StoreAudioSourcesName);
                GameObject obj = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
                g_SourceMsg = obj.GetComponent<StoreAudioSources>();
            }
            return g_SourceMsg;
        }

        // 我的服装换了
        public void playMyDressChanged()
        {
            GlobalSoundMgr.playOneShot(m_SystemAudio, m_MyDressChangedClip);
        }

        public void changeSoundConfig(bool isCanPlaying)
        {
        }
    }
}
