/*
 * Draws one day's slot in the sign-in list and plays its stamp. Update reads the day's data every
 * frame and shows the reward count, the VIP tag and the completed or stamped state. After
 * SetIndex, it keeps retrying the icon load until the load succeeds. OnSignIn plays the stamp
 * animation; when it ends, the slot asks the sign-in window to accept the award.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

public class uiSignInItem : MonoBehaviour
{
    public GameObject m_uiComplete;
    public GameObject m_uiSeal;
    public GameObject m_tag;

    public UILabel m_count;

    public UITexture m_icon;
    public UISprite m_viplevel;

    private int m_index = -1;
    /// <summary>
    /// Starts true so that no icon loads until SetIndex gives the slot a day.
    /// </summary>
    private bool m_loadDone = true;

    private void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {        
    }

    // Update is called once per frame
    void Update()
    {
        CSignInNewActivity activityInfo = CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_SignIn_new) as CSignInNewActivity;
        if (activityInfo == null)
            return;

        CSignInNewActivity.DayData data = activityInfo.GetSignInData(m_index);
        if (data != null)
        {
            m_count.text = "x" + data.nNum;
            if (data.nVipLevel > 0)
            {
                m_tag.SetActive(true);
                m_viplevel.spriteName = "V" + data.nVipLevel;
            }
            else
            {
                m_tag.SetActive(false);
            }

            // Before signing in, with nSignInDay 4, indexes 0 to 2 show complete, index 3 shows
            // the stamp, and later ones show neither. Once signed in, indexes 0 to 3 show
            // complete.
            if (!activityInfo.bIsSignIn)
            {
                if ((activityInfo.nSignInDay - 1) > m_index)
                {
                    m_uiComplete.SetActive(true);
                }
                else if ((activityInfo.nSignInDay - 1) == m_index)
                {
                    m_uiSeal.SetActive(true);
                    m_uiComplete.SetActive(false);
                }
                else
                {
                    m_uiComplete.SetActive(false);
                }
            }
            else
            {
                if (activityInfo.nSignInDay > m_index)
                {
                    m_uiComplete.SetActive(true);
                }
                else
                {
                    m_uiComplete.SetActive(false);
                }
            }           

            if (!m_loadDone)
            {
                m_loadDone = LoadItemIcon(data.nItemID);
            }            
        }
        else
        {
            // The slot hides itself when its day has no data. Unity does not call Update on an
            // inactive object, so the slot stays hidden until something reactivates it.
            gameObject.SetActive(false);
        }
    }

    public void SetIndex(int index)
    {
        m_index = index;
        m_loadDone = false;
    }

    private CSignInNewActivity.DayData GetData(int index)
    {
        CSignInNewActivity activityInfo = CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_SignIn_new) as CSignInNewActivity;
        if (activityInfo != null)
            return activityInfo.GetSignInData( index);
        return null;
    }

    private bool LoadItemIcon(int configID)
    {
        string iconPath = CShopManager.GetIconPath(configID);
        // Loads without a callback, so a miss returns false and Update retries on later frames
        // until this returns true.
        UnityEngine.Object obj = IResourceManager.GetInstance().CreateResource( iconPath, true);
        if (null == obj)
        {
            Texture2D loadIcon = IResourceManager.GetInstance().GetTexture("ui/personal/wait");

            ///设置物品的图标
            if (null != loadIcon)
            {
                m_icon.mainTexture = loadIcon;
                // Spins the waiting texture one turn per second: at 2.25 s the fraction is 0.25,
                // giving 360 - 90 = 270 degrees.
                float angle = Time.timeSinceLevelLoad;
                angle = 360 - 360 * (angle - Mathf.Floor(angle));
                m_icon.transform.localEulerAngles = new Vector3(0, 0, angle);
                m_icon.gameObject.SetActive(true);
            }

            return false;
        }

        Texture2D texture = (Texture2D)obj;
        ///设置物品的图标
        m_icon.mainTexture = texture;
        Vector3 euler = new Vector3(0, 0, 0);
        // Clears the rotation left by the spinning waiting texture.
        m_icon.transform.localEulerAngles = euler;
        m_icon.gameObject.SetActive(true);

        return true;
    }

    public void OnSignIn()
    {
        m_uiSeal.SetActive(true);
        AnimationClip anim = m_uiSeal.GetComponent<Animation>().clip;
        // When the stamp animation ends, OnFadeInEnd1 asks the sign-in window, if it exists, to
        // accept the award.
        CMiscHelp.PlayAnimOnceWithCallBack(m_uiSeal, anim, OnFadeInEnd1);
    }

    private void OnFadeInEnd1(bool firstCall, float fTimeDelta, int userData)
    {
        ScenePersonalWndSignIn signInWnd = ScenePersonalWndSignIn.GetInstance();
        if (signInWnd != null)
        {
            signInWnd.OnAcceptAward();
        }
    }
    private void OnOpenDaetil()
    {
        ScenePersonalWndSignIn signInWnd = ScenePersonalWndSignIn.GetInstance();
        if (signInWnd != null)
        {
            // Opens the window's detail panel for this slot's day.
            signInWnd.ShowItemDetail(m_index);
        }
    }
}
