/*
 * Holds the login parameters passed at launch and builds them from JSON with LitJson, which
 * matches the JSON keys to the public field names.
 */
using System;
using System.Reflection;
using LitJson;

namespace GameBase
{
    /// <summary>
    /// 登录程序执行参数
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
	public class TLoginStartupParams
	{
		/// <summary>
		/// 用户名
		/// </summary>
		public string user_name = string.Empty;

		/// <summary>
		/// 学习区了的SSO字符串。
		/// user_name和sso_string是登录大厅的必需的。
		/// </summary>
		public string sso_string = string.Empty;

        /// <summary>
        /// 下一个要启动的程序名称列表，已逗号','分隔。
        /// 例如：shutdown,restart,poker,drama
        /// </summary>
        public string next_app_start = string.Empty;

		public TLoginStartupParams()
		{
		}

		public static bool FromJson(string json, out TLoginStartupParams loginParams, out string error)
		{
			// Returns false for null or empty input, for a JsonException (whose message goes to
			// error), or when user_name is empty. In that last case loginParams is still set.
			// Other exception types are not caught.
			loginParams = null;
			error = string.Empty;
            if (!String.IsNullOrEmpty(json))
            {
                try
                {
                    loginParams = JsonMapper.ToObject<TLoginStartupParams>(json);
                    return (loginParams != null && !String.IsNullOrEmpty(loginParams.user_name));
                }
                catch (JsonException e)
                {
                    error = e.Message;
                }
                
            }
			return false;
		}
	}

}
