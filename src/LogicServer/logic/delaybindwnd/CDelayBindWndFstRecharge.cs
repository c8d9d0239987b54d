/*
 * Describes the first-recharge page for delayed window binding: no 3D model, closes itself,
 * registers the shared first-recharge atlas plus three textures from the same folder, and
 * identifies itself with PersonPage_FstRecharge.
 */
namespace ZaldaDor.Logic
{
    /// <summary>
    /// 首充福利界面绑定closs
    /// </summary>
    public class CDelayBindWndFstRecharge : CSimpleDelayBindWndBase
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndFstRecharge()
        {
            m_descrip.m_bShow3DModel = false;
            m_descrip.m_ifSelfClose = true;
            PushAtlasMat("ui/firstflush/firstflushALLMat");
            PushTexture("ui/firstflush/mengmengda");
            PushTexture("ui/firstflush/baoxiang");

            PushTexture("ui/firstflush/girl6@");
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_FstRecharge;
        }
    }
}
