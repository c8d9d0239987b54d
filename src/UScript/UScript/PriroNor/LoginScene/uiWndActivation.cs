/*
 * Sends an activation code to the server: OnOpen clears the code label, and OnBtnClickProc
 * dispatches on the clicked object's name. "btnOK" sends a CMsgActivationCode holding the label
 * text, while "btnClose" hides the window.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Net;
using ZaldaDor.Net.Protocol;
using ZaldaDor.Framework.Misc;

public class uiWndActivation : MonoBehaviour
{
    public UILabel                          m_ActivationCode    = null;

    void                                    OnOpen()
	{
        m_ActivationCode.text               = string.Empty;
    }

	/*************************************
	 *  handle mouse event
	 *************************************/
	void                                    OnBtnClickProc(GameObject destObj)
	{
		if(null == destObj) return;
		
		switch(destObj.name)
		{
            // send activation to server
            case "btnOK":
            {
                // An empty code shows the "activation_code_is_empty" hint and sends nothing. After
                // a send the window stays open.
                if(string.IsNullOrEmpty(m_ActivationCode.text))
                {
                    CMiscHelp.ShowMessageHint("activation_code_is_empty", true);
                    return;
                }

                CMsgActivationCode msg          = new CMsgActivationCode();

                msg.activationCode              = m_ActivationCode.text;

                CRoot.GetInstance().GetNetService().SendMsgStruct(msg);
            }
		    break;
			
            // close
            case "btnClose":
		    {
				gameObject.SetActive(false);
			}
			break;
		}
	}
}
