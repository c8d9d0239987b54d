// Plain stand-in for ZaldaDor's game server: what a role is sent and has not yet seen, shared by the jobs
// that make it: its mails (the mail job reads and answers them; a gift, an item sent or an award arrives as
// one) and its reminders (red dots: a main type and a sub type, as cbReminder reads them, 0x489).
// The mail protocol: 1030 a page of the list (-> 1012), 1031 open one (-> 1013, read), 1033 take its
// attachments once (goods into the package, gold into GCash), 1039 the mail page closed (its red dots go);
// an online receiver is told of a new mail (1011) and gets a red dot.
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Logic;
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

        public const int ERR_MAIL_NOTHING_TO_TAKE = 1601;
        public const int MAIL_SIGN_MAIN = 3;        // 邮件红点的主类型 (大厅的红点: 3 邮件, 4 好友)

        // 邮件红点的子类型, 按邮件类型 (CSignsMail)
        static int MailSign(int type)
        {
            return (int)(0 == type ? SignsSubType.SUB_TYPE_SYSTEM_MAIL : SignsSubType.SUB_TYPE_PLAYER_MAIL);
        }

        static partial void OnMailSent(CRole role, CMail mail)
        {
            CGameSession session = CGameServer.FindSession(role.UserId);
            if (null != session)
            {
                CDataArray a = NewAnswer(CustomServer.CustomServer_MSG_HINT_HAS_NEW_MAIL);
                a.Push(mail.Type);
                session.SendCustom(a);
            }
            AddReminder(role.UserId, MAIL_SIGN_MAIN, MailSign(mail.Type));
        }

        static void AddMail()
        {
            s_Table[(int)CustomClient.CustomClient_QUEST_MAIL_LIST] = OnMailList;
            s_Table[(int)CustomClient.CustomClient_OPEN_MAIL] = OnOpenMail;
            s_Table[(int)CustomClient.CustomClient_GET_MAIL_ATTACHMENT] = OnTakeAttachment;
            s_Table[(int)CustomClient.CustomClient_CLEAR_ALL_READ_SIGNS] = (s, m) =>
            {
                s.m_Role.Reminders.RemoveAll(r => MAIL_SIGN_MAIN == r[0] && (MailSign(0) == r[1] || MailSign(1) == r[1]));
                CGameServer.Save();
            };
        }

        // 1030 [first, last, type] -> 1012 [type, total, n, (id, sender name, sender id, sex, photo, title,
        // feature, time, unread, attachment, not taken, sub type)...], newest first
        static void OnMailList(CGameSession session, CDataArray msg)
        {
            int first = Math.Max(0, msg.GetInt(1)), type = msg.GetInt(3);
            List<CMail> mails = session.m_Role.Mails.FindAll(m => m.Type == type);
            mails.Reverse();
            List<CMail> rows = first < mails.Count ? mails.GetRange(first, Math.Min(mails.Count, msg.GetInt(2) + 1) - first) : new List<CMail>();
            CDataArray a = NewAnswer(CustomServer.CustomServer_MAIL_LIST_DATA);
            a.Push(type);
            a.Push(mails.Count);
            a.Push(rows.Count);
            foreach (CMail m in rows)
            {
                CRole sender = CGameServer.FindRole(m.SenderId);
                string photo;
                a.Push(m.Id);
                a.Push(m.SenderName);
                a.Push(m.SenderId);
                a.Push(m.SenderSex);
                a.Push(null != sender && sender.Props.TryGetValue("HeadPhoto", out photo) ? long.Parse(photo) : 0L);
                a.Push(m.Title);
                a.Push(m.Feature);
                a.Push(m.Time);
                a.Push(m.Read ? 0 : 1);
                a.Push(0 < m.Attach.Count ? 1 : 0);
                a.Push(m.Taken ? 0 : 1);
                a.Push(m.SubType);
            }
            session.SendCustom(a);
        }

        // 1031 [id]: read -> 1013 [id, text, (type, n, (type, goods id, count, valid | gold)...) if it has attachments]
        static void OnOpenMail(CGameSession session, CDataArray msg)
        {
            CMail mail = session.m_Role.Mails.Find(m => m.Id == msg.GetInt(1));
            if (null == mail)
            {
                return;
            }
            mail.Read = true;
            CGameServer.Save();
            CDataArray a = NewAnswer(CustomServer.CustomServer_MAIL_INFO);
            a.Push(mail.Id);
            a.Push(mail.Text);
            if (0 < mail.Attach.Count)
            {
                a.Push(mail.Attach[0].Type);
                a.Push(mail.Attach.Count);
                foreach (CMailAttach at in mail.Attach)
                {
                    a.Push(at.Type);
                    if ((int)AttachmentType.TYPE_GOODS == at.Type)
                    {
                        a.Push(at.ConfigId);
                        a.Push(at.Count);
                        a.Push(at.Valid);
                    }
                    else
                    {
                        a.Push(at.Count);
                    }
                }
            }
            session.SendCustom(a);
        }

        // 1033 [id]: the attachments, once: goods into the package, gold into GCash; else refused (an error code)
        static void OnTakeAttachment(CGameSession session, CDataArray msg)
        {
            CMail mail = session.m_Role.Mails.Find(m => m.Id == msg.GetInt(1));
            bool bOk = null != mail && 0 < mail.Attach.Count && !mail.Taken;
            CGameServer.Log("mail " + msg.GetInt(1) + " of " + session.m_UserId + ": attachments " + (bOk ? "taken" : "refused"));
            if (!bOk)
            {
                session.SendError(ERR_MAIL_NOTHING_TO_TAKE);
                return;
            }
            mail.Taken = mail.Read = true;
            foreach (CMailAttach at in mail.Attach)
            {
                if ((int)AttachmentType.TYPE_GOODS == at.Type)
                {
                    session.GiveItem(at.ConfigId, at.Count, at.Valid);
                }
                else
                {
                    session.SetProp("GCash", session.m_Role.GetInt("GCash") + at.Count);
                }
            }
            CGameServer.Save();
        }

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
