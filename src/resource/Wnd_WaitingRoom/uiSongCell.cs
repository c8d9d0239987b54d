/*
 * Shows one song in a list. SetIndex maps a catalogue and index to a song id through CSongManager
 * and fills the name, singer and BPM. It also highlights the background when the song matches the
 * room's current song and starts loading the cover, which Update retries until it loads. A tap is
 * told apart from a drag by how long the press lasts and how far the pointer moves vertically; a
 * tap asks uiSongList for the song's details.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

public class uiSongCell : MonoBehaviour 
{
    [SerializeField] public GameObject m_uiRoot= null;
    [SerializeField] public UITexture  m_uiImage = null;
    [SerializeField] public UILabel    m_uiName = null;
    [SerializeField] public UILabel    m_uiBPM = null;
    [SerializeField] public UILabel    m_uiSinger = null;
    [SerializeField] public UISprite   m_uiBackground = null;
    /// <summary>
    /// Set only by SetIndex. Before that it holds the default 0, and Update tries to load the image
    /// for that id.
    /// </summary>
    int                m_songId;
    int                m_songIndex;
    int                m_catalogue;
    bool               m_bImageLoaded;
    Vector3            m_OriginalSize;

    Vector3            m_vPressPos;
    float              m_fMaxOffsetY;
    float              m_dPressTime;
    bool               m_bPressed;

	// Use this for initialization
	void Awake () 
    {
        m_songIndex     = -1;
        m_catalogue     = -1;
        m_bImageLoaded  = false; 
        m_vPressPos     = Vector3.zero;
        m_dPressTime    = 0.0f;
        m_OriginalSize = m_uiImage.transform.localScale;   
        m_fMaxOffsetY   = 0.0f;
        m_bPressed      = false;
        m_vPressPos     = Vector3.zero;
        m_dPressTime    = 0.0f;     
	}

    void Start()
    {
    }

    // Update is called once per frame
    void Update() 
    {
        if (m_bPressed)
        {
            // While pressed, tracks the largest vertical distance of the pointer from the press
            // point; release uses it to tell a tap from a scroll.
            m_fMaxOffsetY = Mathf.Max(m_fMaxOffsetY, Mathf.Abs(Input.mousePosition.y - m_vPressPos.y));
        }
        
        if (m_bImageLoaded == false)
        {
            m_bImageLoaded = LoadSongImage(m_songId);
        }
    }

    void OnSongDetail()
    {
        Debug.Log("OnSelect" + m_songId);
        if (uiSongList.GetInstance() != null)
        {
            uiSongList.GetInstance().OnRequireSongDetail(m_songId);
        }
    }
    void OnPressItem()
    {
        m_bPressed      = true;
        m_fMaxOffsetY   = 0.0f;
        m_vPressPos     = Input.mousePosition;
        m_dPressTime    = Time.timeSinceLevelLoad;        
    }
    void OnReleaseItem()
    {
        m_bPressed = false;
        float dReleaseTime = Time.timeSinceLevelLoad;
        // A press held longer than one second is never treated as a tap.
        if (dReleaseTime - m_dPressTime > 1)
        {
            //time too long
            return ;
        }

        // 增加ios的 retina 方式 
        float fAppScale = Mathf.Max(1.0f, CAppOSHelp.GetRealScaleY());
        // Movement under 30 pixels, times the retina scale (never below 1), counts as a tap, e.g.
        // at scale 2 the limit is 60.
        if (m_fMaxOffsetY < 30.0f * fAppScale)         
        {
            OnSongDetail();
        }
    }

    bool LoadSongImage(int songId)
    {
        if(songId == CMusicManager.GetInstance().GetRandomMusicID())
        {
            // The random-music entry loads its cover under id -1 instead of its own id.
            songId  = -1;
        }         
            
        if(CMiscHelp.SetTextureIcon(m_uiImage, "SoundInfo/image/" + songId, m_OriginalSize))
        {
            return true;
        }
        return false;
    }

    void SetSongName(string name)
    {
        m_uiName.text = name;
    }
    void SetSingerName(string name)
    {
        m_uiSinger.text = name;
    }
    void SetBPM(int bpm)
    {
        // A BPM of 0 or below leaves the label empty, which is how the random-music entry is
        // shown.
        m_uiBPM.text    = bpm > 0 ? bpm.ToString(): string.Empty;
    }
    public void SetIndex(int index, int catalogue)
    {
        m_songIndex     = index ;                 
        m_catalogue     = catalogue;
        m_bImageLoaded  = false;

        //the song id not in the songlist
        if (index >= CSongManager.GetInstance().GetGroupSize(m_catalogue))
        {
            // An index past the catalogue's size hides the cell entirely and leaves the previous
            // song fields in place.
            m_uiRoot.SetActive(false);
            gameObject.SetActive(false);            
            return;           
        }

        gameObject.SetActive(true);
        m_uiRoot.SetActive(true);
        m_songId        = CSongManager.GetInstance().GetSongId(m_catalogue, index);
        if (m_songId == CMusicManager.GetInstance().GetRandomMusicID())
        {
            SetBPM(-1);
            SetSongName(CTextHelp.GetInstance().GetText("random_music_name"));
            SetSingerName(string.Empty);
        }
        else
        {
            CMusicDescription musicDesc = CMusicManager.GetInstance().GetMusicDescription(m_songId);
            SetBPM(musicDesc._Bpm);
            SetSongName(musicDesc._MusicName);
            SetSingerName(musicDesc._Singer);
        }

        // 选中歌曲
        if (CSongManager.GetInstance().IsNeedAutoMoveToCurrentSong())
        {
            // 如果是随机音乐的话，从本地DB取得id,判断列表的id和随机音乐id是否一致
            int randomMusicId = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("RandomMusicId", 0);
            // When the random choice is local and the room holds a RandomMusicId, the random-music
            // entry is highlighted. Otherwise the entry matching the room's MusicId is
            // highlighted.
            if (CSongManager.GetInstance().IsRandomLocal && 0 != randomMusicId)
            {
                m_uiBackground.spriteName = (m_songId == CMusicManager.GetInstance().GetRandomMusicID()) ? "cdBGgq" : "cdBG";
            }
            else
            {
                int musicId = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("MusicId", 0);
                m_uiBackground.spriteName = (m_songId == musicId) ? "cdBGgq" : "cdBG";
            }

        }
        else
        {
            m_uiBackground.spriteName = "cdBG";
        }

        // 立即开始加载图片
        m_bImageLoaded = LoadSongImage(m_songId);
    }	
}
