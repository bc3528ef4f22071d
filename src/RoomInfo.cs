/*
 * Writes the version label and the server, bet and room label for the table. Either label may be
 * unassigned, and then its update is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomInfo : MonoBehaviour
{
    public Text Version;
    public Text ServerInfo;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// 更新程序版本号
    /// </summary>
    /// <param name="version"></param>
    public void UpdateVersion(string version)
    {
        // Prefixes the version, so "1.2" shows as "V_1.2".
        if(Version != null)
            Version.text = "V_" + version;
    }
    /// <summary>
    /// 更新服务器房间信息
    /// </summary>
    /// <param name="serverName">服务器名称</param>
    /// <param name="bet">注码</param>
    /// <param name="roomId">房间号</param>
    public void UpdateServerInfo(string serverName, string bet, string roomId)
    {
        if (ServerInfo != null)
        {
            // The three values are joined with two spaces between each.
            ServerInfo.text = string.Format("{0}  {1}  {2}", serverName, bet, roomId);
        }
    }

}
