// Plain stand-in for ZaldaDor's game server: the lobby's own answers. The newbie guide's steps done are the
// bits of the role's "NewbieGuideStep" (1071 saves one, 1073 all; 1072 notes the dance tutorial finished),
// pushed to the client as the role enters the lobby; the reminders (red dots) a role has not yet seen (938
// answers them, 940 deletes one); a player's clothes for another's view (1043 -> 0x403); a new role is welcomed
// with a system mail, and its reminder.
namespace ZaldaDor.GameServer
{
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Framework.Scene;
    using ZaldaDor.Net;

    public partial class CRole
    {
        public bool Welcomed;           // the welcome mail was sent
        public bool TutorialDone;       // the dance tutorial was played to its end (1072)
    }

    public static partial class CCustomHandlers
    {
        public const int GUIDE_ALL_STEPS = (1 << 10) - 1;     // CMainRole: UserGuideManager.SetStep(10, ...)
        public const int REMINDER_MAIL = 3;                   // the mail's main type; sub 4 system, 5 player (CSignsMail)

        static partial void AddLobby()
        {
            CGameServer.AddProp("NewbieGuideStep", emUnitType.UNIT_TYPE_DWORD);
            s_Table[(int)CustomClient.CustomClient_REQUEST_NOTIFY_MESSAGE] = OnRequestReminders;
            s_Table[(int)CustomClient.CustomClient_DELETE_NOTIFY_MESSAGE] = OnDeleteReminder;
            s_Table[(int)CustomClient.CustomClient_SAVE_GUIDE_STEP] = (session, msg) => SaveGuide(session, 1 << (msg.GetInt(1, 0) - 1));
            s_Table[(int)CustomClient.CustomClient_COMPLETE_ALL_GUIDE] = (session, msg) => SaveGuide(session, GUIDE_ALL_STEPS);
            s_Table[(int)CustomClient.CustomClient_COMPLETE_KEY_GUIDE] = (session, msg) => { session.m_Role.TutorialDone = true; CGameServer.Save(); };
            s_Table[(int)CustomClient.CustomClient__RESPONSE_PLAYER_EQUIP_INFO] = OnEquipInfo;
            s_OnEnterLobby.Add(OnEnterLobbyPages);
        }

        private static void OnEnterLobbyPages(CGameSession session)
        {
            CRole role = session.m_Role;
            string step;
            session.SetProp("NewbieGuideStep", role.Props.TryGetValue("NewbieGuideStep", out step) ? step : "0");
            if (!role.Welcomed)
            {
                role.Welcomed = true;
                SendMail(role.UserId, new CMail { Title = "Welcome to ZaldaDor", Text = "Dance, dress up and make friends! A rename card for a new name.", Attach = { new CMailAttach { Type = 1, ConfigId = RENAME_CARD, Count = 1 } } });
                AddReminder(role.UserId, REMINDER_MAIL, (int)SignsSubType.SUB_TYPE_SYSTEM_MAIL);
            }
        }

        // 1071 [step id]: that step done; 1073: all
        private static void SaveGuide(CGameSession session, int bits)
        {
            int done = session.m_Role.GetInt("NewbieGuideStep") | (bits & GUIDE_ALL_STEPS);
            CGameServer.Log("role " + session.m_Role.UserId + " newbie guide steps done: " + done);
            session.SetProp("NewbieGuideStep", done);
        }

        // 938 -> 0x489 [n, (main, sub)...]
        private static void OnRequestReminders(CGameSession session, CDataArray msg)
        {
            CDataArray a = NewAnswer(CustomServer.CustomServer_GET_NOTIFY_MESSAGE);
            a.Push(session.m_Role.Reminders.Count);
            foreach (int[] r in session.m_Role.Reminders)
            {
                a.Push(r[0]);
                a.Push(r[1]);
            }
            session.SendCustom(a);
        }

        // 940 [main, sub]: seen
        private static void OnDeleteReminder(CGameSession session, CDataArray msg)
        {
            int main = msg.GetInt(1, -1), sub = msg.GetInt(2, -1);
            if (0 < session.m_Role.Reminders.RemoveAll(r => r[0] == main && r[1] == sub))
            {
                CGameServer.Log("role " + session.m_Role.UserId + " saw reminder " + main + "/" + sub);
                CGameServer.Save();
            }
        }

        // 1043 [user id] -> 0x403 [user id, count, sex, clothes...]: what that role wears
        private static void OnEquipInfo(CGameSession session, CDataArray msg)
        {
            CRole role = CGameServer.FindRole(msg.GetLong(1, -1));
            if (null == role)
            {
                return;
            }
            List<int> clothes = new List<int>();
            foreach (KeyValuePair<string, string> kv in role.Props)
            {
                if (kv.Key.StartsWith(ISceneRole.s_EuqipWords))
                {
                    clothes.Add(int.Parse(kv.Value));
                }
            }
            role.Items.FindAll(x => x.Equip && !clothes.Contains(x.ConfigId)).ForEach(x => clothes.Add(x.ConfigId));
            CDataArray a = NewAnswer(CustomServer.CustomServer_REQUEST_PLAYER_EQUIP_INFO);
            a.Push(role.UserId);
            a.Push(clothes.Count);
            a.Push(role.GetInt("Sex"));
            clothes.ForEach(c => a.Push(c));
            session.SendCustom(a);
        }
    }
}
