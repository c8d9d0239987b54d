/*
 * Shows one room card bound to an index in the manager's room list. Init reads that room's info
 * and fills the member, number, name, state, level, lock, top and mode views, or hides the root
 * when no room exists at the index. Update retries Init every frame until it succeeds, and Reset
 * forces a rebind. Press and release track time held and vertical movement so that only a short,
 * still tap opens the room detail search.
 */
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

public class uiRoomCell : MonoBehaviour
{
	public Transform m_uiRoot;

	public Transform[] m_uiMemberState;

	public Transform m_uiLock;

	public Transform m_uiSongLv;

	public Transform m_uiRoomState;

	public Transform m_uiTop;

	public UILabel m_uiRoomName;

	public ImageNumberSet m_uiRoomNumber;

	public UILabel m_uiRoomModel;

	private int m_roomIdx;

	/// <summary>
	/// A value of -1 means no room is bound. OnRoomDetail ignores taps while it holds that value.
	/// </summary>
	private int m_roomID;

	private bool m_bReady;

	private Vector3 m_vPressPos;

	private float m_fMaxOffsetY;

	private float m_dPressTime;

	private bool m_bPressed;

	public void SetIndex(int index)
	{
		// Only the index and id change here. The visuals refresh only when Init runs again through
		// Reset or Update.
		this.m_roomIdx = index;
		this.m_roomID = -1;
		CRoomMananger.RoomInfo roomInfo = CRoomMananger.GetInstance().GetRoomInfo(this.m_roomIdx);
		if (roomInfo != null)
		{
			this.m_roomID = roomInfo._nRoomId;
		}
	}

	private bool Init(int roomIndex)
	{
		CRoomMananger.RoomInfo roomInfo = CRoomMananger.GetInstance().GetRoomInfo(roomIndex);
		if (roomInfo == null)
		{
			this.m_roomID = -1;
			this.m_uiRoot.gameObject.SetActive(false);
			return false;
		}
		this.m_roomID = roomInfo._nRoomId;
		this.m_uiRoot.gameObject.SetActive(true);
		this.SetMembersState(roomInfo._memberInfo);
		this.SetRoomNumber(roomInfo._nRoomId);
		this.SetRoomName(roomInfo._strRoomName);
		this.SetRoomState(roomInfo._nRoomState);
		this.SetSongLv(roomInfo._nSongLv);
		this.SetLock(roomInfo._bIsLocked);
		this.SetTopIcon((roomInfo._topCardLeftTime <= 0) ? false : true);
		this.SetDanceModeDesc(CDanceModeManager.MakeDanceMode(roomInfo._nKeyMode, roomInfo._nPlayMode));
		return true;
	}

	private void Awake()
	{
		this.m_fMaxOffsetY = 0f;
		this.m_bPressed = false;
		this.m_bReady = false;
		this.m_vPressPos = Vector3.zero;
		this.m_dPressTime = 0f;
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (this.m_bPressed)
		{
			// Records the largest vertical distance from the press point, which OnReleaseItem uses
			// to tell a tap from a scroll.
			this.m_fMaxOffsetY = Mathf.Max(this.m_fMaxOffsetY, Mathf.Abs(Input.mousePosition.y - this.m_vPressPos.y));
		}
		if (!this.m_bReady)
		{
			this.m_bReady = this.Init(this.m_roomIdx);
		}
	}

	public void Reset()
	{
		this.m_bReady = false;
		this.Init(this.m_roomIdx);
	}

	private void SetRoomName(string name)
	{
		// An empty name falls back to the default text. A null name is passed through unchanged.
		if (name == string.Empty)
		{
			name = CTextHelp.GetInstance().GetText("Room_Default_Name");
		}
		this.m_uiRoomName.text = name;
	}

	private void SetRoomNumber(int number)
	{
		// Pads the number to five digits, so 42 is shown as 00042.
		this.m_uiRoomNumber.SetNumber(string.Format("{0:D5}", number));
	}

	private void SetRoomState(enumRoomState state)
	{
		this.m_uiRoomState.Find("waiting").gameObject.SetActive(state == enumRoomState.Waiting);
		// Dancing and Buzy share the in-game icon. Any other state hides all three icons.
		this.m_uiRoomState.Find("ingame").gameObject.SetActive(state == enumRoomState.Dancing || state == enumRoomState.Buzy);
		this.m_uiRoomState.Find("full").gameObject.SetActive(state == enumRoomState.Full);
	}

	private void SetMembersState(int[] stateArr)
	{
		int num = 0;
		for (int i = 0; i < this.m_uiMemberState.Length; i++)
		{
			// A null array or missing entries show as empty seats (2). Values 0 and 1 show a man
			// or a woman, and any other value hides all three icons.
			if (stateArr == null || i >= stateArr.Length)
			{
				num = 2;
			}
			else
			{
				num = stateArr[i];
			}
			this.m_uiMemberState[i].Find("man").gameObject.SetActive(num == 0);
			this.m_uiMemberState[i].Find("female").gameObject.SetActive(num == 1);
			this.m_uiMemberState[i].Find("empty").gameObject.SetActive(num == 2);
		}
	}

	private void SetSongLv(int lv)
	{
		// Lights the icons lv1 to lvN. For example, level 3 shows lv1 to lv3, level 0 or below
		// shows none, and anything above 9 shows all nine.
		for (int i = 1; i <= 9; i++)
		{
			this.m_uiSongLv.Find("lv" + i).gameObject.SetActive(i <= lv);
		}
	}

	private void SetLock(bool bIsLock)
	{
		this.m_uiLock.gameObject.SetActive(bIsLock);
	}

	private void SetTopIcon(bool isTop)
	{
		this.m_uiTop.gameObject.SetActive(isTop);
	}

	private void SetDanceModeDesc(int mode)
	{
		this.m_uiRoomModel.text = CTextHelp.GetInstance().GetText("Room_Dance_Mode_" + mode);
	}

	private void OnRoomDetail()
	{
		if (this.m_roomID == -1)
		{
			return;
		}
		CRoomMananger.GetInstance().SearchRoom(this.m_roomID);
	}

	private void OnPressItem()
	{
		this.m_bPressed = true;
		this.m_fMaxOffsetY = 0f;
		this.m_vPressPos = Input.mousePosition;
		this.m_dPressTime = Time.timeSinceLevelLoad;
	}

	private void OnReleaseItem()
	{
		this.m_bPressed = false;
		float timeSinceLevelLoad = Time.timeSinceLevelLoad;
		// A press held longer than one second is not treated as a tap.
		if (timeSinceLevelLoad - this.m_dPressTime > 1f)
		{
			return;
		}
		// The drag tolerance is 30 pixels scaled by the screen's Y scale, which is never taken
		// below 1. With a scale of 2, movement under 60 pixels still counts as a tap.
		float b = Mathf.Max(1f, CAppOSHelp.GetRealScaleY());
		if (this.m_fMaxOffsetY < 30f * b)
		{
			this.OnRoomDetail();
		}
	}
}
