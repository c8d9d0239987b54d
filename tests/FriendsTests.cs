/*
 * Drives two game clients through friends, cards and photos with input lines: Type sends lines to
 * this process, RunUntil waits for a condition under a label, and CHostProcess starts a second
 * client that takes its own lines. Each test returns early when InFreshClient() is true. The first
 * test ends the second client by leaving its using block, which lets the remaining steps see that
 * player go offline.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using ZaldaDor.Logic;

namespace ZaldaDor.Tests
{
    // 好友, 名片与相片, 用输入行驱动: 本进程的玩家与另一个 host 进程的玩家
    public class FriendsTests : CHostDriver, IClassFixture<CServerProcess>
    {
        /// <summary>
        /// Returns the entry from the list of that type, or null; the tests use null to mean "not
        /// in that list".
        /// </summary>
        static CFriendInfo Friend(enumFriendType type, long userId)
        {
            return CFriendManager.GetInstance().GetFriend(type, userId);
        }

        [Fact]
        public void TwoPlayersFindFollowAndSeeEachOtherOnlineThenOneDeletesTheOther()
        {
            if (InFreshClient()) return;
            string name1 = NewName("Ann"), name2 = NewName("Ben");
            // id2 is declared outside the using block because the steps after the second client
            // closes still need it.
            long id2;
            using (CHostProcess p2 = new CHostProcess())
            {
                p2.NewRoleInLobby(name2);
                NewRoleInLobby(name1);
                // The second client searches by this id, not by name.
                long id1 = IHelp.GetMainRole().GetUserId();

                // 按名字找到 2 号, 关注他: 他在我的关注里
                Type("Camera OnClkToFriends", "BtnAddFriend OnClick");
                RunUntil(() => 0 < CPlayerSearchTable.GetInstance().GetCount(), "the players near");
                Type("InputSearchKey OnInput " + name2, "BtnSearchPlayer OnClick");
                RunUntil(() => 1 == CPlayerSearchTable.GetInstance().GetCount(), "the search by name");
                id2 = CPlayerSearchTable.GetInstance().GetPlayer(0)._userID;
                Assert.Equal(name2, CPlayerSearchTable.GetInstance().GetPlayer(0)._name);
                Type("ListSearch/Controler/item0 OnActive", "BtnFollow OnClick");
                RunUntil(() => null != Friend(enumFriendType.enumFriendType_Focused, id2), "the follow");

                // 2 号按 ID 找到我, 关注回来: 互为好友, 在线
                p2.Type("Camera OnClkToFriends", "BtnAddFriend OnClick", "InputSearchKey OnInput " + id1, "BtnSearchPlayer OnClick", "ListSearch/Controler/item0 OnActive", "BtnFollow OnClick");
                RunUntil(() => null != Friend(enumFriendType.enumFriendType_Friend, id2), "the friend");
                // Once the follow is mutual he leaves the followed list and is found only among
                // friends.
                Assert.Null(Friend(enumFriendType.enumFriendType_Focused, id2));
                Assert.Equal(enumOnlineState.enumOnlineState_InLobby, Friend(enumFriendType.enumFriendType_Friend, id2)._OnlineState);
                Type("BtnReturn OnClick");
                RunUntil(() => null != GameObject.Find("ListFriends/Controler/item0/Name"), "the friends list");
                Assert.StartsWith(name2, GameObject.Find("ListFriends/Controler/item0/Name").GetComponent<UILabel>().text);

                // 他的名片, 赞他 (一天一次)
                Type("ListFriends/Controler/item0 OnActive", "BtnFriendCard OnClick");
                RunUntil(() => null != logicCardManager.GetInstance().GetUserCardInfo(id2) && GameObject.Find("label(name)")?.GetComponent<UILabel>().text == name2, "his card");
                Type("Btn_Prise OnClick");
                RunUntil(() => CTestEnv.LogContains("screen: hint You praised this player."), "the praise");
                // 赞过了: 赞的按钮关了, 点不到; 服务器也不收第二次
                RunUntil(() => !GameObject.Find("Btn_Prise").GetComponent<UIButton>().isEnabled, "the praise button off");
                // Deliver returns false here because the disabled button takes no click.
                Assert.False(m_Host.Deliver("Btn_Prise OnClick"));
                // Pushes a code and id2 and flushes them by hand, reaching the server without the
                // button; the refusal hint and a praise count of 1 show it was not counted again.
                CDataArray again = new CDataArray();
                again.Push(1007);
                again.Push(id2);
                again.Flush();
                RunUntil(() => CTestEnv.LogContains("screen: hint You have praised this player today already."), "the second praise refused");
                Assert.Equal(1, logicCardManager.GetInstance().GetUserCardInfo(id2).GetInt(enumCardParams.enumCardParam_Praise, 0));
            }

            // 2 号下线; 我删掉他: 他只是我的粉丝了
            RunUntil(() => enumOnlineState.enumOnlineState_Offline == Friend(enumFriendType.enumFriendType_Friend, id2)._OnlineState, "the friend offline");
            // Deleting a friend who still follows you leaves him in the fans list.
            Type("BtnReturn OnClick", "Camera OnClkToFriends", "ListFriends/Controler/item0 OnActive", "Btn_Delete OnClick");
            RunUntil(() => null == Friend(enumFriendType.enumFriendType_Friend, id2), "the delete");
            RunUntil(() => null != Friend(enumFriendType.enumFriendType_Fans, id2), "the fan");
        }

        [Fact]
        public void CardSignatureAndPhotoAreSavedAndShownToAnotherPlayer()
        {
            if (InFreshClient()) return;
            string name1 = NewName("Cat");
            NewRoleInLobby(name1);
            long id1 = IHelp.GetMainRole().GetUserId();

            // 改签名, 保存
            Type("Camera OnClkMyCard", "Btn_Edit OnClick", "InputCardSign OnInput Hello there", "Btn_Save OnClick");
            RunUntil(() => "Hello there" == logicCardManager.GetInstance().AllocUserCard(id1).GetWideStr(enumCardParams.enumCardParam_ProfileSign), "the saved signature");

            // 相片: 设备交回的图片 (PNG 头: 32 x 16), 裁剪, 上传, 设为头像
            byte[] png = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 32, 0, 0, 0, 16 }.CopyTo(png, 0);
            // The file name, id1 + "_7", is what SnapDone hands back, and 7 is then expected as
            // the photo id and head photo id.
            File.WriteAllBytes(Path.Combine(UnityPlayer.PersistentDataPath, id1 + "_7"), png);
            Type("Btn_Edit OnClick", "BtnPhotoEdit OnClick", "BtnPhotoLib OnClick", "uiCamera SnapDone " + id1 + "_7", "BtnPhotoOK OnClick");
            RunUntil(() => 1 == CPhotoManager.GetInstance().GetPlayerPhotoLib(id1).GetPhotoCount(), "the uploaded photo");
            Type("Btn_Save OnClick", "photo0 OnClick", "BtnAsHead OnClick");
            RunUntil(() => 7 == logicCardManager.GetInstance().AllocUserCard(id1).GetLong(enumCardParams.enumCardParam_HeadPhotoID, 0), "the head photo");

            // 另一个玩家 (另一台设备: 没有本地的相片) 找到她, 看她的名片
            NewRoleInLobby(NewName("Dan"));
            Directory.Delete(Path.Combine(UnityPlayer.PersistentDataPath, "Photos"), true);
            Type("Camera OnClkToFriends", "BtnAddFriend OnClick");
            RunUntil(() => 0 < CPlayerSearchTable.GetInstance().GetCount(), "the players near");
            Type("InputSearchKey OnInput " + name1, "BtnSearchPlayer OnClick");
            RunUntil(() => 1 == CPlayerSearchTable.GetInstance().GetCount(), "the search");
            // 手指点找到的第一行: 玩家菜单, 看名片
            Type("Touch 480 170");
            RunUntil(() => null != GameObject.Find("Wnd_Menu/List0/Controler/item0"), "the player menu");
            Type("Wnd_Menu/List0/Controler/item0 OnClick");
            RunUntil(() => GameObject.Find("label_Sign")?.GetComponent<UILabel>().text == "Hello there", "her card");
            RunUntil(() => null != GameObject.Find("album/photo0/Texture"), "her photo");
            // A width of 32 matches the header written above, so the texture shown was built from
            // the uploaded image.
            Assert.Equal(32, GameObject.Find("album/photo0/Texture").GetComponent<UITexture>().mainTexture.width);
            Assert.Equal(7, CPhotoManager.GetInstance().GetPlayerPhotoLib(id1).GetHeadPhotoID());
        }
    }
}
