/*
 * Shows a window of logical list entries through a fixed ring of item slots, with the centre slot
 * as the active entry, and scrolls one entry at a time from a drag or a MoveOneTick call. Init
 * records each slot's resting transform once. Afterwards m_UIStart says which slot sits at display
 * position 0 and m_LogicStart which logical index it shows. MoveOneTick shifts both by one and
 * calls _OnFillUI, which relabels the slots and starts the clock that _OnItemsMove uses to lerp
 * each slot into place.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;

/// <summary>
/// 循环列表.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class DMCDCirculateScrollView : MonoBehaviour
{
    /// <summary>
    /// 翻动的类型.
    /// </summary>
    public enum enumCDScrollType
    {
        enumCDScrollType_Horizontal     = 0,//横向
        enumCDScrollType_Vertical       = 1,//纵向
    };

    /// <summary>
    /// Resting transform of one display position: m_listTransOrg[i] holds the values captured from
    /// m_listView[i] in Init and is not rewritten afterwards, so slots animate between these fixed
    /// points.
    /// </summary>
    private class stTransOrg
    {
        public Vector3 _position;
        public Vector3 _scale;

        public stTransOrg()
        {
            _position = Vector3.zero;
            _scale = Vector3.zero;
        }
    };
    /// <summary>
    /// 滚动方向.
    /// </summary>
    public enumCDScrollType m_ScrollType
        = enumCDScrollType.enumCDScrollType_Horizontal;
    /// <summary>
    /// 放置所有的滚动Item
    /// </summary>
    public DMCDScrollViewItem[] m_listView;
    /// <summary>
    /// 是否可以循环
    /// </summary>
    public bool m_circulate;
    /// <summary>
    /// 接受当前是第几项作为消息
    /// </summary>
    public GameObject m_ActiveReceiver;

    // 滚动时间参数.
    public float m_fMoveSpeed = 0.25f;

    // 记录当前显示的第一项所对应的逻辑是哪一项。
    private stTransOrg[] m_listTransOrg;
    /// <summary>
    /// Logical index shown at display position 0. The active index is this plus m_HalfOffset, so it
    /// can be negative near the start (Init leaves it at -m_HalfOffset).
    /// </summary>
    private int m_LogicStart = 0;
    // 记录当前显示的UI的第一项是哪一个
    private int m_UIStart = 0;

    // 假设一共有9个，那么半个就是4个(9/2)
    private int m_HalfOffset = 0;

    // 滚动移动位置偏移，表示当前激活Item滚动的时候放置的位置。
    public int moveLowerOffset = 0;
    /// <summary>
    /// Awake overwrites any inspector values with m_HalfOffset and m_HalfOffset + 1. _OnItemsMove
    /// combines them with the active logical index to pick the slot placed without lerping.
    /// </summary>
    public int moveForwordOffset = 0;

    // 当前是否按在了滚动面板上.
    private bool m_bClkingInside = false;
    // 记录本次激活期间最大的移动尺寸.
    private Vector2 m_MaxOffset = Vector2.zero;
    // 激活的时候，按下的坐标是哪里。
    private Vector2 m_ClkPos = Vector2.zero;

    // 记录滚动时间，和方向.
    // 滚动未完成时不再响应新的滚动。
    // 防止动画不完整的情况发生
    private bool m_bMoveLower = false;
    /// <summary>
    /// Animation clock in seconds: -1 means idle, and _OnFillUI sets 0 to start a move.
    /// _OnItemsMove then adds deltaTime until the lerp fraction reaches 1, and sets -1 again.
    /// </summary>
    private float m_MoveTimeLabor = 0f;

    // 总的数目
    private int m_maxCount = 0;

    // 按下了按键。
    private bool m_bPressFlag = false;

    private bool m_bInited = false;

	void Awake () 
    {
        m_bInited                                       = false;
        m_bPressFlag                                    = false;
        // With 5 slots m_HalfOffset is 2 and slot 2 is the centre; with 4 slots it is 1.
        // m_listView must be assigned by now, since every field below depends on its length.
        m_HalfOffset                                    = (m_listView.Length - 1) / 2;
        m_LogicStart                                    = -m_HalfOffset;
        moveLowerOffset                                 = m_HalfOffset;
        moveForwordOffset                               = m_HalfOffset + 1;
        m_UIStart                                       = 0;
        m_maxCount                                      = 2*m_listView.Length;
        m_listTransOrg                                  = new stTransOrg[m_listView.Length];
	}

    void Start()
    {
        Init();
    }

	// Update is called once per frame
	void LateUpdate () 
    {
        // Input is checked before the animation step, so a move started on release is animated in
        // the same frame.
        _OnCheckSlidItemsArea();
        _OnItemsMove();
	}

    private void Init()
    {
        if (m_bInited) return;
        m_bInited = true;

        // 是否点击在矩形内部.
        m_bClkingInside                                 = false;
        // 按键最大的移动距离，用来增加meMove功能。
        m_MaxOffset                                     = Vector2.zero;        
        m_ClkPos                                        = Vector2.zero;
        m_MoveTimeLabor                                 = -1f;
        m_bMoveLower                                    = true;

        // 初始化
        int offset = (m_listView.Length - 1) / 2;
        for (int i = 0; i < m_listView.Length; ++i)
        {
            stTransOrg tmpTransInfo = new stTransOrg();
            DMCDScrollViewItem uiView = m_listView[i];
            tmpTransInfo._position = new Vector3(uiView.transform.localPosition.x, uiView.transform.localPosition.y, uiView.transform.localPosition.z);
            tmpTransInfo._scale = new Vector3(uiView.transform.localScale.x, uiView.transform.localScale.y, uiView.transform.localScale.z);
            m_listTransOrg[i] = tmpTransInfo;

            uiView.SetMaxItemCount(m_maxCount);
            // Slot i starts at logical index i - offset, e.g. -2..2 for 5 slots, so logical 0 sits
            // in the centre slot.
            uiView.SetLogicIndex(i - offset);
        }

        m_listView[m_HalfOffset].SetActiveItem(true);
        _OnSetLogicActiveIndex(0);
    }

    public void SetMaxCount(int max)
    {
        m_maxCount = Mathf.Max(0, max);

        for (int i = 0; i < m_listView.Length; i++)
        {
            DMCDScrollViewItem item = m_listView[i];
            item.SetMaxItemCount(m_maxCount);
        }
    }

    public void SetActiveIndex(int index)
    {
        Init();
        // Clamps into 0..m_maxCount-1 and derives the slot ring from the index modulo the slot
        // count. For example, 5 slots and index 7 give m_LogicStart 5 and m_UIStart 2, which puts
        // entry 7 in slot 4 at the centre position.
        int iDefault = Mathf.Clamp(index, 0, m_maxCount - 1);
        // _OnFillUI below sets the clock to 0 again, so the jump still runs one pass of
        // _OnItemsMove using the last move direction.
        m_MoveTimeLabor = -1f;
        m_LogicStart                = iDefault - m_HalfOffset;
        m_UIStart                   = ( iDefault + m_listTransOrg.Length ) % m_listTransOrg.Length;
        _OnFillUI();
    }

    public int GetActiveLogicIndex()
    {
        return m_LogicStart + m_HalfOffset;
    }

    public bool MoveOneTick(bool bLower)
    {
        // 逻辑起点向上增加一格
        if (1f > m_MoveTimeLabor && -0.5f < m_MoveTimeLabor)
        {
            // 上一个没有滚完，不准滚动下一个
            return false;
        }

        int activeIndex = GetActiveLogicIndex();
        if (bLower)
        {
            // At entry 0, moving back wraps to the last entry (m_maxCount - 1) only when
            // m_circulate is set. Otherwise the tick is refused and nothing changes.
            if (0 >= activeIndex)
            {
                if (!m_circulate)
                    return false;

                m_LogicStart = m_maxCount - 1 - m_HalfOffset;
            }
            else
            {
                m_LogicStart--;
            }
        }
        else
        {
            if (m_maxCount <= activeIndex + 1)
            {
                if (!m_circulate)
                    return false;
                m_LogicStart = -m_HalfOffset;
            }
            else
            {
                m_LogicStart++;
            }
        }

       

        m_bMoveLower = bLower;

        // 起始点移动动画，要特殊处理一下
        if (m_bMoveLower)
        {
            // Rotates the slot ring one step back without going negative, e.g. 5 slots and
            // m_UIStart 0 give 4.
            m_UIStart = m_UIStart + m_listTransOrg.Length - 1;
            m_UIStart = m_UIStart % m_listTransOrg.Length;
        }
        else
        {
            ++m_UIStart;
            m_UIStart = m_UIStart % m_listTransOrg.Length;
        }

        _OnFillUI();

        return true;
    }

    // 滚动动作控制
    private void _OnItemsMove()
    {
        if (-0.5f > m_MoveTimeLabor)
        {
            return;
        }

        // 是否执行完毕.
        bool bDone = false;
        // 累积时间
        m_MoveTimeLabor += Time.deltaTime;
        // fCnt is the lerp fraction: with m_fMoveSpeed 0.25 and 0.1 s elapsed it is 0.4, and at 1
        // or more the move ends.
        float fCnt            = m_MoveTimeLabor / m_fMoveSpeed;

        if (1.0f <= fCnt)
        {
            fCnt = 1.0f;
            m_MoveTimeLabor = -1f;
            bDone = true;
        }

        // 最终移动完毕后，将其放到最终位置.
        if (bDone)
        {
            for (int i = 0; i < m_listView.Length; ++i)
            {
                stTransOrg tmpTransInfo = m_listTransOrg[i];
                // On completion, slot (m_UIStart + i) is set exactly to the resting transform of
                // display position i, with x and y rounded.
                int index = (m_UIStart + i) % m_listView.Length;
                DMCDScrollViewItem cdView = m_listView[index];
                cdView.transform.localPosition = new Vector3(Mathf.Round(tmpTransInfo._position.x), Mathf.Round(tmpTransInfo._position.y), tmpTransInfo._position.z);
                cdView.transform.localScale = new Vector3(tmpTransInfo._scale.x, tmpTransInfo._scale.y, tmpTransInfo._scale.z);
            }
        }
        else
        {
            int activeIndex = 0;
            // 找到生成的新的，即将要生成的Index.
            if (m_bMoveLower)
            {
                // activeIndex here is a slot number derived from the active logical index, e.g. 5
                // slots with active entry 1 moving forward gives (1 + 3) % 5 = 4.
                activeIndex = (GetActiveLogicIndex() - moveLowerOffset + m_listView.Length) % m_listView.Length;
            }
            else
            {
                activeIndex = (GetActiveLogicIndex() + moveForwordOffset) % m_listView.Length;
            }

            for (int i = 0; i < m_listView.Length; ++i)
            {
                // 做移动动画
                int prevIndex = i;
                if (m_bMoveLower)
                {
                    // Each display position i starts from its neighbour's resting transform:
                    // position i - 1 when moving back and i + 1 when moving forward, both wrapped
                    // around the ring.
                    prevIndex = (prevIndex - 1 + m_listView.Length) % m_listView.Length;
                }
                else
                {
                    prevIndex = (prevIndex + 1) % m_listView.Length;
                }

                // 源头.
                stTransOrg sourceTransInfo = m_listTransOrg[prevIndex];
                // 终点.
                stTransOrg endTransInfo = m_listTransOrg[i];

                // 目标Index.
                int destIndex = (m_UIStart + i) % m_listView.Length;

                // 只能滚动移动.
                if ((destIndex + 1) == activeIndex ||
                    (destIndex - (m_listView.Length - 1)) == activeIndex)
                {
                    // 由于循环，会把滚过的那一项立刻放到另外一侧，直接放到终点位置，避免闪屏.
                    DMCDScrollViewItem cdView2 = m_listView[destIndex];
                    // This branch takes the slot just before activeIndex in ring order (slot count
                    // - 1 when activeIndex is 0), e.g. slot 3 for activeIndex 4. It moves straight
                    // to its end position, and its scale is left unchanged.
                    cdView2.transform.localPosition = endTransInfo._position;
                }
                else
                {
                    DMCDScrollViewItem cdView = m_listView[destIndex];
                    // 非循环的正经移动.
                    Vector3 newPos = Vector3.Lerp(sourceTransInfo._position, endTransInfo._position, fCnt);
                    // z comes from the end transform rather than being lerped, and x and y are
                    // rounded to whole units.
                    newPos.z = endTransInfo._position.z;
                    newPos.x = Mathf.Round(newPos.x);
                    newPos.y = Mathf.Round(newPos.y);
                    cdView.transform.localPosition = newPos;
                    cdView.transform.localScale = Vector3.Lerp(sourceTransInfo._scale, endTransInfo._scale, fCnt);
                }
            }
        }
    }

    // Control移动的检查：通常情况下,滚动方向和MaxOffset最大值方向一致就移动.
    // 单击无法移动.
    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            m_bPressFlag = true;
        }
    }

    private void _OnCheckSlidItemsArea()
    {
        Vector2 vMousePos = Vector2.zero;
        int nRet    = CInputHelp.GetMousePosition(false, ref vMousePos);
        // A nonnegative result from CInputHelp.GetMousePosition counts as input present. A
        // negative result while a drag is tracked ends that drag.
        bool bIn    = 0 <= nRet ? true : false;

        // 判断一次按下的情况.
        if (m_bPressFlag)
        {
            m_bPressFlag = false;
            m_bClkingInside = true;
            m_bClkingInside = true;
            m_ClkPos    = vMousePos;
            m_MaxOffset = Vector2.zero;
            return;
        }

        // 判断是否松开了按键.
        if (m_bClkingInside && !bIn)
        {
            m_bClkingInside = bIn;

            // Only the axis matching m_ScrollType decides. A peak of at least 30 units moves one
            // entry, with a positive peak moving toward lower indices, so a tap or short drag does
            // nothing.
            float fMaxOffset = (m_ScrollType == enumCDScrollType.enumCDScrollType_Horizontal) ? m_MaxOffset.x : m_MaxOffset.y;
            // 超过指定的值，触发切换动作:
            if (30f <= Mathf.Abs(fMaxOffset))
            {
                MoveOneTick(0f < fMaxOffset ? true : false);
            }
            m_MaxOffset.x = 0f;
            m_MaxOffset.y = 0f;

            return;
        }

        // 在滚动区域里移动.
        if (bIn && m_bClkingInside)
        {
            float fX = vMousePos.x - m_ClkPos.x;
            float fY = vMousePos.y - m_ClkPos.y;

            // 修正最大移动值.
            m_MaxOffset.x = (Mathf.Abs(m_MaxOffset.x) < Mathf.Abs(fX)) ? fX : m_MaxOffset.x;
            m_MaxOffset.y = (Mathf.Abs(m_MaxOffset.y) < Mathf.Abs(fY)) ? fY : m_MaxOffset.y;
        }
    }

    private void _OnSetLogicActiveIndex(int index)
    {
        if (null != m_ActiveReceiver)
        {
           m_ActiveReceiver.SendMessage("OnCDScrollSetActive", index, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void _OnFillUI()
    {
        // Setting the clock to 0 starts the move animation for the relabelled slots.
        m_MoveTimeLabor = 0f;
        _OnSetLogicActiveIndex(m_LogicStart + m_HalfOffset);

        int activeIndex = (m_UIStart + m_HalfOffset + m_listTransOrg.Length) % m_listTransOrg.Length;
        for (int i = 0; i < m_listView.Length; ++i)
        {
            // 填充UI.
            int index = (m_UIStart + i) % m_listTransOrg.Length;
            bool bActive = index == activeIndex ? true : false;

            // 填充激活信息.
            m_listView[index].SetActiveItem(bActive);
            if (bActive)
            {
                m_listView[index].transform.SendMessage("OnActive", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                m_listView[index].transform.SendMessage("OnDisactive", SendMessageOptions.DontRequireReceiver);
            }

            // 填充索引.
            m_listView[index].SetLogicIndex(m_LogicStart + i);
        }
    }
}
