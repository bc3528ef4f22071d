/*
 * Two inspector-driven MonoBehaviours. AIConfigs carries a computer opponent's name, gender,
 * avatar mesh and material ids, skill level and preference weights. AndroidGuiRectCfg holds
 * hand-placed screen rectangles for several menus and lives as a persistent prefab instance
 * created on first access. That instance then publishes its public GUIRect fields by field name
 * into the inherited guiDic for lookup.
 */
using System;
using UnityEngine;
using GameBase;
using GameBase.EngineImport;
using ScripCardType;

public class AIConfigs : MonoBehaviour {

    public string m_AIName;
    public GameBase.TSex m_Gender;
    public int m_MeshEyeId = 0;
    public int m_MeshSkinId;
    public int m_MeshClothId;
    public int m_MeshHairId;
    public int m_MatEyeId = 0;
    public int m_MatSkinId;
    public int m_MatClothId;
    public int m_MatHairId;

	public bool m_IsRandomAvatar = true;
	
	
	public ChinesePokerAI.TLevelValue m_Level= ChinesePokerAI.TLevelValue.kAILevel_beginner;
  
	/// <summary>
	/// Always 18 slots; values set in the inspector replace these zero defaults.
	/// </summary>
	public float[] m_Preferences = new float[18];
}

/**
 *定制出款式特殊的gui的rect配置项,因为过于特殊，硬编码支持，所以不写json配置文件去读
 */
public class AndroidGuiRectCfg : CustomGUIConfig
{
    public const string csAndroidGuiRectCfgPrefabName = "AndroidGuiRectCfg";
    #region OperationMgr中定义的按钮区域
    public GUIRect OperationMgr_m_OperationBackGUIRect;
    public GUIRect OperationMgr_m_BtnQuitRltvGUIRect;
    public GUIRect OperationMgr_m_BtnStoreRltvGUIRect;
    public GUIRect OperationMgr_m_NewDressStoreRltvGUIRect;
    public GUIRect OperationMgr_m_BtnMapRltvGUIRect;
    public GUIRect OperationMgr_m_BtnSoundRltvGUIRect;
    public GUIRect OperationMgr_m_BtnReloginGUIRect;
    public GUIRect OperationMgr_m_BtnPurchaseRltvGUIRc;
    #endregion
    #region RechargeGUI中定义的按钮区域
    /// <summary>
    /// Plain Rect fields like this one are never registered in guiDic; only GUIRect fields are.
    /// </summary>
    public Rect RechargeGUI_m_BtnExitRltvRect = new Rect(795, -5, 67.5f, 46.5f);
    #endregion
    #region DressStoreGUI中定义的按钮区域
    public GUIRect DressStoreGUI_m_BtnExitGUIRect;
    #endregion

    #region CreateAvatarGUI中定义的按钮区域
    public Rect CreateAvatarGUI_m_BtnExitRc = new Rect(947, -3, 67.5f, 46.5f);
    public Rect CreateAvatarGUI_m_BtnNextRltvRect;
    public Rect CreateAvatarGUI_m_BtnPrevRltvRect;
    #endregion

    private static AndroidGuiRectCfg instance = null;

    public static AndroidGuiRectCfg Instance
    {
        get
        {

            // If the prefab is missing from Resources, null is returned and the next access tries
            // to load it again.
            if (instance == null)
            {
                GameObject tempT = Resources.Load(csAndroidGuiRectCfgPrefabName) as GameObject;
                if (tempT != null)
                {
                    GameObject obj = GameObject.Instantiate(tempT, Vector3.zero, Quaternion.identity) as GameObject;
                    // The instance survives scene loads, so one copy serves the whole session.
                    GameObject.DontDestroyOnLoad(obj);
                    instance = obj.GetComponent<AndroidGuiRectCfg>();
                    // Registration runs once here, right after the component is fetched, so
                    // lookups through guiDic work as soon as Instance returns.
                    instance.RegisterGuiRect();
                }
            }
            return instance;
        }
    }

    public override void RegisterGuiRect()
    {
        // Reflection picks up only public instance fields declared on this type or inherited, so
        // private fields are skipped.
        var fields = this.GetType().GetFields(System.Reflection.BindingFlags.Instance
            | System.Reflection.BindingFlags.Public);
        if (fields == null)
        {
            return;
        }
        foreach (var field in fields)
        {
            var v = field.GetValue(this);
            // Matches the exact field type and skips names already present, so a second call adds
            // nothing and Dictionary.Add never sees a duplicate key.
            if (v != null
                && field.FieldType.Equals(typeof(GameBase.EngineImport.GUIRect))
                && !this.guiDic.ContainsKey(field.Name))
            {
                this.guiDic.Add(field.Name, (GameBase.EngineImport.GUIRect)v);
            }
        }
    }
}
