/*
 * Holds the content for a gift list page and shows or hides that page through CDelayBindWndCtrl,
 * as a singleton created on first use. OpenGiftListWnd stores the mode, text, awards, callback
 * data and callback before making the page visible, so the page can read them through the
 * properties. OnAcceptAward later hands the stored data to the stored callback. Closing only hides
 * the page, and the stored values stay until ClearData or the next open.
 */
namespace ZaldaDor.Logic
{
    public class CGiftListWnd
    {
        private enumGiftListMode m_mode;
        private string m_desc;
        private CAwardItem[] m_awardArr;
        private CDataArray m_callbackData;
        private OnAccetpGiftsCallback m_acceptCallback;
        private static CGiftListWnd s_instance = null;

        protected CGiftListWnd()
        {
            this.ClearData();
        }

        public void CloseGiftListWnd()
        {
            CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_GiftList, false);
        }

        public static CGiftListWnd GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new CGiftListWnd();
            }
            return s_instance;
        }

        /// <summary>
        /// Does nothing when no callback was given.
        /// </summary>
        public void OnAcceptAward()
        {
            if (this.m_acceptCallback != null)
            {
                this.m_acceptCallback(this.m_callbackData);
            }
        }

        public void OpenGiftListWnd(enumGiftListMode mode, string desc, CAwardItem[] giftArray, CDataArray callbackData, OnAccetpGiftsCallback callback)
        {
            this.m_mode = mode;
            this.m_desc = desc;
            this.m_awardArr = giftArray;
            this.m_callbackData = callbackData;
            this.m_acceptCallback = callback;
            CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_GiftList, true);
        }

        /// <summary>
        /// The default mode is enumGiftList_NoConfirm.
        /// </summary>
        public void ClearData()
        {
            this.m_mode = enumGiftListMode.enumGiftList_NoConfirm;
            this.m_desc = string.Empty;
            this.m_awardArr = null;
            this.m_callbackData = null;
            this.m_acceptCallback = null;
        }

        public CAwardItem[] GiftArray
        {
            get
            {
                return this.m_awardArr;
            }
        }

        public string GiftListDesc
        {
            get
            {
                return this.m_desc;
            }
        }

        public enumGiftListMode WndMode
        {
            get
            {
                return this.m_mode;
            }
        }
    }
}
