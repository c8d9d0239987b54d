/*
 * Drives the group-buying window. OpenWnd blanks the labels and hides the tier nodes, and stores
 * the caller's data and callback. Update consumes CShopManager's change flag once per change, then
 * fills the price, people count, time left and per-tier people and discount labels, and redraws
 * the progress bar. Every frame it also retries the icon until LoadItemIcon succeeds. Confirm
 * passes true and the stored data to the callback and hides the window; close only hides it. Both
 * restore the avatar that OpenWnd hid.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
public class ScenePersonalShopGroupbuying : MonoBehaviour {

    public UITexture m_uiTextrue;
    public UILabel m_labelPrice;
    public UILabel m_labelLeftNum;
    public UILabel m_labelTime;
    public Transform m_uiCurProgress;
    /// <summary>
    /// These three arrays are indexed together: OpenWnd loops over m_uiProgressNode's length and
    /// indexes the other two with the same i.
    /// </summary>
    public GameObject[] m_uiProgressNode;
    public UILabel []m_uipeopleNode;
    public UILabel []m_uidiscountNode;
    public UISprite  m_uiCashType;
    /// <summary>
    /// Threshold of people per tier, parsed from discount_info. UpdateOnlineProgress walks all six
    /// entries.
    /// </summary>
    int[] m_peopleList = new int[6];
    /// <summary>
    /// False until the icon for the current m_nConfigid is shown.
    /// </summary>
    private bool m_bLoad;
    private int m_nConfigid;
    public delegate void OnClickMsgCallBack(bool bConfirmed, CDataArray userData);
    private OnClickMsgCallBack m_CallBack;
    private CDataArray m_data;
    // Use this for initialization
    void Start () {
        m_nConfigid = -1;

    }
	
	// Update is called once per frame
	void Update () {
        // The flag is cleared before the data is read, so each change is handled once. A null
        // result returns before the icon retry below.
        if (CShopManager.GetInstance().IsGroupBuyingChanged)
        {
            CShopManager.GetInstance().IsGroupBuyingChanged = false;
            CShopGroupBuyingData data = CShopManager.GetInstance().GetGroupBuyingData();
            if (data == null)
                return;
            // A different config ID forces the icon to load again.
            if (m_nConfigid != data.nConfigid)
                m_bLoad = false;
            m_nConfigid = data.nConfigid;

            // A current gold price of zero selects the diamond text and icon.
            bool best = data.CurPrice == 0 ? true : false;
            if (best)
            {
                m_labelPrice.text = string.Format(CTextHelp.GetInstance().GetText("GroupBuyingDiamond"), data.CurPriceGem, data.OriginPriceGem);
                m_uiCashType.spriteName = "icon_diamond";
            }
            else
            {
                m_labelPrice.text = string.Format(CTextHelp.GetInstance().GetText("GroupBuyingGold"), data.CurPrice, data.OriginPriceGold);
                m_uiCashType.spriteName = "goldIcon";
            }
            m_labelLeftNum.text = string.Format(CTextHelp.GetInstance().GetText("GroupBuyingNum"), data.nLeftNum, data.joinNum);
          
                // nLeftTime is in seconds. 90000 gives days = 1 and the day text; 7200 gives days
                // = 0 and hours = 2. Under 3600 the end text is shown. hours counts total hours,
                // not the remainder after whole days.
                int days =data.nLeftTime / (60 * 60 * 24);
                int hours = data.nLeftTime / (60 * 60);
                if (days > 0)
                    m_labelTime.text = string.Format(CTextHelp.GetInstance().GetText("RightTime1"), days);
                else if (hours > 0)
                    m_labelTime.text = string.Format(CTextHelp.GetInstance().GetText("OverHour"), hours);
                else
                 m_labelTime.text = CTextHelp.GetInstance().GetText("OverEnd");

            //对界面控件赋值
            string[] strlist = data.discount_info.Split(';'); //2人-10折   4人-5折; 6人-4折 ；8人-3.5折； 10人-2.5折 ； 12人-2折

            // Tiers are parsed only when the ';'-separated count equals the label count. Otherwise
            // the labels and m_peopleList keep their earlier values, and entries that do not split
            // into exactly two parts on '-' are skipped.
            if (strlist!=null&&strlist.Length == m_uipeopleNode.Length)
            {
                for (int i = 0; i < strlist.Length; i++)
                {
                    string[] detail = strlist[i].Split('-');
                    if (detail != null && detail.Length == 2)
                    {                      
                        m_uipeopleNode[i].text = string.Format(CTextHelp.GetInstance().GetText("PeopleNum"),detail[0]);
                        // The second part is divided by 10, so "85" displays as 8.5. Both parts go
                        // through int.Parse, which throws on non-numeric text.
                        m_uidiscountNode[i].text = string.Format(CTextHelp.GetInstance().GetText("Discount"), (int.Parse(detail[1])/10F));
                        m_peopleList[i] = int.Parse(detail[0]);
                    }
                }
            }
            //更新进度条
            UpdateOnlineProgress(data.joinNum);
        }

            // Runs every frame, not only on changes, so a failed load is retried next frame.
            if (!m_bLoad)
            {
                m_bLoad = LoadItemIcon(m_nConfigid);
            }

          
        }

        public void OpenWnd(CDataArray userData,OnClickMsgCallBack callBack)
        {
            // Hidden here; OnConfirm and OnClose make the avatar visible again.
            CMiscHelp.SetAvatarVisible(false);
            this.gameObject.SetActive(true);
            m_data = userData;
            m_CallBack = callBack;
            m_nConfigid = -1;
            m_labelPrice.text = string.Empty;
            m_labelLeftNum.text = string.Empty;
            m_labelTime.text = string.Empty;
            for (int i = 0; i < m_uiProgressNode.Length; i++)//隐藏掉人数节点
            {
                m_uiProgressNode[i].SetActive(false);
                m_uipeopleNode[i].text = string.Empty;
                m_uidiscountNode[i].text = string.Empty;
            }
        }
       
        void OnConfirm()
        {
            if (m_CallBack != null)
                m_CallBack(true, m_data);
            CMiscHelp.SetAvatarVisible(true);
            this.gameObject.SetActive(false);
        }

        void OnClose()
        {
            CMiscHelp.SetAvatarVisible(true);
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns true only once the real icon is applied. While it is missing, the wait texture
        /// spins one turn per second and false is returned, so Update tries again. Unlike the
        /// quick-buy row, the texture is not rescaled here.
        /// </summary>
        private bool LoadItemIcon(int configID)
        {
                string path = CShopManager.GetIconPath(configID);
                UnityEngine.Object resource = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().CreateResource(path, true);
                if (null == resource)
                {
                    Texture2D loading = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetTexture("ui/personal/wait");
                    if (null != loading)
                    {
                        m_uiTextrue.mainTexture = loading;
                        float t = Time.timeSinceLevelLoad;
                        t = 360 - 360 * (t - Mathf.Floor(t));
                        m_uiTextrue.transform.localEulerAngles = new Vector3(0.0f, 0.0f, t);
                        m_uiTextrue.gameObject.SetActive(true);
                    }
                    return false;
                }
                else
                {
                    Texture2D tex = (Texture2D)resource;
                    m_uiTextrue.mainTexture = tex;

                    m_uiTextrue.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                    m_uiTextrue.gameObject.SetActive(true);
                    return true;
                }
	}
        /// <summary>
        /// curPeopleNum ends as the last tier index whose threshold onlineNum reaches, and each
        /// reached node is shown. Each tier step is worth 0.2 of the bar. With thresholds
        /// 2,4,6,8,10,12 and onlineNum 5: tier 1, ratio 0.2 + (5-4)*0.2/(6-4) = 0.3, bar scale 126.
        /// Reaching tier 5 gives 1.0, scale 420. With no tier reached, onlineNum 1 gives
        /// (1-2)*0.2/2 = -0.1, which the check below raises to 0.001.
        /// </summary>
        void UpdateOnlineProgress(long onlineNum)
        {
           
            int curPeopleNum = 0;
            for (int i = 0; i < m_peopleList.Length; i++)
            {
                if (onlineNum >= m_peopleList[i])
                {
                    curPeopleNum = i;
                    m_uiProgressNode[i].SetActive(true);
                }
            }
       
        float ratio = curPeopleNum/5.0f;
        if (ratio <= 0)
        {
            ratio += (onlineNum - m_peopleList[curPeopleNum ])*0.2f / (m_peopleList[curPeopleNum+1] - m_peopleList[curPeopleNum ]);
        }
        else if (ratio >= 1)
        {

              ratio = 1.0f;
        }
        else
        {
            ratio += (onlineNum - m_peopleList[curPeopleNum ])*0.2f / (m_peopleList[curPeopleNum+1] - m_peopleList[curPeopleNum]);
        }

        if (ratio <= 0)
        {
            ratio = 0.001f;//这样是为了在container所有东西都隐藏的时候能正确隐藏.。。
        }
          Vector3 vec3 = m_uiCurProgress.localScale;
            // 420 is the bar's full width in scale units.
            vec3.x = 420 * ratio;
            m_uiCurProgress.localScale = vec3;

	}




}
