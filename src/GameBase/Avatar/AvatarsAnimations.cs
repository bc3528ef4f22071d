/*
 * Caches the animation state names of each base prefab, grouped by category prefix, so clip lists
 * can be queried without instantiating the prefab again. The first query for a prefab instantiates
 * a temporary copy, sorts its state names into buckets and destroys the copy. Later queries read
 * the static cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using GameBase;

namespace GameBase.Avatar
{
    public class TAvatarAnimations
    {
        // 动画名称字典
        public Dictionary<string, List<string>> m_Animations = new Dictionary<string, List<string>>();

        #region 成员函数

        public void clear()
        {
            m_Animations.Clear();
        }

        #endregion
    }

    // 角色动画管理器
    public class AvatarsAnimations
    {
        /// <summary>
        /// Keyed by prefab name only, so two prefabs with the same name share one entry. Once an
        /// entry exists, the category list passed on later calls is ignored.
        /// </summary>
        private static Dictionary<string, TAvatarAnimations> m_AnimationsDct = new Dictionary<string, TAvatarAnimations>();

        private static TAvatarAnimations getRefAvatarAnimations(GameObject prefab, string[] allAnimationCategories)
        {
            if (prefab == null)
            {
                return null;
            }

            if (!m_AnimationsDct.ContainsKey(prefab.name))
            {
                m_AnimationsDct[prefab.name] = new TAvatarAnimations();

                Dictionary<string, List<string>> dct = m_AnimationsDct[prefab.name].m_Animations;

                GameObject tmpObj = (GameObject)GameObject.Instantiate(prefab);
                foreach (AnimationState aState in tmpObj.animation)
                {
                    foreach (string str in allAnimationCategories)
                    {
                        // A state goes under the first category it starts with, so category order
                        // matters when one prefix begins another.
                        if (aState.name.StartsWith(str))
                        {
                            if (!dct.ContainsKey(str))
                            {
                                dct[str] = new List<string>();
                            }

                            dct[str].Add(aState.name);

                            break;
                        }
                    }
                }

                foreach (string str in allAnimationCategories)
                {
                    if (dct.ContainsKey(str))
                    {
                        // Sorting gives getAnimations a fixed order regardless of how the
                        // Animation component lists its states.
                        dct[str].Sort(delegate(string x, string y) { return string.Compare(x, y); });
                    }
                }

                GameObject.Destroy(tmpObj);
            }

            return m_AnimationsDct[prefab.name];
        }

        public static string[] getAnimations(GameObject prefab, string[] allAnimationCategories, string animationCategory)
        {
            TAvatarAnimations aInfos = getRefAvatarAnimations(prefab, allAnimationCategories);

            if (aInfos != null && aInfos.m_Animations.ContainsKey(animationCategory))
            {
                // ToArray hands out a copy so the cached list can't be altered; null is returned
                // when the prefab is null or the category has no states.
                return aInfos.m_Animations[animationCategory].ToArray();
            }

            return null;
        }

        public static string getRandomAnimation(GameObject prefab, string[] allAnimationCategories, string animationCategory)
        {
            TAvatarAnimations aInfos = getRefAvatarAnimations(prefab, allAnimationCategories);

            if (aInfos != null && aInfos.m_Animations.ContainsKey(animationCategory))
            {
                List<string> infos = aInfos.m_Animations[animationCategory];

                if (infos.Count > 0)
                {
                    // The integer Random.Range excludes its upper bound, so idx is always a valid
                    // index; String.Empty is returned when nothing matches.
                    int idx = UnityEngine.Random.Range(0, infos.Count);
                    return infos[idx];
                }
            }

            return String.Empty;
        }
    }
}
