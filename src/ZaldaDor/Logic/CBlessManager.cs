/*
 * Manages a blessing window page as a single lazily created CSimpleDelayBindWndBase instance. When
 * the UI is built it caches the uiMarryBless script and forwards Init and HideDetail calls to it.
 * It keeps the selected gift, a send count held as static state, computes blessing values from
 * text configuration, and builds blessing requests.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;



namespace ZaldaDor.Logic
{
    /**
     * 龙珠托管,Manager层
     * 
     * */
    public class CBlessManager : CSimpleDelayBindWndBase
    {


        //UI脚本
        private uiMarryBless mUIMarryBless;

        private string m_strUserName;

        /// <summary>
        /// The selected gift, starting as Small_Red.
        /// </summary>
        private enumBless m_ActiveGift;

        /* 单例,构造函数  */
        static CBlessManager s_Instance;
        CBlessManager()
        {
            m_strUserName = string.Empty;
            m_ActiveGift = enumBless.Small_Red;
            PushAtlasMat("ui/Common/tips/tips_details");
        }

        //送祝福次数
        static int s_SendCount = 1;

        //获得每种礼物祝福对应的祝福值
        public static int GetBless(enumBless gift)
        {
            // The per-gift value is read from text configuration and multiplied by the static send
            // count. Example: a "big_red_bless" text of "20" with a send count of 3 gives 60.
            // int.Parse throws if the text is not an integer, and any other gift returns -1.
            int gift_bless = 0;
            switch (gift)
            {   
                case enumBless.Small_Red:
                    gift_bless = int.Parse(CTextHelp.GetInstance().GetText("small_red_bless"));
                    return gift_bless * s_SendCount;
                case enumBless.Big_Red:
                    gift_bless = int.Parse(CTextHelp.GetInstance().GetText("big_red_bless"));
                    return gift_bless * s_SendCount;
                default:
                    return -1;
            }
        }

        //返回个性挂接实例
        public static CBlessManager GetInstance()
        {
            if (null != s_Instance)
                return s_Instance;

            s_Instance = new CBlessManager();
            return s_Instance;
        }

        //------------------------------------------------------------------
        // CUIWidgetScriptProxy
        //------------------------------------------------------------------		
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Bless;
        }

        public bool IfActive()
        {
            return null != GetUI() && GetUI().activeSelf;
        }

        public override GameObject InitUI()
        {
            GameObject ptr = base.InitUI();
            if (null == ptr)
                return null;
            // mUIMarryBless is only set here, so Init and HideDetail must not be called before
            // InitUI has returned a window.
            mUIMarryBless = ptr.GetComponent<uiMarryBless>();

            // In the scene named "waitingRoom" the child called "clider" is switched on; in other
            // scenes its state is left as the prefab had it.
            if (Application.loadedLevelName == "waitingRoom")
            {
                Transform dirMask = ptr.transform.FindChild("clider");
                if (null != dirMask)
                {
                    dirMask.gameObject.SetActive(true);
                }
            }

            return ptr;
        }

        public void Init(int roomId)
        {
            mUIMarryBless.Init(roomId);
        }

        public string GetTargetName()
        {
            return m_strUserName;
        }

        public void HideDetail()
        {
            mUIMarryBless.HideDetail();
        }

        public void SetActiveGift(enumBless gift)
        {
            m_ActiveGift = gift;
        }

        public enumBless GetActiveGift()
        {
            return m_ActiveGift;
        }

        public void SetSendCount(int newCount)
        {
            // The count is static, so one value is shared by every caller and feeds straight into
            // GetBless.
            s_SendCount = newCount;
        }

        public int GetSendCount()
        {
            return s_SendCount;
        }

        //从服务器请求对应祝福礼物和祝福数量
        public void RequestBless(int configId, int num, int roomId)
        {
            // The message id goes first and the three values follow in this fixed order before
            // Flush is called. The same values are also written to the console log.
            CDataArray param = new CDataArray();
            param.Push((int)MessageID.CMarry_blessRequest);
            param.Push(configId);
            param.Push(num);
            param.Push(roomId);
            param.Flush();
            IHelp.GetLogManager().LogConsole(
                "configId:" + configId
                + " num:" + num
                + " roomId:" + roomId);
        }


    }
}
