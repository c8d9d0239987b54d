/*
 * Describes the friend-gift list page for delayed window binding: it sets only two flags, no 3D
 * model and self-closing, registers no atlas or texture, and reports PersonPage_GiftList.
 */
namespace ZaldaDor.Logic
{
    /// <summary>
    /// 领取好友礼物界面绑定closs
    /// </summary>
    public class CDelayBindWndGiftList : CSimpleDelayBindWndBase
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndGiftList()
        {
            m_descrip.m_bShow3DModel = false;
            m_descrip.m_ifSelfClose = true;
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_GiftList;
        }
    }
}
