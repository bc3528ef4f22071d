/*
 * Builds the HTTP pieces for JSON-over-POST calls to the SSO service: a URL carrying the token as
 * a query parameter, a JSON header set, and Unity WWW requests whose body is the encoded JSON
 * text. GetGenericPostWWW serializes an id and parameters through GenericRequest.ToJson and hands
 * the text to GetGenericJsonPostWWW. That method logs the text, adds headers and starts the
 * request. CorrectSSOLoginInfo lower-cases credentials so that every caller compares and hashes
 * the same form.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace GameBase
{
    public class GenericRequestUtil
    {
        /// <summary>
        /// Appended verbatim after the base URL. For example, base "base" with token "abc" becomes
        /// "base?token=abc".
        /// </summary>
        public const string csTokenUrlFormat = "?token={0}";
        /// <summary>
        /// 取得Generic Header
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private static Dictionary<string, string> getGenericHeader(string parameters)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");
            // Content-Length is the string's character count, and a null body gives 0.
            int length = parameters == null ? 0 : parameters.Length;
            headers.Add("Content-Length", length.ToString());
            return headers;
        }
        /// <summary>
        /// Header dictionary轉String
        /// </summary>
        /// <param name="headers"></param>
        /// <returns></returns>
        public static string HeaderToString(Dictionary<string, string> headers)
        {
            // Null headers give an empty string. Otherwise pairs are joined as key=value with '&',
            // so {a:1, b:2} gives "a=1&b=2".
            if (headers == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            string splitStr = "&";
            foreach (KeyValuePair<string, string> kv in headers)
            {
                sb.AppendFormat("{0}={1}{2}", kv.Key, kv.Value, splitStr);
            }
            if (sb.Length > 0)
            {
                // Drops the trailing '&' added after the last pair.
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }
        /// <summary>
        /// 取得Generic POST URL
        /// </summary>
        /// <param name="url"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public static string GetGenericPostUrl(string url, string token)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(url);
            sb.AppendFormat(csTokenUrlFormat, token);
            return sb.ToString();
        }
        /// <summary>
        /// 取得Generic Json的WWW
        /// </summary>
        /// <param name="url"></param>
        /// <param name="paramsString"></param>
        /// <returns></returns>
        public static WWW GetGenericJsonPostWWW(string url, string paramsString, bool cleanCookie)
        {
            TextLog.writeLine(TLogType.ltAssert, paramsString);
            Dictionary<string, string> headers = getGenericHeader(paramsString);
            if (cleanCookie == true)
            {
                // Adds an empty Cookie header on request. The login-start call in VerifyUser asks
                // for this.
                headers.Add("Cookie", string.Empty);
            }
            // The body bytes come from SysImport.getDefaultEncoding(). Supplying a body makes WWW
            // send a POST.
            return new WWW(url, SysImport.getDefaultEncoding().GetBytes(paramsString), headers);
        }
        /// <summary>
        /// 取得使用Generic Json的WWW
        /// </summary>
        /// <param name="url"></param>
        /// <param name="id"></param>
        /// <param name="objectParams"></param>
        /// <returns></returns>
        public static WWW GetGenericPostWWW(string url, string id, object[] objectParams, bool cleanCookie = false)
        {
            // The id is passed to ToJson twice, as formatLoginPostData also does for the login
            // request.
            return GetGenericJsonPostWWW(url, GenericRequest.ToJson(id, id, objectParams), cleanCookie);
        }
        /// <summary>
        /// 修正SSO登入資訊
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public static void CorrectSSOLoginInfo(ref string userName, ref string password)
        {
            // Null or empty values are left as they are. The password is lower-cased before
            // hashing, so passwords that differ only in case are treated as equal.
            if (!string.IsNullOrEmpty(userName))
            {
                userName = userName.ToLower();
            }
            if (!string.IsNullOrEmpty(password))
            {
                password = password.ToLower();
            }
        }
    }
}
