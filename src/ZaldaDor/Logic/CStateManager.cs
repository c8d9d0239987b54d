/*
 * Tracks one pending change of the main role's busy state at a time. ChangeMainRoleState stores
 * the request context, starts a 5-second one-shot timeout and sends the request. Either
 * ChangeMainRoleStateResult or the timeout then calls the stored callback and resets through Init,
 * after which a new request is accepted.
 */
namespace ZaldaDor.Logic
{
    public class CStateManager
    {
        private const float OVERTIME = 5.0f;
        private bool m_bWaitResult;
        private int  m_opState;
        private int  m_operation;
        private CDataArray m_data;
        private ChangeStateCallback m_callback;
        /// <summary>
        /// Id of the current timeout timer; it starts at -1 and Init does not reset it.
        /// </summary>
        private int m_overTimeTimer = -1;

        private CStateManager()
        {
            Init();
        }

        private static CStateManager s_intance = null;
        public static CStateManager GetInstance()
        {
            if (null == s_intance)
            {
                s_intance = new CStateManager();
            }
            return s_intance;
        }
            
        public int GetRoleState(long userId)
        {
            ZaldaDor.Framework.Scene.ISceneRole  role = ZaldaDor.IHelp.GetSceneManager().FindRoleByUserID(userId);
            if (null == role)
                return (int)EnumBusyState.BusyState_Free;
                
            // A missing role or a missing BusyState property both read as BusyState_Free.
            int state = role.GetNetProperty().GetInt("BusyState",(int)EnumBusyState.BusyState_Free);
            return state;
        }

        public bool ChangeMainRoleState(int state, int op, ChangeStateCallback callback = null, ZaldaDor.CDataArray data = null)
        {
            // busy state. not accept the client require
            if (m_bWaitResult)
                return false;

            m_data = data;
            m_opState = state;
            m_operation = op;
            m_callback = callback;
            m_bWaitResult = true;

            // The previous timer id is passed to KillTimer before a new five-second timer is
            // created.
            ZaldaDor.Logic.CTimerManager.GetInstance().KillTimer(m_overTimeTimer);
            m_overTimeTimer = ZaldaDor.Logic.CTimerManager.GetInstance().CreateTimer(OVERTIME, ChangeOverTimeCallback, 1);

            ZaldaDor.CDataArray dataArr = new ZaldaDor.CDataArray();
            dataArr.Push((int)ZaldaDor.Net.opID.ChangeStateReqID);
            dataArr.Push(state);
            dataArr.Push(op);
            dataArr.Flush();

            return true;
        }

        private void ChangeOverTimeCallback()
        {
            if (null != m_callback)
            {
                m_callback(false,m_opState,m_operation,m_data);
            }
            
            Init();
        }
            
        /// <summary>
        /// The callback gets the stored state, op and data rather than the arguments passed here;
        /// only result is taken from the call.
        /// </summary>
        public   void ChangeMainRoleStateResult(bool result, int state, int op)
        {
            if (null != m_callback)
            {
                m_callback(result,m_opState,m_operation,m_data);
            }
            
            Init();
        }

        /// <summary>
        /// Clears the pending flag and context, so the next ChangeMainRoleState call is accepted.
        /// </summary>
        private void Init()
        {
            m_bWaitResult = false;
            m_callback = null;
            m_opState = 0xFFFFF;
            m_operation = 0;
            m_data = null;
        }
    }
}
