/*
 * Tracks which input items a page must check and reports whether all of them pass.
 * SetCheckItemEffective switches items in and out, and IsValid polls each item's own IsValid.
 */
using System.Collections.Generic;

namespace Components.Register
{
    /// <summary>
    /// 注册向导中的一页：记录该页需要校验的输入项。
    /// </summary>
    public class RegisterPage
    {
        /// <summary>
        /// 该页当前有效（需要校验）的输入项。
        /// </summary>
        private List<TCheckItem> m_CheckItems = new List<TCheckItem>();

        /// <summary>
        /// 设置输入项是否参与该页的校验。
        /// </summary>
        /// <param name="item">输入项.</param>
        /// <param name="effective">true：加入该页；false：从该页移除.</param>
        public void SetCheckItemEffective(TCheckItem item, bool effective)
        {
            // A null item is ignored, whether it is being added or removed.
            if (item == null)
            {
                return;
            }

            if (effective)
            {
                // Adding an item twice keeps one entry, so a single removal takes it out.
                if (!m_CheckItems.Contains(item))
                {
                    m_CheckItems.Add(item);
                }
            }
            else
            {
                m_CheckItems.Remove(item);
            }
        }

        /// <summary>
        /// 该页所有有效的输入项是否都已通过校验。
        /// </summary>
        public bool IsValid
        {
            get
            {
                for (int i = 0; i < m_CheckItems.Count; i++)
                {
                    if (!m_CheckItems[i].IsValid)
                    {
                        return false;
                    }
                }
                // A page with no effective items counts as valid, and the loop stops at the first
                // item that fails.
                return true;
            }
        }
    }
}
