/*
 * Holds the extra clothing settings for the whole game in one lazily created singleton, keyed by
 * item id. Creating it loads an encrypted local cache first. If that read fails, it falls back to
 * a JSON text asset in Resources. Lookups by TAvatarItem use the item's combineId as the key.
 * Every real change made through add, delete or the version setter rewrites the whole cache file.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

using GameBase;
using GameBase.EngineImport;
using GameBase.Avatar;

using LitJson;

namespace Generic.Store
{
	/*
	 * 扩展的衣服属性信息，添加项如下
	 * 1、有效时间 val_time<整数，时间限制性服装时有效>
	 * 2、售价 price< 整数 >
	 * 3、场景 scenes<列表>
	*/
	
	public class TDressExtraData
	{
		public string version = "0.0";//先设定个默认值
		public DressExtraInfo[] props;
	}
	
	public class DressExtraConfigs
	{
		private const string DressConfigFileName = "DressConfigCache.dat";
		
		private const string DressConfigForServerFileName = "Components/Store/Resources/DressConfigs.txt";
		
		private static DressExtraConfigs g_DressConfigs = null;
		
		/// <summary>
		/// Filled from the JSON version string; it stays 0 when that string does not parse as a
		/// float.
		/// </summary>
		private float m_Version = 0;
		private Dictionary<string, DressExtraInfo> m_ConfigsDct = new Dictionary<string, DressExtraInfo>();
		
		private DressExtraConfigs()
		{
			read();
		}
		
		public Dictionary<string, DressExtraInfo> DressConfigsDictionary
		{
			get
			{
				return m_ConfigsDct;
			}
		}
		
		private void read()
		{
			string json = string.Empty;
			string configFileName = UnityImport.getValidFileName(DressConfigFileName);
			string errorMsg = string.Empty;
			// A failed read of the encrypted cache, for example on first run, is logged and then
			// replaced by the bundled asset.
			if (CryptoBase64TextFile.readFile(configFileName, Configs.gameKey, out json, out errorMsg))
			{
				parseJsonData(json);
			}
			else
			{
				TextLog.writeLine(TLogType.ltError, errorMsg);
				ReadForEdit();
			}
		}
		
		//用于策划修改时的临时读取
		public void ReadForEdit()
		{
            // Resources.Load takes a name without folder or extension, so only the file name
            // "DressConfigs" is used, resolved against Resources folders.
            string filename = Path.GetFileNameWithoutExtension( DressConfigForServerFileName );
            TextAsset starsDataJson = Resources.Load<TextAsset>(filename);
			
			// A missing asset yields an empty string, which parseJsonData ignores, so the
			// dictionary keeps its earlier contents.
			string json = (starsDataJson!=null) ? starsDataJson.text : string.Empty;
			parseJsonData(json);
		}
		
		public void save(bool isServerConfig)
		{
			
			
			try
			{
				TDressExtraData target = new TDressExtraData();
				
				// Written with two decimals, so a version of 1.5 is stored as "1.50".
				target.version = m_Version.ToString("F2");
				
				target.props = new DressExtraInfo[m_ConfigsDct.Count];
				// The whole dictionary is serialised each time, in its value order, not only the
				// entry that changed.
				m_ConfigsDct.Values.CopyTo(target.props, 0);
				
				//保存到本地，供下次读取
				string json = LitJson.JsonMapper.ToJson(target);
				string localSaveFile = UnityImport.getValidFileName(DressConfigFileName);
				string errorMessage;
				if (!CryptoBase64TextFile.writeFile(localSaveFile, Configs.gameKey, json, false, out errorMessage))
				{
					TextLog.writeLine(TLogType.ltError, errorMessage);
				}
				
				if (isServerConfig)
				{
				}
			}
			catch(System.Exception e)
			{
				TextLog.writeLine(TLogType.ltError, e.Message);
			}
		}
		
		///////////////////////

		public bool exist(TAvatarItem avatarItem)
		{
			return (!string.IsNullOrEmpty(avatarItem.combineId) && m_ConfigsDct.ContainsKey(avatarItem.combineId));
		}
		
		public DressExtraInfo getInfo(TAvatarItem avatarItem)
		{
			// Always returns a new copy, never the stored object, so callers can edit the result
			// without touching the dictionary. Missing items get clear() defaults: price 0, level
			// 0, val_time -1, no scenes and empty strings.
			DressExtraInfo info = new DressExtraInfo();
			info.clear();
			
			if (exist(avatarItem))
			{
				info.assign(m_ConfigsDct[avatarItem.combineId]);
			}
			
			return info;
		}
		
		public void add(TAvatarItem avatarItem, DressExtraInfo info)
		{
			bool needAdd = true;
			
			if (exist(avatarItem))
			{
				// Re-adding settings equal to the stored ones skips both the write and the save.
				needAdd = !DressExtraInfo.isEqualExtraInfos(m_ConfigsDct[avatarItem.combineId], info);
			}
			
			if (needAdd)
			{
				DressExtraInfo anInfo = getInfo(avatarItem);
				anInfo.assign(info);
				
				m_ConfigsDct[avatarItem.combineId] = anInfo;
				
				save(true);
			}
		}
		
		public void delete(TAvatarItem avatarItem)
		{
			if (exist(avatarItem))
			{
				m_ConfigsDct.Remove(avatarItem.combineId);
				save(true);
			}
		}
		
		public bool parseJsonData(string strJson)
		{
			bool result = false;
			
			if (!string.IsNullOrEmpty(strJson))
			{
				m_Version = 0.0f;
				// The old data is dropped before parsing, so a JSON error leaves the dictionary
				// empty and the version at 0.
				m_ConfigsDct.Clear();
				try
				{
					TDressExtraData values = LitJson.JsonMapper.ToObject<TDressExtraData>(strJson);
					float.TryParse(values.version, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out m_Version);
					
					foreach(DressExtraInfo val in values.props)
					{
						// Entries are keyed by the record's own id, which lookups compare to
						// combineId. With duplicate ids, the later entry wins.
						m_ConfigsDct[val.id] =  val;
					}
					
					result = true;
				}
				catch(LitJson.JsonException e)
				{
					TextLog.writeLine(TLogType.ltError, e.Message);
				}
			}
			
			return result;
		}
		
		public float version
		{
			get
			{
				return m_Version;
			}
			set
			{
				// Zero, negative or unchanged values are ignored and cause no save.
				if ((m_Version != value) && (value>0))
				{
					m_Version = value;
					save(true);
				}
			}
		}
		
		public static DressExtraConfigs instance()
		{
			if (g_DressConfigs == null)
			{
				g_DressConfigs = new DressExtraConfigs();
			}
			return g_DressConfigs;
		}
	}
}
