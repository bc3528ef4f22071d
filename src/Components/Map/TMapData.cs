/*
 * Serialisable container for saved island map state, keyed by map id, with a format version
 * string.
 */
using System.Collections.Generic;

namespace Components.Map
{
	public class TMapData
	{
		public Dictionary<string, TMapInfo> data = new Dictionary<string, TMapInfo>();
		public string version = "1.0";

		public TMapData()
        {
        }
        
		//clear the class data
		public void Clear()
		{
			if (data != null)
			{
				data.Clear();
			}
			// Clear resets the version to the default as well as the entries.
			version = "1.0";
		}
	}
}
