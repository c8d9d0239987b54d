// The rooms' windows, read off their scripts: the lobby's dance hall page (page 17, "Prefab/Wnd_DanceHall":
// ScenePersonalDanceHall with its room list, room detail, password, search and create windows) and the
// waiting room's sub-windows (room setting, songs, scenes, modes, invite, chat, ready items, count-down).
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        static partial void AddRoomPrefabs()
        {
            s_Prefabs["Prefab/Wnd_DanceHall"] = BuildDanceHall;
        }

        // 有名字的子物体, 各带一个子物体 (如 "waiting"/"ingame"/"full")
        private static Transform NewGroup(string name, GameObject parent, params string[] children)
        {
            GameObject group = NewObj(name, parent);
            foreach (string child in children)
            {
                NewObj(child, group);
            }
            return group.transform;
        }

        // 房间格子: 点它 (OnClick) 看房间详情
        private static uiRoomCell NewRoomCell(string name, GameObject row)
        {
            GameObject obj = NewButton(name, row, null, "OnRoomDetail");
            uiRoomCell cell = obj.AddComponent<uiRoomCell>();
            GameObject root = NewObj("Root", obj);
            cell.m_uiRoot = root.transform;
            cell.m_uiMemberState = new Transform[4];
            for (int i = 0; i < 4; ++i)
            {
                cell.m_uiMemberState[i] = NewGroup("Member" + i, root, "man", "female", "empty");
            }
            cell.m_uiLock = NewObj("Lock", root).transform;
            cell.m_uiSongLv = NewGroup("SongLv", root, "lv1", "lv2", "lv3", "lv4", "lv5", "lv6", "lv7", "lv8", "lv9");
            cell.m_uiRoomState = NewGroup("State", root, "waiting", "ingame", "full");
            cell.m_uiTop = NewObj("Top", root).transform;
            cell.m_uiRoomName = NewWidget<UILabel>("Name", root);
            cell.m_uiRoomNumber = NewWidget<ImageNumberSet>("Number", root);
            cell.m_uiRoomNumber.m_uiNumberArr = new ImageNumber[0];
            cell.m_uiRoomModel = NewWidget<UILabel>("Mode", root);
            return cell;
        }

        // 舞厅: 房间列表 (4 行, 第 2、3 行是本页 6 个房间: item1/Room0 .. item2/Room2), 新手房与普通房两页,
        // 建房 (BtnCreateRoom), 快速进入 (BtnQuickJoin), 按号找房 (BtnSearchRoom), 只看有空位 (BtnShowFree)
        private static GameObject BuildDanceHall()
        {
            GameObject wnd = new GameObject("Wnd_DanceHall");
            ScenePersonalDanceHall hall = wnd.AddComponent<ScenePersonalDanceHall>();
            hall.m_uiRoomListWnd = NewObj("RoomList", wnd).transform;
            GameObject listObj = NewObj("ListView", hall.m_uiRoomListWnd.gameObject);
            hall.m_uiRoomListView = listObj.AddComponent<DMListView>();
            listObj.GetComponent<UIPanel>().clipRange = new Vector4(0f, -200f, 960f, 1000f);
            GameObject row = NewObj("RowTemplate", listObj);
            row.AddComponent<DMListViewItem>();
            uiRoomRow roomRow = row.AddComponent<uiRoomRow>();
            roomRow.m_uiRoomCells = new uiRoomCell[] { NewRoomCell("Room0", row), NewRoomCell("Room1", row), NewRoomCell("Room2", row) };
            hall.m_uiRoomListView.m_child = row.transform;

            NewButton("BtnCreateRoom", wnd, wnd, "OnCreateRoom");
            NewButton("BtnQuickJoin", wnd, wnd, "OnQuickJoin");
            NewButton("BtnSearchRoom", wnd, wnd, "OnSearchRoom");
            NewButton("BtnShowFree", wnd, wnd, "OnShowFree");
            hall.m_uiSearchCond = NewObj("SearchCond", wnd).transform;

            // 新手房 (BtnNewPlayerRooms) 与普通房 (BtnCommonRooms)
            GameObject pages = NewObj("PageGroup", wnd);
            hall.m_uiPageGroup = pages.AddComponent<ItemPageGroup>();
            hall.m_uiPageGroup.m_pageMax = 2;
            hall.m_uiPageGroup.m_btnGroup = new GameObject[] { NewButton("BtnNewPlayerRooms", pages, pages, "OnClickPage"), NewButton("BtnCommonRooms", pages, pages, "OnClickPage") };
            hall.m_uiPageGroup.m_btnActive = new GameObject[] { NewObj("Active", hall.m_uiPageGroup.m_btnGroup[0]), NewObj("Active", hall.m_uiPageGroup.m_btnGroup[1]) };
            hall.m_uiPageGroup.m_btnDisactive = new GameObject[] { NewObj("Disactive", hall.m_uiPageGroup.m_btnGroup[0]), NewObj("Disactive", hall.m_uiPageGroup.m_btnGroup[1]) };

            // 输入房间密码: InputRoomPwd, 确定 BtnPwdOK
            GameObject check = NewObj("PassWordCheck", wnd);
            uiPassWordCheck pwdCheck = check.AddComponent<uiPassWordCheck>();
            NewInput("InputRoomPwd", check);
            pwdCheck.m_uiPassWord = check.transform.Find("InputRoomPwd").GetComponent<UIInput>();
            NewButton("BtnPwdOK", check, check, "OnConfirm");
            NewButton("BtnPwdClose", check, check, "OnClose");
            hall.m_uiCheckWnd = check.transform;

            // 房间详情: 加入 (BtnDetailJoin), 关闭 (BtnDetailCancel)
            GameObject detailObj = NewObj("RoomDetail", wnd);
            uiRoomDetail detail = detailObj.AddComponent<uiRoomDetail>();
            detail.m_uiRoomType = NewWidget<UILabel>("Type", detailObj);
            detail.m_uiRoomName = NewWidget<UILabel>("Name", detailObj);
            detail.m_uiRoomNumber = NewWidget<UILabel>("Number", detailObj);
            detail.m_uiRoomState = NewWidget<UILabel>("State", detailObj);
            detail.m_uiMusicName = NewWidget<UILabel>("Music", detailObj);
            detail.m_uiMemberCount = NewWidget<UILabel>("MemberCount", detailObj);
            detail.m_uiMembersInfo = new Transform[4];
            for (int i = 0; i < 4; ++i)
            {
                GameObject member = NewObj("Member" + i, detailObj);
                NewWidget<UILabel>("lv", member);
                NewWidget<UILabel>("name", member);
                NewWidget<UISprite>("vip", member);
                detail.m_uiMembersInfo[i] = member.transform;
            }
            detail.m_uiPwdInput = pwdCheck;
            NewButton("BtnDetailJoin", detailObj, detailObj, "OnConfirm");
            NewButton("BtnDetailCancel", detailObj, detailObj, "OnCancel");
            hall.m_uiDetailWnd = detail;

            // 按号找房: InputRoomId, 确定 BtnSearchOK
            GameObject search = NewObj("SearchRoom", wnd);
            NewInput("InputRoomId", search);
            search.AddComponent<uiSearchRoom>().m_uiRoomName = search.transform.Find("InputRoomId").GetComponent<UIInput>();
            NewButton("BtnSearchOK", search, search, "OnConfirm");
            NewButton("BtnSearchClose", search, search, "OnClose");
            hall.m_uiSearchWnd = search.transform;

            // 建房: 名字 InputNewRoomName, 密码 InputNewRoomPwd, 置顶卡 BtnUseTopCard, 确定 BtnCreateOK
            GameObject create = NewObj("CreateRoom", wnd);
            uiCreateRoom createRoom = create.AddComponent<uiCreateRoom>();
            createRoom.m_uiName = NewInput("InputNewRoomName", create);
            createRoom.m_uiPassword = NewInput("InputNewRoomPwd", create);
            createRoom.m_useTopCard = NewObj("UseTopCard", create).transform;
            createRoom.m_useTopCard.gameObject.SetActive(false);
            NewButton("BtnUseTopCard", create, create, "OnUseTopCard");
            NewButton("BtnCreateOK", create, create, "OnConfirm");
            NewButton("BtnCreateClose", create, create, "OnClose");
            hall.m_uiCreateWnd = create.transform;

            check.SetActive(false);
            detailObj.SetActive(false);
            search.SetActive(false);
            create.SetActive(false);
            return wnd;
        }
    }
}
