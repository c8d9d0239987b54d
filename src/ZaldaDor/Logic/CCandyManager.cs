/*
 * Keeps a locally tracked candy count for a window page managed as a single lazily created
 * CSimpleDelayBindWndBase instance, and builds the request that asks for the current count.
 * SetCandyInfo replaces the count and SetGiveNum adjusts it, so GetNum returns whatever those two
 * calls last left.
 */
using ZaldaDor.Logic;
using UnityEngine;



namespace ZaldaDor.Logic
{
    /**
     * uiCandiesManager
     * 
     * */
    public class CCandyManager : CSimpleDelayBindWndBase
    {
        static CCandyManager s_Instance;

        //UI脚本
        private uiCandies mUICandies;

        //当前糖果数量
        int mCandyNum;

        //当前是否发生了变化
        public bool Changed = false;

        //当前场景是否准备就绪
        public bool IsMarriySceneReady = false;

        CCandyManager()
        {
            PushAtlasMat("ui/MarriageSystem/marryRoom/mat/marryRoom");
        }

        //返回个性挂接实例
        public static CCandyManager GetInstance()
        {
            if (null != s_Instance)
                return s_Instance;

            s_Instance = new CCandyManager();
            return s_Instance;
        }

        //------------------------------------------------------------------
        // CUIWidgetScriptProxy
        //------------------------------------------------------------------		
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_MarryCandy;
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
            // The script is cached when the window is built; the candy count itself is kept in
            // this class.
            mUICandies = ptr.GetComponent<uiCandies>();
            return ptr;
        }

        public override void DestroyUI()
        {
            base.DestroyUI();
        }

        //设置糖果数量
        public void SetCandyInfo(int num)
        {
            mCandyNum = num;
        }

        //赠送产生的糖果数量变化
        public void SetGiveNum(int num)
        {
            // Adds a delta instead of replacing the count. Example: SetCandyInfo(10) followed by
            // SetGiveNum(-3) makes GetNum return 7.
            mCandyNum += num;
        }

        //打开界面时请求糖果数量
        public void GetCandy()
        {
            CDataArray param = new CDataArray();

            // Only the message id is pushed, with no other fields, before Flush is called.
            param.Push((int)MessageID.CGGetCandies);
            Debug.Log("send request get candy");
            param.Flush();
        }

        //获取最新的糖果数量
        public int GetNum()
        {
            return mCandyNum;
        }

    }
}
