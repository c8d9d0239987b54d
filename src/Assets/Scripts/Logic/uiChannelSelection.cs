/*
 * Shows one page of channel IDs from the chat manager's channel data in a fixed array of cells,
 * and enables or disables the previous and next page buttons. Update polls the manager's update
 * flag, redraws through FreshFrame, then clears the flag. The paging handlers change the shared
 * current page in place and request that page of the channel list. The redraw happens later, when
 * the manager flags new data.
 */
using UnityEngine;
using ZaldaDor.Logic;
using System;

public class uiChannelSelection : MonoBehaviour
{
    #region Public or Inspector

    public uiChannelCell[] m_cellList;

    public UILabel m_curChannelID;

    public UIButton m_btnNext;
    public UIButton m_btnPre;

    #endregion

    void Awake()
    {
    }

	// Use this for initialization
	void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {
        // Polled every frame; clearing the flag right after the redraw makes each data change
        // redraw only once.
        if((CChatManager.GetInstance()).IsChannelUpdata())
        {
            FreshFrame();
            (CChatManager.GetInstance()).SetChanneled(false);
        }
	}
    public void FreshFrame()
    {
        CChannelInfo channelinfo = CChatManager.GetInstance().GetChannelData();
        for(int i = 0; i < m_cellList.Length; ++i)
        {
            // Cells past the channel count are not touched here; HideChannelItem is what
            // deactivates every cell.
            if (i < channelinfo.channelList.Count)
            {
                m_cellList[i].SetData(channelinfo.channelList[i]);
                // Only the cell holding the current channel shows its active marker.
                m_cellList[i].m_active.SetActive(channelinfo.curChannelId == channelinfo.channelList[i]);
                m_cellList[i].gameObject.SetActive(true);
            }
        }
        m_curChannelID.text = channelinfo.curChannelId;
        // With curPage 1 of maxPage 3, Pre is disabled and Next enabled; with page 3 of 3, Pre is
        // enabled and Next disabled; with 1 of 1, both are disabled.
        if(channelinfo.curPage == 1 && channelinfo.maxPage == 1)
        {
            m_btnPre.isEnabled = false;
            m_btnNext.isEnabled = false;
        }
        else if(channelinfo.curPage == 1)
        {
            m_btnPre.isEnabled = false;
            m_btnNext.isEnabled = true;
        }
        else if(channelinfo.curPage == channelinfo.maxPage)
        {
            m_btnPre.isEnabled = true;
            m_btnNext.isEnabled = false;
        }
        else
        {
            m_btnPre.isEnabled = true;
            m_btnNext.isEnabled = true;
        }
    }
    public void HideChannelItem()
    {
        for(int i = 0; i < m_cellList.Length; ++i)
            m_cellList[i].gameObject.SetActive(false);
    }
    void OnClickCallBack(GameObject obj)
    {
        uiChannelCell cell = obj.GetComponent<uiChannelCell>();
        // Clicking any cell hides the whole selection panel.
        if(cell != null)
            gameObject.SetActive(false);
    }
    void OnNextPage()
    {
        CChannelInfo channelinfo = CChatManager.GetInstance().GetChannelData();
        // The prefix increment writes the new page into the shared channel data before the request
        // is sent, so later button states already use it.
        CChatManager.GetInstance().RequestWorldChannelList(9, ++channelinfo.curPage);
    }
    void OnPrePage()
    {
        CChannelInfo channelinfo = CChatManager.GetInstance().GetChannelData();
        CChatManager.GetInstance().RequestWorldChannelList(9, --channelinfo.curPage);
    }
}
