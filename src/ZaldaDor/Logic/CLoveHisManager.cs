/*
 * Shows a history list in a window page managed as a single lazily created CSimpleDelayBindWndBase
 * instance. InitUI builds the window, shifts it sideways and caches the uiLoveHis script, which
 * SetLoveHisInfo then fills with the given list.
 */
using System.Collections.Generic;
using ZaldaDor.Logic;
using UnityEngine;



namespace ZaldaDor.Logic
{
    /**
     * CLoveHisManager
     * 
     * 
     * */
    public class CLoveHisManager : CSimpleDelayBindWndBase
    {
        static CLoveHisManager s_Instance;

        private uiLoveHis mUILoveHis;

        CLoveHisManager()
        {
            
        }

        //返回个性挂接实例
        public static CLoveHisManager GetInstance()
        {
            if (null != s_Instance)
                return s_Instance;

            s_Instance = new CLoveHisManager();
            return s_Instance;
        }

        //------------------------------------------------------------------
        // CUIWidgetScriptProxy
        //------------------------------------------------------------------		
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_LoveHis;
        }

        public bool IfActive()
        {
            return null != GetUI() && GetUI().activeSelf;
        }

        public override GameObject InitUI()
        {
            GameObject ptr = base.InitUI();

            if (null == ptr)
                return null;

            // The window is moved 120 units along its local x axis, relative to wherever the base
            // class placed it.
            ptr.transform.localPosition += new Vector3(120f, 0f, 0f);

            mUILoveHis = ptr.GetComponent<uiLoveHis>();
            
            return ptr;
        }

        public void SetLoveHisInfo(List<LoveHisData> list)
        {
            // Relies on InitUI having run first; before that mUILoveHis is null.
            mUILoveHis.SetDMListInfo(list);
        }
    }
}
