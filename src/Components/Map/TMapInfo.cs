/*
 * 单个岛屿地图的信息：名称、难度(倍数)与悟性要求(限制)，按id保存在MapData.txt中。
 */
namespace Components.Map
{
	public class TMapInfo
	{
		/// <summary>
		/// 地图id。
		/// </summary>
		public string id = string.Empty;

		/// <summary>
		/// 地图名称。
		/// </summary>
		public string name = string.Empty;

		/// <summary>
		/// 难度（倍数）。
		/// </summary>
		public long multiple;

		/// <summary>
		/// 悟性要求。
		/// </summary>
		public long limit;

		//clear the class data
		public void Clear()
		{
			id = string.Empty;
			name = string.Empty;
			multiple = 0;
			limit = 0;
		}
	}
}
