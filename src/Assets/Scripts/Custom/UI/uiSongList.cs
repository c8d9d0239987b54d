/*
 * Drives the song list screen: group tabs, a list of rows of four songs each, and the song detail
 * panel. ShowList runs on every enable; it blocks song switching, fades the panel in, restores the
 * last confirmed group and rebuilds the list. Update then adds at most two rows per frame until
 * the group is covered, and scrolls to the current song once the last row exists. Clicking a song
 * opens uiSongDetail, or sends a random-song request and closes when the random id is clicked. A
 * confirmed detail also closes the list, and switching is re-enabled only when a fade-in ends.
 */
using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor.DanceMode;

public class uiSongList : MonoBehaviour 
{
    public Transform[] m_uiCatalogue;
    public DMListView m_uiSongList;
    public uiSongDetail m_uiSongDetail;
    public GameObject m_uiListPanel;

    /// <summary>
    /// Holds the most recently awakened instance, which GetInstance returns.
    /// </summary>
    private static uiSongList s_intance;
    /// <summary>
    /// Found on the first close and reused afterwards. It is static for the static fade-out
    /// callback, and Awake resets it.
    /// </summary>
    private static string s_localPath;

    public static uiSongList GetInstance()
    {
        return s_intance;
    }

    void Awake()
    {
        s_localPath = null;
        s_intance = this;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        int rowCount = m_uiSongList.GetCount();
        // Rows needed are the group size divided by four, rounded up. For example, 10 songs give 3
        // rows.
        int showCount = Mathf.CeilToInt(CSongManager.GetInstance().GetGroupSize((int)CSongManager.GetInstance().SelectedGroup) / 4f);
        if (rowCount < showCount)
        {
            // At most two rows are added per frame. For 5 needed rows the count goes 0, 2, 4, 5.
            int endCount = Mathf.Min(showCount, rowCount + 2);
            m_uiSongList.Increase(endCount - rowCount);
            for (int i = rowCount; i < endCount; ++i)
            {
                Transform showEntry = m_uiSongList.GetChild(i);
                if (null == showEntry)
                {
                    continue;
                }
                // Row i fills its cells with songs 4i to 4i+3 of the group.
                showEntry.GetComponent<uiSongRow>().SetIndex(i, (int)CSongManager.GetInstance().SelectedGroup);
            }

            // 切换歌曲分组和重新进入界面时滚动列表到当前选中的歌曲
            if (CSongManager.GetInstance().IsNeedAutoMoveToCurrentSong() && m_uiSongList.GetCount() >= showCount)
            {
                int iRandomMusicId = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("RandomMusicId", 0);
                // A local random pick with a nonzero RandomMusicId goes to the top. Otherwise the
                // list scrolls to the row of the room's song; for example, index 9 gives row 2.
                if (CSongManager.GetInstance().IsRandomLocal && iRandomMusicId != 0)
                {
                    m_uiSongList.MoveToBegin();
                }
                else
                {
                    int songID = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("MusicId", 0);
                    int songIndex = CSongManager.GetInstance().GetSongIndex((int)CSongManager.GetInstance().SelectedGroup, songID);
                    if (songIndex >= 0)
                    {
                        m_uiSongList.MoveToIndex(songIndex / 4);
                    }
                }
            }
        }
	}

    void OnEnable()
    {
        ShowList();
    }

    public void OnRequireSongDetail(int songId)
    {
        // Clicks are ignored while switching is disabled, which covers the time from ShowList
        // until its fade-in ends and the time after a close.
        if (!CSongManager.GetInstance().EnableSwitchSong)
        {
            return;
        }

        if(songId == CMusicManager.GetInstance().GetRandomMusicID())
        {
            ///请求随机歌曲
            WaitingRoomHelper.SendRandomDanceMusic();
            OnClose();
            return;
        }


        m_uiSongDetail.gameObject.SetActive(true);
        m_uiSongDetail.Init(songId, SongDetailHandler);
    }

    private void SongDetailHandler(bool bConfirm)
    {
        if(bConfirm)
        {
            OnClose();
        }
    }

    private void OnClose()
    {
        // Switching is blocked before the fade-out so that no clicks arrive while the panel
        // closes.
        CSongManager.GetInstance().EnableSwitchSong = false;
        if(null == s_localPath)
        {
            s_localPath = CMiscHelp.FindTransNameFromUICamera(transform);
        }
        CMiscHelp.PlayUIFadeOutAnim(m_uiListPanel, OnFadeOutEnd);
    }

    private static void OnFadeOutEnd(bool firstCall, float fTimeDelta, int userData)
    {
        Transform songCam = CMiscHelp.FindTransFromUICamera(s_localPath);
        if (null != songCam)
        {
            songCam.gameObject.SetActive(false);
        }
    }

    private static void OnFadeInEnd(bool firstCall, float fTimeDelta, int userData)
    {
        CSongManager.GetInstance().EnableSwitchSong = true;
    }

    void OnSelectMainType(GameObject gameobj)
    {
        // A click on something that is not a tab falls back to group 0.
        int catalogue = 0;
        for (int i = 0; i < m_uiCatalogue.Length; ++i)
        {
            if(m_uiCatalogue[i].gameObject == gameobj)
            {
                catalogue = i;
                break;
            }
        }
        
        CSongManager.GetInstance().SetEnableAutoMoveToCurrentSong(false);
        ChangeGroupBtnState(catalogue);
        ChangeList(catalogue);
    }

    private void ChangeGroupBtnState(int catalogue)
    {
        for (int i = 0; i < m_uiCatalogue.Length; ++i)
        {
            m_uiCatalogue[i].Find("root/1").gameObject.SetActive(i == catalogue);
            m_uiCatalogue[i].Find("root/2").gameObject.SetActive(!(i == catalogue));
        }
    }

    private void ChangeList(int catalogue)
    {
        CSongManager.GetInstance().SelectedGroup = (enumSongGroup)catalogue;
        m_uiSongList.DeleteAll();
        // Update is called directly so the first rows are built in this frame instead of the next
        // one.
        Update();
    }

    public void ShowList()
    {
        CSongManager.GetInstance().EnableSwitchSong = false;

        // Cancels a pending fade-out, so a close that is still running cannot deactivate the
        // camera of the list that was just reopened.
        IHelp.GetEventManager().StopEvent(OnFadeOutEnd); 
        CMiscHelp.PlayUIFadeInAnim(m_uiListPanel, OnFadeInEnd);
         
        int catalogue = (int)CSongManager.GetInstance().SelectedSongGroup;
        CSongManager.GetInstance().SetEnableAutoMoveToCurrentSong(true);
        ChangeGroupBtnState(catalogue);
        ChangeList(catalogue);
    }
}
