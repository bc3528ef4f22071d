#region using

using System.Collections.Generic;
using System.Text;
using GameBase;
using UnityEngine;

#endregion

internal class HttpUrlEncode
{
    private List<KeyValuePair<string, string>> m_keyValues = new List<KeyValuePair<string, string>>();

    /// <summary>
    ///   添加键值对
    /// </summary>
    /// <param name="key"> </param>
    /// <param name="value"> </param>
    public void addKeyValue(string key, string value)
    {
        m_keyValues.Add(new KeyValuePair<string, string>(key, value));
    }

    /// <summary>
    /// 取得URL
    /// </summary>
    /// <param name="url">url地址</param>
    /// <returns>传入的url地址和URL地址码拼接。</returns>
    public string getEncodeUrl(string url)
    {
        string escapeKeyValueString = getEscapeKeyValues();
        if (string.IsNullOrEmpty(escapeKeyValueString))
        {
            return url;
        }
        // "?" is always inserted, so url should not already carry a query. For example, pairs
        // (a,1) and (b,"x y") give "url?a=1&b=x+y".
        return string.Format("{0}?{1}", url, escapeKeyValueString);
    }

    /// <summary>
    /// 循环取得URL键值放在stringBuilder里面
    /// </summary>
    /// <returns></returns>
    private string getEscapeKeyValues()
    {
        if (m_keyValues.Count > 0)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < m_keyValues.Count; i++)
            {
                KeyValuePair<string, string> keyValuePair = m_keyValues[i];

                // Only the first pair goes without a leading "&".
                if (i == 0)
                {
                    sb.AppendFormat("{0}={1}", WWW.EscapeURL(keyValuePair.Key), WWW.EscapeURL(keyValuePair.Value));
                }
                else
                {
                    sb.AppendFormat("&{0}={1}", WWW.EscapeURL(keyValuePair.Key), WWW.EscapeURL(keyValuePair.Value));
                }
            }

            return sb.ToString();
        }
        return string.Empty;
    }
}
