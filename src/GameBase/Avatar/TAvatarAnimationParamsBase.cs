/*
 * Base of animation parameter entries. It holds only a name and defines clear, assign and deepCopy
 * for subclasses to extend with their own fields.
 */
using System;

namespace GameBase.Avatar
{
    // 角色动画参数的基类(CharacterCfg配置中的一项)
    public class TAvatarAnimationParamsBase
    {
        // 配置值中多个数值之间的分隔符
        protected static readonly char[] ValueSeparators = { ',' };

        public string name = String.Empty;

        public virtual void clear()
        {
            name = String.Empty;
        }

        public virtual void assign(TAvatarAnimationParamsBase src)
        {
            // Skipping self-assignment stops clear from wiping the data that is about to be
            // copied; a null source just clears.
            if (!object.ReferenceEquals(src, this))
            {
                clear();
                if (src != null)
                {
                    name = src.name;
                }
            }
        }

        /// <summary>
        /// Builds the base type, so a subclass needs its own override to be copied as itself.
        /// </summary>
        public virtual TAvatarAnimationParamsBase deepCopy()
        {
            TAvatarAnimationParamsBase result = new TAvatarAnimationParamsBase();
            result.assign(this);
            return result;
        }
    }
}
