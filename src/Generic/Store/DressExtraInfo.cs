/*
 * Holds one clothing item's extra settings and provides copy, reset and comparison helpers for
 * them. It also manages the list of scenes the item may be used in.
 */
using UnityEngine;
using System.Collections.Generic;
using GameBase;
using GameBase.EngineImport;

namespace Generic.Store
{
	public class DressExtraInfo
	{
		public string id;
		/// <summary>
		/// 1 means male and 2 means female; 0 is the cleared default.
		/// </summary>
		public int sex = 0; //1:男，2：女
		public string name;
		
		/// <summary>
		/// Given in milliseconds, counted from purchase; -1 means the item does not expire.
		/// </summary>
		public long val_time; //时效性道具  从购买的那一刻算起所能用的时间，单位为毫秒，非时效性道具为-1
		public long price = 0;//服饰道具的价格定义
		public List<string> scenes = new List<string>();
		
		public int need_level = 0;//需要的等级

		public string sub_type;//该服饰道具所属的主题

		public DressExtraInfo()
		{
		}
		
		public void assign(DressExtraInfo src)
		{
			// The self-assignment guard is needed because clear() would otherwise empty this
			// object before copying from it. A null source leaves the object cleared.
			if (!ReferenceEquals(src, this))
			{
				clear();
				if (src != null)
				{
					id = src.id;
					sub_type = src.sub_type;
					sex = src.sex;
					name = src.name;
					
					val_time = src.val_time;
					price = src.price;
					
					need_level = src.need_level;
					
					scenes.Clear();
					// The scene list is copied element by element, so the two objects never share
					// a list.
					scenes.AddRange(src.scenes);
				}
			}
		}
		
		//根据场景，判断服饰道具能不能在该场景中使用
		public bool getSceneIsSupported(string sceneName)
		{
			// The scene match is exact and case-sensitive.
			return (scenes.IndexOf(sceneName) >= 0);
		}
		//设置服饰道具是否能在该“场景”中使用
		public void setSceneIsSupported(string sceneName, bool isSupported)
		{
			int index = scenes.IndexOf(sceneName);
			if (isSupported)
			{
				// The check prevents adding a scene name twice.
				if (index < 0)
				{
					scenes.Add(sceneName);
				}
			}
			else
			{
				if (index >= 0)
				{
					scenes.RemoveAt(index);
				}
			}
		}
		
		public void clear()
		{
			sub_type = string.Empty;
			id = string.Empty;
			sex = 0;
			name = string.Empty;
			
			val_time = -1;
			price = 0;
			
			need_level = 0;
			
			scenes.Clear();
		}
		
		private static bool isEqualScenes(List<string> x, List<string> y)
		{
			if (ReferenceEquals(x,y))
			{
				return true;
			}
			
			if (x == null || y == null)
			{
				return false;
			}
			
			//let's check every items
			if (x.Count != y.Count)
			{
				return false;
			}
			
			foreach(string sceneName in x)
			{
				if (y.IndexOf(sceneName)<0)
				{
					return false;
				}
			}
			
			return true;
		}

		public static bool isEqualExtraInfos(DressExtraInfo x, DressExtraInfo y)
		{
			if (ReferenceEquals(x, y))
			{
				return true;
			}
			
			if (x ==null || y == null)
			{
				return false;
			}
			
			// Ids, themes and names are compared ignoring case, while the scene names inside
			// isEqualScenes are compared with exact case.
			bool result = SysImport.strIsEqualIgnoreCase(x.id, y.id) 
				 && (x.sex == y.sex)
				 && (x.val_time == y.val_time) 
				 && (x.price == y.price)
				 && (x.need_level == y.need_level)
				 && SysImport.strIsEqualIgnoreCase(x.sub_type, y.sub_type)
				 && SysImport.strIsEqualIgnoreCase(x.name, y.name)
				 && isEqualScenes(x.scenes, y.scenes);
			
			return result;
		}
    }
}
