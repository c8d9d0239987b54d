/*
 * Drives the prop-equip bar: a full bar of uiPropEquipItem rows with large icons, a collapsed bar
 * of small icons, and a background. UpdateEquipList initialises every row and shows the big and
 * small icons only for equipped slots. It is rerun each frame while any icon texture is still
 * loading, and whenever CPropEquipManager flags a change, after which the flag is cleared.
 * OnToFull and OnToSmall go through SwitchMenuState, which drives a four-state slide. Update
 * animates that slide over 0.2 seconds along x, between 800 (hidden) and 0 (shown).
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor;


/// <summary>
/// 道具装备列表， 由多个 uiPropEquipItem 组成
/// </summary>
public class uiPropEquipList : MonoBehaviour
{
    /// <summary>
    /// Rows are indexed by slot, and slots beyond this array's length get no row. m_uiEquipIcon and
    /// m_uiSmallIcon, however, are indexed for every slot count the manager reports.
    /// </summary>
    [SerializeField] public uiPropEquipItem[] m_uiEquipBar = null;
    [SerializeField] public UITexture[] m_uiEquipIcon = null;
    [SerializeField] public UITexture[] m_uiSmallIcon = null;
    [SerializeField] public GameObject m_uiBackground = null;
    [SerializeField] public GameObject m_uiFullBar = null;
    [SerializeField] public GameObject m_uiSmallBar = null;

    /// <summary>
    /// Static, so all instances share it. Awake captures it from the first big icon's scale, and it
    /// is the target size for every big and small icon.
    /// </summary>
    static private Vector3 _icon_size = Vector3.zero;

    /// <summary>
    /// SHOW_NONE and SHOW_ALL are resting states; the two move states mark a slide in progress,
    /// where left slides the full bar in and right slides it out.
    /// </summary>
    public enum BarState
    {
        BAR_STATE_SHOW_NONE = 0,        // 不显示
        BAR_STATE_MOVE_LEFT ,           // 左滑动
        BAR_STATE_MOVE_RIGHT,           // 右滑动
        BAR_STATE_SHOW_ALL,             // 显示
    }

    // 列表状态
    BarState _bar_state;

    // 滑动时间记录
    float _bar_time;

    // 是否加载完成
    bool _is_all_ready;

	// Use this for initialization
    void Awake()
	{
        // Needs at least one entry in m_uiEquipIcon.
        _icon_size = m_uiEquipIcon[0].transform.localScale;
        _is_all_ready = false;
	}

    // Use this for initialization
    void Start()
    {
        UpdateEquipList();

        // 初始化滑动状态
        _bar_state = BarState.BAR_STATE_SHOW_NONE;

        // 初始化滑动时间
        _bar_time = 0.0f;

    }

	// Update is called once per frame
	void Update () 
	{
        // 判断道具是否有改变
        if (CPropEquipManager.GetInstance().IsChanged)
        {
            UpdateEquipList();
            // The flag is cleared only after the list is rebuilt, so each flagged change causes
            // one rebuild here.
            CPropEquipManager.GetInstance().IsChanged = false;
        }

        // 检查加载是否完成
        if (!_is_all_ready)
        {
            // While any equipped icon has failed to load, the whole list is rebuilt every frame
            // until all of them report ready.
            UpdateEquipList();
        }

        // 检查滑动状态，
        float bar_max_time = 0.2f;
        if (BarState.BAR_STATE_MOVE_RIGHT == _bar_state)
        {
            _bar_time += Time.deltaTime;
            if (bar_max_time <= _bar_time)
            {
                _bar_time = 0.0f;
                _bar_state = BarState.BAR_STATE_SHOW_NONE;
                m_uiFullBar.transform.localPosition = new Vector3(800.0f, 0.0f, 0.0f);
                // When the slide-out finishes, the full bar is swapped for the small bar.
                ShowSmall();
            }
            else
            {
                // r is the slide progress from 0 to 1. For example, 0.05 s into a 0.2 s slide
                // gives r = 0.25 and x = 200.
                float r = _bar_time / bar_max_time;
                m_uiFullBar.transform.localPosition = new Vector3(800.0f * r, 0.0f, 0.0f);
            }
        }
        else if (BarState.BAR_STATE_MOVE_LEFT == _bar_state)
        {
            _bar_time += Time.deltaTime;
            if (bar_max_time <= _bar_time)
            {
                _bar_time = 0.0f;
                _bar_state = BarState.BAR_STATE_SHOW_ALL; 
                m_uiFullBar.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            }
            else
            {
                float r = _bar_time / bar_max_time;
                // Mirror of the slide-out: x runs from 800 down to 0, so r = 0.25 puts the bar at
                // 600.
                m_uiFullBar.transform.localPosition = new Vector3(800.0f * (1.0f - r), 0.0f, 0.0f);
            }
        }
	}

    void OnPageShow()
    {
        // Clearing the ready flag makes Update keep rebuilding after this call until every icon
        // reports loaded.
        _is_all_ready = false;
        UpdateEquipList();
    }

    void OnToFull()
    {
        // Before switching, tells the Wnd_WaitingRoom window under the UI camera to hide its
        // emotion page; the message requires no receiver.
        Camera uiCamera = (CRoot.GetInstance() as CRoot).GetCamera().GetUICamera();
        if (null != uiCamera)
        {
            Transform employWindow = uiCamera.transform.FindChild("Wnd_WaitingRoom");
            if (null != employWindow)
            {
                employWindow.SendMessage("OnHideEmotionPage", SendMessageOptions.DontRequireReceiver);
            }
        }
        SwitchMenuState();
    }

    void ShowAll()
    {
        // While the waiting room is in ready state the full bar isn't activated, although
        // SwitchMenuState has already set the slide-in state before calling this.
        if (ZaldaDor.Logic.WaitingRoomHelper.IsInReadyState())
        {
            return;
        }

        if (null != m_uiFullBar)
        {
            m_uiFullBar.SetActive(true);
        }
        if (null != m_uiSmallBar)
        {
            m_uiSmallBar.SetActive(false);
        }
        if (null != m_uiBackground)
        {
            m_uiBackground.SetActive(true);
        }
    }

    void OnToSmall()
    {
        SwitchMenuState();
    }

    void ShowSmall()
    {
        // Parks the full bar at x = 800 and resets the slide, so the next switch starts from the
        // hidden state.
        m_uiFullBar.transform.localPosition = new Vector3(800.0f, 0.0f, 0.0f);
        _bar_state = BarState.BAR_STATE_SHOW_NONE;
        _bar_time = 0.0f;

        if (null != m_uiFullBar)
        {
            m_uiFullBar.SetActive(false);
        }
        if (null != m_uiSmallBar)
        {
            m_uiSmallBar.SetActive(true);
        }
        if (null != m_uiBackground)
        {
            m_uiBackground.SetActive(false);
        }
    }

    void SwitchMenuState()
    {
        float bar_max_time = 0.2f;
        if (BarState.BAR_STATE_SHOW_NONE == _bar_state)
        {
            _bar_state = BarState.BAR_STATE_MOVE_LEFT;
            _bar_time = 0.0f;
            ShowAll();
        }
        else if (BarState.BAR_STATE_MOVE_LEFT == _bar_state)
        {
            _bar_state = BarState.BAR_STATE_MOVE_RIGHT;
            // Reversing mid-slide keeps the bar where it is, because the elapsed time becomes the
            // remaining time. For example, 0.05 s into a slide-in (x = 600) becomes 0.15 s into
            // the slide-out, which is also x = 600.
            _bar_time = Mathf.Clamp(bar_max_time - _bar_time, 0.0f, bar_max_time);
        }
        else if (BarState.BAR_STATE_MOVE_RIGHT == _bar_state)
        {
            _bar_state = BarState.BAR_STATE_MOVE_LEFT;
            _bar_time = Mathf.Clamp(bar_max_time - _bar_time, 0.0f, bar_max_time);
        }
        else
        {
            // Reached from SHOW_ALL: the slide-out starts from time 0.
            _bar_state = BarState.BAR_STATE_MOVE_RIGHT;
            _bar_time = 0.0f;
        }
    }

    /// <summary>
	///  获取装备道具数量信息，UI更新列表
	/// </summary>
    void UpdateEquipList()
    {
        int equipCellCount = CPropEquipManager.GetInstance().GetEquipCellCount();

        bool[] readyBigIcon = new bool[equipCellCount];
        bool[] readySmallIcon = new bool[equipCellCount];

        // The list is assumed ready until the check below finds a slot whose icon failed to load.
        _is_all_ready = true;

        for (int i = 0; i < equipCellCount; ++i )
        {
            if (null != m_uiEquipBar && m_uiEquipBar.Length > i)
            {
                m_uiEquipBar[i].Init(i);
            }

            // icon 描述信息
            CPropEquipManager.EquipPropInfo equipInfo = CPropEquipManager.GetInstance().GetEquipPropInfoByIndex(i);
            if (equipInfo.IsEquip())
            {
                readyBigIcon[i] = CMiscHelp.SetTextureIcon(m_uiEquipIcon[i], CPropManager.GetIconPath(equipInfo.ConfigId), _icon_size);
                readySmallIcon[i] = CMiscHelp.SetTextureIcon(m_uiSmallIcon[i], CPropManager.GetIconPath(equipInfo.ConfigId), _icon_size);

                m_uiEquipIcon[i].gameObject.SetActive(true);
                m_uiSmallIcon[i].gameObject.SetActive(true);
            }
            else
            {
                // Unequipped slots have nothing to load, so they count as ready and both of their
                // icons are hidden.
                readyBigIcon[i] = true;
                readySmallIcon[i] = true;

                m_uiEquipIcon[i].gameObject.SetActive(false);
                m_uiSmallIcon[i].gameObject.SetActive(false);
            }
        }

        // 检查是否加载完成
        for (int i = 0; i < equipCellCount; ++i)
        {
            // One slot whose big or small icon failed keeps _is_all_ready false, so Update calls
            // this method again next frame.
            if (!readyBigIcon[i] || !readySmallIcon[i])
            {
                _is_all_ready = false;
                break;
            }
       }
        
    }
}
