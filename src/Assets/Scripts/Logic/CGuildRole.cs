/*
 * Wraps one member's data and answers right checks from its duty, using the order of the rights
 * enumeration. A member or vice president is allowed rights up to a cut-off, and a president every
 * valid right except quitting.
 */
using ZaldaDor.Framework.Misc;
namespace ZaldaDor.Logic
{
    /// <summary>
    /// 帮会权限控制类
    /// </summary>
    public class CGuildRole
    {
        private CMemberData m_Data;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dataVal">权限对应的用户对象</param>
        public CGuildRole(CMemberData dataVal)
        {
            m_Data = dataVal;
        }

        #region 权限控制接口

        /// <summary>
        /// 检测当前角色是否具有指定权限
        /// </summary>
        public bool CheckRight(enumGuildRight right)
        {
            if (null == m_Data)
            {
                return false;
            }

            // Rights at or beyond the BEGIN and END markers are refused for every duty.
            if (enumGuildRight.enumGuildRight_BEGIN >= right || enumGuildRight.enumGuildRight_END <= right)
            {
                return false;
            }

            // A member gets rights up to Notce, a vice president up to Reject, and a president
            // every valid right except Quit; an unknown duty gets none. Reordering enumGuildRight
            // changes who may do what.
            switch ((enumGuildIndentity)m_Data.Duty)
            {
                case enumGuildIndentity.enumGuildIndentity_Member:
                    {
                        return right <= enumGuildRight.enumGuildRight_Notce;//可以 入帮 具有入帮请求提交列表  退出帮派权限
                    }
                case enumGuildIndentity.enumGuildIndentity_VicePresident:
                    {
                        return right <= enumGuildRight.enumGuildRight_Reject;//具有普通帮众权限 外加 邀请入帮权限 ，帮内信息编辑权限 开除MEMBER可以入帮请求提交列表权限
                    }
                case enumGuildIndentity.enumGuildIndentity_President:
                    {
                        return enumGuildRight.enumGuildRight_Quit != right && enumGuildRight.enumGuildRight_END > right;//除退出帮会以外具有所有权限
                    }
                default:
                    break;
            }

            return false;
        }

        #endregion
        /// <summary>
        /// 获取用户ID
        /// </summary>
        public long UserID
        {
            get
            {
                // Throws if the role was built with null data; CheckRight is the only member here
                // that checks for that.
                return m_Data.UserID;
            }
        }
        /// <summary>
        /// 获取对应的用户对象
        /// </summary>
        public CMemberData Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                m_Data = value;
            }
        }
    }
}
