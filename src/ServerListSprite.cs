/*
 * Shows a server list six per page across a fixed set of ServerInfoSprite cells, marks the
 * last-logon server and forwards cell clicks as OnSelectServerEvent. ResetServerInfos keeps the
 * caller's list, sorts it in place by multiple, clamps the current page and redraws. The page
 * buttons step m_CurPageIndex and redraw the same way. Within a page, GetServerInfoSprite places
 * the list's lowest multiple in the first cell, the highest in the last cell, and the rest in the
 * free cells between.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameBase;

public class ServerListSprite : MonoBehaviour {
    private class CompareServerInfo : IComparer<TGameServerBase>
    {
        /// <summary>
        /// Sorts ascending by multiple. For 5 and 3 the difference is 2. For 3 and 5 the ulong
        /// subtraction wraps, and the unchecked int cast keeps the low 32 bits, giving -2, so 3
        /// sorts first.
        /// </summary>
        public int Compare(TGameServerBase x, TGameServerBase y)
        {
            return (int)(x.m_Multiple - y.m_Multiple);
        }
    }
    /// <summary>
    /// ServerInfoSpriteList needs at least this many cells; otherwise the free-cell search in
    /// GetServerInfoSprite can find none and loop forever.
    /// </summary>
    private const int csMaxCellCountPerPage = 6;

    public Button BtnNextPage;
    public Button BtnPreviousPage;
    public RectTransform LastLogonSign;
    public List<ServerInfoSprite> ServerInfoSpriteList;

    /// <summary>
    /// The caller's own list object, so sorting also reorders it for the caller.
    /// </summary>
    private List<GameBase.TGameServerBase> m_ServerInfoList;
    private int m_CurPageIndex;
    private string m_LastLogonServerName;
    public TSelectServerEvent OnSelectServerEvent = new TSelectServerEvent();

    void Awake()
    {
        this.BtnNextPage.onClick.AddListener(DoBtnNextPageClick);
        this.BtnPreviousPage.onClick.AddListener(DoBtnPreviousPageClick);
        
        foreach (var item in this.ServerInfoSpriteList)
        {
            item.OnButtonClickEvent.AddListener(this.DoSelectServerEvent);
        }
    }
	// Use this for initialization
	void Start () {
        
	}

	// Update is called once per frame
	void Update () {
        
    }

    /// <summary>
    /// Both buttons are hidden when everything fits on one page. With 14 servers, page 1 has both
    /// enabled, and page 2 disables next because 14 is not above 18.
    /// </summary>
    private void UpdatePageButton()
    {
        this.BtnNextPage.gameObject.SetActive(this.m_ServerInfoList.Count > csMaxCellCountPerPage);
        this.BtnPreviousPage.gameObject.SetActive(this.m_ServerInfoList.Count > csMaxCellCountPerPage);

        if (this.m_ServerInfoList.Count > csMaxCellCountPerPage)
        {
            this.BtnPreviousPage.interactable = this.m_CurPageIndex > 0;
            this.BtnNextPage.interactable = this.m_ServerInfoList.Count > ( this.m_CurPageIndex + 1 ) *  csMaxCellCountPerPage ;
        }
    }

    public void ResetServerInfos(List<GameBase.TGameServerBase> infos,string lastLogonServerName)
    {
        this.m_ServerInfoList = infos;
        this.m_LastLogonServerName = lastLogonServerName;
        this.m_ServerInfoList.Sort(new CompareServerInfo());
        // The last page is (count - 1) / 6, so 14 servers give 2. An empty list gives 0 because
        // integer division truncates -1 / 6 to 0. This keeps the current page valid when the list
        // shrinks.
        this.m_CurPageIndex = Mathf.Min(this.m_CurPageIndex, Mathf.Max(0, (this.m_ServerInfoList.Count - 1) / csMaxCellCountPerPage));
        
        this.UpdatePageButton();
        this.UpdateServerInfo(this.m_CurPageIndex);
    }

    /// <summary>
    /// Hides every cell and clears each last-logon mark, so only the current page's cells become
    /// visible again.
    /// </summary>
    private void SetAllServerSpriteActive(bool isActive)
    {
        foreach (var item in this.ServerInfoSpriteList)
        {
            item.gameObject.SetActive(isActive);
            item.IsLastLogonSign = false;
        }
    }

    /// <summary>
    /// Page 2 of 14 servers shows min(6, 14 - 12) = 2.
    /// </summary>
    private int GetShowCountOfCurPage(int curPageIndex)
    {
        return Mathf.Min(csMaxCellCountPerPage, this.m_ServerInfoList.Count - curPageIndex * csMaxCellCountPerPage);
    }

    private bool CompareMultiple(ulong multiple,int index)
    {
        return multiple == this.m_ServerInfoList[index].m_Multiple;
    }

    /// <summary>
    /// Matches by multiple, not by position. Any server whose multiple equals the list's lowest
    /// takes the first cell while it is free, and the highest takes the last cell. Otherwise
    /// intermediateIndex advances cyclically to the next inactive cell. Because it is
    /// pre-incremented from 0, the first cell is reached only after wrapping. With multiples 1, 2
    /// and 3, the servers land in cells 0, 1 and 5.
    /// </summary>
    private ServerInfoSprite GetServerInfoSprite(ulong multiple, ref int intermediateIndex)
    {
        if (CompareMultiple(multiple,0) && !this.ServerInfoSpriteList[0].gameObject.activeSelf)
        {
            return this.ServerInfoSpriteList[0];
        }
        if (CompareMultiple(multiple,this.m_ServerInfoList.Count - 1) && !this.ServerInfoSpriteList[this.ServerInfoSpriteList.Count - 1].gameObject.activeSelf)
        {
            return this.ServerInfoSpriteList[this.ServerInfoSpriteList.Count - 1];
        }

        do
        {
            intermediateIndex = (intermediateIndex + 1) % this.ServerInfoSpriteList.Count;
        } while (this.ServerInfoSpriteList[intermediateIndex].gameObject.activeSelf);
        return this.ServerInfoSpriteList[intermediateIndex];
    }

    /// <summary>
    /// Places each server of the page in a cell, fills it, shows it, and marks it when its name
    /// equals the last-logon name, ignoring case.
    /// </summary>
    private void UpdateServerInfo(int curPageIndex)
    {
        this.SetAllServerSpriteActive(false);
        int intermediateIndex = 0;
        for (int i = 0; i < this.GetShowCountOfCurPage(curPageIndex) ; i++)
        {            
            int curIndex = i + curPageIndex * csMaxCellCountPerPage;
            if (curIndex >= this.m_ServerInfoList.Count)
            {
                break;
            }
            ServerInfoSprite curServerInfoSprite = this.GetServerInfoSprite(this.m_ServerInfoList[curIndex].m_Multiple, ref intermediateIndex);
            curServerInfoSprite.ResetSeverInfo(this.m_ServerInfoList[curIndex]);
            curServerInfoSprite.gameObject.SetActive(true);
            if (!string.IsNullOrEmpty(this.m_LastLogonServerName) && GameBase.SysImport.strIsEqualIgnoreCase(this.m_LastLogonServerName, this.m_ServerInfoList[curIndex].m_ServerName))
            {
                curServerInfoSprite.IsLastLogonSign = true;
            }
        }
    }

    public void DoSelectServerEvent(TGameServerBase info)
    {
        this.OnSelectServerEvent.Invoke(info);
    }

    /// <summary>
    /// No bounds check here; the button is interactable only when a next page exists, as set by
    /// UpdatePageButton.
    /// </summary>
    public void DoBtnNextPageClick()
    {
        ++this.m_CurPageIndex;
        this.UpdatePageButton();
        this.UpdateServerInfo(this.m_CurPageIndex);
    }

    /// <summary>
    /// Likewise relies on the previous button being disabled on page 0.
    /// </summary>
    public void DoBtnPreviousPageClick()
    {
        --this.m_CurPageIndex;
        this.UpdatePageButton();
        this.UpdateServerInfo(this.m_CurPageIndex);
    }
}
