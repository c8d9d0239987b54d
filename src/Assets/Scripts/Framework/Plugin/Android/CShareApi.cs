using UnityEngine;

namespace ZaldaDor.Framework.Plugin
{
    class CShareApi
    {
        AndroidJavaClass m_ShareSDK;
        private CShareApi()
        {
            m_ShareSDK = new AndroidJavaClass("cn.sharesdk.onekeyshare.ShareMgr");

            if (m_ShareSDK == null)
            {
                Debug.Log("can't create instance of cn.sharesdk.onekeyshare.ShareMgr");
            }
        }

        private static CShareApi s_instance = null;
        public static CShareApi GetInstance()
        {
            if(s_instance == null)
            {
                s_instance = new CShareApi();
            }
            return s_instance;
        }

        public void ScreenShotShare(string text)
        {
            if(m_ShareSDK != null)
            {
                Application.CaptureScreenshot("screencapture.png");
                m_ShareSDK.CallStatic("ScreenShotShare", Application.persistentDataPath + "/screencapture.png", text);
            }
        }
    }
}
