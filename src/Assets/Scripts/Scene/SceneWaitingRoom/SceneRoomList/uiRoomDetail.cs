/*
 * Shows one room's details in a popup and lets the player confirm joining it. Init copies the room
 * id and password flag into fields, then fills the type, name, number, state, music and member
 * labels through the setter helpers below. OnConfirm later reads those two fields: a locked room
 * opens the password panel with the room id, and an open room is joined directly through the room
 * manager. Both confirming and cancelling end by hiding the popup and making the avatar visible
 * again.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiRoomDetail : MonoBehaviour
{
    public UILabel m_uiRoomType;
    public UILabel m_uiRoomName;
    public UILabel m_uiRoomNumber;
    public UILabel m_uiRoomState;
    public UILabel m_uiMusicName;
    public UILabel m_uiMemberCount;
    public Transform[] m_uiMembersInfo;

    public uiPassWordCheck m_uiPwdInput;

    private bool m_bNeedPwd;
    private int m_nRoomId;


	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}

    /// <summary>
    /// Also the last step of OnConfirm, so every way out of the popup makes the avatar visible
    /// again.
    /// </summary>
    void OnCancel()
    {
        this.gameObject.SetActive(false);
        CMiscHelp.SetAvatarVisible(true);
    }

    void OnConfirm()
    {
        this.gameObject.SetActive(false);

        if (m_bNeedPwd)
        {
            m_uiPwdInput.gameObject.SetActive(true);
            m_uiPwdInput.Init(m_nRoomId);
        }
        else
        {
            CRoomMananger.GetInstance().JoinRoom(m_nRoomId);
        }
        
        OnCancel();
    }

    public void Init(CRoomMananger.RoomDetail detail)
    {
        // OnConfirm has no access to the detail object, so it relies on the two fields set here.
        m_bNeedPwd = detail.bNeedPwd;
        m_nRoomId = detail.nRoomId;

        // Only 0 (common) or 2 (locked) is passed here, so the VIP branch of SetRoomType is not
        // reached from Init.
        SetRoomType(detail.bNeedPwd ? 2 : 0);
        SetRoomName(detail.strRoomName);
        SetRoomNumber(detail.nRoomId);
        SetRoomState(detail.nRoomState);

        WaitingRoomHelper.SetMusicInfo(m_uiMusicName, detail.nRandomRange, detail.nMusicId, detail.nMusicLevel, (ZaldaDor.DanceMode.ENUM_KEY_MODE)detail.nKeyMode);

        SetMembersInfo(detail.arrInfo);
    }

    #region InitDetail

    void SetRoomType(int type)
    {
        if (type == 0)//普通
        {
            m_uiRoomType.text = CTextHelp.GetInstance().GetText("Room_Common");
            m_uiRoomType.color = new Color(138f / 255f, 138f / 255f, 253f / 255f, 1f);
        }
        else if (type == 1)//VIP
        {
            m_uiRoomType.text = CTextHelp.GetInstance().GetText("Room_VIP");
            m_uiRoomType.color = new Color(255f / 255f, 216f / 255f, 0f / 255f, 1f);
        }
        else if (type == 2)//密码
        {
            m_uiRoomType.text = CTextHelp.GetInstance().GetText("Room_Locked");
            m_uiRoomType.color = new Color(255f / 255f, 0f / 255f, 150f / 255f, 1f);
        }
        else//未知
        {
            // Any other value blanks the text but leaves the previous colour in place.
            m_uiRoomType.text = string.Empty;
        }
    }

    void SetRoomName(string name)
    {
        m_uiRoomName.text = string.IsNullOrEmpty(name) ? CTextHelp.GetInstance().GetText("Room_Default_Name") : name;
    }

    void SetRoomNumber(int number)
    {
        // Zero-pads to at least five digits, e.g. room 42 shows as 00042; longer numbers print in
        // full.
        m_uiRoomNumber.text = string.Format("{0:D5}", number);
    }

    void SetRoomState(enumRoomState state)
    {
        if (state == enumRoomState.Waiting)
        {
            m_uiRoomState.text = CTextHelp.GetInstance().GetText("Room_Waiting");
            m_uiRoomState.color = new Color(204f / 255f, 255f / 255f, 0f / 255f, 1f);
        }
        else if (state == enumRoomState.Dancing || state == enumRoomState.Buzy)
        {
            // Dancing and Buzy share the same label and colour.
            m_uiRoomState.text = CTextHelp.GetInstance().GetText("Room_Dancing");
            m_uiRoomState.color = new Color(255f / 255f, 0f / 255f, 150f / 255f, 1f);
        }
        else if (state == enumRoomState.Full)
        {
            m_uiRoomState.text = CTextHelp.GetInstance().GetText("Room_Full");
            m_uiRoomState.color = new Color(255f / 255f, 114f / 255f, 0f / 255f, 1f);
        }
        else
        {
            m_uiRoomState.text = string.Empty;
        }
    }

    /// <summary>
    /// Walks the fixed UI slots, not the member array: slot i shows member i, slots past the
    /// array's end are hidden and members beyond the slot count are not shown. A null array hides
    /// every slot and also the count label.
    /// </summary>
    void SetMembersInfo(CRoomMananger.RoomDetail.MemberInfo[] membersInfo)
    {
        int count = 0;
        for (int i = 0; i < m_uiMembersInfo.Length; i++)
        {
            if (membersInfo == null || i >= membersInfo.Length)//没人
            {
                m_uiMembersInfo[i].gameObject.SetActive(false);
            }
            else
            {
                ++count;

                m_uiMembersInfo[i].gameObject.SetActive(true);

                // Each slot is looked up by child name: lv and name must have UILabel components,
                // while the vip child may be missing.
                m_uiMembersInfo[i].Find("lv").gameObject.GetComponent<UILabel>().text = membersInfo[i]._nLv.ToString();
                m_uiMembersInfo[i].Find("name").gameObject.GetComponent<UILabel>().text = membersInfo[i]._strNickName;
                m_uiMembersInfo[i].Find("name").gameObject.GetComponent<UILabel>().color = CMiscHelp.GetRoleNameColor(membersInfo[i]._nMemberLv, membersInfo[i]._nUserId, membersInfo[i]._nSex);

                //VIP图标
                Transform temp = m_uiMembersInfo[i].Find("vip");
                if (null != temp)
                {
                    bool isValid = CVipManager.GetInstance().IsValid(membersInfo[i]._nVipLv);
                    temp.gameObject.SetActive(isValid);
                    if (isValid)
                    {
                        temp.gameObject.SetActive(true);
                        // The sprite name is V followed by the VIP level, e.g. level 3 uses sprite
                        // V3.
                        temp.gameObject.GetComponent<UISprite>().spriteName = "V" + membersInfo[i]._nVipLv;
                    }
                }
            }
        }

        //人数
        if (membersInfo == null)
        {
            m_uiMemberCount.gameObject.SetActive(false);
        }
        else
        {
            m_uiMemberCount.gameObject.SetActive(true);
            // The total is fixed at 4, e.g. three filled slots give 3/4.
            m_uiMemberCount.text = count.ToString() + "/4";
        }
    }

    #endregion
}
