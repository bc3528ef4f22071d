/*
 * Runs the create-avatar scene: it wires the GUI, the request model and the preview character
 * together, and answers GUI requests as ICreateAvatarGUIDelegate. Callers must call the static
 * Init before the scene loads, because Awake reads g_InitData, passes it on and then clears it. On
 * start, a random outfit is picked from the dress map for the player's sex and shown. GUI steps
 * and rerolls edit m_TargetCharacter.refAvatarType, and requestToCreateAvatar sends that to the
 * model. OnCreateResult applies a successful result and reports it to the listener, while quitting
 * hands back the untouched original character.
 */
#region

using System;
using System.Collections.Generic;
using Generic.Store;
using GameBase;
using UnityEngine;

#endregion

namespace Components.CreateAvatar
{
    public class CreateAvatarScene : MonoBehaviour, ICreateAvatarGUIDelegate
    {
        public CreateAvatarModel Model;
        public ICreateAvatarListener m_DelegateBase;
        public GameBase.Avatar.BaseCharacter m_TargetCharacter;
        public CreateAvatarGUI m_GUI;
        /// <summary>
        /// Working copy that receives the created avatar and is reported on success.
        /// </summary>
        private TCharacterBase m_PlayerBaseInfo = new TCharacterBase();

        /// <summary>
        /// The character as it came in; this is what a quit reports.
        /// </summary>
        private TCharacterBase m_SrcData = new TCharacterBase();

        private TDressesMap m_AvatarItemsMap;

        /// <summary>
        /// Static so that Init can fill it before this component exists. It holds a single pending
        /// set of init data.
        /// </summary>
        private static TInitData g_InitData;

        //=============================================================================
        // event and message callback area
        //=============================================================================

        private void Awake()
        {
            m_GUI.setDelegate(this);
            m_DelegateBase = g_InitData.listener;
            m_SrcData.assign(g_InitData.chr);
            Model.Init(g_InitData.info, g_InitData.scene, OnCreateResult);

            updatePlayerInfos(g_InitData.chr);
            // Must follow updatePlayerInfos, because the dress map is chosen by m_PlayerBaseInfo's
            // sex.
            updateDressesConfig();

            // Cleared after use, so a later Awake without a fresh Init sees empty data.
            g_InitData.Clear();
        }

        //=============================================================================
        // assitant area
        //=============================================================================

        private bool createRandomAvatar()
        {
            m_TargetCharacter.clearAll();
            // GUI state is cleared so that categories missing from the current map are reset too.
            m_GUI.clear();
           
            TAvatarType applyAvatar = new TAvatarType();
            foreach (string itemType in TAvatarDefinitions.MeshCategories)
            {
                List<TAvatarItem> itemList = m_AvatarItemsMap.getRefAvatarItems(itemType);
                if (itemList != null && itemList.Count > 0)
                {
                    // A list of 4 items gives an index from 0 to 3. The GUI receives the same
                    // index and count, so its arrows match the preview.
                    int index = UnityEngine.Random.Range(0, itemList.Count);
                    applyAvatar.setAvatarItemByCategory(itemType, itemList[index]);
                    m_GUI.setInfoByItemsType(itemType, index, itemList.Count);
                }
                else
                {
                    // Categories with no items show no selection and have both arrows disabled.
                    m_GUI.setInfoByItemsType(itemType, -1, 0);
                }
            }

            // Nothing is built when the random pick filled no base info, and the method then
            // returns false.
            if (!applyAvatar.isEmptyBaseInfo())
            {
                m_TargetCharacter.createAvatar(m_PlayerBaseInfo.m_Sex, applyAvatar);
                m_TargetCharacter.Init(true);
                return true;
            }
            return false;
        }

        //=============================================================================
        // public method area
        //=============================================================================

