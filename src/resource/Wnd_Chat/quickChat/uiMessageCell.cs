using UnityEngine;
using ZaldaDor.Logic;

public class uiMessageCell : MonoBehaviour
{
    [SerializeField] public UILabel m_MessageContent = null;

	// Use this for initialization
	void Awake ()
    {
        m_MessageContent.text = string.Empty;
	}

    /// <summary>
    /// 设置快捷聊天文本内容
    /// </summary>
    /// <param name="content"></param>
    public void SetData(string content)
    {
        m_MessageContent.text = content;
    }
    /// <summary>
    /// 当前子快捷聊天选定
    /// </summary>
    public void OnActive()
    {
        // The row's own list index becomes the shared quick chat selection, so this object must
        // also carry a DMListViewItem.
        QuickChatConfig.ActiveIndex = this.gameObject.GetComponent<DMListViewItem>().GetIndex();
    }
}
