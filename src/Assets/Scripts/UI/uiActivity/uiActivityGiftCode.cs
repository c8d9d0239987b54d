/*
 * Handles gift-code exchange in two server round trips. OnExchangeGift sends the typed code to
 * request its gift info. When that detail arrives new and ready, OnFreshPage either reports the
 * key as already used or, once the gift config is ready, opens a confirm gift list carrying the
 * key. Confirming calls OnAcceptCallback, which reads the key back and sends the actual exchange
 * request. OnPasteCode fills the code label from the system clipboard.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiActivityGiftCode :uiActivityPage
{
    public UILabel m_uiGiftCode;
    public UILabel m_ActivityDesc;
	// Use this for initialization
	void Awake()
    {
        // The description is fixed to the gift-exchange activity when the object wakes.
        m_ActivityDesc.text = CActivityManager.GetInstance().GetCommonDescText(enumActivity.Activity_GiftExchange);
	}

    void Start()
    {

    }

	// Update is called once per frame
	void Update () 
    {
        IActivityDetail info = CActivityManager.CurrentActivityDetail;
        if (info == null)
            return;

        if (info.IsNewUpdate() && info.IsDataReady())
        {
            // OnFreshPage clears the new tag itself, except while the gift config is not ready, so
            // Update reruns it each frame until the config is ready.
            OnFreshPage(info);
        }
	}

    protected override void OnInitialPage()
    {
        // Clears any previous code each time the page is set up.
        m_uiGiftCode.text = string.Empty;
    }

    protected override void OnReleasePage()
    {
    }

    protected void OnFreshPage(IActivityDetail activityInfo)
    {
        CActivityGiftExchange giftInfo = activityInfo as CActivityGiftExchange;

        if (null == giftInfo)
            return;

        // Status 1 means the key was already used: only a hint is shown, and no list opens.
        if (giftInfo.m_keyStatus == 1)
        {
            string text = CTextHelp.GetInstance().GetText("Activity_GiftKey_Has_Used");
            CMsgManager.GetInstance().PushHint(text, false);
            giftInfo.SetNewTag(false);
        }
        else
        {
            if (CActivityManager.GetInstance().IsGiftConfigReady())
            {
                giftInfo.SetNewTag(false);

                CAwardItem[] gifts = CActivityManager.GetInstance().GetGiftArray(giftInfo.m_giftName);

                // The title text key is built by appending the gift type.
                string desc = CTextHelp.GetInstance().GetText("activity_gift_exchange_title_" + giftInfo.m_giftType);

                // The key travels through the list window as element 0 of the callback data and
                // comes back in OnAcceptCallback.
                CDataArray data = new CDataArray();
                data.Push(giftInfo.m_giftKey);
                CGiftListWnd.GetInstance().OpenGiftListWnd(
                                        enumGiftListMode.enumGiftList_Confirm,
                                        desc,
                                        gifts,
                                        data,
                                        OnAcceptCallback);
            }
        }
    }

    void OnAcceptCallback(CDataArray callbackData)
    {
        if (null == callbackData)
            return;

        // A missing or empty key aborts the exchange.
        string code = callbackData.GetWideStr(0, string.Empty);
        if (string.IsNullOrEmpty(code))
            return;

        // 发送到server请求礼品兑换
        CActivityManager.GetInstance().AcceptAward(enumActivity.Activity_GiftExchange, code);
    }

    void OnPasteCode()
    {
        // A temporary TextEditor gives access to the clipboard; Paste writes into its content,
        // which is then read here.
        TextEditor te = new TextEditor();
        GUIContent clipGUIContent = new GUIContent();          
        te.content = clipGUIContent;
        if(te.CanPaste() && te.Paste())
            m_uiGiftCode.text = clipGUIContent.text;
        else
        {
            string str = CTextHelp.GetInstance().GetText("Activity_No_Paste_Content");
            CMsgManager.GetInstance().PushHint(str, false);
        }
    }

    void OnExchangeGift()
    {
        // A blank code shows a hint instead of sending a request.
        if (string.IsNullOrEmpty(m_uiGiftCode.text))
        {
            string str = CTextHelp.GetInstance().GetText("Activity_InValid_GiftKey");
            CMsgManager.GetInstance().PushHint(str, false);
        }
        else
        {
            // 向server请求激活码信息
            CActivityManager.GetInstance().RequestActivityGiftInfo(CActivityManager.CurrentActivityID, 
                                                                m_uiGiftCode.text.ToString());
        }
    }
}
