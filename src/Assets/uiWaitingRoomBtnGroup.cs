/*
 * A Unity component for a waiting-room button group that acts on one other player, chosen by the
 * user ID passed to SetRoleTarget. Most click handlers first look that user up through the scene
 * manager and return quietly when no role is found. Depending on the button, a handler opens the
 * card or gift window, switches chat to a private channel, or pushes a message ID and arguments
 * into a CDataArray and flushes it. OnClkInteractive shows a sub-group of interaction buttons, and
 * a successfully sent interaction hides it again.
 */
using UnityEngine;
using System;

using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Network;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

public class uiWaitingRoomBtnGroup : MonoBehaviour {

	public Transform m_activeGroupBtn;
	
    /// <summary>
    /// Target user ID. It is zero until SetRoleTarget runs, so handlers that look it up find no
    /// role before then.
    /// </summary>
    private long m_userID;

	void Awake(){
        m_userID = 0;
	}

	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Only the user ID is kept; every later handler resolves it to a role afresh.
	/// </summary>
	public void SetRoleTarget(ISceneBaseObj obj, long userID)
	{
        m_userID = userID;
	}
	
	private void OnClkCard()
    {
        ISceneRole role = IHelp.GetSceneManager().FindRoleByUserID(m_userID);
        if (role != null)
        {
            long userID = role.GetUserId();
            // Card info is requested and the target set before the view window is created.
            logicCardManager.GetInstance().RequestCardInfo(userID, false);
            logicCardManager.GetInstance().SetTarget(userID);

            GameObject go = (GameObject)IResourceManager.GetInstance().GetGameObj("Prefab/SubWnd_ViewCard");
            GameObject subWndObj = (GameObject)CMiscHelp.Instantiate(go);
            if (null != subWndObj)
            {
                Camera mainCamera = CRoot.GetInstance().GetCamera().GetUICamera();
                if (null != mainCamera)
                {
                    // The window becomes a child of the UI camera, 7 units past its near plane.
                    // For example, a near plane of 0.3 gives a local z of 7.3.
                    float fPosZ = mainCamera.nearClipPlane + 7.0f;
                    subWndObj.transform.parent = mainCamera.transform;
                    subWndObj.transform.localPosition = new Vector3(0.0f, 0.0f, fPosZ);
                    subWndObj.transform.localRotation = Quaternion.identity;
                    subWndObj.transform.localScale = Vector3.one;
                    subWndObj.name = "SubWnd_ViewCard";
                    // No receiver is required, so a prefab without an OnOpen handler still opens.
                    subWndObj.SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver);
                    uiWaitingRoom.SetActiveCardTime(Time.timeSinceLevelLoad);
                }

                // This collider child is enabled even when no UI camera was found.
                Transform panelClider = subWndObj.transform.FindChild("panel1/clider");
                if (null != panelClider)
                {
                    panelClider.gameObject.SetActive(true);
                }
            }
        }
	}
	
	private void OnClkChat()
    {
        ISceneBaseObj role = IHelp.GetSceneManager().FindRoleByUserID(m_userID);
        if (role == null)
        {
            return;
        }

		GameObject chatRoot = CChatManager.GetInstance().GetUI();
		if(null == chatRoot)
		{
			CChatManager.GetInstance().InitUI();
		}
		// The UI is fetched again because chatRoot is still null after a lazy InitUI.
		chatRoot = CChatManager.GetInstance().GetUI();
		if(null != chatRoot)
		{
			chatRoot.SetActive(true);
		}
		
		CChatManager.GetInstance().PrivateTargetID = m_userID;
		CChatManager.GetInstance().SwitchChannelForced(enumChatChannel.enumChatChannel_Private);
    }
	
	private void OnClkFocus()
    {
        ISceneRole role = IHelp.GetSceneManager().FindRoleByUserID(m_userID);
        if (role == null)
        {
            return;
        }

        CDataArray send = new CDataArray();
        send.Push((int)NetMsgID.ID_C2S_FOLLOW_BEGIN);
        send.Push(role.GetUserId());
        send.Flush();

        // After the follow message is sent, the main role's user property marks it as following.
        IHelp.GetMainRole().GetUserProperty().Add("IsFocused", 1);
    }
	
	private void OnClkGift()
    {
        ISceneRole role = IHelp.GetSceneManager().FindRoleByUserID(m_userID);
        if (role == null)
        {
            return;
        }

		// The target is set only if the gift UI could be created. A missing "Name" falls back to
		// an empty string.
		if(null != CGiftManager.GetInstance().InitUI())
		{
            CGiftManager.GetInstance().SetTarget(role.GetNetProperty().GetWideStr("Name",string.Empty), role.GetUserId());
		}
    }
	
	private void OnClkInteractive()
    {
        m_activeGroupBtn.gameObject.SetActive(true);
	}
	
	
	private void OnClkKick()
    {
        ISceneBaseObj role = IHelp.GetSceneManager().FindRoleByUserID(m_userID);
        if (role == null)
        {
            return;
        }

        CDataArray data = new CDataArray();
        data.Push((int)ZaldaDor.Framework.Network.NetMsgID.ID_C2S_ROOM_CLT_KICK);
        // Kick sends the stored ID. The found role only gates whether the message is sent.
        data.Push(m_userID);
        data.Flush();
    }

    private void OnClickShakeHands()
    {
        // Action IDs are numeric strings, and the second argument is passed through as is_single.
        SendInterActiveMsg("10001", 1);
    }

    private void OnClickHug()
    {
        SendInterActiveMsg("10002", 1);
    }

    private void OnClickKiss()
    {
        SendInterActiveMsg("10003", 0);
    }

    private void SendInterActiveMsg(string action_id, int is_single)
    {
        ISceneBaseObj otherRole = IHelp.GetSceneManager().FindRoleByUserID(m_userID);
        if (otherRole == null)
        {
            return;
        }
        int otherSex = otherRole.GetNetProperty().GetInt("Sex", 0);
        int selfSex = IHelp.GetMainRole().GetNetProperty().GetInt("Sex", 0);

        AnimationClip sendAnimClip = null;
        AnimationClip recvAnimClip = null;
        CAnimManager.GetMutualAnimClip(action_id, selfSex, otherSex, ref sendAnimClip, ref recvAnimClip);
        // If either clip is missing, nothing is sent and the button group stays visible.
        if (recvAnimClip == null || sendAnimClip == null)
        {
            return;
        }

        // The duration is the longer clip plus one second. Clips of 2.4 and 3.1 give 4.1, which is
        // sent as 4.
        float animLen = (null != sendAnimClip) ? sendAnimClip.length : 0.0f;
        animLen = Mathf.Max(animLen, null != recvAnimClip ? recvAnimClip.length : 0.0f);
        animLen = animLen + 1.0f;

        // action_id must parse as an integer, or Convert throws before any message is built.
        int nAniID = Convert.ToInt32(action_id);
        CDataArray data = new CDataArray();
        data.Push((int)NetMsgID.ID_C2S_MUTUAL_ACTION_NOTIFY);
        data.Push(m_userID);
        data.Push(nAniID);
        data.Push(is_single);
        data.Push(Convert.ToInt32(animLen));
        data.Flush();
        m_activeGroupBtn.gameObject.SetActive(false);
    }

    private void DoTestAction(string action_name)
    {
        // Plays the mutual animation locally between the main role and the target, without sending
        // a message.
        long ourID = IHelp.GetMainRole().GetUserId();
        CRoot.GetInstance().GetSceneService().PlayMutualAnim(action_name, ourID, m_userID);
    }
}
