/*
 * Inspector-set data for a recharge item: a description, a GUI texture and a table texture.
 */
using UnityEngine;

namespace Components.GameScenes
{
    //充值道具的配置文件
    public class RechargePropsConfig : MonoBehaviour
    {
        public string m_Description;        //充值道具的描述
        public Texture2D m_GUITexture;      //充值道具的图片，用于GUI
        public Texture2D m_TableTexture;    //充值道具的图片，用于桌面
    }
}
