/*
 * Turns a fixed ring of item views into a horizontal or vertical carousel over a longer list of
 * logical indices, with the middle view holding the active entry. Start snapshots each slot's
 * local position and scale. After that, views are moved between slots by rotating a start offset.
 * Each LateUpdate first reads drag input, then advances the slide animation. A finished drag or a
 * MoveOneTick call shifts the logical start by one, rotates the view offset and relabels every
 * view, and the animation then lerps each view from its previous slot to its new one, while
 * SetActiveIndex jumps straight to an index.
 */
using ZaldaDor.Framework.Misc;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class DMCDScrollView : MonoBehaviour
{

    public enum enumCDScrollType
    {
        enumCDScrollType_Horizontal = 0,
        enumCDScrollType_Vertical = 1
    }

    public enumCDScrollType m_ScrollType = enumCDScrollType.enumCDScrollType_Horizontal;

    public DMCDScrollViewItem[] m_listView = null;

    public GameObject m_ActiveReceiver = null;

    /// <summary>
    /// Original local position and scale for each slot, indexed by slot rather than by view; filled
    /// once in Init.
    /// </summary>
    private stTransOrg[] m_listTransOrg = null;
    /// <summary>
    /// Logical index shown in slot 0; the active index is this plus m_HalfOffset.
    /// </summary>
    private int m_LogicStart = 0;
    /// <summary>
    /// Index into m_listView of the view now in slot 0; slot i shows view (m_UIStart + i) % length.
    /// </summary>
    private int m_UIStart = 0;
    private int m_HalfOffset = 0;
    private bool m_bClkingInside = false;
    /// <summary>
    /// Signed drag distance of greatest magnitude seen on each axis since the press.
    /// </summary>
    private Vector2 m_MaxOffset = Vector2.zero;
    private Vector2 m_ClkPos = Vector2.zero;

    public float m_fMoveSpeed = 0.25f;
    private bool m_bMoveLower;
    /// <summary>
    /// Seconds into the current slide, or -1 when idle; any value below -0.5 means no animation
    /// runs.
    /// </summary>
    private float m_MoveTimeLabor;

    private int m_maxCount = 0;

    private class stTransOrg
    {
        public Vector3 _position;
        public Vector3 _scale;
    }

    private bool m_bPressFlag = false;
    private bool m_bInited = false;

    void Awake()
    {
        m_bInited = false;
        m_bPressFlag = false;
        // Middle slot: 2 with 5 views, 1 with 4 views, so an even count uses the lower of the two
        // centre slots.
        m_HalfOffset = (m_listView.Length - 1) / 2;

        m_LogicStart = -m_HalfOffset;
        m_UIStart = 0;
        // Default logical count until SetMaxCount replaces it.
        m_maxCount = 2 * m_listView.Length;
        m_listTransOrg = new stTransOrg[m_listView.Length];
    }

	// Use this for initialization
	void Start () {
        Init();
    }

    void LateUpdate()
    {
        _OnCheckSlidItemsArea();
        _OnItemsMove();
    }

    void Init()
    {
        // SetActiveIndex can call this before Start, so the transform snapshot is taken only once.
        if (m_bInited)
        {
            return;
        }

        m_bInited = true;
        m_bClkingInside = false;
        m_MaxOffset = Vector2.zero;
        m_ClkPos = Vector2.zero;
        m_MoveTimeLabor = -1.0f;
        m_bMoveLower = true;

        int half = (m_listView.Length - 1) / 2;

        for (int i = 0; i < m_listView.Length; ++i)
        {
            stTransOrg org = new stTransOrg();
            DMCDScrollViewItem item = m_listView[i];
            org._position = new Vector3(item.transform.localPosition.x,
                                        item.transform.localPosition.y,
                                        item.transform.localPosition.z);
            org._scale = new Vector3(item.transform.localScale.x,
                                     item.transform.localScale.y,
                                     item.transform.localScale.z);
            m_listTransOrg[i] = org;

            item.SetMaxItemCount(m_maxCount);
            // With 5 views the logical indices start as -2..2, so index 0 sits in the middle slot.
            item.SetLogicIndex(i - half);
        }

        m_listView[m_HalfOffset].SetActiveItem(true);
        _OnSetLogicActiveIndex(0);
    }

    public void SetMaxCount(int max)
    {
        m_maxCount = Mathf.Max(0, max);

        for (int i = 0; i < m_listView.Length; ++i)
        {
            DMCDScrollViewItem item = m_listView[i];
            item.SetMaxItemCount(m_maxCount);
        }
    }

    public void SetActiveIndex(int index)
    {
        Init();

        // Clamped into 0..m_maxCount-1 before the slot offsets are derived.
        int useIndex = Mathf.Clamp(index, 0, m_maxCount - 1);
        m_MoveTimeLabor = -1.0f;
        m_LogicStart = useIndex - m_HalfOffset;
        // This keeps each logical index on the same view that MoveOneTick's rotation would give
        // it; e.g. index 7 with 5 views puts view 2 in slot 0.
        m_UIStart = (useIndex + m_listTransOrg.Length) % m_listTransOrg.Length;
        _OnFillUI();
    }

    public int GetActiveLogicIndex() { return m_LogicStart + m_HalfOffset; }

    public bool MoveOneTick(bool bLower)
    {
        // Refuses while a slide is running: the timer is -1 when idle and counts up from 0 once
        // _OnFillUI starts a slide.
        if (1.0f > m_MoveTimeLabor &&
            -0.5f < m_MoveTimeLabor)
        {
            return false;
        }

        int index = GetActiveLogicIndex();

        // A lower move stops at logical 0 and an upper move stops at m_maxCount - 1, and both
        // return false there.
        if (bLower)
        {
            if (0 >= index)
            {
                return false;
            }

            m_LogicStart--;
        }
        else
        {
            if (m_maxCount <= (index + 1))
            {
                return false;
            }

            m_LogicStart++;
        }

        m_bMoveLower = bLower;
        if (m_bMoveLower)
        {
            // Adding length - 1 rotates backwards without a negative modulo; with 5 views, 0
            // becomes 4.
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

    void _OnItemsMove()
    {
        if (-0.5f > m_MoveTimeLabor)
        {
            return;
        }

        bool beDone = false;
        m_MoveTimeLabor += Time.deltaTime;

        // Fraction of the slide done; with the default 0.25 s the slide ends after a quarter
        // second.
        float percent = m_MoveTimeLabor / m_fMoveSpeed;
        if (1 <= percent)
        {
            percent = 1.0f;
            m_MoveTimeLabor = -1.0f;
            beDone = true;
        }

        // On the last frame each view snaps exactly onto its new slot's stored transform.
        if (beDone)
        {
            for (int i = 0; i < m_listView.Length; ++i)
            {
                stTransOrg org = m_listTransOrg[i];
                int index = (m_UIStart + i) % m_listView.Length;
                DMCDScrollViewItem item = m_listView[index];

                item.transform.localPosition = new Vector3(Mathf.Round(org._position.x),
                                                           Mathf.Round(org._position.y),
                                                           org._position.z);
                item.transform.localScale = new Vector3(org._scale.x,
                                                        org._scale.y,
                                                        org._scale.z);
            }
        }
        else
        {
            for (int i = 0; i < m_listView.Length; ++i)
            {
                int tempindex = i;
                // The view now in slot i came from a neighbouring slot, i+1 after an upward move
                // or i-1 after a lower one, so it is lerped from there; the view that wrapped
                // round travels across the whole strip.
                if (m_bMoveLower)
                {
                    tempindex = (tempindex - 1 + m_listView.Length) % m_listView.Length;
                }
                else
                {
                    tempindex = (tempindex + 1) % m_listView.Length;
                }

                stTransOrg srcorg = m_listTransOrg[tempindex];
                stTransOrg dstorg = m_listTransOrg[i];
                int index = (m_UIStart + i) % m_listView.Length;
                DMCDScrollViewItem item = m_listView[index];
                
                Vector3 v = Vector3.Lerp(srcorg._position, dstorg._position, percent);
                // z is held at the target slot's value, and x and y are rounded to whole units.
                v.z = dstorg._position.z;

                v.x = Mathf.Round(v.x);
                v.y = Mathf.Round(v.y);

                item.transform.localPosition = v;
                item.transform.localScale = Vector3.Lerp(srcorg._scale, dstorg._scale, percent);
            }
        }
    }

    /// <summary>
    /// Only records the press; the click position is taken on the next LateUpdate.
    /// </summary>
    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            m_bPressFlag = true;
        }
    }

    void _OnCheckSlidItemsArea()
    {
        Vector2 cursorPosition = Vector2.zero;
        int iRet = CInputHelp.GetMousePosition(false, ref cursorPosition);
        // A non-negative return is treated as the button being held.
        bool bMouseDown = 0 <= iRet;

        if (m_bPressFlag)
        {
            m_bPressFlag = false;
            m_bClkingInside = true;
            m_bClkingInside = true;
            m_ClkPos = cursorPosition;
            m_MaxOffset = Vector2.zero;
            return;
        }

        // On release only the axis matching m_ScrollType counts, and drags under 30 units are
        // ignored; a positive offset steps lower and a negative one steps upper.
        if (m_bClkingInside && !bMouseDown)
        {
            m_bClkingInside = bMouseDown;

            float val = (int)m_ScrollType == (int)enumCDScrollType.enumCDScrollType_Horizontal ?
                        m_MaxOffset.x : m_MaxOffset.y;

            if (30 <= Mathf.Abs(val))
            {
                MoveOneTick((0 < val) ? true : false);
            }


            m_MaxOffset.x = 0.0f;
            m_MaxOffset.y = 0.0f;
        }
        else if (bMouseDown && m_bClkingInside)
        {
            float Rx = cursorPosition.x - m_ClkPos.x;
            float Ry = cursorPosition.y - m_ClkPos.y;
            // Keeps the larger-magnitude signed offset, so dragging to 50 and back to 10 still
            // counts as 50.
            m_MaxOffset.x = (Mathf.Abs(m_MaxOffset.x) < Mathf.Abs(Rx)) ? (Rx) : (m_MaxOffset.x);
            m_MaxOffset.y = (Mathf.Abs(m_MaxOffset.y) < Mathf.Abs(Ry)) ? (Ry) : (m_MaxOffset.y);
        }

    }

    void _OnSetLogicActiveIndex(int index)
    {
        if (null != m_ActiveReceiver)
        {
            // The receiver is optional; the message carries the active logical index.
            m_ActiveReceiver.SendMessage("OnCDScrollSetActive", index, SendMessageOptions.DontRequireReceiver);
        }
    }

    void _OnFillUI()
    {
        // Resetting the timer to 0 starts a slide on every call, SetActiveIndex included.
        m_MoveTimeLabor = 0.0f;
        _OnSetLogicActiveIndex(m_LogicStart + m_HalfOffset);
        // View index of the middle slot, the only one marked active.
        int index = (m_UIStart + m_HalfOffset + m_listTransOrg.Length) % m_listTransOrg.Length;

        for (int i = 0; i < m_listView.Length; ++i)
        {
            int tempindex = (m_UIStart + i) % m_listTransOrg.Length;
            bool bActive = (tempindex == index) ? true : false;

            m_listView[tempindex].SetActiveItem(bActive);
            if (bActive)
            {
                m_listView[tempindex].transform.SendMessage("OnActive", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                m_listView[tempindex].transform.SendMessage("OnDisactive", SendMessageOptions.DontRequireReceiver);
            }

            // Slot i holds logical index m_LogicStart + i, which can fall below 0 or past the
            // count in edge slots.
            m_listView[tempindex].SetLogicIndex(m_LogicStart + i);
        }
    }
}
