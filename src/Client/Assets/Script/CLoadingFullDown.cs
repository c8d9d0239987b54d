/*
 * Fills the gift slots on the full-download loading screen and manages leaving that screen. Start
 * asks CFullDownGifts which gifts the main role's "DownloadAward" value allows. It shows one slot
 * per gift, up to m_gifts.Length, and queues each icon's resource. Update pumps pending async
 * resource tasks and replaces each slot's spinning wait image with its icon once the texture
 * exists. m_loadIcon set to true ends all further Update work. OnClkQuit opens a confirm box; on
 * confirm, the static callback stops package downloads and swaps CLoadingPersonalDownLoad on the
 * UI camera for the ordinary create-role or personal loader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CLoadingFullDown : MonoBehaviour
{
    public Transform[] m_gifts;
    /// <summary>
    /// True when icon work is finished or there is nothing to show; Update returns at once while it
    /// is set.
    /// </summary>
    private bool m_loadIcon = false;
    private List<ZaldaDor.Logic.CFullDownGifts.cFullDownGift> m_result = null;
    void Awake()
    {
        m_loadIcon = false;
        m_result = null;
    }
    // Use this for initialization
    void Start()
    {
		ZaldaDor.Logic.CFullDownGifts.GetInstance();
        int iOpFlg = ZaldaDor.IHelp.GetMainRole().GetNetProperty().GetInt("DownloadAward", 0);
        m_result = ZaldaDor.Logic.CFullDownGifts.GetInstance().GetCanGetGifts(iOpFlg);

        // With no gifts, every slot is hidden and m_loadIcon is set, so Update never touches the
        // empty or null m_result.
        if (null == m_result || 0 == m_result.Count)
        {
            m_loadIcon = true;
            for (int i = 0; i < m_gifts.Length; i++)
            { 
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_gifts[i],false);
            }
        }
        else
        {
            m_loadIcon = false;
            // The icon CreateResource calls in the loop are bracketed between BeginHighMode and
            // EndHighMode.
            ZaldaDor.Framework.Resource.IResourceManager.GetInstance().BeginHighMode();
            int i = 0;
            // i is shared with the next loop. Example: 2 gifts and 4 slots shows slots 0 and 1,
            // and the second loop hides slots 2 and 3. Gifts beyond the slot count are dropped.
            for (; i < m_result.Count; i++)
            {
                if (m_gifts.Length <= i)
                {
                    break;
                }

                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_gifts[i], true);
                ZaldaDor.Framework.Resource.IResourceManager.GetInstance().CreateResource(ZaldaDor.Logic.CShopManager.GetIconPath(m_result[i]._itemID),true);
                Transform child = m_gifts[i].Find("label");
                if (null != child)
                {
                    // The label shows the gift count with an "x" prefix, for example 3 becomes
                    // "x3".
                    child.GetComponent<UILabel>().text = "x" + m_result[i]._count.ToString();
                }
            }

            for (; i < m_gifts.Length; i++)
            {
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_gifts[i], false);
            }
            ZaldaDor.Framework.Resource.IResourceManager.GetInstance().EndHighMode();
        }
    }
    static public void OnMsgBoxClkCallBackQuit(bool bConfirmed, ZaldaDor.CDataArray userData)
    {
        if (!bConfirmed)
        {
            return;
        }
        // Only under the package system is the resource manager cast to CPkgResService to stop its
        // download task and destroy the WWW resource task.
        if (ZaldaDor.Framework.Resource.CResourceAdapter.GetInstance().IfUsePkgSystem())
        {
            ZaldaDor.Framework.Resource.CPkgResService pkgService = (ZaldaDor.Framework.Resource.CPkgResService)ZaldaDor.Framework.Resource.IResourceManager.GetInstance();
            pkgService.StopDownLoadTask();
            CResourceWWW.DestroyResTask();
        }

        Camera uiCamera = ZaldaDor.IHelp.GetUICamera();
        if (null != uiCamera && null != uiCamera.transform.GetComponent<CLoadingPersonalDownLoad>())
        {
            uiCamera.transform.GetComponent<CLoadingPersonalDownLoad>().enabled = false;
            uiCamera.transform.SendMessage("CancelFullDownMode", SendMessageOptions.DontRequireReceiver);

            string loadingSceneName = ZaldaDor.CRoot.GetInstance().GetLoadingSceneName();
            // A loading scene name of "createRole" resumes with CLoadingCreateRole; any other name
            // resumes with CLoadingPersonal.
            if (loadingSceneName.CompareTo("createRole") == 0)
            {
                uiCamera.gameObject.AddComponent<CLoadingCreateRole>();
            }
            else
            {
                uiCamera.gameObject.AddComponent<CLoadingPersonal>();
            }
        }
    }
    void OnClkQuit()
    {
        // The dialog text comes from the "downloadFullCancel" text key; the callback gets null
        // user data and ignores a cancel.
        ZaldaDor.CMsgBoxControl.GetInstance().PushUseTextHelp(ZaldaDor.enumMsgBoxType.enumMsgBox_ConfirmCancel, "downloadFullCancel", OnMsgBoxClkCallBackQuit, null);
    }
    private IEnumerator LoadResource(string resName)
    {
        // Unlike the other loaders, this runs the resource task first and then yields one frame.
        ZaldaDor.Framework.Resource.IResourceManager.GetInstance().DoResourceCoroutine(resName);
        yield return 1;
    }

    // Update is called once per frame
    void Update ()
    {
        if (m_loadIcon)
        {
            return;
        }

        string resName = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().PopAsyncTask();
        if (null != resName)
        {
            StartCoroutine("LoadResource", resName);
        }

        bool goon = true;
        for (int i = 0; i < m_gifts.Length; i++)
        {
            // The scan stops at the first slot past the gift count or at a null slot.
            if (m_result.Count <= i || null == m_gifts[i])
            {
                break;
            }
            
            Texture2D texture = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetTexture(ZaldaDor.Logic.CShopManager.GetIconPath(m_result[i]._itemID));
            Transform child = m_gifts[i].Find("icon");
            if ( null == child )
            {
                break;
            }
            else if (null == texture)
            {
                // Any icon still missing keeps goon false, so m_loadIcon stays false and the check
                // repeats next frame.
                goon = false;

                //加载资源
                
                Texture2D tex_wait = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetTexture("ui/personal/wait");
                if (null != tex_wait)
                {
                    child.GetComponent<UITexture>().mainTexture = tex_wait;
                    float localAngle = Time.timeSinceLevelLoad;
                    // The wait image makes one full turn per second, with its angle decreasing
                    // over time. Example: at 2.25 s the fraction is 0.25, which gives 360 - 90 =
                    // 270 degrees.
                    localAngle = 360f - 360f * (localAngle - Mathf.Floor(localAngle));
                    child.localEulerAngles = new Vector3(0f, 0f, localAngle);
                    child.localScale = new Vector3(tex_wait.width, tex_wait.height, 1f);
                }
            }
            else
            {
                // A loaded icon gets a fixed 90 x 90 scale, and the rotation left by the spinner
                // is cleared.
                child.localScale = new Vector3(90, 90, 1f);
                child.transform.localRotation = Quaternion.identity;
                child.GetComponent<UITexture>().mainTexture = texture;
            }
        }

        m_loadIcon = goon;
    }
}
