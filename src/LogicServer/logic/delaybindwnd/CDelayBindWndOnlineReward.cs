/*
 * Describes the online reward page for delayed window binding: no 3D model, closes itself,
 * registers one atlas from the online bonus folder, and reports PersonPage_OnlineReward as its ID.
 */
namespace ZaldaDor.Logic
{
    /// <summary>
    /// 线上奖励
    /// </summary>
    public class CDelayBindWndOnlineReward : CSimpleDelayBindWndBase
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndOnlineReward()
        {
            m_descrip.m_bShow3DModel = false;
            m_descrip.m_ifSelfClose = true;
            PushAtlasMat("ui/Online bonus/Online_itemsMat");
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_OnlineReward;
        }
    }
}
