/*
 * Implements a scrolling list on a UIPanel: clones of a template item are parented under one
 * generated "Controler" object, and scrolling is done by moving that controller along the list's
 * axis. ReCalculate lays the items end to end, derives the scroll limits m_fPosMin/m_fPosMax from
 * the panel clip range and the scaled total length, and clamps the controller into them. Each
 * LateUpdate, OnDrag reads the pointer, drags the controller, and on release turns the gesture
 * into a fling speed or a click; OnDragMoving then coasts on that speed. Every move ends in
 * OnSendPosChanged, which reports a scroll fraction and hides items outside the clip window.
 * OnInitSubUI, run from Start or from SetCount, Increase, Remove and RemoveRange, must run first,
 * because it assigns m_panel and builds the controller.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIPanel))]
public class DMListView : MonoBehaviour
{
    public enum Type
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// Template cloned by Increase. Layout and culling skip clones that lack a DMListViewItem, so
    /// such clones add no length.
    /// </summary>
    public Transform m_child;

    /// <summary>
    /// Gets the scroll fraction as a float from OnSendPosChanged, but only when m_ReceiveProcName
    /// is also non-empty.
    /// </summary>
    public GameObject m_ReceiveTarget;
    public string m_ReceiveProcName;

    /// <summary>
    /// Gets a Vector3 of (press x, press y, active index) when SetActive, DeleteAll or Delete
    /// changes the active item; the index is -1 when nothing is active.
    /// </summary>
    public GameObject m_ActiveReceiver;
    public string m_ActiveReceiverName;

    /// <summary>
    /// Gets a Vector3 of (press x, press y, pressed item index) when a press starts. While the list
    /// coasts, it also gets a message named m_ClickProcName + "Close" on every frame.
    /// </summary>
    public GameObject m_ClickReceiver;
    public string m_ClickProcName;

    /// <summary>
    /// When true, SetActive with the already active index runs again, re-sending OnActive and
    /// notifying the receiver.
    /// </summary>
    public bool m_bEnableActiveMulti;
    public Type m_Type;

    public enum Allign
    {
        Both,
        Min
    }
    /// <summary>
    /// Besides the stretch style, this picks the scale mode. Min scales both axes by the smaller
    /// screen ratio; Both scales each axis by its own ratio.
    /// </summary>
    public Allign m_Allign = Allign.Min;
    /// <summary>
    /// With ShowCondition.WhenDragging, the progress bar stays hidden while the item count is at
    /// most this value.
    /// </summary>
    public int m_PageSize = 2;

    public enum ShowCondition
    {
        Always,
        WhenDragging
    };
    public ShowCondition m_ShowCondition = ShowCondition.WhenDragging;
    public DMProcessBar m_ProcessBar;

    private UIPanel m_panel;
    private List<Transform> m_listChildren;
    /// <summary>
    /// Parent of every item. Its local position on the scroll axis is the scroll state, kept inside
    /// [m_fPosMin, m_fPosMax].
    /// </summary>
    private GameObject m_controler;
    /// <summary>
    /// True only when the scaled total item length reaches the clip size on the scroll axis.
    /// </summary>
    private bool m_CanMove;
    /// <summary>
    /// Lower scroll limit for the controller coordinate on the scroll axis, in panel units.
    /// </summary>
    private float m_fPosMin;
    /// <summary>
    /// Starts at 0.0001 so that, before any layout, the range 0.0001 - 0 is not above the 0.0001
    /// threshold and OnSendPosChanged reports -1.
    /// </summary>
    private float m_fPosMax;

    /// <summary>
    /// Index of the highlighted item, or -1 for none; Delete shifts it when earlier items are
    /// removed.
    /// </summary>
    private int m_nActiveIndex;

    private bool m_bEnableDrag;
    private bool m_bClkingInside;

    /// <summary>
    /// Per axis, the displacement from the press point with the largest magnitude seen during the
    /// press, sign kept. It decides both click versus drag and the fling force.
    /// </summary>
    private Vector2 m_MaxOffset;
    private Vector2 m_ClkPos;
    /// <summary>
    /// Item under the press point from CalcClkItem, or -1.
    /// </summary>
    private int m_ClkedIndex;
    /// <summary>
    /// Holds the press time (Time.timeSinceLevelLoad) while pressed. On release it is set to 0 and
    /// then counts elapsed coasting time.
    /// </summary>
    private float m_fMoveTimeLabor;
    /// <summary>
    /// Coasting speed in controller units per second; values within ±0.001 count as stopped.
    /// </summary>
    private float m_fMoveSpeed;
    private bool m_bTargetEnable;//是否自动靠正
    private float m_fTargetPos;
    /// <summary>
    /// Controller coordinate at press start. Dragging offsets from this, not from the previous
    /// frame.
    /// </summary>
    private float m_ClikingRootPos;
    void Awake()
    {
        m_bEnableDrag = true;
        m_listChildren = new List<Transform>();
        m_nActiveIndex = -1;
        m_ClkedIndex = -1;
        m_ClikingRootPos = 0.0f;
        m_bClkingInside = false;
        m_MaxOffset = Vector2.zero;
        m_ClkPos = Vector2.zero;
        m_fMoveTimeLabor = 0.0f;
        m_fMoveSpeed = 0.0f;
        m_fPosMin = 0.0f;
        m_fPosMax = 0.0001f;
        m_bTargetEnable = false;
        m_controler = null;
    }

    void OnInitSubUI()
    {
        // Runs once: when a controller exists the setup is skipped, so clipRange and the panel
        // position are not rescaled again.
        if (null != m_controler)
        {
            return;
        }

        m_CanMove = false;
        m_panel = GetComponent<UIPanel>();
        float scVal_x = GetLocalScaleX();
        float scVal_y = GetLocalScaleY();

        if (m_controler == null)
        {
            m_controler = new GameObject();
            m_controler.layer = LayerMask.NameToLayer("ui");
            m_controler.name = "Controler";
            m_controler.transform.parent = transform;
        }
        Vector3 startPos = Vector3.zero;
        // The controller's cross-axis coordinate is taken from the clip centre, using the clip
        // value before it is scaled below.
        if (m_Type == Type.Vertical)
        {
            startPos.x = m_panel.clipRange.x * scVal_x;
        }
        else
        {
            startPos.y = m_panel.clipRange.y * scVal_y;
        }
        m_controler.transform.localPosition = startPos;
        m_controler.transform.localRotation = Quaternion.identity;
        m_controler.transform.localScale = Vector3.one;
        // The stretch style follows m_Allign, matching the mode used by GetLocalScaleX/Y.
        UIStretch panelnormal = m_controler.AddComponent<UIStretch>();
        panelnormal.style = (m_Allign == Allign.Min) ? UIStretch.Style.FillKeepingRatio : UIStretch.Style.Both;
        panelnormal.relativeSize = new Vector2(768.0f / 737280.0f, 1024 / 655360.0f);
        panelnormal.panelContainer = null;

        // Scales the clip rectangle into screen-scaled units once, so that ReCalculate can compare
        // it directly with scaled item lengths.
        Vector4 panelClipRang = m_panel.clipRange;
        panelClipRang.x *= scVal_x;
        panelClipRang.y *= scVal_y;
        panelClipRang.z *= scVal_x;
        panelClipRang.w *= scVal_y;
        m_panel.clipRange = panelClipRang;

        Vector3 pos = transform.localPosition;
        pos.x *= scVal_x;
        pos.y *= scVal_y;
        transform.localPosition = pos;
    }

    void Start()
    {
        OnInitSubUI();
    }

    public void MoveToBegin()
    {
        if (m_controler == null)
        {
            m_controler = new GameObject();
            m_controler.layer = LayerMask.NameToLayer("ui");
            m_controler.name = "Controler";
            m_controler.transform.parent = transform;
        }

        // Both branches pick the limit that shows the first item: for vertical the largest
        // downward shift is m_fPosMin, while for horizontal no leftward shift is m_fPosMax.
        MoveToPos((m_Type == Type.Vertical) ? m_fPosMin : m_fPosMax);        
    }

    public void MoveToEnd()
    {
        if (m_controler == null)
        {
            m_controler = new GameObject();
            m_controler.layer = LayerMask.NameToLayer("ui");
            m_controler.name = "Controler";
            m_controler.transform.parent = transform;
        }

        // The opposite limit from MoveToBegin, which shows the last items.
        MoveToPos((m_Type == Type.Vertical) ? m_fPosMax : m_fPosMin);
    }

    public void MoveToIndex(int idx)
    {
        if (m_controler == null)
        {
            m_controler = new GameObject();
            m_controler.layer = LayerMask.NameToLayer("ui");
            m_controler.name = "Controler";
            m_controler.transform.parent = transform;
        }

        if (null == m_controler)
        {
            return;
        }

        // Indexes at or below 0 go to the start, and indexes at or past the count go to the end,
        // so the loop below only runs for items that exist.
        if (idx <= 0)
        {
            MoveToBegin();
            return;
        }

        if (idx >= GetCount())
        {
            MoveToEnd();
            return;
        }

        // Sums the unscaled lengths of items before idx and then scales them. For example, with
        // three items of length 100 before idx and a scale of 1.5, the target is m_fPosMin + 450
        // for vertical or m_fPosMax - 450 for horizontal, clamped.
        float offsetVal = 0.0f;
        for (int i = 0; i < idx; i++ )
        {
            if (m_listChildren.Count <= i)
            {
                break;
            }

            DMListViewItem item = m_listChildren[i].GetComponent<DMListViewItem>();
            offsetVal += item.GetLength();            
        }

        float scVal = (m_Type == Type.Vertical)?GetLocalScaleY():GetLocalScaleX();
        float moveToVal = (m_Type == Type.Vertical) ?
            Mathf.Clamp(m_fPosMin + offsetVal * scVal, m_fPosMin, m_fPosMax) :
            Mathf.Clamp(m_fPosMax - offsetVal * scVal, m_fPosMin, m_fPosMax);
        MoveToPos(moveToVal);
    }

    /// <summary>
    /// Programmatic moves also call Reset, so they cancel any press or coasting and clear the
    /// active item before the new position is reported.
    /// </summary>
    void MoveToPos(float pos)
    {
        Vector3 relposAdd = new Vector3(m_controler.transform.localPosition.x, m_controler.transform.localPosition.y, m_controler.transform.localPosition.z);
        if (m_Type == Type.Vertical)
        {
            relposAdd.y = Mathf.Clamp(pos, m_fPosMin, m_fPosMax);
        }
        else
        {
            relposAdd.x = Mathf.Clamp(pos, m_fPosMin, m_fPosMax);
        }

        m_controler.transform.localPosition = relposAdd;
        Reset();
        OnSendPosChanged();
    }

    /// <summary>
    /// Steps by the length of item 0 on the scroll axis, so the list must hold at least one item.
    /// The result is clamped like any other move.
    /// </summary>
    public void MoveToNextIndex()
    {
        Vector3 relposAdd = new Vector3(m_controler.transform.localPosition.x, m_controler.transform.localPosition.y, m_controler.transform.localPosition.z);
        DMListViewItem item = m_listChildren[0].GetComponent<DMListViewItem>();
        float scVal = (m_Type == Type.Vertical) ? GetLocalScaleX() : GetLocalScaleY();

        float moveToVal;
        if (m_Type == Type.Vertical)
        {
            moveToVal = Mathf.Clamp(relposAdd.y + item.GetLength() * scVal, m_fPosMin, m_fPosMax);
        }
        else
        {
            moveToVal = Mathf.Clamp(relposAdd.x + item.GetLength() * scVal, m_fPosMin, m_fPosMax);
        }

        MoveToPos(moveToVal);
    }


    /// <summary>
    /// Mirror of MoveToNextIndex: it subtracts one item-0 length instead of adding it.
    /// </summary>
    public void MoveToPreIndex()
    {
        Vector3 relposAdd = new Vector3(m_controler.transform.localPosition.x, m_controler.transform.localPosition.y, m_controler.transform.localPosition.z);
        DMListViewItem item = m_listChildren[0].GetComponent<DMListViewItem>();
        float scVal = (m_Type == Type.Vertical) ? GetLocalScaleX() : GetLocalScaleY();

        float moveToVal;
        if (m_Type == Type.Vertical)
        {
            moveToVal = Mathf.Clamp(relposAdd.y - item.GetLength() * scVal, m_fPosMin, m_fPosMax);
        }
        else
        {
            moveToVal = Mathf.Clamp(relposAdd.x - item.GetLength() * scVal, m_fPosMin, m_fPosMax);
        }

        MoveToPos(moveToVal);
    }


    /// <summary>
    /// When disabled, OnDrag also stops coasting, and no presses are tracked.
    /// </summary>
    public void EnableDrag(bool bEnable)
    {
        m_bEnableDrag = bEnable;
    }

    /// <summary>
    /// Clears press and fling state and drops the active item through SetActive(-1).
    /// </summary>
    public void Reset()
    {
        m_bClkingInside = false;
        m_fMoveSpeed = 0.0f;
        m_MaxOffset = Vector2.zero;
        m_ClkPos = Vector2.zero;
        m_ClkedIndex = -1;
        SetActive(-1);
    }

    public void SetActive(int nIndex)
    {
        if (m_controler == null)
        {
            return;
        }

        // Re-selecting the current index does nothing unless m_bEnableActiveMulti is set. In that
        // case the old item is not deactivated, but OnActive is sent again.
        if (m_nActiveIndex == nIndex && !m_bEnableActiveMulti)
        {
            return;
        }

        // The previous item is deactivated only when it differs from the new one. Invalid indexes
        // such as -1 give a null child and are skipped.
        Transform child = GetChild(m_nActiveIndex);
        if (null != child && m_nActiveIndex != nIndex)
        {            
            DMListViewItem item = child.GetComponent<DMListViewItem>();
            if (null != item)
            {
                item.SetActive(false);
            }
            child.SendMessage("OnDisactive", SendMessageOptions.DontRequireReceiver);
        }

        child = GetChild(nIndex);
        if (null != child)
        {
            DMListViewItem item = child.GetComponent<DMListViewItem>();
            if (null != item)
            {
                item.SetActive(true);
            }
            child.SendMessage("OnActive", SendMessageOptions.DontRequireReceiver);
        }
        m_nActiveIndex = nIndex;
        
        if (null != m_ActiveReceiver && !string.IsNullOrEmpty(m_ActiveReceiverName))
        {
            m_ActiveReceiver.SendMessage(m_ActiveReceiverName, new Vector3(m_ClkPos.x, m_ClkPos.y, m_nActiveIndex), SendMessageOptions.DontRequireReceiver);
        }

        // Layout runs after every activation change, because item lengths may depend on the active
        // state.
        ReCalculate();
    }

    public Transform GetChild(int nIndex)
    {
        // Returns null for any out-of-range index, which lets callers pass -1 for "none".
        if (null == m_listChildren || 0 > nIndex || m_listChildren.Count <= nIndex)
        {
            return null;
        }

        return m_listChildren[nIndex];
    }

    public int GetCount()
    {
        return (null != m_listChildren) ? m_listChildren.Count : 0;
    }

    /// <summary>
    /// 设置总共有几个item
    /// </summary>
    /// <param name="nCount"></param>
    public void SetCount(int nCount)
    {
        // Zero or negative counts clear everything through DeleteAll.
        if (0 >= nCount)
        {
            DeleteAll();
            return;
        }
        OnInitSubUI();
        int nChildCount = GetCount();
        if (nChildCount == nCount)
        {
            return;
        }

        // Grows by cloning at the end or shrinks by removing from the end, so the existing items
        // keep their indexes.
        if (nChildCount < nCount)
        {
            //增加size - nChildCount个
            Increase(nCount - nChildCount);
        }
        else
        {
            Remove(nChildCount - nCount);
        }
    }

    /// <summary>
    /// 增加多item
    /// </summary>
    /// <param name="AddCount"></param>
    public void Increase(int AddCount)
    {
        // The list is created in Awake, so this only returns early if called before Awake.
        if (null == m_listChildren)
        {
            return;
        }
        OnInitSubUI();

        int nStartCount = m_listChildren.Count;
        for (int i = 0; i < AddCount; i++)
        {
            // Each clone gets the index that follows the current count. Its z of -0.1 puts it just
            // in front of the controller plane, and ReCalculate then sets its real x and y.
            GameObject item = ZaldaDor.Framework.Misc.CMiscHelp.Instantiate(m_child.gameObject) as GameObject;

            item.name = "item" + (i + nStartCount);
            item.transform.parent = m_controler.transform;
            item.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
            item.transform.localScale = Vector3.one;
            item.transform.localRotation = Quaternion.identity;

            DMListViewItem viewItem = item.GetComponent<DMListViewItem>();
            if (null != viewItem)
            {
                viewItem.SetIndex(i + nStartCount);
            }



            m_listChildren.Add(item.transform);
        }
        ReCalculate();
    }

    /// <summary>
    /// 删除最后removeCount 个控件
    /// </summary>
    /// <param name="removeCount"></param>
    public void Remove(int removeCount)
    {
        if (null == m_listChildren)
        {
            return;
        }
        OnInitSubUI();

        int orgCount = m_listChildren.Count;
        // Clamps the count to [0, current count]; for example, removing 9 from 5 items removes all
        // 5.
        removeCount = Mathf.Max(0, Mathf.Min(orgCount, removeCount));

        if (0 < removeCount)
        {
            RemoveRange(orgCount - removeCount, removeCount);
        }
    }

    /// <summary>
    /// 删除特点index开始的一定数量的item
    /// </summary>
    /// <param name="indexStart"></param>
    /// <param name="removeCount"></param>
    public void RemoveRange(int indexStart, int removeCount)
    {
        if (null == m_listChildren)
        {
            return;
        }

        OnInitSubUI();

        int orgCount = m_listChildren.Count;
        if (0 >= orgCount)
        {
            return;
        }

        // Clamps the start into the list and the count into what remains. For example, with 5
        // items, a start of 1 and a count of 2 remove items 1 and 2.
        indexStart = Mathf.Clamp(indexStart, 0, orgCount - 1);
        removeCount = Mathf.Max(0, Mathf.Min(removeCount, orgCount - indexStart));

        if (0 >= removeCount)
        {
            return;
        }



        //删除child[ nRange.x --> nRange.y)
        for (int i = 0; i < removeCount; i++)
        {
            if (null != m_listChildren[indexStart + i])
            {
                GameObject.Destroy(m_listChildren[indexStart + i].gameObject);
                m_listChildren[indexStart + i] = null;
            }
        }

        //allign
        int allignCount = (orgCount - removeCount - indexStart);
        // Shifts later entries down over the destroyed slots. In the example above, 5 - 2 - 1 = 2
        // entries move (3 to 1, 4 to 2), and then the stale tail from index 3 is cut.
        for (int i = 0; i < allignCount; i++)
        {
            m_listChildren[indexStart + i] = m_listChildren[indexStart + i + removeCount];
            DMListViewItem item = m_listChildren[indexStart + i].GetComponent<DMListViewItem>();
            if(null != item)
            {
                item.SetIndex(indexStart + i);
            }
        }
        m_listChildren.RemoveRange(orgCount - removeCount, removeCount);

        ReCalculate();
    }

    /// <summary>
    /// 删除所有控件
    /// </summary>
    public void DeleteAll()
    {
        if (null == m_listChildren)
        {
            return;
        }
        for (int i = 0; i < m_listChildren.Count; i++)
        {
            if (null != m_listChildren[i])
            {
                GameObject.Destroy(m_listChildren[i].gameObject);
            }
        }
        m_listChildren.Clear();

        // ReCalculate runs with an empty list, which collapses both limits onto the same value and
        // parks the controller there.
        ReCalculate();

        Reset();
        m_nActiveIndex = -1;

        // Sends index -1 explicitly, since Reset's SetActive(-1) returns early without notifying
        // when nothing was active.
        if (null != m_ActiveReceiver && !string.IsNullOrEmpty(m_ActiveReceiverName))
        {
            m_ActiveReceiver.SendMessage(m_ActiveReceiverName, new Vector3(m_ClkPos.x, m_ClkPos.y, m_nActiveIndex), SendMessageOptions.DontRequireReceiver);
        }
    }


    /// <summary>
    /// 删除单个控件,根据index索引
    /// </summary>
    /// <param name="nIndex"></param>
    public bool Delete(int nIndex)
    {
        if (0 > nIndex || m_listChildren.Count <= nIndex)
        {
            return false;
        }

        // Later items are renamed and reindexed before removal, so names and indexes stay
        // contiguous.
        for (int i = nIndex + 1; i < m_listChildren.Count; i++)
        {
            m_listChildren[i].gameObject.name = "item" + (i - 1);
            DMListViewItem item = m_listChildren[i].GetComponent<DMListViewItem>();
            if (null != item)
            {
                item.SetIndex(i - 1);
            }
        }

        GameObject.Destroy(m_listChildren[nIndex].gameObject);
        m_listChildren.RemoveAt(nIndex);

        if (m_ClkedIndex == nIndex)
        {
            m_ClkedIndex = -1;
        }

        // An active item after the deleted one moves down by one; for example, if item 4 is active
        // and item 2 is deleted, item 3 becomes active. Deleting the active item itself clears the
        // selection and notifies the receiver.
        if (m_nActiveIndex == nIndex)
        {
            m_nActiveIndex = -1;
            if (null != m_ActiveReceiver && !string.IsNullOrEmpty(m_ActiveReceiverName))
            {
                m_ActiveReceiver.SendMessage(m_ActiveReceiverName, new Vector3(m_ClkPos.x, m_ClkPos.y, m_nActiveIndex), SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (m_nActiveIndex > nIndex)
        {
            m_nActiveIndex--;
        }

        ReCalculate();
        return true;
    }

    public void AutoLayout()
    {
    }

    /// <summary>
    /// Needs m_panel from OnInitSubUI, otherwise it does nothing. Items are placed by their top
    /// edge at decreasing y for vertical lists, and by their left edge at increasing x for
    /// horizontal lists, in unscaled item units.
    /// </summary>
    void ReCalculate()
    {
        if (null == m_panel)
        {
            return;
        }
        float scVal_x = GetLocalScaleX();
        float scVal_y = GetLocalScaleY();
        float scVal = (m_Type == Type.Vertical) ? scVal_y : scVal_x;
        float iTotalLength = 0;
        float itemMaxLength = 0;
        for (int i = 0; i < m_listChildren.Count; i++)
        {
            DMListViewItem item = m_listChildren[i].GetComponent<DMListViewItem>();
            if (null == item)
            {
                ZaldaDor.IHelp.GetLogManager().LogConsole("[Error]:Can't Find DMListViewItem Index :" + i);
                continue;
            }
            Vector3 pos = Vector3.zero;
            float len = item.GetLength();
            itemMaxLength = Mathf.Max(len, itemMaxLength);
            if (m_Type == Type.Vertical)
            {
                pos.x = 0;
                pos.y = iTotalLength;
                iTotalLength -= len;
            }
            else
            {
                pos.y = 0;
                pos.x = iTotalLength;
                iTotalLength += len;
            }

            m_listChildren[i].localPosition = pos;

        }

        // Worked example for vertical: with clip y = 0, height 400, scale 1 and a total length of
        // 1000, low = 200 and high = -200, so the controller moves within [200, 800]. That is a
        // range of 600, equal to 1000 - 400.
        iTotalLength = Mathf.Abs(iTotalLength);
        if (m_Type == Type.Vertical)
        {
            float high = (m_panel.clipRange.y - 0.5f * m_panel.clipRange.w);
            float low = (m_panel.clipRange.y + 0.5f * m_panel.clipRange.w);

            Vector3 relposAdd = m_controler.transform.localPosition;

            // When the content fits in the clip, both limits collapse to the start, so the list
            // cannot move and the fraction becomes -1.
            if (scVal * iTotalLength < m_panel.clipRange.w)
            {
                m_CanMove = false;
                m_fPosMin = low;
                m_fPosMax = low;
                relposAdd.y = low;
            }
            else
            {
                m_CanMove = true;
                m_fPosMin = low;
                m_fPosMax = high + scVal * iTotalLength;

                relposAdd.y = Mathf.Clamp(relposAdd.y, m_fPosMin, m_fPosMax);
            }

            m_controler.transform.localPosition = relposAdd;
        }
        else
        {
            float low = (m_panel.clipRange.x - 0.5f * m_panel.clipRange.z);
            float high = (m_panel.clipRange.x + 0.5f * m_panel.clipRange.z);

            Vector3 relposAdd = m_controler.transform.localPosition;

            // Worked example for horizontal: with clip x = 0, width 400 and a total length of
            // 1000, the controller moves within [200 - 1000, -200] = [-800, -200]. Its start, the
            // left clip edge, is the upper limit.
            if (scVal * iTotalLength < m_panel.clipRange.z)
            {
                m_CanMove = false;
                m_fPosMin = low;
                m_fPosMax = low;
                relposAdd.x = low;
            }
            else
            {
                m_CanMove = true;
                m_fPosMin = high - scVal * iTotalLength;
                m_fPosMax = low;

                relposAdd.x = Mathf.Clamp(relposAdd.x, m_fPosMin, m_fPosMax);
            }

            m_controler.transform.localPosition = relposAdd;

        }

        OnSendPosChanged();
    }

    void LateUpdate()
    {
        if (null == m_panel)
        {
            return;
        }

        bool bUpdate = false;
        // Each call sits on the left of || so that it runs every frame, whatever the earlier
        // results were.
        bUpdate = OnDrag() || bUpdate;
        bUpdate = OnDragMoving() || bUpdate;
        bUpdate = OnDragMovingEnd() || bUpdate;

        if (bUpdate)
        {
            OnSendPosChanged();
        }

        // In WhenDragging mode, the bar shows only while the list is pressed or coasting, and only
        // when there are more items than m_PageSize.
        if (m_ShowCondition == ShowCondition.WhenDragging && null != m_ProcessBar)
        {
            int nCount = m_listChildren.Count;
            if (nCount <= m_PageSize)
            {
                m_ProcessBar.gameObject.SetActive(false);
            }
            else
            {
                m_ProcessBar.gameObject.SetActive(!IsFinishDrag() || m_bClkingInside);
            }
        }
    }

    /// <summary>
    /// Hit-tests a pointer position against the items and returns the index, or -1 when the
    /// position is outside the panel or past the last item.
    /// </summary>
    int CalcClkItem(Vector2 pos)
    {
        float scVal_x = GetLocalScaleX();
        float scVal_y = GetLocalScaleY();
        Vector3 vPanelPos = ZaldaDor.Framework.Misc.CMiscHelp.GetLocalPositionReal(transform);

        Rect rectPanel = new Rect();
        rectPanel.width = m_panel.clipRange.z;
        rectPanel.height = m_panel.clipRange.w;
        // The rect is centred at half the screen size, offset by the panel's position and clip
        // centre. Y is subtracted, so in this rect y grows downward.
        rectPanel.center = new Vector2( 0.5f * Screen.width + vPanelPos.x + m_panel.clipRange.x ,
            0.5f * Screen.height - vPanelPos.y - m_panel.clipRange.y);

        if (!rectPanel.Contains(pos))
        {
            return -1;
        }

        float fPosP = 0.0f;
        if (m_CanMove)
        {
            // Finds where item 0 starts in that rect, shifted back by how far the controller has
            // scrolled from its starting limit.
            fPosP = (m_Type == Type.Vertical) ?
            rectPanel.y - (m_controler.transform.localPosition.y - m_fPosMin) :
            rectPanel.x + m_controler.transform.localPosition.x - m_fPosMax;
        }
        else
        {
            fPosP = (m_Type == Type.Vertical) ?
                rectPanel.y :
                rectPanel.x;
        }

        float scVal = (m_Type == Type.Vertical) ? scVal_y : scVal_x;
        float sPosP = fPosP;
        float clkPosP = (m_Type == Type.Vertical) ? pos.y : pos.x;
        // Walks the items, accumulating their scaled lengths, and returns the item whose half-open
        // span [start, end) contains the pointer coordinate.
        for (int i = 0; i < m_listChildren.Count; i++)
        {
            DMListViewItem item = m_listChildren[i].GetComponent<DMListViewItem>();
            float ePosP = sPosP + scVal * item.GetLength();
            if (sPosP <= clkPosP && ePosP > clkPosP)
            {
                return i;
            }

            sPosP = ePosP;            
        }

        return -1;
    }

    bool OnDragMovingEnd()
    {
        if (!m_bTargetEnable)
        {
            return false;
        }

        return false;
    }

    bool IsFinishDrag()
    {
        // Counts as finished when the list is empty or the speed is within ±0.001.
        return (0 == m_listChildren.Count || (0.001f >= m_fMoveSpeed && -0.001f <= m_fMoveSpeed));
    }

    bool OnDragMoving()
    {
        if (IsFinishDrag())
        {
            return false;
        }

        float broker = 0.0f;
        // The multiplier (1 - t * 0.5) falls from 1 to 0.6 over 0.8 s, after which the speed is
        // zeroed. For example, a speed of 500 at t = 0.4 with dt = 0.02 moves 500 * 0.8 * 0.02 = 8
        // units.
        m_fMoveTimeLabor += Time.deltaTime;
        if (0.8f < m_fMoveTimeLabor)
        {
            m_fMoveTimeLabor = 0.0f;
            m_fMoveSpeed = 0.0f;
        }
        else
        {
            broker = m_fMoveSpeed * (1 - m_fMoveTimeLabor * 0.5f) * Time.deltaTime;
        }

        Vector3 rel = new Vector3(m_controler.transform.localPosition.x, m_controler.transform.localPosition.y, m_controler.transform.localPosition.z);
        if (m_Type == Type.Vertical)
        {
            rel.y = Mathf.Clamp(rel.y + broker, m_fPosMin, m_fPosMax);
        }
        else
        {
            rel.x = Mathf.Clamp(rel.x + broker, m_fPosMin, m_fPosMax);
        }



        // This is reached only on the frame when the 0.8 s cutoff zeroes the speed. It finds the
        // item containing the unscaled scroll offset and targets its nearer edge.
        if (0.001f >= m_fMoveSpeed && -0.001f <= m_fMoveSpeed)
        {
            float scVal = (m_Type == Type.Vertical) ? GetLocalScaleY() : GetLocalScaleX();
            float iValuer2 = 0;
            float iValuer3 = (m_Type == Type.Vertical) ? rel.y - m_fPosMin : m_fPosMax - rel.x;
            iValuer3 /= scVal;
            for (int i = 0; i < m_listChildren.Count; i++)
            {
                DMListViewItem item = m_listChildren[i].GetComponent<DMListViewItem>();
                if (null == item)
                {
                    continue;
                }

                float iValue = iValuer2;
                iValuer2 += item.GetLength();
                // For example, with items of length 100 and an offset of 230, the offset lies in
                // item 2 (200 to 300), 30 units in, which is under half, so the target is 200. An
                // offset of 250 targets 300.
                if (iValue <= iValuer3 && iValuer2 >= iValuer3)
                {
                    float iFixVal = iValuer3 - iValue;

                    m_bTargetEnable = true;
                    if ((0.5f * item.GetLength()) > iFixVal)
                    {
                        if (m_Type == Type.Vertical)
                        {
                            m_fTargetPos = m_fPosMin + iValue * scVal;
                            m_fTargetPos = Mathf.Clamp(m_fTargetPos, m_fPosMin, m_fPosMax);
                        }
                        else
                        {
                            m_fTargetPos = m_fPosMax - iValue * scVal;
                            m_fTargetPos = Mathf.Clamp(m_fTargetPos, m_fPosMin, m_fPosMax);
                        }
                    }
                    else
                    {
                        if (m_Type == Type.Vertical)
                        {
                            m_fTargetPos = m_fPosMin + iValuer2 * scVal;
                            m_fTargetPos = Mathf.Clamp(m_fTargetPos, m_fPosMin, m_fPosMax);
                        }
                        else
                        {
                            m_fTargetPos = m_fPosMax - iValuer2 * scVal;
                            m_fTargetPos = Mathf.Clamp(m_fTargetPos, m_fPosMin, m_fPosMax);
                        }
                    }
                    break;
                }
            }
        }
        m_controler.transform.localPosition = rel;

        // Sent on every coasting frame, even when m_ClickProcName is empty.
        if (null != m_ClickReceiver)
        {
            m_ClickReceiver.SendMessage(m_ClickProcName + "Close", SendMessageOptions.DontRequireReceiver);
        }

        return true;
    }

    /// <summary>
    /// 拖动, 拖动状态下，尽可能的不修改Inspect的面板上任何值，例如 clipRange
    /// </summary>
    /// <returns></returns>
    bool OnDrag()
    {
        // An empty or disabled list also kills coasting, so nothing moves until dragging is
        // enabled again.
        if (!m_bEnableDrag || 0 == m_listChildren.Count)
        {
            m_fMoveSpeed = 0.0f;
            m_bTargetEnable = false;
            return false;
        }

        Vector3 vPanelPos = ZaldaDor.Framework.Misc.CMiscHelp.GetLocalPositionReal(transform);

        Rect rectPanel = new Rect();
        rectPanel.width = m_panel.clipRange.z;
        rectPanel.height = m_panel.clipRange.w;
        rectPanel.center = new Vector2(0.5f * Screen.width + vPanelPos.x + m_panel.clipRange.x,
            0.5f * Screen.height - vPanelPos.y - m_panel.clipRange.y);
        Vector2 vCurrentTouchPos = Vector2.zero;
        // A negative finger id means no pointer is pressed this frame.
        int fingerID = ZaldaDor.Framework.Misc.CInputHelp.GetMousePosition(false, ref vCurrentTouchPos);
        bool bInsideEnable = (0 <= fingerID) ? true : false;
        if (bInsideEnable)
        {
            bool bUIClicked = false;
            if (null != UICamera.hoveredObject)
            {
                Transform transChild = UICamera.hoveredObject.transform;
                // Walks up from the hovered object. If the walk reaches this list or its parent,
                // the press belongs to the list; if it reaches null, another UI is on top, and the
                // press is treated as absent.
                for (; null != transChild; transChild = transChild.parent)
                {
                    //检查UIListView是否挡住了其他的界面
                    if (transChild == transform || transChild == transform.parent)
                    {
                        bUIClicked = false;
                        break;
                    }
                }
                if (null == transChild)
                {
                    bUIClicked = true;
                }
            }

            bInsideEnable = !bUIClicked;
        }

        bool bInside = (bInsideEnable && rectPanel.Contains(vCurrentTouchPos));

        // This is the release case, or the case where another UI now covers the list. It runs
        // once, because m_bClkingInside is cleared below.
        if (m_bClkingInside && !bInsideEnable)
        {
            // A click means that both axes stayed within 20 times the platform scale of the press
            // point. Selection also needs a valid pressed item and no coasting.
            bool bClick = (20 * ZaldaDor.Framework.Misc.CAppOSHelp.GetScale()) >= Mathf.Abs(m_MaxOffset.x) &&
                (20 * ZaldaDor.Framework.Misc.CAppOSHelp.GetScale()) >= Mathf.Abs(m_MaxOffset.y);

            if (bClick && m_ClkedIndex != -1 && IsFinishDrag())
            {
                SetActive(m_ClkedIndex);
            }

            // The sign follows the drag mapping below: vertical drags move the controller opposite
            // to the pointer's y change, while horizontal drags follow x.
            float fForce = ((m_Type == Type.Vertical) ? -m_MaxOffset.y : m_MaxOffset.x);
            m_bTargetEnable = false;

            // Divides the peak displacement by the press duration, clamped to [0.05, 2] s. For
            // example, a peak offset y of -300 over 0.5 s on a vertical list gives 300 / 0.5 =
            // 600, then clamped to ±650 times the scale.
            float fDeep = Mathf.Clamp(Time.timeSinceLevelLoad - m_fMoveTimeLabor, 0.05f, 2.0f);
            m_fMoveTimeLabor = 0.0f;
            m_fMoveSpeed = Mathf.Clamp(fForce / fDeep, -650 * ZaldaDor.Framework.Misc.CAppOSHelp.GetScale(), 650 * ZaldaDor.Framework.Misc.CAppOSHelp.GetScale());
            m_bTargetEnable = false;


            m_bClkingInside = false;

            AutoLayout();
            m_MaxOffset.x = 0.0f;
            m_MaxOffset.y = 0.0f;
            m_ClkedIndex = -1;
            return true;
        }

        if (bInsideEnable) //pc:左键 mobile : 手指0
        {
            m_fMoveSpeed = 0.0f;
            m_bTargetEnable = false;
            // A press starts only inside the rect. A hold that begins outside starts a press once
            // the pointer enters the rect.
            if (!m_bClkingInside && bInside)
            {
                m_bClkingInside = true;
                m_ClkPos = new Vector2(vCurrentTouchPos.x, vCurrentTouchPos.y);
                m_MaxOffset = Vector2.zero;

                m_ClikingRootPos = (m_Type == Type.Vertical) ?
                    m_controler.transform.localPosition.y : m_controler.transform.localPosition.x;
                m_ClkedIndex = CalcClkItem(m_ClkPos);

                m_fMoveTimeLabor = Time.timeSinceLevelLoad;

                if (null != m_ClickReceiver && !string.IsNullOrEmpty(m_ClickProcName))
                {
                    m_ClickReceiver.SendMessage(m_ClickProcName, new Vector3(m_ClkPos.x, m_ClkPos.y, m_ClkedIndex), SendMessageOptions.DontRequireReceiver);
                }
                return true;
            }

            if (m_bClkingInside)
            {
                float x = vCurrentTouchPos.x - m_ClkPos.x;
                float y = vCurrentTouchPos.y - m_ClkPos.y;
                // Keeps, per axis, whichever displacement has the larger magnitude, so a drag that
                // returns to its start still counts as a drag.
                m_MaxOffset.x = (Mathf.Abs(m_MaxOffset.x) < Mathf.Abs(x)) ? x : m_MaxOffset.x;
                m_MaxOffset.y = (Mathf.Abs(m_MaxOffset.y) < Mathf.Abs(y)) ? y : m_MaxOffset.y;

                Vector3 localPos = new Vector3(m_controler.transform.localPosition.x, m_controler.transform.localPosition.y, m_controler.transform.localPosition.z);

                if (m_Type == Type.Vertical)
                {
                    float y2 = m_ClkPos.y - vCurrentTouchPos.y;
                    // Movement under 10 units leaves the controller where it is. The displacement
                    // is applied in pointer units directly, without dividing by the scale.
                    if (10 <= Mathf.Abs(y2))
                    {
                        localPos.y = m_ClikingRootPos + y2;
                        localPos.y = Mathf.Clamp(localPos.y, m_fPosMin, m_fPosMax);
                    }
                }
                else
                {
                    float x2 = vCurrentTouchPos.x - m_ClkPos.x;
                    if (10 <= Mathf.Abs(x2))
                    {
                        localPos.x = m_ClikingRootPos + x2;
                        localPos.x = Mathf.Clamp(localPos.x, m_fPosMin, m_fPosMax);
                    }
                }


                m_controler.transform.localPosition = localPos;
            }
        }

        // Returns true on every path after the first check, even with no pointer, so
        // OnSendPosChanged runs every frame for a non-empty list with dragging enabled.
        return true;
    }

    void OnSendPosChanged()
    {
        // The fraction is 0 at m_fPosMin and 1 at m_fPosMax. Vertical lists start at 0; horizontal
        // lists start at 1, because their start is m_fPosMax. For example, vertical limits [200,
        // 800] at 500 give 0.5.
        float percent = 0.0f;
        float dis = m_fPosMax - m_fPosMin;
        if (0.0001f < dis)
        {
            if (m_Type == Type.Vertical)
            {
                percent = (m_controler.transform.localPosition.y - m_fPosMin) / dis;
            }
            else
            {
                percent = (m_controler.transform.localPosition.x - m_fPosMin) / dis;
            }
        }
        else
        {
            percent = -1.0f;
        }

        if (null != m_ReceiveTarget && !string.IsNullOrEmpty(m_ReceiveProcName))
        {
            m_ReceiveTarget.SendMessage(m_ReceiveProcName, percent, SendMessageOptions.DontRequireReceiver);
        }

        if (null != m_ProcessBar)
        {
            m_ProcessBar.SetStep(percent);
        }

        //仅仅当控件低于其clip域的显示范围显示范围为不显示的提升效能 防止出现过大的list 占用大量层级造成的承高压（碎片控件类型的比例尺寸范围的不普遍性使得结果可能不正确，但只要能维持显示范围与控制器显数范围连续性不可以的效用大部分条件下是成功的）
        if (0 != m_listChildren.Count)
        {
            // Compares each item's scaled span, shifted by the controller position, with the clip
            // bounds on the scroll axis.
            float scVal_x = GetLocalScaleX();
            float scVal_y = GetLocalScaleY();
            float low = 0.0f;
            float high = 0.0f;
            if (m_Type == Type.Vertical)
            {
                high = (m_panel.clipRange.y + 0.5f * m_panel.clipRange.w) ;
                low = (m_panel.clipRange.y - 0.5f * m_panel.clipRange.w) ;
            }
            else
            {
                low = (m_panel.clipRange.x - 0.5f * m_panel.clipRange.z) ;
                high = (m_panel.clipRange.x + 0.5f * m_panel.clipRange.z) ;
            }
            float current = (m_Type == Type.Vertical) ? m_controler.transform.localPosition.y : m_controler.transform.localPosition.x;

            for (int i = 0; i < m_listChildren.Count; i++)
            {
                DMListViewItem item = m_listChildren[i].GetComponent<DMListViewItem>();
                if (null == item)
                {
                    ZaldaDor.IHelp.GetLogManager().LogConsole("[Error]:Can't Find DMListViewItem Index :" + i);
                    continue;
                }
                float start = 0;
                float end = 0;
                if (m_Type == Type.Vertical)
                {
                    // For vertical lists the item's local y is its top edge, so its span runs
                    // downward by its scaled length.
                    end = (m_listChildren[i].transform.localPosition.y) * scVal_y + current;
                    start = end - item.GetLength() * scVal_y;
                }
                else
                {
                    start = (m_listChildren[i].transform.localPosition.x) * scVal_x + current;
                    end = start + item.GetLength() * scVal_x;
                }

                if (start > high || end < low)
                {
                    m_listChildren[i].gameObject.SetActive(false);
                }
                else
                {
                    bool bFirstActive = m_listChildren[i].gameObject.activeSelf;
                    m_listChildren[i].gameObject.SetActive(true);
                    // An item that becomes visible again gets OnActive or OnDisactive, matching
                    // m_nActiveIndex, so its look agrees with the current selection.
                    if (!bFirstActive)
                    {
                        m_listChildren[i].gameObject.SendMessage(((m_nActiveIndex == i) ? "OnActive" : "OnDisactive"), SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }

    float GetLocalScaleX()
    {
        // Ratio to a 960 × 640 reference. For example, on 1920 × 1080, the Min mode returns min(2,
        // 1.6875) = 1.6875 on both axes, and the Both mode returns 2 for x.
        float scaleWidth = Screen.width / 960.0f;
        if (m_Allign == Allign.Min)
        {
            float scaleHeight = Screen.height / 640.0f;
            return Mathf.Min(scaleWidth, scaleHeight);
        }

        return scaleWidth;
    }

    float GetLocalScaleY()
    {
        // Same as GetLocalScaleX, but for y. On 1920 × 1080 both modes give 1.6875.
        float scaleHeight = Screen.height / 640.0f;
        if (m_Allign == Allign.Min)
        {
            float scaleWidth = Screen.width / 960.0f;
            return Mathf.Min(scaleWidth, scaleHeight);
        }

        return scaleHeight;
    }

}
