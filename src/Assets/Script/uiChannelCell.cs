/// <summary>
/// List cell for a channel: SetData stores the room id and shows it in the label after a fixed
/// prefix, and GetRoomID returns that id.
/// </summary>
public class uiChannelCell : UnityEngine.MonoBehaviour {
    public UILabel m_channelname;
    public UnityEngine.GameObject m_active;
    private string roomID = string.Empty;
    private void Start() {
    }
    private void Update() {
    }
    public void SetData(string id) {
        this.roomID = id;
        this.m_channelname.text = "Ƶ��" + id;
    }
    public string GetRoomID() {
        return this.roomID;
    }
}
