/*
 * Loads per-gender catalogs of avatar parts from JSON text resources and answers lookups on them.
 * getPrefabCategories maps a TSex value to a prefab name and parses that prefab's
 * CharacterSplitElements JSON once. It files each lowercased mesh id under every category prefix
 * it starts with, and that mesh's lowercased material ids under the mesh id. It then sorts the
 * lists and caches the result in a static dictionary keyed by prefab name. Instance methods
 * convert between names and indices and load Material assets from paths built from the prefab,
 * mesh and material ids. Static helpers build random, default or complete TAvatarItem values from
 * the catalog, and ClassifyAvatars caches the complete lists per prefab and category.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NgDataType;
using System.Reflection;
using System.Text;
using LitJson;
namespace GameBase
{
    namespace Avatar
    {
        /// <summary>
        /// One JSON entry: a mesh name and its material names. LitJson maps public fields by name,
        /// so these field names must match the JSON keys.
        /// </summary>
        [Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
        public class SplitElement
        {
            public string mesh = string.Empty;
            public string[] materials;
        }

        [Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
        public class CharacterSplitElements
        {
            public SplitElement[] elements;
            /// <summary>
            /// Returns true when serialization produced text; on a JsonException, error holds the
            /// message and json stays empty.
            /// </summary>
            public bool ToJson(out string json,out string error)
            {
                json = string.Empty;
                error = string.Empty;
                try
                {
                    json = JsonMapper.ToJson(this);
                }
                catch (JsonException e)
                {
                    error = e.Message;
                }
                return (!string.IsNullOrEmpty(json));
            }
            /// <summary>
            /// Rebuilds elements with one entry per mesh and no materials; null or empty input
            /// leaves elements null.
            /// </summary>
            public void ResetMeshes(string[] meshes)
            {
                elements = null;
                if (meshes != null && meshes.Length > 0)
                {
                    elements = new SplitElement[meshes.Length];
                    for (int idx = 0; idx < meshes.Length; idx++)
                    {
                        elements[idx] = new SplitElement();
                        elements[idx].mesh = meshes[idx];
                    }
                }
            }

            /// <summary>
            /// Empty json returns false with error left empty; a parse failure returns false with
            /// the message.
            /// </summary>
            public static bool FromJson(string json, out CharacterSplitElements elements,out string error)
            {
                elements = null;
                error = string.Empty;
                if (string.IsNullOrEmpty(json))
                {
                    return false;
                }
                try
                {
                    elements = JsonMapper.ToObject<CharacterSplitElements>(json);
                }
                catch (JsonException e)
                {
                    error = e.Message;
                }

                return (elements != null);
            } 
        }
        public class TCharacterCategories
        {
            /// <summary>
            /// Orders material ids with string.CompareTo, the same comparison List.Sort uses by
            /// default for the mesh lists.
            /// </summary>
            class TMaterialsComparer : IComparer<string>
            {
                public virtual int Compare(string x, string y)
                {
                    return x.CompareTo(y);
                }
            }
            /// <summary>
            /// The four resource arrays are indexed by (int)TSex, so they must keep the same order
            /// and length. Entries 0 and 2 point at the same female resources, and any TSex value
            /// outside 0..2 throws IndexOutOfRangeException.
            /// </summary>
            static readonly string[] csCharacterPrefabNames = new string[] { "femaleGeneric", "maleGeneric", "femaleGeneric" };
            static readonly string[] csCharacterSplitElements = new string[] { 
                "Elements/femaleGeneric/CharacterElements", 
                "Elements/maleGeneric/CharacterElements", 
                "Elements/femaleGeneric/CharacterElements" };

            static readonly string[] csCharacterResources = new string[] {              
                "Elements/femaleGeneric/femaleGeneric", 
                "Elements/maleGeneric/maleGeneric",
                "Elements/femaleGeneric/femaleGeneric" };

            /// <summary>
            /// The {0} placeholder is replaced by the lowercased mesh id in
            /// getCharacterElementPrefab.
            /// </summary>
            static readonly string[] csCharacterElementResources = new string[] {              
                "Elements/femaleGeneric/{0}", 
                "Elements/maleGeneric/{0}",
                "Elements/femaleGeneric/{0}" };

            string m_PrefabName = string.Empty;
            /// <summary>
            /// Category mapped to its sorted, lowercased mesh ids; a mesh appears under every
            /// category name that is a prefix of it.
            /// </summary>
            public Dictionary<string, List<string>> m_CategoriesMap = new Dictionary<string, List<string>>();
            /// <summary>
            /// Lowercased mesh id mapped to its sorted, lowercased material ids. Every mesh in the
            /// JSON gets an entry, even if it has no materials.
            /// </summary>
            public Dictionary<string, List<string>> m_MaterialsMap = new Dictionary<string, List<string>>();
            /// <summary>
            /// indexOf(meshId) splits on underscore and takes the first part as the category.
            /// </summary>
            public static readonly Char[] Separators = new char[] { '_' };

            /// <summary>
            /// Both caches are static, so every instance and caller shares them for the life of the
            /// process.
            /// </summary>
            static ClassifyAvatars m_ClassifyAvatars = new ClassifyAvatars();
            static Dictionary<string, TCharacterCategories> m_Configs = new Dictionary<string, TCharacterCategories>();
			/// <summary>
			/// Duplicates are not checked, so a mesh listed twice in the JSON is added twice.
			/// </summary>
			static void addNewMesh(TCharacterCategories categories,string meshId, string category)
			{
				if (!categories.m_CategoriesMap.ContainsKey(category))
				{
					categories.m_CategoriesMap[category] = new List<string>();
				}
				categories.m_CategoriesMap[category].Add(meshId);
			}

            /// <summary>
            /// Example: prefab "maleGeneric", mesh "hair_01" and material "red" give the path
            /// "Materials/maleGeneric/hair_01/red".
            /// </summary>
            string getMaterialResource(string meshId, string materialId)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Materials/");
                sb.Append(m_PrefabName);
                sb.Append("/");
                sb.Append(meshId);
                sb.Append("/");
                sb.Append(materialId);
                return sb.ToString();
            }
            /// <summary>
            /// Index-based lookups depend on this order, so sort must run again after entries are
            /// added.
            /// </summary>
            public void sort()
            {
                foreach (KeyValuePair<string, List<string>> kvCategory in m_CategoriesMap)
                {
                    kvCategory.Value.Sort();
                }
                foreach (KeyValuePair<string, List<string>> kvMesh in m_MaterialsMap)
                {
                    kvMesh.Value.Sort(new TMaterialsComparer());
                }
            }
            /// <summary>
            /// Example: "Hair_01" becomes "hair_01" and is searched for under category "hair". A
            /// mesh filed under a category that is not its first underscore part is not found, and
            /// -1 is returned.
            /// </summary>
            public int indexOf(string meshId)
            {
                if (string.IsNullOrEmpty(meshId))
                {
                    return -1;
                }
                meshId = meshId.ToLower();
                string[] meshs = meshId.Split(Separators);
                if (meshs != null && meshId.Length > 0)
                {
                    string category = meshs[0];
                    if (m_CategoriesMap.ContainsKey(category))
                    {
                        return m_CategoriesMap[category].IndexOf(meshId);
                    }
                }
                return -1;
            }
            /// <summary>
            /// Only meshId is lowercased here, so category must already match the lowercased keys
            /// exactly.
            /// </summary>
            public int indexOf(string category,string meshId)
            {
                if (string.IsNullOrEmpty(meshId) || string.IsNullOrEmpty(category))
                {
                    return -1;
                }
                meshId = meshId.ToLower();
                if (m_CategoriesMap.ContainsKey(category))
                {
                    return m_CategoriesMap[category].IndexOf(meshId);
                }
                return -1;
            }
            public int getMeshCountByCategory(string category)
            {
                if (m_CategoriesMap.ContainsKey(category))
                {
                    return m_CategoriesMap[category].Count;
                }
                return 0;
            }

            /// <summary>
            /// Returns true with a copy of the list, so changing the array leaves the catalog
            /// unchanged.
            /// </summary>
            public bool getMeshArrayByCategory(string category, out string[] meshArray)
            {
                meshArray = null;
                if (m_CategoriesMap.ContainsKey(category) && m_CategoriesMap[category] != null)
                {
                    meshArray = m_CategoriesMap[category].ToArray();
                }
                return !(meshArray == null);
            }
            /// <summary>
            /// Returns an empty string for an unknown category or an index out of range.
            /// </summary>
            public string getMeshNameByIdx(string category,int idx)
            {
                if (m_CategoriesMap.ContainsKey(category))
                {
                    List<string> matsList = m_CategoriesMap[category];
                    if(idx >=0 && idx < matsList.Count)
                    {
                        return matsList[idx];
                    }
                }
                return string.Empty;
            }
            /// <summary>
            /// The mesh id is lowercased before lookup; the returned array is a copy of the sorted
            /// material list.
            /// </summary>
            public bool getMaterialArrayByMeshName(string meshId, out string[] matArray)
            {
                matArray = null;
                if (string.IsNullOrEmpty(meshId))
                {
                    return false;
                }
                meshId = meshId.ToLower();
                if (m_MaterialsMap.ContainsKey(meshId) && m_MaterialsMap[meshId] != null)
                {
                    matArray = m_MaterialsMap[meshId].ToArray();
                }
                return !(matArray == null);
            }
            public int getMaterialsCountByMeshName(string meshId)
            {
                if (string.IsNullOrEmpty(meshId))
                {
                    return 0;
                }
                meshId = meshId.ToLower();
                if (m_MaterialsMap.ContainsKey(meshId))
                {
                    return m_MaterialsMap[meshId].Count;
                }
                return 0;
            }

            /// <summary>
            /// Loads the asset only if the material is listed for the mesh; Resources.Load returns
            /// null if the asset is missing.
            /// </summary>
            public Material getMaterial(string meshId, string matId)
            {
                if (string.IsNullOrEmpty(meshId) || string.IsNullOrEmpty(matId))
                {
                    return null;
                }
                matId = matId.ToLower();
                meshId = meshId.ToLower();
                if (m_MaterialsMap.ContainsKey(meshId))
                {
                    List<string> mats = m_MaterialsMap[meshId];
                    if (mats.IndexOf(matId) >= 0)
                    {
                        return Resources.Load<Material>(getMaterialResource(meshId, matId));
                    }
                }
                return null;
            }
			/// <summary>
			/// idx refers to the sorted material order, the same order getMatNameByIdx uses.
			/// </summary>
			public Material getMaterial(string meshId,int idx)
            {
                if (string.IsNullOrEmpty(meshId))
                {
                    return null;
                }
                meshId = meshId.ToLower();
                if (m_MaterialsMap.ContainsKey(meshId))
                {
                    List<string> mats = m_MaterialsMap[meshId];
                    if (idx >= 0 && idx < mats.Count)
                    {
                        return Resources.Load<Material>(getMaterialResource(meshId, mats[idx]));
                    }
                }
                return null;
            }
            public int getMatIndexByName(string meshId, string matId)
            {
                if (string.IsNullOrEmpty(meshId)||string.IsNullOrEmpty(matId))
                {
                    return -1;
                }
                meshId = meshId.ToLower();
                matId = matId.ToLower();
                if (m_MaterialsMap.ContainsKey(meshId))
                {
                    List<string> mats = m_MaterialsMap[meshId];
                    return mats.IndexOf(matId);
                }
                return -1;
            }
            /// <summary>
            /// True only when the mesh is found through its underscore-prefix category and the
            /// material is listed for it.
            /// </summary>
            public bool isMaterialExist(string meshId, string matId)
            {
                int meshidx = indexOf(meshId);
                int matidx = getMatIndexByName(meshId, matId);
                return (meshidx>=0 && matidx>=0);
            }
			/// <summary>
			/// Returns null for an empty meshId, but an empty string for an unknown mesh or an
			/// index out of range.
			/// </summary>
			public string getMatNameByIdx(string meshId,int idx)
            {
                if (string.IsNullOrEmpty(meshId))
                {
                    return null;
                }
                meshId = meshId.ToLower();
                if (m_MaterialsMap.ContainsKey(meshId))
                {
                    List<string> mats = m_MaterialsMap[meshId];
					if (idx >= 0 && idx < mats.Count)
                    {
                        return mats[idx];
                    }
                }
                return string.Empty;
            }
            
            /// <summary>
            /// The returned item always has its type set. If the category has no meshes, the
            /// remaining fields stay as clear() left them. Example: with 4 meshes, meshIdx is 0 to
            /// 3. A mesh with no materials keeps a cleared matId but still gets a combineId.
            /// </summary>
            public static TAvatarItem getRandomAvatarItem(TSex sx, string category)
            {
                TCharacterCategories categories = getPrefabCategories(sx);
                TAvatarItem item = new TAvatarItem();
                item.clear();
                item.type = category;
                int cnt = categories.getMeshCountByCategory(category);
                if (cnt > 0)
                {
                    int meshIdx = UnityEngine.Random.Range(0, cnt);
                    item.meshId = categories.getMeshNameByIdx(category, meshIdx);
                    int matcnt = categories.getMaterialsCountByMeshName(item.meshId);
                    if (matcnt > 0)
                    {
                        int matIdx = UnityEngine.Random.Range(0, matcnt);
                        item.matId = categories.getMatNameByIdx(item.meshId, matIdx);
                    }
                    item.combineId = TAvatarDefinitions.getCombineDressKey(csCharacterPrefabNames[(int)sx], item);
                }
                return item;
            }
            /// <summary>
            /// Fills the item through TAvatarDefinitions, builds a combine key from it, then parses
            /// that key back into the same item.
            /// </summary>
            public static TAvatarItem getDefaultAvatarItem(TSex sx, string category)
            {
                TAvatarItem defaultItem = new TAvatarItem();
                defaultItem.clear();
                defaultItem.type = category;
                TAvatarDefinitions.getDefaultAvatarItem(category,sx,ref defaultItem);
                string combineId = TAvatarDefinitions.getCombineDressKey(csCharacterPrefabNames[(int)sx], defaultItem);
                TAvatarDefinitions.parseCombineAvatarKey(combineId, ref defaultItem);
                return defaultItem;
            }
			/// <summary>
			/// The first call for a prefab loads and caches its catalog; TSex values 0 and 2 share
			/// one cached instance because they map to the same prefab name.
			/// </summary>
			public static TCharacterCategories getPrefabCategories(TSex sx)
            {
                string prefabName = csCharacterPrefabNames[(int)sx];
                string splitElementConfig = csCharacterSplitElements[(int)sx];
                if (!m_Configs.ContainsKey(prefabName))
                {
                    TextAsset textAsset = Resources.Load<TextAsset>(splitElementConfig);
                    string error;
                    CharacterSplitElements splitElements;
                    if(CharacterSplitElements.FromJson(textAsset.text,out splitElements,out error))
                    {
                        TCharacterCategories categories = new TCharacterCategories();
                        categories.m_PrefabName = prefabName;
                        m_Configs[prefabName] = categories;
                        // A mesh matching several entries of MeshCategories is added under each;
                        // one matching none gets a materials entry but no category.
                        foreach (SplitElement se in splitElements.elements)
                        {
                            string meshId = se.mesh.ToLower();
                            foreach (string category in TAvatarDefinitions.MeshCategories)
                            {
                                if (meshId.StartsWith(category))
                                {
                                    addNewMesh(categories, meshId, category);
                                }
                            }
                            // If the JSON lists the same mesh more than once, its materials are
                            // merged into one list.
                            if (!categories.m_MaterialsMap.ContainsKey(meshId))
                            {
                                categories.m_MaterialsMap[meshId] = new List<string>();
                            }
                            List<string> matList = categories.m_MaterialsMap[meshId];
                            if (se.materials != null && se.materials.Length > 0)
                            {
                                foreach (string mat in se.materials)
                                {
                                    matList.Add(mat.ToLower());
                                }
                            }
                        }
                        // Sorting once here fixes the order that all index lookups and random
                        // picks refer to.
                        categories.sort();
                    }
                    else
                    {
                        TextLog.writeLine(TLogType.ltError, error);
                    }
                }
                return m_Configs[prefabName];
            }
            /// <summary>
            /// Example: sx of 1 and mesh "Hair_01" load "Elements/maleGeneric/hair_01".
            /// </summary>
            public static GameObject getCharacterElementPrefab(TSex sx,string meshId)
            {
                if(string.IsNullOrEmpty(meshId))
                {
                    return null;
                }
                meshId = meshId.ToLower();
                string path = string.Format(csCharacterElementResources[(int)sx],meshId);
                return Resources.Load<GameObject>(path);
            }
            public static GameObject getCharacterPrefab(TSex sx)
            {
                string path = csCharacterResources[(int)sx];
                return Resources.Load<GameObject>(path);
            }
            /// <summary>
            /// Results are cached per prefab and category, so the first call builds the list and
            /// later calls return the same list.
            /// </summary>
            public static List<TAvatarItem> getReferenceAvatars(TSex sx, string category)
            {
                TCharacterCategories categories = getPrefabCategories(sx);
                return m_ClassifyAvatars.getReferenceAvatars(categories, category, csCharacterPrefabNames[(int)sx]);
            }
        }
        public class ClassifyAvatars
        {
            /// <summary>
            /// Key is "prefab/category"; callers receive the cached list itself, so changing it
            /// changes what later calls return.
            /// </summary>
            private Dictionary<string, List<TAvatarItem>> m_CfgsDct = new Dictionary<string,List<TAvatarItem>>();
            private string getAvatarCombineCfgsKey(string category, string prefabName)
            {
                if (!string.IsNullOrEmpty(prefabName))
                {
                    return prefabName + "/" + category;
                }
                return string.Empty;
            }
            public List<TAvatarItem> getReferenceAvatars(TCharacterCategories categories, string category, string prefabName)
            {
                string combineCfgs = getAvatarCombineCfgsKey(category, prefabName);
                if (m_CfgsDct.ContainsKey(combineCfgs))
                {
                    return m_CfgsDct[combineCfgs];
                }
                else
                {
                    string[] meshs;
                    // A mesh with no materials adds no items. If the category is missing or empty,
                    // null is returned and nothing is cached, so the next call tries again.
                    if (combineCfgs != string.Empty && categories.getMeshArrayByCategory(category, out meshs) && meshs.Length>0)
                    {
                        List<TAvatarItem> avatars = new List<TAvatarItem>();
                        foreach (string meshId in meshs)
                        {
                            string[] mats;
                            if (categories.getMaterialArrayByMeshName(meshId, out mats) && mats.Length > 0)
                            {
                                foreach (string matId in mats)
                                {
                                    TAvatarItem item = new TAvatarItem();
                                    item.type = category;
                                    item.meshId = meshId;
                                    item.matId = matId;
                                    item.combineId = TAvatarDefinitions.getCombineDressKey(prefabName, item);
                                    avatars.Add(item);
                                }
                            }
                        }
                        m_CfgsDct[combineCfgs] = avatars;
                        return avatars;
                    }
                    return null;
                }
            }
        }
    }
}
