using System;
using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor;


class MessageReminder : MonoBehaviour
{

    private GameObject m_IconChat;
    private GameObject m_ReminderChat;
    private GameObject m_WaitingIconChat;
    private GameObject m_WaitingReminderChat;

    void Start()
    {
        _InitRemiderHost("Panel/TopWnd_GroupShared0/uiRootMin/anchorLB/Btn_Chat/Background", ref m_IconChat);
        _InitRemiderHost("Wnd_WaitingRoom/Panel/uiRootMin/anchorLB/quickChat/root/Btn_Chat/open", ref m_WaitingIconChat);
    }


    void Update()
    { 
        if (Application.loadedLevelName.CompareTo("waitingRoom") == 0)
        {
            if (CChatManager.GetInstance().GetAllUnreadChatCount() != 0 && null == m_WaitingReminderChat)
            {
                m_WaitingReminderChat = CMessageSignMgr.AddSign(m_WaitingIconChat, UIWidget.Pivot.Center, new Vector3(-5.0f, -20.0f, 0.0f));
            }

            if (CChatManager.GetInstance().GetAllUnreadChatCount() == 0 && null != m_WaitingReminderChat)
            {
                GameObject.Destroy(m_WaitingReminderChat);
                m_WaitingReminderChat = null;
            }
        }
        else 
        {
            if (CChatManager.GetInstance().GetAllUnreadChatCount() != 0 && null == m_ReminderChat)
            {
                m_ReminderChat = CMessageSignMgr.AddSign(m_IconChat, UIWidget.Pivot.Center, new Vector3(-5.0f, -20.0f, 0.0f));
            }

            if (CChatManager.GetInstance().GetAllUnreadChatCount() == 0 && null != m_ReminderChat)
            {
                GameObject.Destroy(m_ReminderChat);
                m_ReminderChat = null;
            }
        }

        CSignsManager.GetInstance().OnUpdatePageSigns();
    }

    void _InitRemiderHost(string pathInHierarchy, ref GameObject destObj)
    {
        if (string.IsNullOrEmpty(pathInHierarchy))
        {
            return;
        }

        Transform base_transform  = (null != this.gameObject) ? this.gameObject.transform : null;
        if (null == base_transform)
        {
            return;
        }

        Transform tt = base_transform.FindChild(pathInHierarchy);
        destObj  = (null != tt) ? tt.gameObject : null;         
    }
}
