using System;
using System.IO;
using UnityEngine;
using Xunit;
using ZaldaDor.Logic;

namespace ZaldaDor.Tests
{
    // 服务器替身带着保存的状态启动: 一个角色, 两封带附件的系统邮件 (金币 100; 道具 2 个), 如别的任务寄来的那样;
    // 道具的编号从 9001 起, 不与先前测试留在客户端道具表里的编号相撞
    public class CMailServerProcess : CServerProcess
    {
        public CMailServerProcess() : base(new[] { "--data", StateDir() })
        {
        }

        static string StateDir()
        {
            // A new GUID-named directory for each fixture instance means every run starts from
            // this exact state, whatever earlier runs left behind.
            string dir = Path.Combine(Path.GetTempPath(), "zaldador-mail-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Mail 1 carries two of config 20001 and mail 2 carries 100 of type 2; the test later
            // checks GCash reaching 100 and prop 20001 reaching 2.
            File.WriteAllText(Path.Combine(dir, "state.json"), @"{
  ""Accounts"": [ { ""Name"": ""mailer"", ""Secret"": ""pw"", ""UserId"": 10001, ""Activated"": true } ],
  ""Roles"": [ { ""UserId"": 10001,
    ""Props"": { ""Name"": ""Mailer"", ""Sex"": ""1"", ""Model"": ""1"", ""Level"": ""1"", ""Tili"": ""100"", ""MaxTili"": ""100"", ""Vip"": ""0"", ""GCash"": ""0"", ""DCash"": ""0"", ""Fashion"": ""0"", ""mbship_lv"": ""0"", ""Title"": ""0"", ""HeadPhoto"": ""0"", ""IsRecharge"": ""0"" },
    ""Mails"": [ { ""Id"": 1, ""Type"": 0, ""Title"": ""Keys"", ""Feature"": ""Two keys"", ""Text"": ""Two keys for you"", ""Time"": ""2024-01-01 10:00"",
        ""Attach"": [ { ""Type"": 1, ""ConfigId"": 20001, ""Count"": 2 } ] },
      { ""Id"": 2, ""Type"": 0, ""Title"": ""Gold"", ""Feature"": ""100 gold"", ""Text"": ""100 gold for you"", ""Time"": ""2024-01-02 10:00"",
        ""Attach"": [ { ""Type"": 2, ""Count"": 100 } ] } ],
    ""NextMailId"": 3, ""NextItemId"": 9001 } ] }");
            return dir;
        }
    }

    // 邮件与附件
    public class MailTests : CHostDriver, IClassFixture<CMailServerProcess>
    {
        /// <summary>
        /// Scans from index 0 until the entry is null or its title matches. If no mail matches, the
        /// result is the first empty index, so Mail(title) then gives null. For example, with two
        /// mails and "Gold" at position 1, the loop stops at 1.
        /// </summary>
        static int Index(string title)
        {
            int i = 0;
            // The null check comes first so that m_Title is never read from a missing entry.
            while (null != CMessageManager.GetInstance().GetMessageByIndex(enumMessageType.enumMessageType_System, i) && title != Mail(i).m_Title)
            {
                ++i;
            }
            return i;
        }

        static CMessageData Mail(int index)
        {
            return CMessageManager.GetInstance().GetMessageByIndex(enumMessageType.enumMessageType_System, index);
        }

        static CMessageData Mail(string title)
        {
            return Mail(Index(title));
        }

        // 邮件列表中的那一行
        static string Item(string title)
        {
            // The row suffix is the mail's index in the manager's list, so the row name and the
            // data only line up while the UI lists mails in the same order.
            return "ListMail/Controler/item" + Index(title);
        }

        [Fact]
        public void MailIsReadAndItsAttachmentTakenOnlyOnce()
        {
            if (InFreshClient()) return;
            BootToLogin();
            Type("BtnLoginManager OnClick", "InputAccount OnInput mailer", "InputSecret OnInput pw", "BtnLoginAcc OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            m_Host.RunFrames(30);

            Type("Camera OnClkToMessage", "BtnSystemMsg OnClick");
            // Index and Item only mean something once both mails are in the list, so the lookups
            // wait for at least two.
            RunUntil(() => 2 <= CMessageManager.GetInstance().GetMessageCount(enumMessageType.enumMessageType_System), "the system mails");
            m_Host.RunFrames(5);
            string gold = Item("Gold"), keys = Item("Keys");
            Assert.NotNull(GameObject.Find(gold + "/Title"));
            // These mail objects are captured once; the later waits read m_Description, the
            // attachment count and m_IsGetAttachment on these same instances.
            CMessageData goldMail = Mail("Gold"), keysMail = Mail("Keys");
            Assert.False(goldMail.m_IsReadAlready);

            // 读信: 正文与附件; 领金币; 再领一次: 服务器拒绝, 金币不多
            Type(gold + " OnActive");
            // Opening the mail makes the client fetch its text and attachment; one attachment
            // showing up is the signal that the fetch has arrived.
            RunUntil(() => 1 == goldMail.GetAttachmentCount(), "the mail's text and attachment");
            Assert.Equal("100 gold for you", goldMail.m_Description);
            Type(gold + "/BtnTakeAttachment OnClick");
            RunUntil(() => 100 == IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0), "the gold");
            Type(gold + "/BtnTakeAttachment OnClick");
            // The second take must be refused, so the wait is for the server error code in the
            // client log. The 30 extra frames give any wrongly granted gold time to appear before
            // the balance is checked again.
            RunUntil(() => CTestEnv.LogContains("Server Error Code : 1601"), "the refusal");
            m_Host.RunFrames(30);
            Assert.Equal(100, IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0));

            // 道具进包裹
            Type(keys + " OnActive", keys + "/BtnTakeAttachment OnClick");
            RunUntil(() => 2 == CPropManager.GetInstance().GetPropAmount(20001), "the keys in the package");
            Assert.True(keysMail.m_IsGetAttachment);
        }
    }
}
