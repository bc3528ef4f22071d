/*
 * Downloads dress extra configuration text from a URL and saves it when DressExtraConfigs accepts
 * it; TDressPropMgr reads names, prices and sub types from that same configuration. The component
 * lives on a prefab loaded from Resources on first access to Instance.
 */
using System.Collections;
using UnityEngine;
using GameBase;

namespace Generic.Store
{
	public class StoreConfigureUpdate : MonoBehaviour
	{
		private const string csStoreConfigureUpdate = "StoreConfigureUpdate";

		private static StoreConfigureUpdate instance = null;
		/// <summary>
		/// Created lazily from the prefab named by csStoreConfigureUpdate, which must carry this
		/// component, or GetComponent returns null.
		/// </summary>
		public static StoreConfigureUpdate Instance
		{
			get
			{
				if (instance == null)
				{
					var mPrefab = Resources.Load<GameObject>(csStoreConfigureUpdate);
					var mObject = (GameObject)Instantiate(mPrefab);
					instance = mObject.GetComponent<StoreConfigureUpdate>();
				}
				return instance;
			}
		}


		IEnumerator DoUpdateStoreConfigure(string url)
		{
			WWW www = new WWW(url);
			yield return www;
			if (www.error == null)
			{
				// A null body becomes an empty string, and surrounding whitespace is trimmed
				// before parsing.
				var text = www.text == null ? string.Empty : www.text.Trim();
				SaveConfigure(text);
			}
			else
			{
				TextLog.writeLine(TLogType.ltError, www.error);
			}
			www.Dispose();
			www = null;
		}

		void SaveConfigure(string text)
		{
			// Saves only after the text parses; otherwise the error is logged and nothing is
			// saved.
			if (DressExtraConfigs.instance().parseJsonData(text))
			{
				DressExtraConfigs.instance().save(false);
			}
			else
			{
				TextLog.writeLine(TLogType.ltError, "StoreConfigure data error!!");
			}
		}

		public void UpdateStroeConfigure(string url)
		{
			StartCoroutine(DoUpdateStoreConfigure(url));
		}

	}


}
