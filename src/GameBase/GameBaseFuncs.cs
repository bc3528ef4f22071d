/*
 * Static helpers for joining string lists, converting flags, sex and chat-type codes, and scaling
 * a map's user count to a display fraction.
 */
using System.Collections.Generic;

namespace GameBase
{
	public class GameBaseFuncs
	{
		public GameBaseFuncs()
		{
		}
		
		/// <summary>
		/// A null or empty separator joins items directly, and a startIdx at or past the end
		/// returns an empty string.
		/// </summary>
		public static string strListToString(List<string> strList, int startIdx, string separator)
		{
			int strCount = strList.Count;
			var strBuilder = new System.Text.StringBuilder();
			bool isDefSeparator = (null != separator && string.Empty != separator);
			for (int i=startIdx; i<strCount; i++)
			{
				strBuilder.Append(strList[i]);
				if( i < strCount-1)
				{
					if (true == isDefSeparator)
					{
						strBuilder.Append(separator);
					}
				}
			}
			return strBuilder.ToString();
		}
		
		public static string boolToIntStr(bool bVal)
		{
			if (true == bVal)
			{
				return "1";
			}
			return "0";
		}
		
		public static GameBase.TSex intToSex(int sx)
		{
			// Only 0 and 1 are cast; every other value becomes sxFemale.
			if (sx >= 0 && sx < 2)
			{
				return ((GameBase.TSex)sx);
			}
			else
			{
				return GameBase.TSex.sxFemale;
			}
		}
		
		public static string sexToString(GameBase.TSex sx)
		{
			if (GameBase.TSex.sxFemale == sx)
			{
				return "女";
			}
			else if (GameBase.TSex.sxMale == sx)
			{
				return "男";
			}
			else
			{
				return "未知";
			}
		}
		
		/// <summary>
		/// Codes 1 to 3 map to their types; every other code, 0 included, gives ctCommon.
		/// </summary>
		public static GameBase.TChatType intToChatType(int id)
		{
			switch (id)
			{
			case 1:
				return GameBase.TChatType.ctSystem;
			case 2:
				return GameBase.TChatType.ctConsortia;
			case 3:
				return GameBase.TChatType.ctGroup;
			default:
				return GameBase.TChatType.ctCommon;
			}
		}

		//接口定义:客户端调用，根据服务器发来的参数，计算出人数比例
		//客户端调用请传递每个地图的最大人数
		//midPercentage：计算人数比例和地图人数比例时的交界点[0, 1]。
		//比如：midPercentage = 0.5，那么地图人数到达maxUserCount的50%时，人数比例也是50%
		public static float GetMapUserCount(int maxUserCount, int userCount, int midUserCount, float midPercentage)
		{
			// Worked numbers with maxUserCount 500, midUserCount 100 and midPercentage 0.3: 50
			// users give (int)(150*50/100) = 75 in the lower branch and return 0.35. Zero users
			// return 0 without the 0.2 offset, and counts above 99% return 1.2.
			if (userCount == 0)
			{
				return 0f;
			}

			int result = 1;
			if (userCount > maxUserCount * 0.99) // 超过99%,也显示1
			{
				result = maxUserCount;
			}
			else if (userCount > midUserCount)
			{
				//比如midPercentage = 0.3, maxUserCount = 500，所以50%地图表现在15%区域内
				int topMaxUserCount = (int) (maxUserCount * (1-midPercentage));

				// The upper branch follows a quarter circle of radius topMaxUserCount. With 200
				// users, remainderUserCount = 350 - 100 = 250 and otherSide = (int)sqrt(122500 -
				// 62500) = 244, so result = 244 + 150 = 394 and the return is 0.988.
				int remainderUserCount = topMaxUserCount - (userCount - midUserCount);
				int otherSide = (int) System.Math.Sqrt(topMaxUserCount * topMaxUserCount - remainderUserCount * remainderUserCount);

				int temp = otherSide + (int) (maxUserCount * midPercentage);
				result = (temp <= maxUserCount) ? temp : maxUserCount;
			}
			else
			{
				result = (int) (maxUserCount * midPercentage * userCount / midUserCount);
			}

			//实际显示的数目比你看起来的要大0.2，比如下限是0.2
			return (result / (float) maxUserCount) + 0.2f;
		}
	}
}
