/*
 * Drives the avatar editor panel: one prev/next selector per mesh category, the player's name and
 * grade labels, and exit, create and random buttons. Each of these forwards a request to an
 * ICreateAvatarGUIDelegate. Selection state for each category lives in m_InfosDic.
 * setInfoByItemsType fills it, and OnSelectElement steps it before asking the delegate to apply
 * the new index. Awake must run before any selector is clicked, because it tags each button with
 * its category and makes this panel the button's delegate.
 */
#region

using System.Collections.Generic;
using GameBase;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Components.CreateAvatar
{
    /// <summary>
    /// Selection state of one item category: the chosen index among count available items, where -1
    /// means nothing is chosen.
    /// </summary>
    public struct TCreateAvatarItemInfo
    {
        public string itemType;
        public int index;
        public int count;

        public void clear()
        {
            itemType = string.Empty;
            index = -1;
            count = 0;
        }
    }


    public class CreateAvatarGUI : MonoBehaviour, ISelectElementDelegate
    {
        public Text TextName;
        public Text TextGrade;
        public SelectElementButton[] SelectElementButtons;
        private ICreateAvatarGUIDelegate m_Delegate;
        /// <summary>
        /// Keyed by category tag. A missing key reads as a cleared entry: index -1, count 0.
        /// </summary>
        private Dictionary<string, TCreateAvatarItemInfo> m_InfosDic = new Dictionary<string, TCreateAvatarItemInfo>();

        private void Awake()
        {
            // Buttons are matched to categories by position, so SelectElementButtons must be
            // ordered like TAvatarDefinitions.MeshCategories. Surplus entries on either side are
            // ignored.
            for (int i = 0; i < TAvatarDefinitions.MeshCategories.Length && i < SelectElementButtons.Length; ++i)
            {
                if (SelectElementButtons[i] != null)
                {
                    SelectElementButtons[i].Tag = TAvatarDefinitions.MeshCategories[i];
                    SelectElementButtons[i].SetDelegate(this);
                }
            }
        }

        public void OnSelectElement(object sender, string tag, SelectElementButton.TChangeType ct)
        {
            TCreateAvatarItemInfo info = getItemInfo(tag);
            bool isChanged = false;
            var selectButton = (SelectElementButton) sender;
            switch (ct)
            {
                case SelectElementButton.TChangeType.ctPrev:
                    // There is no bounds check here; the range is kept by updateSelectElementState
                    // disabling the arrows at the ends. For example, with count 3 and index 2,
                    // next is disabled.
                    --info.index;
                    isChanged = true;
                    break;
                case SelectElementButton.TChangeType.ctNext:
                    ++info.index;
                    isChanged = true;
                    break;
            }
            updateSelectElementState(selectButton, info.index, info.count);
            if (isChanged && m_Delegate != null)
            {
                // The info is a struct copy, so the stepped index persists only through this
                // write. That happens only when a delegate exists to apply it.
                m_InfosDic[tag] = info;
                m_Delegate.requestToChangeAvatarItem(tag, info.index);
            }
        }

        public void OnButtonExitClicked()
        {
            if (m_Delegate != null)
            {
                m_Delegate.requestToQuit();
            }
        }

        public void OnButtonCreateClicked()
        {
            if (m_Delegate != null)
            {
                m_Delegate.requestToCreateAvatar();
            }
        }

        public void OnButtonRandomClicked()
        {
            if (m_Delegate != null)
            {
                m_Delegate.requestToShowRandomAvatar(getRandomItems());
            }
        }

        /// <summary>
        /// Returns a copy. A category that was never set yields an empty itemType, index -1 and
        /// count 0.
        /// </summary>
        private TCreateAvatarItemInfo getItemInfo(string itemType)
        {
            TCreateAvatarItemInfo info = new TCreateAvatarItemInfo();
            info.clear();
            if (m_InfosDic.ContainsKey(itemType))
            {
                info = m_InfosDic[itemType];
            }
            return info;
        }

        private TCreateAvatarItemInfo generateRandomItem(string itemType)
        {
            TCreateAvatarItemInfo info = getItemInfo(itemType);
            if (info.count > 0)
            {
                // Random.Range with int bounds excludes the maximum, so count 4 gives an index
                // from 0 to 3. Categories with count 0 come back unchanged with index -1.
                info.index = Random.Range(0, info.count);
                m_InfosDic[itemType] = info;
            }
            return info;
        }

        private List<TCreateAvatarItemInfo> getRandomItems()
        {
            List<TCreateAvatarItemInfo> items = new List<TCreateAvatarItemInfo>();
            // Only these three categories are rerolled; all other categories keep their current
            // selection.
            items.Add(generateRandomItem("hair"));
            items.Add(generateRandomItem("skin"));
            items.Add(generateRandomItem("cloth"));
            return items;
        }

        public void clear()
        {
            m_InfosDic.Clear();
        }

        public void setDelegate(ICreateAvatarGUIDelegate guiDelegate)
        {
            m_Delegate = guiDelegate;
        }

        public void setPlayerInfo(TCharacterBase chr)
        {
            TextName.text = string.Empty;
            TextGrade.text = string.Empty;
            if (chr != null)
            {
                TextName.text = chr.m_Name;
                TextGrade.text = Messages.formatPlayerGrade(chr.m_Grade.grade);
            }
        }

        private void updateSelectElementState(SelectElementButton elementButton, int selectedIndex, int count)
        {
            // With count 0 both arrows are disabled. With index -1 and count 3, prev is off and
            // next is on, so the first click selects index 0.
            elementButton.SetPrevEnable(selectedIndex > 0 && count > 0);
            elementButton.SetNextEnable(selectedIndex < count - 1 && count > 0);
        }

        public void setInfoByItemsType(string itemType, int index, int count)
        {
            TCreateAvatarItemInfo info = new TCreateAvatarItemInfo();
            info.clear();
            info.itemType = itemType;
            // Out-of-range indices are normalised to -1; for example, index 5 with count 3 is
            // stored as -1.
            info.index = index < 0 || index >= count ? -1 : index;
            info.count = count;
            m_InfosDic[itemType] = info;

            // A button is found only if MeshCategories holds the lowercased type. Otherwise the
            // state is still stored, but no button is updated.
            int elementIndex = System.Array.IndexOf(TAvatarDefinitions.MeshCategories, itemType.ToLower());

            if (elementIndex >= 0 && elementIndex < SelectElementButtons.Length && SelectElementButtons[elementIndex] != null)
            {
                updateSelectElementState(SelectElementButtons[elementIndex], info.index, info.count);
            }
        }
    }
}
