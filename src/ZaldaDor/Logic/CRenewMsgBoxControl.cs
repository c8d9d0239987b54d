/*
 * Shows a single renew dialog under the UI camera in two steps. OpenRenewBox stores the item data,
 * and OnTryExecuteRenewBox later instantiates the prefab and passes it the first two ints.
 * CloseRenewBox clears both references so OpenRenewBox will accept new data again.
 */
namespace ZaldaDor.Logic
{
    public class CRenewMsgBoxControl
    {
        // the constant
        private const string RENEW_BOX_OBJ_NAME = "Wnd_RenewBox";
        private const string PREFAB_RENEW_BOX_PATH = "Prefab/Wnd_RenewBox";
        // UI-object
        private UnityEngine.GameObject m_renewBoxObj;

        /// <summary>
        /// The pending dialog data; null means nothing is waiting to be shown.
        /// </summary>
        private ZaldaDor.CDataArray m_renewItems;

        private CRenewMsgBoxControl()
        {
            m_renewBoxObj = null;
            m_renewItems = null;
        }

        private static CRenewMsgBoxControl s_intance = null;
        public static CRenewMsgBoxControl GetIntance()
        {
            if (null == s_intance)
            {
                s_intance = new CRenewMsgBoxControl();
            }
            return s_intance;
        }

        public void OnTryExecuteRenewBox()
        {
            if (null == m_renewItems)
                return;
            
            // 获取NGUI挂接节点
            UnityEngine.Camera cam = ZaldaDor.CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == cam )
                return;
            
            // 查找是否存在
            UnityEngine.Transform boxTrans = cam.transform.Find(RENEW_BOX_OBJ_NAME);
            // A child with the dialog's name already exists, so no second copy is made; the name
            // set below is what makes this lookup work.
            if (null != boxTrans)
                return;
            
            // Example: a near clip plane of 0.3 places the box at local z 6.3, just in front of
            // the camera.
            float zDist = cam.nearClipPlane + 6.0f;
            // 加载预制
            UnityEngine.GameObject prefabRenew = (UnityEngine.GameObject)UnityEngine.Resources.Load(PREFAB_RENEW_BOX_PATH);
            UnityEngine.GameObject renewBox = (UnityEngine.GameObject)ZaldaDor.Framework.Misc.CMiscHelp.Instantiate(prefabRenew);
            renewBox.SetActive(true);
            renewBox.transform.parent = cam.transform;
            renewBox.transform.localPosition = new UnityEngine.Vector3(0.0f,0.0f,zDist);
            renewBox.transform.localRotation = UnityEngine.Quaternion.identity;
            renewBox.transform.localScale = UnityEngine.Vector3.one;
            renewBox.name = RENEW_BOX_OBJ_NAME;
            m_renewBoxObj = renewBox;
            
            // 获取行为控制脚本
            boxTrans = renewBox.transform;
            // A prefab without uiRenewBox stays on screen but is not initialised. Init then
            // receives the ints at index 0 and 1, with -1 for a missing entry.
            uiRenewBox control = (null != boxTrans) ? boxTrans.GetComponent<uiRenewBox>() : null;
            if (null == control)
                return;
            
            // 传入参数
            control.Init(m_renewItems.GetInt(0,-1),m_renewItems.GetInt(1,-1));
        }
        
        public bool OpenRenewBox(ZaldaDor.CDataArray itemArr)
        {
            // Refused while a box object is recorded, so data cannot be swapped under an open
            // dialog.
            if (null != m_renewBoxObj)
                return false;
            
            m_renewItems = itemArr;
            
            return true;
        }

        /// <summary>
        /// Only drops references; the GameObject itself is not touched here.
        /// </summary>
        public void CloseRenewBox()
        {
            m_renewItems = null;
            m_renewBoxObj = null;
        }
    }
}
