// Plain stand-in for ZaldaDor's game server: what a role is sent and has not yet seen, shared by the jobs
// that make it: its mails (the mail job reads and answers them; a gift, an item sent or an award arrives as
// one) and its reminders (red dots: a main type and a sub type, as cbReminder reads them, 0x489).
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Net;

    public class CMailAttach
    {
        public int Type;        // AttachmentType: 1 goods, 2 gold
        public int ConfigId;
        public int Count;       // goods: how many; gold: how much
        public int Valid;
    }

    public class CMail
    {
        public int Id;
        public int Type;        // enumMessageType: 0 system, 1 player
        public int SubType;     // enumPlayerMessageType
        public long SenderId;
        public string SenderName = string.Empty;
        public int SenderSex;
        public string Title = string.Empty;
        public string Feature = string.Empty;
        public string Time = string.Empty;
        public string Text = string.Empty;
        public bool Read;
        public bool Taken;
        public List<CMailAttach> Attach = new List<CMailAttach>();
    }

    public partial class CRole
    {
        public List<CMail> Mails = new List<CMail>();
        public int NextMailId = 1;
        public List<int[]> Reminders = new List<int[]>();     // (main, sub) not yet seen
    }

    public static partial class CCustomHandlers
    {
        // Keeps a mail for the role; the mail job adds how an online receiver is told.
        public static void SendMail(long toUserId, CMail mail)
        {
            CRole role = CGameServer.FindRole(toUserId);
            if (null == role)
            {
                return;
            }
            mail.Id = role.NextMailId++;
            mail.Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            role.Mails.Add(mail);
            CGameServer.Save();
            CGameServer.Log("mail " + mail.Id + " to " + toUserId + ": " + mail.Title);
            OnMailSent(role, mail);
        }

        static partial void OnMailSent(CRole role, CMail mail);

        // A reminder (red dot) for the role, sent at once when it is online (0x489 [n, (main, sub)...]).
        public static void AddReminder(long userId, int main, int sub)
        {
            CRole role = CGameServer.FindRole(userId);
            if (null == role)
            {
                return;
            }
            if (!role.Reminders.Exists(r => r[0] == main && r[1] == sub))
            {
                role.Reminders.Add(new int[] { main, sub });
                CGameServer.Save();
            }
            CGameSession session = CGameServer.FindSession(userId);
            if (null != session)
            {
                CDataArray a = NewAnswer(CustomServer.CustomServer_GET_NOTIFY_MESSAGE);
                a.Push(1);
                a.Push(main);
                a.Push(sub);
                session.SendCustom(a);
            }
        }
    }
}
