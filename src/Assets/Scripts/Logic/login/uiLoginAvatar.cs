/*
 * Runs the role-creation form: name input, sex choice, random-name button and submit. m_activeSex
 * is -1 until a sex button is clicked, then holds the chosen enumRoleSex value; it decides whether
 * random names can be drawn and whether submit proceeds. Random names are not written straight to
 * the label. They go to the server through CChangeNameManager, and Update copies NewName into the
 * label once the manager flags a refresh. Submit validates sex and name, then RegisterAvatar
 * builds a CMsgCreateRole with name, sex and device details and sends it through the net control.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Net.Protocol;
using ZaldaDor.Net;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Plugin;
using ZaldaDor.Logic;

public class uiLoginAvatar : MonoBehaviour {
    //角色名字
    public UILabel LabelName;
    //角色模型父节点
    public GameObject Obj3DRoot;
    //随机名字按钮
    public Transform BtnRandomName;

    //已选择性别
    private int m_activeSex;

    private UIInput uiInput;
    /// <summary>
    /// Placeholder text of the name label; OnClkSubmit treats a name equal to it as empty.
    /// </summary>
    private string m_InitString;

    private void Awake()
    {
        m_activeSex = -1;
        m_InitString = LabelName.text;
        CMiscHelp.EnableDefaultValue(LabelName);

        if (null != LabelName)
        {
            Transform tran = LabelName.transform.parent;
			if(tran == null)
			{
				return;
			}
            uiInput = tran.GetComponent<UIInput>();
            if (null != uiInput)
            {
                // A label showing anything other than the input's default text is replaced by the
                // localized prompt. The prompt then becomes both the default text and
                // m_InitString, so submit rejects it.
                if (uiInput.defaultText != LabelName.text)
                {
                    LabelName.text = CTextHelp.GetInstance().GetText("CreateRole_Input_Name");
                }
                uiInput.defaultText = CTextHelp.GetInstance().GetText("CreateRole_Input_Name");
                m_InitString = LabelName.text;
            }
        }

        // Request counts in the name manager start from zero each time this form wakes.
        CChangeNameManager.GetInstance().ResetRequestCounts();
    }

    void Start()
    {
        CRoot.GetInstance().OnSceneLoadedEnd();
    }

    void Update()
    {
        // Polls the name manager each frame. The flag is reset before the label is written, so
        // each result is applied once.
        if (CChangeNameManager.GetInstance().IsNeedRefreshUI())
        {
            CChangeNameManager.GetInstance().ResetFreshUIState();
            LabelName.text = CChangeNameManager.GetInstance().NewName;
        }
    }

    void OnEnable()
    {
        //首先whatever,进入界面时候按钮全亮
        m_activeSex = -1;
        // Re-enabling the form forgets the previous sex choice, and the random button is
        // re-evaluated against both name libraries.
        RefreshRandomButtonState();
    }

    //男女选择,因为会发消息异步执行, 所以等消息返回再处理,是通过消息来勾选的


    void OnClkChooseMale()
    {
        ChooseSex(true);
        // The 3D root is messaged even when ChooseSex returns early on a repeated click, so the
        // entrance animation plays again.
        Obj3DRoot.SendMessage("OnActiveMale", SendMessageOptions.DontRequireReceiver);
    }

    void OnClkChooseFemale()
    {
        ChooseSex(false);
        Obj3DRoot.SendMessage("OnActiveFemale", SendMessageOptions.DontRequireReceiver);
    }


    //提交创建性别和角色名

    
    void OnClkSubmit()
    {
        //未选男女性别
        if (0 > m_activeSex)
        {
            CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_Confirm, "SexCantEmpty", null);
            return;
        }

        string strName = LabelName.text;
        if (string.IsNullOrEmpty(strName) || string.Compare(this.m_InitString, strName) == 0)
        {
            CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_Confirm, "NameCantEmpty", null);
            return;
        }
        if (CSensitiveWordManager.GetInstance().IfExistSensitiveWord(strName))
        {
            CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_Confirm, "role_name_invalid_client", null);
            return;
        }
        // bIsMale is true only when m_activeSex is 0, and the same int is also passed as nModelID.
        RegisterAvatar(strName, m_activeSex == 0 ? true : false, m_activeSex);//传的sex和modleId一样,同一级含义,创建role
    }

    //取名
    void OnClkRandom()
    {
        // With a shared name library a name can be drawn before any sex is chosen; GetName then
        // uses index 0.
        if (!CRandomRoleName.GetInstance().IsShareNameLib && m_activeSex < 0)
        {
            CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_Confirm, "SexCantEmpty", null);
            return;
        }

        string str = CRandomRoleName.GetInstance().GetName(m_activeSex < 0 ? 0 : m_activeSex);
        // An empty draw sends nothing and leaves the label as it is.
        if (!string.IsNullOrEmpty(str))
        {
            // 异步验证名字,然后修改MainLack到界面上,这样由于有回调,所以不能直接赋值!
            CChangeNameManager.GetInstance().SendCheckName2ServerByEngineMsg(str);
        }        
    }

    //选择性别-更新
    void ChooseSex(bool bMale)
    {
        int nSex = bMale ? (int)enumRoleSex.RoleSex_Boy : (int)enumRoleSex.RoleSex_Girl;
        // Clicking the sex that is already chosen returns before the random button is refreshed.
        if (m_activeSex == nSex)//选中同样按钮
        {
            return;
        }
        m_activeSex = nSex;

        RefreshRandomButtonState();
    }

    //性别未选已经没有名字就关掉 随机取名字按钮
    void RefreshRandomButtonState()
    {
        bool bActive = true;
        if (m_activeSex < 0)//性别未选择
        {
            // With no sex chosen, the button shows if either library has names. For example, an
            // empty boy library and a non-empty girl library gives true.
            bActive = !CRandomRoleName.GetInstance().IsEmptyNameLib((int)enumRoleSex.RoleSex_Boy) || !CRandomRoleName.GetInstance().IsEmptyNameLib((int)enumRoleSex.RoleSex_Girl);
        }
        else
        {
            bActive = !CRandomRoleName.GetInstance().IsEmptyNameLib(m_activeSex);
        }
        CMiscHelp.SetActive(BtnRandomName, bActive);
    }


    void RegisterAvatar( string name, bool bIsMale, int nModelID)
    {
        GameObject prironorObj = GameObject.Find("prironorApi");
        CPriroNorApi prironorScript = prironorObj == null ? null : prironorObj.GetComponent<CPriroNorApi>();//乐逗 
        // Without a CPriroNorApi component on a "prironorApi" object, no create-role request is
        // sent and no message is shown. Its GetChannelId fills PrironorChannelId below.
        if (prironorScript == null)
            return;

        CMsgCreateRole msg = new CMsgCreateRole();

        // 性别
        msg.Sex = (short)(bIsMale ? (int)enumRoleSex.RoleSex_Boy : (int)enumRoleSex.RoleSex_Girl);
        // 名称
        msg.Name = name;

        // 设备唯一标识
        msg.DevicesId = CSystemTool.GetInstance().GetDeviceId();
        // 游戏版本
        msg.GameVersion = CSystemTool.GetInstance().GetAppVersion();
        // 流量来源渠道唯一标识，每款游戏都要提供此唯一标识
        msg.PrironorChannelId = prironorScript.GetChannelId();
        // 手机设备型号
        msg.MobileModel = CSystemTool.GetInstance().GetMobileModel();
        // 手机设备系统平台，如Android
        msg.MobilePlatform = CSystemTool.GetInstance().GetMobilePlatform();
        // 网络类型，如：EDGE|GPRS|WiFi|CDMA|WAP|WAP2(CMWAP|CMNET)|UMTS
        msg.NetType = CSystemTool.GetInstance().GetNetType();
        // 系统版本号
        msg.OSVersion = CSystemTool.GetInstance().GetOSVersion();
        // 电信服务供应商
        msg.ServiceProvider = CSystemTool.GetInstance().GetProviderName();

        // Logs every device field placed in the request before RegisterRole sends it.
        Debug.Log("CreateRole devicesId:" + msg.DevicesId + ", AppVersion:" + msg.GameVersion + ", prironorChannelId:" + msg.PrironorChannelId
                    + ", mobileModel:" + msg.MobileModel + ", MobilePlatform:" + msg.MobilePlatform + ", netType:" + msg.NetType
                    + ", OSVersion:" + msg.OSVersion + ", Provider:" + msg.ServiceProvider);

        CRoot.GetInstance().GetNetControl().RegisterRole(msg);
    }
}
