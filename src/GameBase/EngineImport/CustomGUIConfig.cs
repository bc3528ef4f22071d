/*
 * Looks up replacement rectangles for each form, keyed by form name and field name, and copies
 * them onto that form's GUIRect fields. ResetGUIRect finds those fields by reflection, and
 * GuiDicContainsKey resolves the key. Entries must already be in guiDic when ResetGUIRect runs, or
 * nothing changes.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

namespace GameBase.EngineImport
{
    /*
     * 自定义异形适配。
     * */
    public class CustomGUIConfig : MonoBehaviour
    {

        // guiName+"_"+rectName
        protected Dictionary<string, GUIRect> guiDic = new Dictionary<string, GUIRect>();

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        // GuiForm自定义异型适配：key(GuiForm_Rect),value(Rect)
        public virtual void RegisterGuiRect()
        {

        }

        // 是否包含该异型配置
        private bool GuiDicContainsKey(string guiRectName, ref string guiFormName)
        {
            string tempKey = string.Format("{0}_{1}", guiFormName, guiRectName);
            if (guiDic.ContainsKey(tempKey))
            {
                return true;
            }

            // GlobalToast克隆到场景中时，加了个克隆后缀，需要去除。
            if (!guiFormName.EndsWith("(Clone)"))
            {
                return false;
            }
            // For example, form "Toast(Clone)" with field "bg" misses on "Toast(Clone)_bg" and
            // then tries "Toast_bg". The stripped name goes back to the caller through ref.
            guiFormName = guiFormName.Substring(0, guiFormName.Length - "(Clone)".Length);
            tempKey = string.Format("{0}_{1}", guiFormName, guiRectName);
            return guiDic.ContainsKey(tempKey);
        }

        /*
         * GuiForm异形适配
         * */
        public void ResetGUIRect(GUIForm guiForm)
        {
            // Only public instance fields are scanned, so private GUIRect fields are never
            // adapted.
            FieldInfo[] fields = guiForm.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            if (null != fields)
            {
                foreach (FieldInfo fi in fields)
                {
                    object obj = fi.GetValue(guiForm);
                    if (null != obj && fi.FieldType.Equals(typeof(GUIRect)))
                    {
                        string name = guiForm.name;
                        if (GuiDicContainsKey(fi.Name, ref name))
                        {
                            GUIRect tempGuiRect = (GUIRect)obj;
                            // Built from the possibly stripped name so it matches the key
                            // GuiDicContainsKey found.
                            string key = string.Format("{0}_{1}", name, fi.Name);

                            GUIRect guiRectFromDic = guiDic[key];
                            // Only Src is taken from the entry, and CalcCurrentRect derives
                            // Current from Src.
                            tempGuiRect.Src = guiRectFromDic.Src;
                        }
                    }
                }
            }
        }
    }
}
