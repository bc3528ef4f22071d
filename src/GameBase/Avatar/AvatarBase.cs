/*
 * Builds a skinned character from a sex-specific base prefab and dresses it by merging one part
 * mesh per category into a single mesh on the base's SkinnedMeshRenderer. createAvatar,
 * createRandomAvatar and updateAvatar fill m_AvatarType and then call generator. generator
 * instantiates the base only when none exists, indexes its transforms by name and then calls
 * combineMeshes, which binds each part's bone names to that index; the base must therefore exist
 * before parts are combined. Changing sex or having no character first tears everything down with
 * clearAll; otherwise only the mesh is rebuilt. The blend and cross-fade helpers forward to the
 * character's Animation component by clip name.
 */
using UnityEngine;
using GameBase;
using System;
using System.Collections.Generic;
using GameBase.EngineImport;

namespace GameBase.Avatar
{
    public class AvatarBaseAnimationType
    {
        public const string Ant_StartPose = "startPose";

        public const string Ant_ChangeClothes = "FashionShow";

        public const string Ant_Idle = "idle";
    }

    public class AvatarBase : MonoBehaviour
    {
        #region 私有变量

        /// <summary>
        /// Sex of the current character; a different sex forces a full rebuild because the base
        /// prefab and the part prefabs are looked up by it.
        /// </summary>
        protected TSex m_Sex;

        protected GameObject m_Character;

        /// <summary>
        /// Every transform of the base character, keyed by its name; part meshes are bound to the
        /// skeleton through this map.
        /// </summary>
        protected Dictionary<string, Transform> m_TransformsMap = new Dictionary<string, Transform>();

        protected TAvatarType m_AvatarType = new TAvatarType();

        /// <summary>
        /// The merged mesh this component created, kept so the previous one can be destroyed on the
        /// next rebuild.
        /// </summary>
        private Mesh m_CombinedMesh;

        #endregion

        #region 内部函数操作

        // 获取需要制作mesh物件
        private void combineMeshes(TCharacterCategories categories, bool isAutoFillEmpty)
        {
            // The three lists grow together per part, in MeshCategories order: one combine
            // instance, that part's materials and that part's bones.
            List<CombineInstance> combineInstances = new List<CombineInstance>();
            List<Material> materials = new List<Material>();
            List<Transform> bones = new List<Transform>();

            foreach(string category in TAvatarDefinitions.MeshCategories)
            {
                TAvatarItem avatarItem = m_AvatarType.getAvatarItemByCategory(category);

                // A missing mesh/material pair is replaced with the category's default only when
                // auto-fill is on; otherwise the lookups below can fail and the category is left
                // out.
                bool isExist = categories.isMaterialExist(avatarItem.meshId, avatarItem.matId);
                if(!isExist)
                {
                    if(isAutoFillEmpty)
                    {
                        TAvatarDefinitions.getDefaultAvatarItem(category, m_Sex, ref avatarItem);
                    }
                }

                GameObject gObject = TCharacterCategories.getCharacterElementPrefab(m_Sex, avatarItem.meshId);
                Material material = categories.getMaterial(avatarItem.meshId, avatarItem.matId);
                
                if(gObject != null && material != null)
                {
                    // A temporary copy is needed to read the part's renderer and bone names; it is
                    // destroyed once its data has been copied.
                    GameObject basePre = (GameObject)UnityEngine.Object.Instantiate(gObject);
                    basePre.name = gObject.name;
                    basePre.layer = this.gameObject.layer;

                    SkinnedMeshRenderer smr = basePre.GetComponent<SkinnedMeshRenderer>();
                    smr.sharedMaterial = material;

                    CombineInstance combineInstance = new CombineInstance();
                    combineInstance.mesh = smr.sharedMesh;
                    combineInstance.subMeshIndex = 0;
                    combineInstances.Add(combineInstance);

                    materials.AddRange(smr.sharedMaterials);

                    CharacterElementBones cebs = basePre.GetComponent<CharacterElementBones>();
                    // Bone names not found in the base skeleton are skipped.
                    foreach (string str in cebs.m_Bones)
                    {
                        if(m_TransformsMap.ContainsKey(str))
                        {
                            bones.Add(m_TransformsMap[str]);
                        }
                    }

                    UnityEngine.Object.Destroy(basePre);
                }
                else
                {
                    // The error is logged only with auto-fill on; without it, a part that can't be
                    // loaded is skipped silently.
                    if(isAutoFillEmpty)
                    {
                        TextLog.writeLine(TLogType.ltError, "combineMeshes error!");
                    }
                }
            }

            SkinnedMeshRenderer skinnedMesh = m_Character.GetComponent<SkinnedMeshRenderer>();
            // The old merged mesh is destroyed before it is replaced, so repeated dress changes
            // don't pile up meshes.
            if (m_CombinedMesh != null)
            {
                UnityEngine.Object.Destroy(m_CombinedMesh);
            }
            m_CombinedMesh = new Mesh();
            skinnedMesh.sharedMesh = m_CombinedMesh;
            // mergeSubMeshes false keeps one submesh per part so the materials array lines up with
            // the parts; useMatrices false ignores the temporary copies' transforms.
            skinnedMesh.sharedMesh.CombineMeshes(combineInstances.ToArray(), false, false);
            skinnedMesh.sharedMesh.RecalculateNormals();
            skinnedMesh.sharedMesh.Optimize();
            skinnedMesh.bones = bones.ToArray();
            skinnedMesh.sharedMaterials = materials.ToArray();
        }

