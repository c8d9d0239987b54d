/*
 * Shows one song's detail panel and lets the player confirm or cancel choosing that song. The
 * panel holds the cover image, name, singer, BPM, a star level, difficulty buttons, the player's
 * own score and a rank list. Init fills it from CMusicManager data, picks a default difficulty
 * from the key mode and the room level type, fades it in and asks CSongManager for the score and
 * rank data. Update then polls CSongManager every frame for those answers and keeps retrying the
 * image load. Confirm and cancel both reset the song id, fade the panel out and report the result
 * through the callback passed to Init.
 */
using UnityEngine;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class uiSongDetail : MonoBehaviour 
{
    public UITexture m_uiSongImage;
    public UILabel m_uiSongName;
    public UILabel m_uiSinger;
    public UILabel m_uiBpm;
    public Transform m_uiSongLv;
    public UIButton[] m_uiDifficulty;
    public UILabel m_uiMyScore;
    public Transform[] m_uiRank;

    /// <summary>
    /// -1 means no song is shown. Init skips its refresh when it is called again with the same id,
    /// so resetting this to -1 forces a full reload.
    /// </summary>
    private int m_nCurSongId;
    /// <summary>
    /// While this is false, Update calls LoadSongImg again every frame until the texture is found.
    /// </summary>
    private bool m_bImageLoaded;
    /// <summary>
    /// In other key modes this is the index of the chosen button in m_uiDifficulty. In classics
    /// mode Init sets it to 10.
    /// </summary>
    private int m_nCurDifficulty;
    private int m_nCurSongLv;
    private Transform m_uiRootDifficulty;
    private Transform m_uiRootButton;

    public delegate void OnCallback(bool bConfirm);
    private OnCallback m_callback;
    /// <summary>
    /// Static so that the static OnFadeOutEnd can find the panel's camera. OnConfirm and OnCancel
    /// set it before starting the fade-out.
    /// </summary>
    private static string s_localPath;

    void Awake()
    {
        m_nCurSongId = -1;
        m_nCurSongLv = -1;
        m_bImageLoaded = false;
        m_callback = null;
        // Looked up once here and reused by Init, which hides the difficulty row and moves the
        // button row by key mode.
        m_uiRootDifficulty = transform.FindChild("uiRootMin/root/rootDifficulty");
        m_uiRootButton = transform.FindChild("uiRootMin/root/rootButton");
    }

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	    if(false == m_bImageLoaded)
        {
            m_bImageLoaded = LoadSongImg(m_nCurSongId);
        }

        // A negative score means no answer has arrived yet. Once the value is zero or more, the
        // label is filled and shown here. Init and OnSwitchDiffcult hide it again through
        // SetMyScore(-1).
        int myScore = CSongManager.GetInstance().CurSongMyScore();
        if(myScore >= 0)
        {
            m_uiMyScore.text = myScore.ToString();
            m_uiMyScore.gameObject.SetActive(true);
        }

        // The flag is cleared only when detail data is present, so the check repeats each frame
        // until the data arrives. SetRank still ignores data for another song or difficulty.
        if(CSongManager.GetInstance().RankShow)
        {
            CDataArray rank = CSongManager.GetInstance().CurSongDetail();
            if(null != rank)
            {
                CSongManager.GetInstance().RankShow = false;
                SetRank(rank);
            }
        }
	}

    /// <summary>
    /// Maps the clicked button to its index and highlights only that button. It then reads the star
    /// count for the new level, clears the rank and score, and requests fresh ones. If gameObj
    /// matches no button, the difficulty keeps its old value and every button shows as inactive.
    /// </summary>
    private void OnSwitchDiffcult(GameObject gameObj)
    {
        for(int i = 0; i < m_uiDifficulty.Length; i++)
        {
            if(gameObj == m_uiDifficulty[i].gameObject)
            {
                m_nCurDifficulty = i;
            }
            m_uiDifficulty[i].transform.Find("root/active").gameObject.SetActive(m_uiDifficulty[i].gameObject == gameObj);
            m_uiDifficulty[i].transform.Find("root/disactive").gameObject.SetActive(m_uiDifficulty[i].gameObject != gameObj);
        }

        // 获取该级别的难度系数
        m_nCurSongLv = CMusicManager.GetInstance().GetMusicDifficutyStar(m_nCurSongId, (enumDifficutyLevel)m_nCurDifficulty);
        SetSongLv(m_nCurSongLv);
        SetRank(null);
        SetMyScore(-1);
        CSongManager.GetInstance().RequestMyScore(m_nCurSongId, m_nCurDifficulty);
        CSongManager.GetInstance().RequestSongDetail(m_nCurSongId, m_nCurDifficulty);
    }

    private void OnConfirm()
    {
        // Must run before m_nCurSongId is reset below, because it sends the current id, difficulty
        // and level.
        WaitingRoomHelper.RequestChangeDanceMusic(m_nCurSongId, m_nCurDifficulty, m_nCurSongLv,enumRandomMusicRange.None);
        // Copies the browsed group to SelectedSongGroup, which uiSongList.ShowList reads to reopen
        // the list on this group.
        CSongManager.GetInstance().SelectedSongGroup = CSongManager.GetInstance().SelectedGroup;
        m_nCurSongId = -1;
        // The path is stored before the fade starts because the static fade-out callback gets no
        // instance to find the camera from.
        s_localPath = CMiscHelp.FindTransNameFromUICamera(transform);
        CMiscHelp.PlayUIFadeOutAnim(transform.Find("uiRootMin/root").gameObject, OnFadeOutEnd);

        if(null != m_callback)
        {
            m_callback(true);
        }
    }

    private void OnCancel()
    {
        m_nCurSongId = -1;
        s_localPath = CMiscHelp.FindTransNameFromUICamera(transform);
        CMiscHelp.PlayUIFadeOutAnim(transform.Find("uiRootMin/root").gameObject, OnFadeOutEnd);

        if (null != m_callback)
        {
            m_callback(false);
        }
    }

    /// <summary>
    /// Runs when the fade-out ends. It deactivates the camera object found by the stored path, or
    /// does nothing if the path no longer resolves.
    /// </summary>
    private static void OnFadeOutEnd(bool firstCall, float fTimeDelta, int userData)
    {
        Transform detailCam = CMiscHelp.FindTransFromUICamera(s_localPath);
        if (null != detailCam)
        {
            detailCam.gameObject.SetActive(false);
        }
    }

    public void Init(int songId, OnCallback callback)
    {
        // The callback is replaced even for a repeat call with the same song. Only the refresh
        // below is skipped.
        m_callback = callback;
        if (songId == m_nCurSongId)
        {
            return;
        }

        m_nCurSongId = songId;
        m_bImageLoaded = false;
        m_bImageLoaded = LoadSongImg(m_nCurSongId);
        m_uiMyScore.gameObject.SetActive(false);

        // 读取歌曲信息
        CMusicDescription description = CMusicManager.GetInstance().GetMusicDescription(m_nCurSongId);
        // A RoomLvType of 1 selects the easy star count and difficulty 0. Any other value selects
        // the normal star count and difficulty 1.
        int lvTypeNetProperty = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("RoomLvType", 0);
        bool specialLv = lvTypeNetProperty == 1 ? true : false;
        if (CDanceModeManager.KeyMode != ENUM_KEY_MODE.KEY_MODE_CLASSICS)
        {
            m_nCurSongLv = specialLv ? description._StarEasy : description._StarNormal;
        }
        else
        {
            // In classics mode the star level comes from the BPM, not from the per-difficulty
            // stars.
            m_nCurSongLv = CMusicManager.GetInstance().GetClassicalKeyStarCount(description._Bpm);
        }
        
        if (CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS)
        {
            m_nCurDifficulty = 10;
        }
        else
        {
            m_nCurDifficulty = specialLv ? 0 : 1;
        }
        // 刷新界面
        SetSongName(description._MusicName);
        SetSinger(description._Singer);
        SetSongLv(m_nCurSongLv);
        SetBpm(description._Bpm);
        SetDiff(m_nCurDifficulty);
        SetRank(null);
        SetMyScore(-1);

        // Cancels a pending fade-out, so reopening quickly is not undone by a close started
        // earlier.
        IHelp.GetEventManager().StopEvent(OnFadeOutEnd); 
        CMiscHelp.PlayUIFadeInAnim(transform.Find("uiRootMin/root").gameObject);

        // 发送请求最高分消息
        CSongManager.GetInstance().RequestMyScore(m_nCurSongId, m_nCurDifficulty);
        CSongManager.GetInstance().RequestSongDetail(m_nCurSongId, m_nCurDifficulty);

        // In classics mode the difficulty row is hidden and the button row sits at -200 instead of
        // -268.
        CMiscHelp.SetActive(m_uiRootDifficulty, ENUM_KEY_MODE.KEY_MODE_CLASSICS == CDanceModeManager.KeyMode ? false : true);
        float fOffset =  ENUM_KEY_MODE.KEY_MODE_CLASSICS == CDanceModeManager.KeyMode ? -200.0f : -268.0f;
        CMiscHelp.SetObjectPositionY(m_uiRootButton.gameObject, fOffset);
    }

    /// <summary>
    /// Null hides every rank row. Otherwise the array is read from slot 2 on: song id, difficulty
    /// and entry count, then five values per entry (role id, name, gender flag, VIP level, score).
    /// For example, entry 0 uses slots 5 to 9 and entry 1 uses slots 10 to 14.
    /// </summary>
    private void SetRank(CDataArray rank)
    {
        if(null == rank)
        {
            for (int i = 0; i < m_uiRank.Length; ++i)
            {
                m_uiRank[i].gameObject.SetActive(false);
            }
        }
        else
        {
            int index = 1;
            // Data for another song or difficulty is a stale answer and leaves the rows unchanged.
            if (m_nCurSongId != rank.GetInt(++index) || m_nCurDifficulty != rank.GetInt(++index))
            {
                return;
            }

            int rankNum = rank.GetInt(++index);

            for (int i = 0; i < rankNum; ++i)
            {
                // Entries beyond the number of row widgets are dropped. Rows past rankNum keep the
                // hidden state set by the earlier SetRank(null).
                if (i >= m_uiRank.Length)
                {
                    return;
                }

                m_uiRank[i].gameObject.SetActive(true);
                long roleId = rank.GetLong(++index);
                string name = rank.GetWideStr(++index);
                int isMale = rank.GetInt(++index, 1);
                int vip = rank.GetInt(++index);
                int score = rank.GetInt(++index);
                m_uiRank[i].Find("score").gameObject.GetComponent<UILabel>().text = score.ToString();
                m_uiRank[i].Find("name").gameObject.GetComponent<UILabel>().text = name;
                m_uiRank[i].Find("name").gameObject.GetComponent<UILabel>().color = CMiscHelp.GetRoleNameColor(0, roleId, isMale);
                if (vip > 0)
                {
                    m_uiRank[i].Find("vip").gameObject.SetActive(true);
                    CVipManager.SetVipLevel(m_uiRank[i].Find("vip").GetComponent<UISprite>(), vip);
                }
                else
                {
                    m_uiRank[i].Find("vip").gameObject.SetActive(false);
                }
            }
        }
    }

    private void SetMyScore(int score)
    {
        if(score < 0)
        {
            m_uiMyScore.gameObject.SetActive(false);
            return;
        }

        m_uiMyScore.gameObject.SetActive(true);
        m_uiMyScore.text = score.ToString();
    }

    private void SetSongLv(int lv)
    {
        // Shows stars lv1 to lv(lv). A level of 0 or -1 shows none, and a level above 9 shows all
        // nine.
        for(int i = 1; i <= 9; i++)
        {
            m_uiSongLv.Find("lv" + i.ToString()).gameObject.SetActive(lv >= i);
        }
    }

    private void SetSongName(string name)
    {
        m_uiSongName.text = name;
    }

    private void SetSinger(string name)
    {
        m_uiSinger.text = name;
    }

    private void SetBpm(int bpm)
    {
        m_uiBpm.text = bpm.ToString();
    }

    private void SetDiff(int diff)
    {
        int roomType = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("RoomLvType", 0);
        Debug.Log("[SetDiff]RoomType:" + roomType);
        for(int i = 0; i < m_uiDifficulty.Length; i++)
        {
            m_uiDifficulty[i].transform.Find("root/active").gameObject.SetActive(diff == i);
            m_uiDifficulty[i].transform.Find("root/disactive").gameObject.SetActive(!(diff == i));
            // Button 0 is always enabled, and the others only when RoomLvType is 2. The highlight
            // above is set either way, so a disabled button can still show as selected.
            m_uiDifficulty[i].isEnabled = ((i < 1) || roomType == 2);
        }
    }

    /// <summary>
    /// Loads "SoundInfo/image/&lt;songId&gt;". It returns false and keeps the previous texture when
    /// the resource is missing or is not a Texture2D.
    /// </summary>
    private bool LoadSongImg(int songId)
    {
        Texture2D img = IResourceManager.GetInstance().CreateResource("SoundInfo/image/" + songId.ToString(), true) as Texture2D;
        if(null == img)
        {
            return false;
        }
        m_uiSongImage.mainTexture = img;
        return true;
    }
}
