/*
 * Shares a screenshot through an Android Java share class. ScreenShotShare deletes any old
 * capture, asks Unity to write a new one, and starts a coroutine that waits for the file to
 * appear. After one more end of frame, the coroutine passes the path and text to Java and destroys
 * its runner object. The instance is a lazily created singleton.
 */
using System.Collections;
using System.IO;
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
                string path = Application.persistentDataPath + "/screencapture.png";
                if (File.Exists(path))
                {
                    // The old file is deleted first because the coroutine treats the file existing
                    // as the sign that the new capture has been written.
                    File.Delete(path);
                }
                Application.CaptureScreenshot("screencapture.png");
                GameObject runner = new GameObject("CShareApiRunner");
                Object.DontDestroyOnLoad(runner);
                // CShareApi is not a MonoBehaviour, so a hidden ShareRunner component hosts the
                // coroutine, and DontDestroyOnLoad keeps it alive across scene loads until the
                // share call.
                runner.AddComponent<ShareRunner>().StartCoroutine(ShareWhenCaptured(runner, path, text));
            }
        }

        private IEnumerator ShareWhenCaptured(GameObject runner, string path, string text)
        {
            while (!File.Exists(path))
            {
                yield return null;
            }
            yield return new WaitForEndOfFrame();
            m_ShareSDK.CallStatic("ScreenShotShare", path, text);
            Object.Destroy(runner);
        }

        private class ShareRunner : MonoBehaviour
        {
        }
    }
}
