/*
 * Instantiates a room prefab under a parent. When the prefab carries a RoomConfig, it applies that
 * config's lightmaps and an optional random yaw. The settings are read from the fresh copy, and
 * null comes back when the prefab or parent is missing.
 */
using UnityEngine;
using GameBase.EngineImport;

namespace Components.GameScenes
{
    public class RoomConfig : MonoBehaviour
    {
        public bool m_IsRandomRotation;     //是否需要旋转随机0-360
        public Texture2D[] m_Lightmaps;     //灯光图集数据

        //创建房间
        public static GameObject createRoom(GameObject prefab, Transform parentTransform)
        {
            if (prefab != null && parentTransform != null)
            {
                // Spawns at the prefab's own pose; assigning the parent afterwards keeps that
                // world pose.
                GameObject tmpGameObj = (GameObject)Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
                tmpGameObj.transform.parent = parentTransform;
                RoomConfig tmpConfig = tmpGameObj.GetComponent<RoomConfig>();
                if (tmpConfig != null)
                {
                    UnityImport.resetFarLightmaps(tmpConfig.m_Lightmaps);

                    //如果需要设置随机旋转
                    if(tmpConfig.m_IsRandomRotation)
                        tmpGameObj.transform.localRotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
                }
                return tmpGameObj;
            }
            return null;
        }
    }
}
