/*
 * Drives an on-screen editor for extra shop data on avatar dress items, drawing its controls with
 * immediate-mode GUI each frame. Sex and category pick a list of dress items, and arrows step
 * through it. Each step rebuilds the preview avatar with only that item and loads any stored extra
 * info for it, or empties the buffer. The fields then edit that buffer. Save and Delete write it
 * to, or remove it from, the DressExtraConfigs singleton. A version number is edited and saved on
 * its own.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using GameBase;
using GameBase.Avatar;
using GameBase.EngineImport;

using Generic.Store;

public class DressConfig : MonoBehaviour {
	/// <summary>
	/// Loaded from the config singleton in Awake; edits stay local until Save Version is pressed.
	/// </summary>
	private float m_Version = 0.0f;

	public BaseCharacter m_Avatar;
	
	public GUIStyle m_ListStyle;
	public GUIStyle m_ListCaptionStyle;
	
	public Rect m_SexRc;
	public Rect m_CategoriesRc;
	public Rect m_SubTypeRc;
	public Rect m_MeshesRc;
	
	public Rect m_BtnNextRc;
	public Rect m_BtnPrevRc;
	public Rect m_BtnSaveRc;
	public Rect m_BtnDeleteRc;
	
	public Rect m_CategoryInfoRc;
	public GUIStyle m_CategoryInfoStyle;
	
	public Vector2 m_NameRc;
	public Rect m_NameCaptionRc;
	
	public Rect m_RemainDateCaptionRc;
	public Vector2 m_RemainDateRc;
	
	public Rect m_PriceCaptionRc;
	public Vector2 m_PriceRc;
	
	public Rect m_LimitLevelCaptionRc;
	public Vector2 m_LimitLevelRc;
	
	public Rect m_VersionCaptionRc;
	public Vector2 m_VersionRc;
	public Rect m_VersionSaveRc;
	
	/// <summary>
	/// Rect of the first scene toggle; the other two are stacked below it, each shifted down by its
	/// height.
	/// </summary>
	public Rect m_SceneSrcRect;
	
	private Texture2D m_SelTex;
	
	private TSex m_Sex = TSex.sxFemale;
	
	/// <summary>
	/// Index of the previewed item in the current dress list; -1 means none yet, which makes
	/// showDressInfo load item 0.
	/// </summary>
	private int m_DressIndex = -1;
	
	/// <summary>
	/// Selected entry in TAvatarDefinitions.MeshCategories; -1 means no category, and then no item
	/// panel is drawn.
	/// </summary>
	private int m_CategoryEntry = -1;
	private int m_SubTypeEntry = -1;
	
	/// <summary>
	/// Working copy of the selected item's extra info that every field edits in place; Save hands
	/// it to the config store.
	/// </summary>
	private DressExtraInfo m_ExtraInfo = new DressExtraInfo();
	
	/// <summary>
	/// Key of the third scene toggle.
	/// </summary>
	private const string csSandRewardDress = "SandReward";
    private void Awake()
    {
        // Configs are loaded and the version is read before anything can edit them.
        DressExtraConfigs.instance().ReadForEdit();
		m_Version = DressExtraConfigs.instance().version;
		
        clearCurCategoryCfg();
		
        initListStyle();
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// The sex button runs first, so a toggle resets category and item before the lists below are
	/// drawn in the same pass. The item panels appear only when a category is chosen and has at
	/// least one item; the version controls are always drawn.
	/// </summary>
	private void OnGUI()
	{
		bool sexChanged;
		
		changeSex(out sexChanged);
		
		//选项
		if (Popup.List(m_ListCaptionStyle, "Category", 
			m_CategoriesRc, ref m_CategoryEntry, TAvatarDefinitions.MeshCategories, m_ListStyle, m_SelTex))
		{
			// Picking another category drops the previewed item, so the next block starts again at
			// item 0.
			clearCurCategoryCfg();
		}
		
		//显示服饰信息
		TCharacterCategories categories = TCharacterCategories.getPrefabCategories(m_Sex);
		
		if (m_CategoryEntry >= 0)
		{
			string category = TAvatarDefinitions.MeshCategories[m_CategoryEntry];
			
			List<TAvatarItem> dressArray = TCharacterCategories.getReferenceAvatars(m_Sex, category);
			
			if (dressArray != null && dressArray.Count > 0)
			{
				showDressInfo(categories, dressArray);
				editExtraInfo(categories, dressArray);
				
				if (category == "cloth")
				{
					editClothSubType();
				}
				
				editSceneConfigs();
				
				addOrRemoveExtraInfo(dressArray);
			}
		}
		
		updateVersion();
	}
	
	private void updateVersion()
	{
		GUI.Label(m_VersionCaptionRc, "Version: ");
		
		// int.TryParse, long.TryParse and float.TryParse set their output to 0 on failure, so in
		// this and the other fields an empty or invalid entry becomes 0.
		Rect rc = getGernericRectByCaption(m_VersionCaptionRc, m_VersionRc);
		
		string sText = GUI.TextField(rc, m_Version.ToString("F1")).Trim();
		
		float.TryParse(sText, out m_Version);
		
		if (GUI.Button(m_VersionSaveRc, "Save Version"))
		{
			DressExtraConfigs.instance().version = m_Version;
		}
	}
	
	private void editClothSubType()
	{
		string[] names = TAvatarDefinitions.FemaleClothSubTypes;
		
		if (m_Sex == TSex.sxMale)
		{
			names = TAvatarDefinitions.MaleClothSubTypes;
		}
		
		// Recomputed every frame from the stored sub_type, so the popup follows whatever info was
		// loaded; an unknown or empty sub_type gives -1.
		m_SubTypeEntry = Array.IndexOf(names, m_ExtraInfo.sub_type);
		
		if (Popup.List(m_ListCaptionStyle, "SubType", m_SubTypeRc, ref m_SubTypeEntry, names, m_ListStyle, m_SelTex))
		{
			m_ExtraInfo.sub_type = names[m_SubTypeEntry];
		}
	}
	
	private void editSupportedScenes(Rect itemRect, string scenes)
	{
		bool isSupported = m_ExtraInfo.getSceneIsSupported(scenes);
		
		isSupported = GUI.Toggle(itemRect, isSupported, scenes);
		
		m_ExtraInfo.setSceneIsSupported(scenes, isSupported);
	}
	
	/// <summary>
	/// Step of m_SceneSrcRect.height: with y 300 and height 20, the toggles sit at 300, 320 and
	/// 340.
	/// </summary>
	private void editSceneConfigs()
	{
		Rect rect = m_SceneSrcRect;
		
		editSupportedScenes(rect, "SilverDressStore");
		
		rect.y += m_SceneSrcRect.height;
		editSupportedScenes(rect, "CreateAvatar");
		
		rect.y += m_SceneSrcRect.height;
		editSupportedScenes(rect, csSandRewardDress);
	}
	
	private void showDressInfo(TCharacterCategories categories, List<TAvatarItem> dressArray)
	{
		string category = TAvatarDefinitions.MeshCategories[m_CategoryEntry];

        // No item chosen yet: preview the first one, which also sets m_DressIndex.
        if(m_DressIndex < 0 && dressArray.Count > 0)
            updateCharacter(category, dressArray, 0);
		
        int index = m_DressIndex;
        
        bool htmp = GUI.enabled;
        // Each arrow is disabled at its end of the list, and GUI.enabled is put back afterward so
        // later controls are unaffected.
        GUI.enabled = index > 0 && dressArray.Count > 0;
		if (GUI.Button(m_BtnPrevRc, "<<"))
		{
			index--;
		}
		
        GUI.enabled = index < (dressArray.Count - 1) && dressArray.Count > 0;
		if (GUI.Button(m_BtnNextRc, ">>"))
		{
			index++;
		}
        GUI.enabled = htmp;

        // The preview is rebuilt only when an arrow actually moved the index.
        if (index >= 0 && index < dressArray.Count && index != m_DressIndex)
        {
			updateCharacter(category, dressArray, index);
        }
		
		string s = string.Format("TotalCount: {0}, Selected Index: {1}", dressArray.Count, m_DressIndex);
		
		GUI.Label(m_CategoryInfoRc, s, m_CategoryInfoStyle);
	}
	
	private void addOrRemoveExtraInfo(List<TAvatarItem> dressArray)
	{
        if (m_DressIndex >= 0 && m_DressIndex < dressArray.Count)
        {
            if (GUI.Button(m_BtnSaveRc, "Save"))
            {
				// The current sex is written into the info just before it is stored.
				m_ExtraInfo.sex = (int)m_Sex;
                DressExtraConfigs.instance().add(dressArray[m_DressIndex], m_ExtraInfo);
            }
			
			bool htmp = GUI.enabled;
			// Delete is clickable only when the item already has stored info.
			GUI.enabled = DressExtraConfigs.instance().exist(dressArray[m_DressIndex]);
            if (GUI.Button(m_BtnDeleteRc, "Delete"))
            {
                DressExtraConfigs.instance().delete(dressArray[m_DressIndex]);
				
				m_ExtraInfo.clear();
            }
			GUI.enabled = htmp;
        }
	}
	
	/// <summary>
	/// Places the content field right of its caption with the given width and height: caption (10,
	/// 20, 80, 24) and size (120, 24) give (90, 20, 120, 24).
	/// </summary>
	private Rect getGernericRectByCaption(Rect captionRect, Vector2 cotentRect)
	{
		Rect rect = captionRect;
		
		rect.x += captionRect.width;
		rect.width = cotentRect.x;
		rect.height = cotentRect.y;
		
		return rect;
	}
	
	private void editExtraInfo(TCharacterCategories categories, List<TAvatarItem> dressArray)
	{
		//Name
		GUI.Label(m_NameCaptionRc, "Name: ");
		
		Rect rc = getGernericRectByCaption(m_NameCaptionRc, m_NameRc);
		
        m_ExtraInfo.name = GUI.TextField(rc, m_ExtraInfo.name).Trim();
		
		//RemainDate
		GUI.Label(m_RemainDateCaptionRc, "RemainDate: ");
		
		Rect rect = getGernericRectByCaption(m_RemainDateCaptionRc, m_RemainDateRc);
		
		// The field shows days while val_time holds milliseconds; 86400000 is one day, so entering
		// 3 stores 259200000, and 0, a negative or unparsable text stores -1.
		int remainDate = GameBase.SysImport.millisecondCeilToDay(m_ExtraInfo.val_time);

		string sText = GUI.TextField(rect, remainDate.ToString()).Trim();
		
		int remainDateValue;
		
		int.TryParse(sText, out remainDateValue);
		
		if (remainDateValue > 0)
        {
			m_ExtraInfo.val_time = remainDateValue * 86400000L;
        }
        else
        {
            m_ExtraInfo.val_time = -1;
        }
		
		//Price
		GUI.Label(m_PriceCaptionRc, "Price: ");
		
		Rect prices = getGernericRectByCaption(m_PriceCaptionRc, m_PriceRc);
		
		string priceString = GUI.TextField(prices, m_ExtraInfo.price.ToString()).Trim();
		
		long.TryParse(priceString, out m_ExtraInfo.price);
		
		//need_level
		GUI.Label(m_LimitLevelCaptionRc, "LimitLevel: ");
		
		Rect rect_level = getGernericRectByCaption(m_LimitLevelCaptionRc, m_LimitLevelRc);
		
		string sValText = GUI.TextField(rect_level, m_ExtraInfo.need_level.ToString()).Trim();
		
		int.TryParse(sValText, out m_ExtraInfo.need_level);
	}
	
	/// <summary>
	/// Builds a fresh avatar type holding only this category's item, so the preview shows that
	/// single piece. The buffer is then replaced by the stored info when one exists, or emptied
	/// otherwise.
	/// </summary>
	private void updateCharacter(string category, List<TAvatarItem> dressArray, int dressIndex)
	{
		m_DressIndex = dressIndex;
		
		TAvatarType avatarType = new TAvatarType();
		avatarType.clear();
		
		TextLog.writeLine(TLogType.ltAssert, dressArray[m_DressIndex].combineId);
		avatarType.setAvatarItemByCategory(category, dressArray[m_DressIndex]);
		
		m_Avatar.createAvatar(m_Sex, avatarType);
		
        if (DressExtraConfigs.instance().exist(dressArray[m_DressIndex]))
        {
			m_ExtraInfo = DressExtraConfigs.instance().getInfo(dressArray[m_DressIndex]);
        }
        else
        {
			m_ExtraInfo.clear();
        }
	}
	
	/// <summary>
	/// Resets the preview, the buffer and the item index together, so no info from the previous
	/// selection is carried over.
	/// </summary>
	private void clearCurCategoryCfg()
	{
		m_Avatar.clearAll();
		
		m_ExtraInfo.clear();
		
		m_DressIndex = -1;
	}
	
	/// <summary>
	/// Flips between female and male and clears the category and sub-type choices along with the
	/// current item.
	/// </summary>
	private void changeSex(out bool sexChanged)
	{
		sexChanged = false;
		
		//SexButton
		if (GUI.Button(m_SexRc, m_Sex.ToString()))
		{
			if (m_Sex == TSex.sxFemale)
				m_Sex = TSex.sxMale;
			else
				m_Sex = TSex.sxFemale;
			
			m_CategoryEntry = -1;
			m_SubTypeEntry = -1;
			
			clearCurCategoryCfg();
			
			sexChanged = true;
		}
	}
	
	private void initListStyle()
	{
		// A 2x2 white texture serves as the hover background of list entries; a half-transparent
		// one marks the selected entry.
		Texture2D tex = UnityImport.createTexture(2, 2, Color.white);
		
		m_ListStyle.hover.background = tex;
		m_ListStyle.onHover.background = tex;
		
		m_SelTex = UnityImport.createTexture(2, 2, new Color(1, 1, 1, 0.5f));
	}
}
