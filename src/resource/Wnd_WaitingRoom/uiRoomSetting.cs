/*
 * Edits the room's name and password. On each enable it reads the current values from the scene's
 * net properties into the labels. On OK it rejects a name containing a sensitive word, then sends
 * a change request only for each field that differs, and closes.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor;

public class uiRoomSetting : MonoBehaviour
{
    [SerializeField] public UILabel m_NewName = null;
    [SerializeField] public UILabel m_NewPassword = null;
    private string m_OldName;
    private string m_OldPassword;

    void Awake()
    {
        m_OldName = string.Empty;
        m_OldPassword = string.Empty;
    }

    void OnEnable()
    {
        _InitUI();
    }

    private void OnButtonClickedProc(GameObject destObj)
    {
        if (null == destObj)
        {
            return;
        }
        switch (destObj.name)
        {
            case "btnOK":
                // The check runs before any request, so a rejected name also blocks the password
                // change and keeps the dialog open.
                if (CSensitiveWordManager.GetInstance().IfExistSensitiveWord(m_NewName.text))
                {
                    CMsgManager.GetInstance().PushHintUseTextHelp("Room_Invalid_Name_Exist_Sensitive_Word", true);
                    return;
                }
                if (m_NewName.text != m_OldName)
                {
                    WaitingRoomHelper.RequestChangeRoomInfo(enumChangeRoomInfoType.ChangeRoomName, m_NewName.text);
                }
                if (m_NewPassword.text != m_OldPassword)
                {
                    WaitingRoomHelper.RequestChangeRoomInfo(enumChangeRoomInfoType.ChangePassword, m_NewPassword.text);
                }

                gameObject.SetActive(false);
                break;
            case "btnClose":
                gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }
    //初始化UI
    private void _InitUI()
    {
        m_OldName = IHelp.GetSceneManager().GetSceneNetProperty().GetWideStr("RoomName", string.Empty);
        m_OldPassword =  IHelp.GetSceneManager().GetSceneNetProperty().GetWideStr("RoomPwd", string.Empty);
        // An empty stored name shows the default name text. Because that differs from the empty
        // old name, pressing OK without edits sends it as the new room name.
        m_NewName.text = string.IsNullOrEmpty(m_OldName) ? CTextHelp.GetInstance().GetText("Room_Default_Name") : m_OldName;
        m_NewPassword.text = m_OldPassword;
    }
}
