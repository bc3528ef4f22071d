/*
 * Hands out increasing integer ids and remembers the latest one per key, so a caller can tell
 * whether the id it holds is still the newest for that key. Unlike VerifyUser's static counter,
 * each instance counts separately.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameBase
{
    /// <summary>
    /// Transaction ID
    /// </summary>
    public class TransactionId
    {
		
		private int m_sectionId = 0;
		
		/// <summary>
		/// TransactionId的pool
		/// </summary>
		private Dictionary<string, int> SectionMap = new Dictionary<string, int>();
		
        /// <summary>
        /// TransactionId
        /// </summary>
        /// <returns></returns>
        public int SectionId
		{
		    get 
			{ 
				// Post-increment, so the first read returns 0.
				return m_sectionId++;
			}
		}
		
        /// <summary>
        /// 取得TransactionId
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetSectionId(string key)
		{
		    if (SectionMap.ContainsKey(key))
			{
			    return SectionMap[key];
			}
			// Returns -1 for keys never created.
			return -1;
		}

        /// <summary>
        /// 依傳入的key建立TransactionId
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int CreateSectionId(string key)
		{
			SectionMap[key] = this.SectionId;
			return SectionMap[key];
		}
        public static int GetNextTransactionId(int current)
        {
            // Wraps before the maximum: from int.MaxValue - 1 or above the next id is 0, otherwise
            // it is current + 1, so 5 gives 6.
            current = (current >= int.MaxValue - 1) ? 0 : current + 1;
            return current;
        }
    }
}
