/*
 * Defines the avatar category names, the prefab/mesh/material key format and a per-category store
 * of avatar items. Items are keyed by lowercase category name. The four mesh categories (eye,
 * skin, cloth, hair) count as base info for the emptiness and equality checks, while the five
 * accessory categories are ignored there and cleared separately. Parsing and building a combined
 * key are inverse string operations joined by "/".
 */
using System.Collections.Generic;

namespace GameBase
{
    public class TAvatarDefinitions
    {
        /// <summary>
        /// readonly fixes these array references, but callers can still overwrite the elements.
        /// </summary>
        public static readonly string[] MaleClothSubTypes = { "long_sleeve", "short_sleeve" };
        public static readonly string[] FemaleClothSubTypes = { "short_sleeve", "skirt", "long_sleeve" };
    
        public const string KeySeparator = "/";
    
        public static readonly string[] MeshCategories = new string[] { "eye", "skin", "cloth", "hair" };
    
        public static readonly string[] AccessoriesCategories = new string[] { "dangler", "glasses", "mask", "watch", "necklace" };

        public const string eye = "eye";
        public const string skin = "skin";
        public const string cloth = "cloth";
        public const string hair = "hair";
        public const string dangler = "dangler";
        public const string glasses = "glasses";
        public const string mask = "mask";
        public const string watch = "watch";
        public const string necklace = "necklace";