        // 随机角色
        private void randomCharacter(TCharacterCategories categories)
        {
            // Starts from an empty avatar type, then picks one random item for each mesh category.
            m_AvatarType.clear();

            foreach (string category in TAvatarDefinitions.MeshCategories)
            {
                TAvatarItem avatarItem = TCharacterCategories.getRandomAvatarItem(m_Sex, category);
                m_AvatarType.setAvatarItemByCategory(category, avatarItem);
            }
        }

        /// <summary>
        /// Hook for subclasses, run once each time a new base character is created, after the
        /// transform map has been filled.
        /// </summary>
        protected virtual void doOnGenerator()
        {
        }

        private void generator(TCharacterCategories categories, bool isAutoFillEmpty)
        {
            // The base is built only when missing; later calls reuse it and just recombine the
            // parts.
            if (m_Character == null)
            {
                GameObject prefab = TCharacterCategories.getCharacterPrefab(m_Sex);

                m_Character = (GameObject)GameObject.Instantiate(prefab, transform.position, transform.rotation);
                m_Character.name = prefab.name;
                m_Character.layer = this.gameObject.layer;

                m_Character.transform.parent = transform;
                m_Character.transform.localScale = Vector3.one;

                // No clip plays until one is requested, and AlwaysAnimate keeps the animation
                // updating even when the character is off screen.
                m_Character.animation.playAutomatically = false;
                m_Character.animation.cullingType = AnimationCullingType.AlwaysAnimate;

                Transform[] childs = m_Character.GetComponentsInChildren<Transform>();
                m_TransformsMap.Clear();
                // When names repeat, the last transform found is kept, and the root itself is
                // included.
                foreach (Transform trans in childs)
                {
                    m_TransformsMap[trans.name] = trans;
                }

                doOnGenerator();
            }

            combineMeshes(categories, isAutoFillEmpty);
        }

        #endregion

        #region 外部函数操作

        public bool updateAvatar(TAvatarType avatarInfos, bool isAutoFillEmpty)
        {
            // Works only on an already built character whose base info differs from the new one,
            // and returns false otherwise, so it never creates the character.
            if (m_Character != null && avatarInfos != null && !avatarInfos.isEmptyBaseInfo()
                && !TAvatarType.isEqualBaseInfo(avatarInfos, m_AvatarType))
            {
                TCharacterCategories tmpCategories = TCharacterCategories.getPrefabCategories(m_Sex);

                m_AvatarType.assign(avatarInfos);

                generator(tmpCategories, isAutoFillEmpty);

                return true;
            }

            return false;
        }

        public void createAvatar(TSex gender, TAvatarType avatarType, bool isAutoFillEmpty)
        {
            // Switching sex or having no character tears down the old one, so generator builds a
            // fresh base.
            if(m_Sex != gender || m_Character == null)
            {
                clearAll();
            }

            m_Sex = gender;

            TCharacterCategories tmpCategories = TCharacterCategories.getPrefabCategories(m_Sex);

            // An empty base info is only logged; it is still assigned and the parts are still
            // rebuilt.
            if(avatarType.isEmptyBaseInfo())
            {
                TextLog.writeLine(TLogType.ltError, "avatarType.isEmptyBaseInfo");
            }

            m_AvatarType.assign(avatarType);

            generator(tmpCategories, isAutoFillEmpty);
        }

        public void createRandomAvatar(TSex gender, bool isAutoFillEmpty)
        {
            if (m_Sex != gender || m_Character == null)
            {
                clearAll();
            }

            m_Sex = gender;

            TCharacterCategories tmpCategories = TCharacterCategories.getPrefabCategories(gender);

            randomCharacter(tmpCategories);

            generator(tmpCategories, isAutoFillEmpty);
        }

        /// <summary>
        /// m_CombinedMesh is left in place here; the next combineMeshes destroys it.
        /// </summary>
        public virtual void clearAll()
        {
            m_AvatarType.clear();

            GameBase.EngineImport.UnityImport.freeAndNil(ref m_Character);

            m_TransformsMap.Clear();
        }

        public bool blend(AnimationClip clip, float targetWeight, float fadeLength)
        {
            // Each animation helper returns false without playing when the clip or the character
            // is missing. Clips are played by name, so a clip with that name must exist on the
            // character's Animation component.
            if (clip != null && m_Character != null)
            {
                m_Character.animation.Blend(clip.name, targetWeight, fadeLength);

                return true;
            }

            return false;
        }

        public bool crossFadeQueued(AnimationClip clip, float fadeLength = 0.3f)
        {
            if (clip != null && m_Character != null)
            {
                m_Character.animation.CrossFadeQueued(clip.name, fadeLength);

                return true;
            }

            return false;
        }

        public bool crossFade(AnimationClip clip, float fadeLength, PlayMode playMode)
        {
            if (clip != null && m_Character != null)
            {
                m_Character.animation.CrossFade(clip.name, fadeLength, playMode);

                return true;
            }

            return false;
        }

        #endregion

        #region 外部属性定义

        /// <summary>
        /// avatar数据合法
        /// </summary>
        public bool isValid
        {
            get
            {
                return m_Character != null;
            }
        }

        /// <summary>
        /// Returns the live instance, not a copy; changes made through it affect the comparison in
        /// the next updateAvatar.
        /// </summary>
        public TAvatarType refAvatarType
        {
            get
            {
                return m_AvatarType;
            }
        }

        public TSex sex
        {
            get
            {
                return m_Sex;
            }
        }

        public GameObject refCharacter
        {
            get
            {
                return m_Character;
            }
        }
        #endregion
    }
}
