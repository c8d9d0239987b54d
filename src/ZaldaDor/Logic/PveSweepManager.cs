/*
 * Singleton window controller for the PVE sweep screen. It holds the sweep settings chosen by the
 * UI (sweep type, energy and stage id), builds and flushes the sweep request, and forwards
 * returned sweep details to the uiPveSweep component. InitUI must run before ShowSweepDetail can
 * reach the component, and details that arrive while the window is hidden or not yet created are
 * dropped.
 */
namespace ZaldaDor.Logic
{
    public class PveSweepManager : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// The constructor is private, so instances come only from GetInstance; the two atlas
        /// materials are queued with PushAtlasMat for the window's UI.
        /// </summary>
        private PveSweepManager() 
        {
            mSweepType = enumSweep.Sweep_One;
            PushAtlasMat("ui/pveStage/Level rewards/mat/levelrewards");
            PushAtlasMat("ui/pveStage/pveNewDetails/mat/QuickClearanceALL");
        }

        public static PveSweepManager GetInstance()
        {
            if (null != s_Instance)
                return s_Instance;
            
            s_Instance = new PveSweepManager();
            return s_Instance;
        }
        
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_PveSweep;
        }
        
        public bool IfActive()
        {
            // Returns false before InitUI has created the window, so callers can test it without a
            // null check.
            return null != GetUI() && GetUI().activeSelf;
        }

        public override UnityEngine.GameObject InitUI()
        {
            UnityEngine.GameObject obj = base.InitUI();
            if (null == obj)
                return null;

            // The component is cached here so ShowSweepDetail can forward to it.
            mUIPveSweep = obj.GetComponent<uiPveSweep>();
            
            return obj;
        }
        public void SetSweepType(enumSweep type)
        {
            mSweepType = type;
        }

        public enumSweep GetSweepType()
        {
            return mSweepType;
        }
        
        public void SetSweepEnergy(int energy)
        {
            mSweepEnergy = energy;
        }

        public int GetSweepEnergy()
        {
            return mSweepEnergy;
        }

        public void SetStageId(int stageId)
        {
            mStageId = stageId;
        }

        public int GetStageId()
        {
            return mStageId;
        }

        public void RequestSweep(int stageId, int count)
        {
            // The order of the pushes is the message layout: op id, then stage id, then count.
            // Flush comes last, after all three.
            CDataArray data = new CDataArray();
            data.Push((int)ZaldaDor.Net.opID.SweepPveReqID);
            data.Push(stageId);
            data.Push(count);
            
            ZaldaDor.IHelp.GetLogManager().LogConsole("send request sweep:" + stageId + " " + count);
            data.Flush();
        }

        public void ShowSweepDetail(System.Collections.Generic.List<string> data)
        {
            if (IfActive())
            {
                mUIPveSweep.ShowSweepDetail(data);
            }
        }

        private int mSweepEnergy;
        private int mStageId;
        private enumSweep mSweepType = enumSweep.Sweep_One;
        private uiPveSweep mUIPveSweep = null;
        private static PveSweepManager s_Instance = null;
    }
}
