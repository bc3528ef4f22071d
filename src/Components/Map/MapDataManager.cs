/*
 * Lazily created singleton that loads island map state from a local JSON file when it is first
 * used. It keeps changes in memory and writes them back only when Save is called after a change.
 */
using UnityEngine;
using LitJson;
using GameBase;
using GameBase.EngineImport;

namespace Components.Map
{
	public class MapDataManager 
	{
		private const string csFileName = "MapData.txt";

		private TMapData m_Data = new TMapData();

		private bool m_Changed = false;

		static private MapDataManager g_Instance = null;

		private MapDataManager()
		{
			Read();
		}
		
		public static MapDataManager Instance
		{
			get
			{
				if (g_Instance==null)
				{
					g_Instance = new MapDataManager();
				}
				return g_Instance;
			}
		}

		public void Read()
		{
			// Data is cleared first, so a missing or unreadable file leaves an empty map set, not
			// stale entries.
			m_Data.Clear();

			string validFileName = UnityImport.getValidFileName(csFileName);
			string strMapData, errorMessage;
			if (TextFile.readFile(validFileName, out strMapData, out errorMessage))
			{
				try
				{
					m_Data = JsonMapper.ToObject<TMapData>(strMapData);
				}
				catch (JsonException ex)
				{
					TextLog.writeLine(TLogType.ltError, ex.Message);
				}

			}
			else
			{
				TextLog.writeLine(TLogType.ltError, errorMessage);
			}
		}

		public void SetMapInfo(TMapInfo info)
		{
			if (string.IsNullOrEmpty(info.id))
			{
				TextLog.writeLine(TLogType.ltError, "SetMapInfo: Empty");
				return;
			}

			if (!m_Data.data.ContainsKey(info.id))
			{
				m_Data.data[info.id] = new TMapInfo();
			}

			// The entry is marked dirty only when the stored value and the new one differ by !=; a
			// new id always ends up replaced by the given info.
			if (m_Data.data[info.id] != info)
			{
				m_Data.data[info.id] = info;
				m_Changed = true;
			}
		}

		public bool GetMapInfo(string id, out TMapInfo info)
		{
			// On a miss, the caller gets a cleared new TMapInfo and false.
			info = new TMapInfo();
			info.Clear();

			if (m_Data.data.ContainsKey(id))
			{
				info = m_Data.data[id];
				return true;
			}

			return false;
		}

		public void Save()
		{
			if (!m_Changed)
				return;

			// The flag is reset before writing, so a failed write is logged but not retried until
			// the next change.
			m_Changed = false;
            if (m_Data != null && m_Data.data != null)
            {
				string validFileName = UnityImport.getValidFileName(csFileName);

				try
                {
					string json = JsonMapper.ToJson(m_Data);
					string errorMessage;
					if (!TextFile.writeFile(validFileName, json, /*appended*/false, out errorMessage))
					{
						TextLog.writeLine(TLogType.ltError, errorMessage);
					}
				}
                catch (JsonException ex)
                {
					TextLog.writeLine(TLogType.ltError, ex.Message);
				}
			}
		}
	}
}
