/*
 * Builds the clothing lists for the shop in two stages. getDressesMap walks every mesh category
 * for one sex and keeps only items whose extra configuration lists the given scene. getAssortMap
 * then sorts each category's list in place by a priority made from the player's money and grade
 * against each item's price and needed level. Finally, it splits every category into theme
 * (sub_type) buckets. Both stages read DressExtraConfigs.instance(), so that singleton's data
 * decides both which items appear and the order they appear in.
 */
using System.Collections.Generic;

using LitJson;


using GameBase;
using GameBase.EngineImport;

using GameBase.Avatar;


namespace Generic.Store
{
	//衣服属性指定
	public class TDressesMap
	{
		public Dictionary<string, List<TAvatarItem>> Map = new Dictionary<string, List<TAvatarItem>>();
		
		public TDressesMap()
		{
		}
		
		public void Add(string category, TAvatarItem item)
		{

			// A key that exists but maps to null is treated like a missing key and gets a fresh
			// list, so the Add below never meets a null list.
			if (!Map.ContainsKey(category) || (Map[category]==null))
			{
				Map[category] = new List<TAvatarItem>();
			}
			
			Map[category].Add(item);
		}
		
		//参照用
		public List<TAvatarItem> getRefAvatarItems(string category)
		{
			if (Map.ContainsKey(category))
			{
				// Hands back the stored list itself, so a caller that sorts or edits it changes
				// this map.
				return Map[category];
			}
			return null;
		}
	}
	
	//衣服属性指定和根据主題（sub_type）分类
	public class TAssortDressesMap
	{
		private const string csDefSubType = "DefSubType";
		
		public Dictionary<string, TDressesMap> AssortMap = new Dictionary<string, TDressesMap>();
		
		public TAssortDressesMap()
		{
			
		}
		
		//把衣服属性配置归类
		public void Add(string category, List<TAvatarItem> items)
		{
			// Null or empty input is skipped before any category entry is created, so an empty
			// category never appears in AssortMap.
			if ((items == null) || (items.Count<=0))
			{
				return;
			}
			
			if (!AssortMap.ContainsKey(category))
			{
				AssortMap[category] = new TDressesMap();
			}
			
			TDressesMap map = AssortMap[category];
			
			for(int i=0; i<items.Count; ++i)
			{
				//提取衣服属性扩展数据配置表里对应的扩展数据
				DressExtraInfo info = DressExtraConfigs.instance().getInfo(items[i]);
				
				// getInfo returns a cleared record with an empty sub_type for an item that has no
				// configuration, so such items fall into the default bucket.
				string subType = info.sub_type;
				if (string.IsNullOrEmpty(subType))
				{
					subType = csDefSubType;
				}
				
				if (!map.Map.ContainsKey(subType))
				{
					map.Map[subType] = new List<TAvatarItem>();
				}
				
				//放进subType下，这样就分开了
				map.Map[subType].Add(items[i]);
			}
			
		}
		
		//参照用
		public List<TAvatarItem> getRefAvatarItems(string category, string subType)
		{
			if (string.IsNullOrEmpty(subType))
			{
				subType = csDefSubType;
			}
			
			if (AssortMap.ContainsKey(category) && AssortMap[category].Map.ContainsKey(subType))
			{
				return AssortMap[category].Map[subType];
			}

			return null;
		}
	}
	
	public class DressConfigsUtil
	{
		/*
		 * 根据服饰道具和场景ID判断该服饰道具在在该场景中能否被使用
		*/
		public static bool getIsSupportedDress(TAvatarItem item, string scenesId)
		{
			if (DressExtraConfigs.instance().exist(item))
			{
				DressExtraInfo info = DressExtraConfigs.instance().getInfo(item);
				return info.getSceneIsSupported(scenesId);
			}
			
			return false;
		}
		
		/*
		 * 计算x相对于y的权重，x或y为0时返回1
		*/
		private static float weight(float x, float y)
		{
			// Returns a score in the range 0..1 by one of two formulas. When x covers y the score
			// is 1 - y/x: money 1000 against price 250 gives 0.75. Otherwise the score is 1 -
			// 0.9*x/y: money 300 against price 400 gives 0.325. When both values are 0 the first
			// branch returns 1.
			if (x >= y)
			{
				return x==0 ? 1 : (1.0f - y / (float)x);
			}
			
			return y==0 ? 1 : (1.0f - (float)x / (float)y * 0.9f);
		}
		
		/*
		 * 根据提价和权重计算优选级数，视觉处理服饰的排列顺序
		*/
		private static float getPriority(int grade, long money, TAvatarItem info)
		{
			//money权重
			float weight_money = 0.55f;
			DressExtraInfo anInfo = DressExtraConfigs.instance().getInfo(info);
			float money_weight = weight(money, anInfo.price);
			float grade_weight = weight(grade, anInfo.need_level);
			// Money carries 55% and level carries 45%: a money weight of 0.75 and a level weight
			// of 1 give 0.4125 + 0.45 = 0.8625.
			return money_weight * weight_money + grade_weight * (1 - weight_money);
		}
		
		private static int compareDresses(int grade, long money, TAvatarItem info1, TAvatarItem info2)
		{
			float priority_1 = getPriority(grade, money, info1);
			float priority_2 = getPriority(grade, money, info2);
			// Returns a result in ascending order, so List.Sort places lower-priority items first.
			// Priorities are recomputed, with a config lookup, on every comparison.
			if (priority_1 > priority_2)
			{
				return 1;
			}
			else if (priority_1 < priority_2)
			{
				return -1;
			}
			
			return 0;
		}
		
		private static void Sort(TDressesMap map, int grade, long money)
		{
			if (map == null)
			{
				return;
			}
			// Only the list contents are reordered, not the dictionary, so enumerating Keys while
			// sorting is allowed.
			foreach(string category in map.Map.Keys)
			{
				if (map.Map[category] != null)
				{
					map.Map[category].Sort(delegate(TAvatarItem info1, TAvatarItem info2) { 
						return compareDresses(grade, money, info1, info2); 
					});
				} // end of if
			}
		}
		
		/***
		 * 获取能在场景scenesId中使用的服饰道具
		***/
		public static TDressesMap getDressesMap(TSex sx, string scenesId)
		{
			TDressesMap map = new TDressesMap();
			foreach(string category in TAvatarDefinitions.MeshCategories)
			{
				List<TAvatarItem> items = GameBase.Avatar.TCharacterCategories.getReferenceAvatars(sx, category);
				if (items != null && items.Count > 0)
				{
					for(int i = 0; i < items.Count; ++i)
					{
						//过滤服饰道具，得到能在场景scenesId中使用的服饰道具
						if (getIsSupportedDress(items[i], scenesId))
						{
							map.Add(category, items[i]);
						}
					}
				}
			}
			return map;
		}
		
		/***
		 * 把服饰道具归组排序
		***/
		public static TAssortDressesMap getAssortMap(TDressesMap map, int grade, long money)
		{
			if (map == null)
			{
				return null;
			}
			// Sorts the caller's map in place before grouping; the passed TDressesMap is changed
			// as a side effect.
			Sort(map, grade, money);

			TAssortDressesMap map2 = new TAssortDressesMap();

			foreach(string category in map.Map.Keys)
			{
				List<TAvatarItem> avatarItems = map.getRefAvatarItems(category);
				//对不同大类进一步根据服饰主题细分
				map2.Add(category, avatarItems);
			}
			
			return map2;
		}
	}
}
