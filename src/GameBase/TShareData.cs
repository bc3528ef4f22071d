using UnityEngine;
using GameBase;

namespace GameBase
{
/// <summary>
/// Process-wide store, created on first use of Instance, that passes data between room code and
/// other screens. It holds a seat-to-name map, which RoomController fills on joins. It also holds
/// the latest great-win notice for the current room, which RoomComm stores.
/// </summary>
public class TShareData  {

    private static TShareData m_ShareData = null;
    public static TShareData Instance
    {
        get
        {
            if (m_ShareData == null)
            {
                m_ShareData = new TShareData();
            }
            return m_ShareData;
        }
    }

    // Key: 座位号, Value: PlayerName
	private string[] PlayerNameMap = new string[TOnlineGameInfos.instance().minPlayerCount];

	public string CurServerId
    {
        get;set;
    }

    private TChatInfo m_GreatWinInfo = default(TChatInfo);
    public TChatInfo GreatWinInfo
    {
        get
        {
            return m_GreatWinInfo;
        }
    }

    public void AssginGreatWinInfo(TChatInfo info)
    {
        m_GreatWinInfo.reset();
        m_GreatWinInfo.assgin(info);
    }

    public void ClearGreatWinInfo()
    {
        m_GreatWinInfo.reset();
    }

    public bool HasGreatWinInfo
    {
        get
        {
            // A notice counts as present only when its content is non-empty.
            return !string.IsNullOrEmpty(m_GreatWinInfo.m_Content);
        }
    }

    public TShareData()
	{

	}

    public void PlayerJoin(int seatIndex, string playerName)
    {
        // Seats outside 0 to minPlayerCount minus one are ignored. Unset seats hold null until
        // ClearPlayerNameMap writes empty strings.
        if (seatIndex >= 0 && seatIndex < PlayerNameMap.Length)
        {
            PlayerNameMap[seatIndex] = playerName;
        }
    }

    public void ClearPlayerNameMap()
    {
        for (int i = 0; i < PlayerNameMap.Length; ++i)
        {
            PlayerNameMap[i] = string.Empty;
        }
    }

    public string GetPlayerName(int seatIndex)
    {
        if(seatIndex >= 0 && seatIndex < PlayerNameMap.Length)
        {
            return PlayerNameMap[seatIndex];
        }
        return string.Empty;
    }
}
}
