/*
 * Queues hint strings and shows them one at a time in a WndMsgHint window under the UI camera.
 * PushHint adds a hint at either end of the list, and OnTryExecuteHead pops the front one into the
 * window, creating the window from a prefab if it is missing. While a hint is showing, m_bShow
 * blocks further pops until SetHintItemEnd clears it.
 */
namespace ZaldaDor
{
	public class CMsgManager
	{
        private System.Collections.Generic.LinkedList<string> m_listHintMsgs;

		private bool m_bShow;
        private static CMsgManager s_Instance;
        private CMsgManager()
		{
			m_bShow = false;
            m_listHintMsgs = new System.Collections.Generic.LinkedList<string>();
		}

        /// <summary>
        /// The single instance is created on first call.
        /// </summary>
        public static CMsgManager GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }
            s_Instance = new CMsgManager();
            return s_Instance;
        }

		/// <summary>
		/// The text is looked up through CTextHelp first. By default it goes to the head, so
		/// pushing A then B shows B first.
		/// </summary>
		public void PushHintUseTextHelp(string str, bool bInsertHead = true)
		{
			string strFinal = ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText(str);
			PushHint(strFinal, bInsertHead);
		}
		
		public void PushHint(string str, bool bInsertHead)
		{
			if(bInsertHead)
			{
				m_listHintMsgs.AddFirst(str);
			}
			else
			{
				m_listHintMsgs.AddLast(str);
			}
		}

		/// <summary>
		/// It returns false without popping while a hint is showing or while there is no UI camera.
		/// Past the pop, a false return has already removed the hint.
		/// </summary>
		public bool OnTryExecuteHead()
		{
			if(m_bShow)
				return false;
			UnityEngine.Camera uiCameraObj = CRoot.GetInstance().GetCamera().GetUICamera();
			if(null == uiCameraObj)
				return false;
			string str = PopHint();
			if(string.IsNullOrEmpty(str))
				return false;
			UnityEngine.Transform objWndRoot = uiCameraObj.transform.Find("WndMsgHint");
			if(null == objWndRoot)
			{			
				// The window is placed one unit beyond the near clip plane so the camera renders
				// it.
				float fDis = uiCameraObj.nearClipPlane + 1;
				UnityEngine.GameObject objWndHintResource = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetGameObj("Prefab/WndMsgHint");
				UnityEngine.GameObject objWndHint = (UnityEngine.GameObject)ZaldaDor.Framework.Misc.CMiscHelp.Instantiate(objWndHintResource);
				objWndHint.transform.parent = uiCameraObj.transform;
				objWndHint.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, fDis);
				objWndHint.transform.localRotation = UnityEngine.Quaternion.identity;
				objWndHint.transform.localScale = UnityEngine.Vector3.one;
				objWndHint.name = "WndMsgHint";
				objWndRoot = objWndHint.transform;
			}
			uiMessageHint hintControl = (null != objWndRoot) ? objWndRoot.GetComponent<uiMessageHint>() : null;
			if(null == hintControl)
				return false;
			hintControl.Init(str);
			m_bShow = true;
			return true;
		}
		public void SetHintItemEnd()
		{
			m_bShow = false;
		}
		
		private string PopHint()
		{
			if(0 == m_listHintMsgs.Count)
			{
				return null;
			}
			string strPop = m_listHintMsgs.First.Value;
			m_listHintMsgs.RemoveFirst();
			return (strPop);
		}
	}
}
