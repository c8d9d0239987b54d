/*
 * Plays the item-received popup. Init takes up to five items from GetItemWndManager, picks the
 * even or odd layout by item count, sends each item to a slot object through an Init message and
 * plays a sound. Update closes the popup 1.5 seconds after it became visible by starting a
 * fade-out. The fade-out's static callback hides the window through the stored instance and sets
 * the manager's IsItemEffectShowing and IsEnd flags. OnShowNext ends the current popup and
 * immediately calls Init again.
 */
using System.Collections.Generic;
using UnityEngine;

using ZaldaDor.Framework.Misc;
using ZaldaDor;
using ZaldaDor.Logic;
public class uiMonoItemGet : MonoBehaviour 
{
    public Transform m_BeginGetItemWnd = null;
    public Transform m_uiRoot = null;
    public Transform m_OddRoot = null;
    public Transform m_EvenRoot = null;
    public Transform[] m_OddObjs =null;
    public Transform[] m_EvenObjs = null;
    public AudioClip m_midi;
    private bool m_bVisible;
    private float m_timeDelay;
    private Transform m_Root;
    private Transform[] m_RootObjs;
    /// <summary>
    /// Set in Start and cleared in OnDestroy; OnFadeOutEnd is static and does nothing while this is
    /// null.
    /// </summary>
    private static uiMonoItemGet s_Instance = null;

    void Awake()
    {
        ResetItem();
    }

	void Start () 
    {
        s_Instance = this;
	}

    void OnDestroy()
     {
         ResetItem();
         GetItemWndManager.GetInstance().IsEnd = true;
         GetItemWndManager.GetInstance().IsItemEffectShowing = false;
    }

	void Update () 
    {
        if (!m_bVisible)
        {
            return;
        }

        m_timeDelay += Time.deltaTime;
        if (m_timeDelay > 1.5f)
        {
            EndShowItem();
        }
	}

    void OnShowNext()
    {
        EndShowItem();
        Init();
    }

    public void Init()
    {
        List<CDataArray> item_list = GetItemWndManager.GetInstance().GetItemList();

        if (item_list == null)
        {
            return;
        }

        if (item_list.Count == 0)
        {
            return;
        }

        // More than five items are capped at five for this showing, so 7 items show the first 5.
        int itemCounts = item_list.Count > 5 ? 5 : item_list.Count;

        m_uiRoot.gameObject.SetActive(true);
        m_BeginGetItemWnd.gameObject.SetActive(true);
        // Parity chooses the layout: 4 items use the even root with m_EvenObjs, and 3 items use
        // the odd root with m_OddObjs.
        bool bEven = itemCounts % 2 == 0 ? true : false;
        CMiscHelp.SetActive(m_EvenRoot, bEven);
        CMiscHelp.SetActive(m_OddRoot, !bEven);
        if (bEven)
        {
            m_Root = m_EvenRoot;
            m_RootObjs = m_EvenObjs;
        }
        else
        {
            m_Root = m_OddRoot;
            m_RootObjs = m_OddObjs;
        }

        BeginShowItem(item_list, itemCounts);
        m_bVisible = true;
        m_BeginGetItemWnd.transform.localScale = Vector3.one;

        if (null != m_midi)
        {
            IHelp.GetSoundManager().PlayOnce(m_midi);
        }
    }

    private void BeginShowItem(List<CDataArray> item_list, int item_counts)
    {
        for (int i = 0; i < item_counts; i++)
        {
            Transform objShow = m_RootObjs[i];
            objShow.gameObject.SetActive(true);
            // Each slot receives its CDataArray through SendMessage with DontRequireReceiver, so a
            // slot without an Init receiver is skipped without error.
            objShow.SendMessage("Init", (CDataArray)item_list[i], SendMessageOptions.DontRequireReceiver);
        }
    }

    private void EndShowItem()
    {
        ResetItem();
        CMiscHelp.PlayUIFadeOutAnim(m_BeginGetItemWnd.gameObject, OnFadeOutEnd);
    }

    /// <summary>
    /// Runs when the fade-out ends; IsEnd becomes true only when the manager's item list is empty,
    /// and false otherwise.
    /// </summary>
    static private void OnFadeOutEnd(bool firstCall, float fTimeDelta, int userData)
    {
        if (null != s_Instance)
        {
            s_Instance.m_BeginGetItemWnd.gameObject.SetActive(false);
            s_Instance.m_uiRoot.gameObject.SetActive(false);
            GetItemWndManager.GetInstance().IsItemEffectShowing = false;
            if (GetItemWndManager.GetInstance().GetItemListCount() == 0)
            {
                GetItemWndManager.GetInstance().IsEnd = true;
            }
            else
            {
                GetItemWndManager.GetInstance().IsEnd = false;
            }
        }
    }

    /// <summary>
    /// Hides both layouts and every slot and clears the visible flag, which stops Update's close
    /// timer.
    /// </summary>
    private void ResetItem()
    {
        m_bVisible = false;
        m_timeDelay = 0;
        m_Root = null;
        m_RootObjs = null;
        m_EvenRoot.gameObject.SetActive(false);
        m_OddRoot.gameObject.SetActive(false);
        for (int i = 0; i < m_EvenObjs.Length; i++)
        {
            m_EvenObjs[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < m_OddObjs.Length; i++)
        {
            m_OddObjs[i].gameObject.SetActive(false);
        }

    }
}
