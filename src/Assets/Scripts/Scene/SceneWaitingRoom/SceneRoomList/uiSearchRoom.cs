/*
 * Small panel where the player types a numeric room id to search for. Awake sets up the localized
 * placeholder and numeric-only input. OnConfirm parses the id and asks the room manager to search,
 * while OnClose only hides the panel and clears the text.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiSearchRoom : MonoBehaviour
{
    public UIInput  m_uiRoomName;

    void Awake()
    {
        m_uiRoomName.showDefaultValueWhenEmpty = true;
        if (m_uiRoomName != null)
        {
            if (m_uiRoomName.defaultText != m_uiRoomName.text)
            {
                m_uiRoomName.text = CTextHelp.GetInstance().GetText("SearchRoot_defaultName");
            }
            m_uiRoomName.defaultText = CTextHelp.GetInstance().GetText("SearchRoot_defaultName");
        }

        m_uiRoomName.isNumber = true;
    }

	// Update is called once per frame
	void Update () {
	
	}

    void OnConfirm()
    {
		int id = 0;
		try
        {
			// Empty, non-numeric or out-of-range text throws here, so a hint is shown and the
			// panel stays open with its text kept.
			id = System.Convert.ToInt32(m_uiRoomName.text);
		}
        catch
        {
			CMsgManager.GetInstance().PushHintUseTextHelp("Room_Invalid_Id", true);
			return;
		}
			
		CRoomMananger.GetInstance().SearchRoom (id);

        this.gameObject.SetActive(false);

        m_uiRoomName.text = string.Empty;
    }

    void OnClose()
    {
        this.gameObject.SetActive(false);

        m_uiRoomName.text = string.Empty;
    }
}
