/*
 * Lazily created singleton that holds the current user id in memory; it starts at 0 and changes
 * only through SetUserID.
 */
namespace ZaldaDor.Framework.Plugin
{
    public class CUserInfoApi
    {
        private string m_usrDeviceID;
        private long m_usrID;
        private static CUserInfoApi s_instance = null;

        private CUserInfoApi()
        {
            this.m_usrID = 0L;
        }

        public static CUserInfoApi GetInstance()
        {
            if (s_instance != null)
            {
                return s_instance;
            }
            s_instance = new CUserInfoApi();
            return s_instance;
        }

        public long GetUserID()
        {
            return this.m_usrID;
        }

        /// <summary>
        /// No check is made; any value, including 0 or a negative number, is stored as given.
        /// </summary>
        public void SetUserID(long usrID)
        {
            this.m_usrID = usrID;
        }
    }
}
