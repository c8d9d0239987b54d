/*
 * Keeps one chat bubble under this list item, rebuilding it from the own-message or other-message
 * prefab only when the sender's main-role status changes, then hands each message to the bubble's
 * uiChatCell.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

public class uiChatCellMgr : MonoBehaviour {
	/// <summary>
	/// Records which prefab the current child was built from.
	/// </summary>
	bool m_bOldMySelf = false;
	private Transform	 m_Child;

	public void ChooseBubble(CChatInfo chatInfo)
	{
		if(m_Child == null)
		{
			InitUI(chatInfo);
			m_bOldMySelf = chatInfo.UserInfo.IsMainRole();
		}else if(m_bOldMySelf != chatInfo.UserInfo.IsMainRole())
		{
			Object.Destroy(m_Child.gameObject);
			InitUI(chatInfo);
			// Flipping is enough, since this branch runs only when the flag differed.
			m_bOldMySelf = !m_bOldMySelf;
		}
		// Runs on every call, so a reused bubble always shows the latest message.
		m_Child.GetComponent<uiChatCell>().SetData(chatInfo,GetComponent<DMListViewItem>());
	}

	void InitUI(CChatInfo chatInfo)
	{
		string path = chatInfo.UserInfo.IsMainRole() ? "Wnd_ChatMe" : "Wnd_ChatOther";
		GameObject prefab = IResourceManager.GetInstance().GetGameObj("ui/chatHistory/" + path);
		GameObject go = CMiscHelp.Instantiate(prefab) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;
		go.name = path;
		m_Child = go.transform;
	}
}