        /// <summary>
        /// combineId takes the whole key even when it does not split into three parts. prefab,
        /// meshId and matId are set only for exactly three parts; otherwise they keep their
        /// previous values and false is returned. For example, "p/m/t" fills all three, "p/m" sets
        /// only combineId, and "p//t" gives an empty meshId and returns true.
        /// </summary>
        public static bool parseCombineAvatarKey(string combineKey, ref TAvatarItem item)
        {
            item.combineId = string.Empty;
            if (string.IsNullOrEmpty(combineKey) == false)
            {
                item.combineId = combineKey;
                var keys = combineKey.Split(new string[] { KeySeparator }, System.StringSplitOptions.None);
                if (null != keys && keys.Length == 3)
                {
                    item.prefab = keys[0];
                    item.meshId = keys[1];
                    item.matId = keys[2];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the given prefabName rather than avatarItem.prefab, so the key can be rebuilt for
        /// another prefab. The result parses back through parseCombineAvatarKey.
        /// </summary>
        public static string getCombineDressKey(string prefabName, TAvatarItem avatarItem)
        {
            return (prefabName + KeySeparator + avatarItem.meshId + KeySeparator + avatarItem.matId);
        }

        /// <summary>
        /// Only meshId and matId are set, and only for the four mesh categories. Any sex other than
        /// sxMale gets the second value of each pair, and other categories leave the item
        /// unchanged.
        /// </summary>
        public static void getDefaultAvatarItem(string category, TSex sex, ref TAvatarItem item)
        {
            bool isMale = (sex == TSex.sxMale);
            switch(category)
            {
                case GameBase.TAvatarDefinitions.eye:
                    item.meshId = GameBase.TAvatarDefinitions.eye + "_0";
                    item.matId = "mat0";
                    break;
                case GameBase.TAvatarDefinitions.skin:
                    item.meshId = GameBase.TAvatarDefinitions.skin + (isMale ? "_2" : "_1");
                    item.matId = (isMale ? "mat0" : "mat3");
                    break;
                case GameBase.TAvatarDefinitions.cloth:
                    item.meshId = GameBase.TAvatarDefinitions.cloth + (isMale ? "_6" : "_7");
                    item.matId = (isMale ? "mat2" : "mat1");
                    break;
                case GameBase.TAvatarDefinitions.hair:
                    item.meshId = GameBase.TAvatarDefinitions.hair + (isMale ? "_4" : "_2");
                    item.matId = (isMale ? "mat1" : "mat1");
                    break;
                default:
                    break;
            }
        }
    }

    public class TAvatarType
    {
        /// <summary>
        /// Keys are category strings, and a missing key reads back as a cleared item.
        /// </summary>
        private Dictionary<string, TAvatarItem> m_ItemsMap = new Dictionary<string,TAvatarItem>();

        public TAvatarType()
        {
        }

        private void initDictionaryEntry(string category)
        {
            TAvatarItem item;
            item = default(TAvatarItem);
            item.clear();
            m_ItemsMap[category] = item;
        }

        /// <summary>
        /// Removes only the four mesh categories and leaves accessories in place;
        /// clearAccessoriesItems does the reverse.
        /// </summary>
        public void clearAvatarItems()
        {
            foreach (var category in GameBase.TAvatarDefinitions.MeshCategories)
            {
                m_ItemsMap.Remove(category);
            }
        }

        public void clearAccessoriesItems()
        {
            foreach (var category in GameBase.TAvatarDefinitions.AccessoriesCategories)
            {
                m_ItemsMap.Remove(category);
            }
        }

        public void clear()
        {
            m_ItemsMap.Clear();
        }

        /// <summary>
        /// Missing mesh entries count as empty, and accessories are never looked at.
        /// </summary>
        public bool isEmptyBaseInfo()
        {
            foreach (var category in GameBase.TAvatarDefinitions.MeshCategories)
            {
                if( m_ItemsMap.ContainsKey(category) )
                {
                    if( false == m_ItemsMap[category].isEmpty())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Two references to the same object, or two nulls, are equal. A category present on one
        /// side but missing on the other makes them unequal even if the present item is empty.
        /// Accessories are not compared.
        /// </summary>
        public static bool isEqualBaseInfo(GameBase.TAvatarType x, GameBase.TAvatarType y)
        {
            if (object.ReferenceEquals(x, y))
            {
                return true;
            }
            else if (null == x || null == y)
            {
                return false;
            }
            else
            {
                foreach (var category in GameBase.TAvatarDefinitions.MeshCategories)
                {
                    bool xExist = x.m_ItemsMap.ContainsKey(category);
                    bool yExist = y.m_ItemsMap.ContainsKey(category);
                    if (xExist == yExist)
                    {
                        if(xExist == false)
                        {
                            continue;
                        }
                        var xItem = x.m_ItemsMap[category];
                        var yItem = y.m_ItemsMap[category];
                        bool isEquals = GameBase.TAvatarItem.avatarIsEquals(xItem, yItem);
                        if (false == isEquals)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
        }

		/// <summary>
		/// Lookup uses the exact key with no lowercasing, unlike setAvatarItemByCategory. The
		/// lowercase constants used by the properties below match the stored keys.
		/// </summary>
		public GameBase.TAvatarItem getAvatarItemByCategory(string category)
		{
            GameBase.TAvatarItem item;
            item = default(GameBase.TAvatarItem);
            if( m_ItemsMap.ContainsKey(category))
            {
                item = m_ItemsMap[category];
            }
            else
            {
                item.clear();
            }
			return item;
		}

        public void assign(TAvatarType src)
        {
            // Without this check, clear() would empty the source before copying from it. A null
            // src leaves this object empty.
            if (object.ReferenceEquals(src, this))
            {
                return;
            }
            else
            {
                clear();
                if (null != src)
                {
                    foreach (var item in src.m_ItemsMap)
                    {
                        m_ItemsMap[item.Key] = item.Value;
                    }
                }
            }
        }

		public void setAvatarItemByCategory(string category, GameBase.TAvatarItem item)
        {
            // Lowercasing keeps "Hair" and "hair" on one entry. ToLower uses the current culture,
            // and a null category throws.
            category = category.ToLower();
            m_ItemsMap[category] = item;
        }
		
		/// <summary>
		/// Each of these properties reads its category through getAvatarItemByCategory, so an unset
		/// category gives a cleared item.
		/// </summary>
		public GameBase.TAvatarItem eye
        {
            get { return this.getAvatarItemByCategory(TAvatarDefinitions.eye); }
        }

		public GameBase.TAvatarItem skin
		{
			get { return this.getAvatarItemByCategory(GameBase.TAvatarDefinitions.skin); }
		}

		public GameBase.TAvatarItem cloth
		{
			get { return this.getAvatarItemByCategory(GameBase.TAvatarDefinitions.cloth); }
		}

		public GameBase.TAvatarItem hair
		{
			get { return this.getAvatarItemByCategory(GameBase.TAvatarDefinitions.hair); }
		}

		public GameBase.TAvatarItem dangler
		{
			get { return this.getAvatarItemByCategory(GameBase.TAvatarDefinitions.dangler); }
		}

        public GameBase.TAvatarItem glasses
        {
            get { return this.getAvatarItemByCategory(GameBase.TAvatarDefinitions.glasses); }
        }

        public GameBase.TAvatarItem mask
        {
            get { return this.getAvatarItemByCategory(GameBase.TAvatarDefinitions.mask); }
        }

        public GameBase.TAvatarItem watch
        {
            get { return this.getAvatarItemByCategory(GameBase.TAvatarDefinitions.watch); }
        }

        public GameBase.TAvatarItem necklace
        {
            get { return this.getAvatarItemByCategory(GameBase.TAvatarDefinitions.necklace); }
        }
    }
}
