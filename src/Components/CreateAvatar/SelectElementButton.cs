/*
 * A prev/next selector for one item category. Its click handlers forward the step direction,
 * together with this selector's Tag, to the delegate set by SetDelegate; without a delegate,
 * clicks do nothing. The delegate decides the new index and enables each arrow through
 * SetPrevEnable and SetNextEnable.
 */
#region

using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Components.CreateAvatar
{
    public class SelectElementButton : MonoBehaviour
    {
        public enum TChangeType
        {
            /// <summary>
            /// Never sent by this class; clicks send only ctNext or ctPrev.
            /// </summary>
            ctNone = 0,
            ctNext = 1,
            ctPrev = 2,
        }

        public Button BtnPrev;
        public Button BtnNext;
        private ISelectElementDelegate m_Delegate;
        private bool m_IsEnabled = true;
        private string m_Tag = string.Empty;

        public bool IsSpriteEnabled
        {
            get { return m_IsEnabled; }
            set
            {
                if (m_IsEnabled != value)
                {
                    m_IsEnabled = value;
                }
            }
        }

        public void OnButtonPrevClicked()
        {
            if (m_Delegate != null)
            {
                m_Delegate.OnSelectElement(this, m_Tag, TChangeType.ctPrev);
            }
        }

        public void OnButtonNextClicked()
        {
            if (m_Delegate != null)
            {
                m_Delegate.OnSelectElement(this, m_Tag, TChangeType.ctNext);
            }
        }

        public void SetPrevEnable(bool isEnable)
        {
            BtnPrev.interactable = isEnable;
        }

        public void SetNextEnable(bool isEnable)
        {
            BtnNext.interactable = isEnable;
        }

        public void SetDelegate(ISelectElementDelegate selectDelegate)
        {
            m_Delegate = selectDelegate;
        }

        /// <summary>
        /// Category name sent with every click. CreateAvatarGUI assigns it from
        /// TAvatarDefinitions.MeshCategories.
        /// </summary>
        public string Tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }
    }
}