        public void OnCreateResult(TCreateAvatarResult result)
        {
            if (result.valid)
            {
                GAImportBase.CreateAvatar(m_PlayerBaseInfo.m_Sex, result.avatar);
                // The result goes into the working copy, which is what the listener receives.
                m_PlayerBaseInfo.m_Avatar.assign(result.avatar);
                m_TargetCharacter.createAvatar(m_PlayerBaseInfo.m_Sex, m_PlayerBaseInfo.m_Avatar);
                m_TargetCharacter.Init(true);
                if (m_DelegateBase != null)
                {
                    m_DelegateBase.OnCreateAvatarCompletion(true, m_PlayerBaseInfo);
                }
            }
            else
            {
                // On failure, the waiting indicator started by requestToCreateAvatar is removed
                // and the feedback is shown; the listener is not called.
                Waiting.ClearInstance();
                MessageBox.ShowMessage(result.feedback, null, null);
            }
        }

        //=============================================================================

        private void updatePlayerInfos(TCharacterBase chr)
        {
            m_PlayerBaseInfo.assign(chr);
            m_TargetCharacter.clearAll();
            m_GUI.setPlayerInfo(chr);
        }

        private void updateDressesConfig()
        {
            // Requires a CreateAvatarAudioSources in the scene, because instance() returns null
            // when there is none.
            CreateAvatarAudioSources.instance().playingBackground();
            m_AvatarItemsMap = DressConfigsUtil.getDressesMap(m_PlayerBaseInfo.m_Sex, "CreateAvatar");
            createRandomAvatar();
        }

        public bool requestToCreateAvatar()
        {
            // Nothing is sent unless the preview has base info. True means only that the request
            // started; the outcome arrives later through OnCreateResult.
            if (!m_TargetCharacter.refAvatarType.isEmptyBaseInfo())
            {
                Waiting.CreateInstance(GameMsgBase.csCreateAvatar);
                Model.CreateAvatar(m_TargetCharacter.refAvatarType);
                return true;
            }
            return false;
        }

        public bool requestToChangeAvatarItem(string itemType, int index)
        {
            List<TAvatarItem> itemList = m_AvatarItemsMap.getRefAvatarItems(itemType);
            // An index outside the list, such as -1, is refused and the preview stays unchanged.
            if (itemList != null && index >= 0 && index < itemList.Count)
            {
                m_TargetCharacter.refAvatarType.setAvatarItemByCategory(itemType, itemList[index]);
                m_TargetCharacter.createAvatar(m_PlayerBaseInfo.m_Sex, m_TargetCharacter.refAvatarType);
                m_TargetCharacter.Init(true);
                return true;
            }
            return false;
        }

        public bool requestToShowRandomAvatar(List<TCreateAvatarItemInfo> selectedItems)
        {
            if (selectedItems != null && selectedItems.Count > 0)
            {
                foreach (TCreateAvatarItemInfo info in selectedItems)
                {
                    List<TAvatarItem> itemList = m_AvatarItemsMap.getRefAvatarItems(info.itemType);

                    // Entries with index -1 (categories that had no items) are skipped. The
                    // preview is rebuilt once, after all entries have been applied.
                    if (itemList != null && info.index >= 0 && info.index < itemList.Count)
                    {
                        m_TargetCharacter.refAvatarType.setAvatarItemByCategory(info.itemType, itemList[info.index]);
                    }
                }

                m_TargetCharacter.createAvatar(m_PlayerBaseInfo.m_Sex, m_TargetCharacter.refAvatarType);
                m_TargetCharacter.Init(true);
                return true;
            }
            return false;
        }

        public void requestToQuit()
        {
            if (m_DelegateBase != null)
            {
                m_DelegateBase.OnCreateAvatarCompletion(false, m_SrcData);
            }
        }

        /// <summary>
        /// Must run before the scene's Awake, which consumes and then clears this data.
        /// </summary>
        public static void Init(TLoginInfo info, string scene, TCharacterBase chr, ICreateAvatarListener listener)
        {
            g_InitData.info = info;
            g_InitData.scene = scene;
            g_InitData.chr = chr;
            g_InitData.listener = listener;
        }

        //=============================================================================
        // end
        //=============================================================================

        public struct TInitData
        {
            public TLoginInfo info;
            public string scene;
            public TCharacterBase chr;
            public ICreateAvatarListener listener;

            public void Clear()
            {
                info.reset();
                scene = string.Empty;
                chr = null;
                listener = null;
            }
        }
    }
}
