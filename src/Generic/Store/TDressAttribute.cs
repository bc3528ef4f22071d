/*
 * Pairs an avatar item with its extra dress configuration.
 */
using GameBase;

namespace Generic.Store
{
    // 服饰：换装项和它的扩展配置。
    public struct TDressAttribute
    {
        public TAvatarItem m_item;
        public DressExtraInfo m_extraInfo;
    }
}
