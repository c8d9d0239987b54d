/*
 * Describes the daily recharge page for delayed window binding: no 3D model, closes itself,
 * registers the first-recharge atlas and one texture, and reports PersonPage_DayRecharge as its
 * page ID.
 */
namespace ZaldaDor.Logic
{
    /// <summary>
    /// 每日充值界面
    /// </summary>
    public class CDelayBindWndDayRecharge : CSimpleDelayBindWndBase
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndDayRecharge()
        {
            m_descrip.m_bShow3DModel = false;
            m_descrip.m_ifSelfClose = true;
            PushAtlasMat("ui/firstflush/firstflushALLMat");
            PushTexture("ui/firstflush/girl7@");
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_DayRecharge;
        }
    }
}
