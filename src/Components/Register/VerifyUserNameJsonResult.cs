/*
 * Holds a username-check reply as nested plain objects: the result, then an error record with a
 * numeric code and a message, then the suggestion data.
 */
using System;

namespace Components.Register
{
    /// <summary>
    /// 用户名验证("username-suggests")的返回结果。
    /// 用户名是否可用放在error.data中返回。
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true, Feature="all", ApplyToMembers=true)]
    public class VerifyUserNameJsonResult
    {
        public string id = string.Empty;

        /// <summary>
        /// Stays null unless something fills it, so callers must check it before reading data.
        /// </summary>
        public VerifyUserNameError error;
    }

    /// <summary>
    /// 用户名验证返回的出错信息。
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true, Feature="all", ApplyToMembers=true)]
    public class VerifyUserNameError
    {
        public int code;

        public string message = string.Empty;

        /// <summary>
        /// 用户名是否可用，以及可用的推荐用户名。
        /// </summary>
        public VerifyUserSubData data;
    }
}
