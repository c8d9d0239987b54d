// Plain stand-in for ZaldaDor's game server: titles, rename and dance-action customization. A role owns the
// titles it was given (the weekly ranking's first three, GiveTitle); the card lists them (1025) and its save
// (1012) wears one of them as the role property "Title". A rename (944) takes a rename card (item 6) or, with
// none, 500 diamonds for one, and changes the role property "Name" for everyone. The dance actions (965) are the
// server's own table; one bought (1220) is the role's for its days, and one owned is worn (1221) as the role
// property "DanceShowAction", which the dance reads.
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Logic;
    using ZaldaDor.Net;

    public class CRoleAction
    {
        public int Id;
        public long Until;      // UTC ticks it runs out, 0 for ever
    }

    public partial class CRole
    {
        public List<int> Titles = new List<int>();
        public List<CRoleAction> Actions = new List<CRoleAction>();
    }

    public static partial class CCustomHandlers
    {
        public const int RENAME_CARD = 6, RENAME_CARD_DIAMONDS = 500, NAME_MAX = 16;
        // 944 -> 1250 codes (change_rt_code_N): 0 done, 1 no card and too few diamonds, 2 name taken,
        // 4 length (enumChangeNameReturnCode.Not_Match_Length), 5 a symbol (Contain_Invalid_Symble)
        public const int RENAME_OK = 0, RENAME_NO_CARD = 1, RENAME_TAKEN = 2;

        // the dance actions (the animation misc/<sex>/B_ or G_<id>): id, name, VIP level, gold, diamonds, days (0 for ever)
        static readonly object[][] s_Actions =
        {
            new object[] { 7, "Moonwalk", 0, 300, 0, 7 },
            new object[] { 8, "Windmill", 0, 0, 20, 0 },
            new object[] { 9, "Robot", 1, 500, 0, 30 },
        };

        static partial void AddSettings()
        {
            CGameServer.AddProp("DanceShowAction", emUnitType.UNIT_TYPE_DWORD);
            s_Table[(int)CustomClient.CustomClient_Change_Name] = OnRename;
            s_Table[(int)CustomClient.CustomClient_Request_Customization_Data] = OnActionList;
            s_Table[(int)CustomClient.CustomClient_Request_Customization_Buy] = OnActionBuy;
            s_Table[(int)CustomClient.CustomClient_Request_Customization_Equip] = OnActionEquip;
        }

        public static void GiveTitle(CRole role, int title)
        {
            if (!role.Titles.Contains(title))
            {
                role.Titles.Add(title);
            }
        }

        public static bool OwnsTitle(CRole role, int title)
        {
            return 0 == title || role.Titles.Contains(title);
        }

        // the card's titles: count, ids
        static void PushTitles(CDataArray a, CRole role)
        {
            a.Push(role.Titles.Count);
            role.Titles.ForEach(t => a.Push(t));
        }

        // 944 [name, card item id (from the package)] -> 1250 [name, code]
        static void OnRename(CGameSession session, CDataArray msg)
        {
            CRole me = session.m_Role;
            string name = msg.GetWideStr(1, string.Empty);
            CRoleItem card = 2 < msg.GetCount() ? me.FindItemById(msg.GetInt(2)) : me.FindItem(RENAME_CARD);
            int code = RENAME_OK;
            if (0 == name.Length || NAME_MAX < name.Length)
            {
                code = (int)enumChangeNameReturnCode.Not_Match_Length;
            }
            else if (!Array.TrueForAll(name.ToCharArray(), c => char.IsLetterOrDigit(c) || '_' == c))
            {
                code = (int)enumChangeNameReturnCode.Contain_Invalid_Symble;
            }
            else if (CGameServer.IsNameTaken(name))
            {
                code = RENAME_TAKEN;
            }
            else if (null != card && RENAME_CARD == card.ConfigId ? !session.TakeItem(RENAME_CARD, 1) : !Pay(session, 0, RENAME_CARD_DIAMONDS))
            {
                code = RENAME_NO_CARD;
            }
            CGameServer.Log("rename " + me.UserId + " " + me.GetName() + " -> " + name + ": " + code);
            if (RENAME_OK == code)
            {
                SetMemberProp(session, "Name", name);
                CGameServer.Save();
            }
            CDataArray a = NewAnswer(CustomServer.CutomServer_ChangeName_Result);
            a.Push(name);
            a.Push(code);
            session.SendCustom(a);
        }

        static CRoleAction OwnedAction(CRole role, int id)
        {
            return role.Actions.Find(x => x.Id == id && (0 == x.Until || DateTime.UtcNow.Ticks < x.Until));
        }

        // days left of an owned action, 999 for ever
        static long DaysLeft(CRoleAction owned)
        {
            return 0 == owned.Until ? 999 : (long)Math.Ceiling(new TimeSpan(owned.Until - DateTime.UtcNow.Ticks).TotalDays);
        }

        // 965 [sex, type, from, count] -> 1016 [sex, type, item size, n, (ID, Name, Vip, Gold, Diamond, Validation,
        // Owned, Equiped, days left)...]
        static void OnActionList(CGameSession session, CDataArray msg)
        {
            CRole me = session.m_Role;
            int from = msg.GetInt(3, 0), count = Math.Max(0, Math.Min(msg.GetInt(4, 0), s_Actions.Length - from));
            CDataArray a = NewAnswer(CustomServer.CustomServer_Response_Customization_Data);
            a.Push(msg.GetInt(1, 0));
            a.Push(msg.GetInt(2, 0));
            a.Push(9);
            a.Push(count);
            for (int i = from; i < from + count; ++i)
            {
                object[] act = s_Actions[i];
                CRoleAction owned = OwnedAction(me, (int)act[0]);
                a.Push((int)act[0]);
                a.Push((string)act[1]);
                a.Push((int)act[2]);
                a.Push((int)act[3]);
                a.Push((int)act[4]);
                a.Push((int)act[5]);
                a.Push(null != owned ? 1 : 0);
                a.Push(null != owned && me.GetInt("DanceShowAction") == (int)act[0] ? 1 : 0);
                a.Push(null != owned ? DaysLeft(owned) : 0L);
            }
            session.SendCustom(a);
        }

        // 1220 [ID, type] -> 1130 [ID, type, result (0 bought, 1 money, 2 VIP level, 3 owned or unknown), days left]
        static void OnActionBuy(CGameSession session, CDataArray msg)
        {
            CRole me = session.m_Role;
            int id = msg.GetInt(1, 0);
            object[] act = Array.Find(s_Actions, x => (int)x[0] == id);
            int result = null == act || null != OwnedAction(me, id) ? 3 : (me.GetInt("Vip") < (int)act[2] ? 2 : (Pay(session, (int)act[3], (int)act[4]) ? 0 : 1));
            CRoleAction owned = null;
            if (0 == result)
            {
                me.Actions.RemoveAll(x => x.Id == id);
                owned = new CRoleAction { Id = id, Until = 0 == (int)act[5] ? 0 : DateTime.UtcNow.Ticks + TimeSpan.FromDays((int)act[5]).Ticks };
                me.Actions.Add(owned);
                CGameServer.Save();
            }
            CGameServer.Log("role " + me.UserId + " buys dance action " + id + ": " + result);
            CDataArray a = NewAnswer(CustomServer.CustomServer_Response_Customization_Buy);
            a.Push(id);
            a.Push(msg.GetInt(2, 0));
            a.Push(result);
            a.Push(null != owned ? DaysLeft(owned) : 0L);
            session.SendCustom(a);
        }

        // 1221 [1 equip / 2 take off, type, ID] -> 1131 [1 / 2, type, ID, result (0 done, 1 not owned)]
        static void OnActionEquip(CGameSession session, CDataArray msg)
        {
            CRole me = session.m_Role;
            int op = msg.GetInt(1, 0), id = msg.GetInt(3, 0);
            int result = null != OwnedAction(me, id) ? 0 : 1;
            CGameServer.Log("role " + me.UserId + (1 == op ? " wears" : " takes off") + " dance action " + id + ": " + result);
            CDataArray a = NewAnswer(CustomServer.CustomServer_Response_Customization_Equip);
            a.Push(op);
            a.Push(msg.GetInt(2, 0));
            a.Push(id);
            a.Push(result);
            session.SendCustom(a);
            if (0 == result)
            {
                SetMemberProp(session, "DanceShowAction", 1 == op ? id : 0);
                CGameServer.Save();
            }
        }
    }
}
