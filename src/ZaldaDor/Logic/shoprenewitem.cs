/*
 * Sends the two renewal requests for an owned item, each a message code followed by config id and
 * server id, and keeps the latest renewal data received in a static field built by
 * OnFreshRenewItemInfo.
 */
using UnityEngine;
using ZaldaDor.Framework;

namespace ZaldaDor.Logic
{
    public class CRenewItemInfo
    {
        public int m_configId;
        public int m_serverId;
        public int m_valid;
        public int m_dCash;
        public float m_discount;

        /// <summary>
        /// Reads config id, server id, cash and discount from consecutive entries starting at
        /// startIdx. The decrement lets each pre-increment land on the next index, so startIdx 1
        /// reads entries 1 to 4. Missing values fall back to -1, or to 1.0 for the discount.
        /// </summary>
        public CRenewItemInfo(CDataArray msg, int startIdx)
        {
            startIdx -= 1; 
            m_configId = msg.GetInt(++startIdx, -1);
            m_serverId = msg.GetInt(++startIdx, -1);

            m_dCash = msg.GetInt(++startIdx, -1);
            m_discount = msg.GetFloat(++startIdx, 1.0f);

        }
    }

    public class shopRenewItem 
    {
        public shopRenewItem()
        {

        }

        //静态接口
        private static CRenewItemInfo s_renewItemInfo = null;
        /// <summary>
        /// Null until OnFreshRenewItemInfo has run once.
        /// </summary>
        public static CRenewItemInfo GetRenewItemInfo()
        {
            return s_renewItemInfo;
        }

        public static void RequestRenewItemInfo(int configId, int serverId)
        {
            CDataArray msg = new CDataArray();            
            msg.Push(951);
            msg.Push((int)configId);
            msg.Push((int)serverId);
            msg.Flush();       
        }


        //Protocol_AvatarService
        public static void OnFreshRenewItemInfo(CDataArray msg)
        {
            // Entry 0 is not read, and each call replaces the previous info object.
            s_renewItemInfo = new CRenewItemInfo(msg,1);
        }

        public static void RenewMyItem(int configId, int serverId)
        {
            CDataArray msg = new CDataArray();
            msg.Push(950);
            msg.Push(configId);
            msg.Push(serverId);
            msg.Flush();
        }

    }

}
