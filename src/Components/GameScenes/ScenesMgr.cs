/*
 * Swaps the table and room scenery when the stake index changes. updateScene empties both parent
 * objects and loads the prefab names mapped to the index from Resources. It spawns the table
 * directly and the room through RoomConfig.createRoom, then asks Unity to drop assets left
 * unreferenced. The last index applied is kept, so repeating the same index does nothing.
 */
using UnityEngine;
using GameBase.EngineImport;
using GameBase;

namespace Components.GameScenes
{
    public class ScenesMgr : MonoBehaviour
    {
        public GameObject m_TableParent;                        //桌面
        public GameObject m_BackParent;                         //房间

        //与场景资源的对应关系索引
        private static readonly string[] csTablePrefabs = new string[] {"SandTable", "SandTable", "SilverTable", "GoldenTable"};
        private static readonly string[] csBackPrefabs = new string[] { "SandRoom", "SandRoom", "SilverRoom", "SilverRoom" };

        /// <summary>
        /// -1 means nothing is loaded yet, so the first non-negative index always builds the scene.
        /// </summary>
        private int m_ScenesIndex = -1;

        //销毁子对象
        private void destroyChilds(GameObject parent)
        {
            if (parent != null)
            {
                for (int i = 0; i < parent.transform.childCount; i++)
                {
                    Transform trans = parent.transform.GetChild(i);

                    //销毁子对象
                    Destroy(trans.gameObject);
                }

                // Destroy only takes effect at the end of the frame, so the children are detached
                // at once to leave the parent empty for the new instance right away.
                parent.transform.DetachChildren();
            }
        }

        private GameObject createTable(GameObject prefab, Transform parentTransform)
        {
            if (prefab != null)
            {
                GameObject tmpGameObj = (GameObject)Instantiate(prefab, parentTransform.position, parentTransform.rotation);
                tmpGameObj.transform.parent = parentTransform;

                return tmpGameObj;
            }
            return null;
        }

        private bool testRoomObjectIsChanged(GameObject parent, ref GameObject destObj, ref int prevIndex, int curIndex)
        {
            if (prevIndex != curIndex && parent != null)
            {
                prevIndex = curIndex;
                //销毁房间
                UnityImport.freeAndNil(ref destObj);
                return true;
            }
            return false;
        }

        private GameObject loadPrefab(int index, bool isBack)
        {
            string[] names = isBack ? csBackPrefabs : csTablePrefabs;

            if (names.Length <= 0 || index < 0)
                return null;

            //存在对应关系，直接表中查找
            if (index >= 0 && index < names.Length)
            {
                return Resources.Load<GameObject>(names[index]);
            }

            //默认使用最后一种配置
            index = names.Length - 1;

            // An index past the table falls back to its last entry; e.g. index 5 loads GoldenTable
            // for the table and SilverRoom for the room.
            return Resources.Load<GameObject>(names[index]);
        }

        //桌面与房间的切换
        public bool updateScene(int index)
        {
            TextLog.writeLine(TLogType.ltAssert, "updateScene: " + index);
            // Negative indexes are ignored; returns true only when the scene was rebuilt.
            if (index >= 0 && index != m_ScenesIndex)
            {
                m_ScenesIndex = index;

                //销毁桌面内容
                destroyChilds(m_TableParent);

                //读取桌面
                createTable(loadPrefab(index,false), m_TableParent.transform);

                //销毁房间内容
                destroyChilds(m_BackParent);

                //创建房间
                RoomConfig.createRoom(loadPrefab(index, true), m_BackParent.transform);

                // Asks Unity to release assets left without references after the swap.
                Resources.UnloadUnusedAssets();

                return true;
            }
            return false;
        }

        //加载场景充值道具资源
        public void updatePropsResource(string rechargePropsResource)
        {
        }

        //设置本地桌子是否可见
        public void setTableVisible(bool isVisible)
        {
            if (m_TableParent != null)
                m_TableParent.SetActive(isVisible);
        }

        public int sceneIndex
        {
            get
            {
                return m_ScenesIndex;
            }
        }
    }
}
