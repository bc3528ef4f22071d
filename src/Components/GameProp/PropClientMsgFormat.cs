/*
 * Builds item request messages as string lists: the first element is the request ID and the second
 * the item ID, the List<string> form that SendData takes. Example: formatRequestToLaunch("12")
 * gives ["<c_equiped_launch_prop>", "12"].
 */
using System.Collections.Generic;

namespace Components.GameProp
{
	public class PropClientMsgFormat
    {
        // 客户端到服务端的消息
        public const string cgPropLaunch       = "<c_equiped_launch_prop>";        // 发射
        public const string cgPropUpgrade      = "<c_equiped_upgrade_prop>";       // 升级
        public const string cgPropQueryStatus  = "<c_query_prop_status>";          // 查询
        public const string cgPropResurrection = "<c_equiped_resurrection_prop>";  // 复活

        // 参数必须为string，不要使用其它类型
        public static List<string> generatorRequest(params string[] items)
        {
            // Copies the arguments in order; with no arguments the result is an empty list.
            List<string> retData = new List<string>();
            foreach (string item in items)
            {
                retData.Add(item);
            }
            return retData;
        }

        // 格式化发射请求
        public static List<string> formatRequestToLaunch(string propID)
        {
            return generatorRequest(cgPropLaunch, propID);
        }

        // 格式化升级请求
        public static List<string> formatRequestToUpgrade(string propID)
        {
            return generatorRequest(cgPropUpgrade, propID);
        }

        /// <summary>
        /// Status query request, with the same two-element layout as the others.
        /// </summary>
        public static List<string> formatRequestToQueryStatus(string propID)
        {
            return generatorRequest(cgPropQueryStatus, propID);
        }

        // 格式化复活请求
        public static List<string> formatRequestToResurrection(string propID)
        {
            return generatorRequest(cgPropResurrection, propID);
        }
    }
}
