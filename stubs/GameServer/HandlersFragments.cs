// Plain stand-in for ZaldaDor's game server: the fragment workshop. A formula makes a piece of clothing from a
// blueprint, two kinds of fragment and a fee; 1201 (blueprint) -> 1240 gives it (blueprint, clothing, gold fee,
// diamond fee, the fragments and their counts); 1202 (an item's id) -> 1241 gives what the item decomposes into
// (item id, its config, the fragments of its formula); 1203 (blueprint, count) -> 1242 composes: it takes the
// blueprints, the fragments and the fee and gives the clothing; 1204 (item id) -> 1243 decomposes an item that is
// not worn into its formula's fragments. The answer's second item is 0, or why nothing was done (the client shows
// workshop_compose_fail_N / workshop_decompose_fail_N): 1 no such formula or item, 2 too few fragments or blueprints
// (decompose: the item is worn), 3 too little money.
namespace ZaldaDor.GameServer
{
    using System;
    using ZaldaDor;
    using ZaldaDor.Net;

    public static partial class CCustomHandlers
    {
        // 蓝图, 成品, 金币与钻石手续费, 两种碎片与各自数量
        static readonly int[][] s_Formulas =
        {
            new[] { 90001, 10200101, 50, 0, 80001, 3, 80002, 2 },
            new[] { 90002, 20200101, 0, 5, 80001, 2, 80002, 3 },
        };

        static void AddFragments()
        {
            s_Table[(int)CustomClient.CustomClient_REQUEST_COMPOSE_FORMULA] = OnComposeFormula;
            s_Table[(int)CustomClient.CustomClient_REQUEST_DECOMPOSE_FORMULA] = OnDecomposeFormula;
            s_Table[(int)CustomClient.CustomClient_REQUEST_COMPOSE] = OnCompose;
            s_Table[(int)CustomClient.CustomClient_REQUEST_DECOMPOSE] = OnDecompose;
        }

        static void OnComposeFormula(CGameSession session, CDataArray msg)
        {
            int[] f = Array.Find(s_Formulas, x => x[0] == msg.GetInt(1, 0));
            CDataArray a = NewAnswer(CustomServer.CustomServer_RESPONSE_COMPOSE_FORMULA);
            a.Push(msg.GetInt(1, 0));
            a.Push(null == f ? 0 : f[1]);
            a.Push(null == f ? 0 : f[2]);
            a.Push(null == f ? 0 : f[3]);
            a.Push(null == f ? 0 : 2);
            for (int i = 4; null != f && i < 8; ++i)
            {
                a.Push(f[i]);
            }
            session.SendCustom(a);
        }

        static void OnDecomposeFormula(CGameSession session, CDataArray msg)
        {
            CRoleItem item = session.m_Role.FindItemById(msg.GetInt(1, 0));
            int[] f = null == item ? null : Array.Find(s_Formulas, x => x[1] == item.ConfigId);
            CDataArray a = NewAnswer(CustomServer.CustomServer_RESPONSE_DECOMPOSE_FORMULA);
            a.Push(msg.GetInt(1, 0));
            a.Push(null == item ? 0 : item.ConfigId);
            for (int i = 4; i < 8; ++i)
            {
                a.Push(null == f ? 0 : f[i]);
            }
            session.SendCustom(a);
        }

        static void OnCompose(CGameSession session, CDataArray msg)
        {
            int[] f = Array.Find(s_Formulas, x => x[0] == msg.GetInt(1, 0));
            int count = Math.Max(1, msg.GetInt(2, 1));
            CRole role = session.m_Role;
            int fail = null == f ? 1
                : (role.CountItem(f[0]) < count || role.CountItem(f[4]) < f[5] * count || role.CountItem(f[6]) < f[7] * count ? 2
                : (role.GetInt("GCash") < f[2] * count || role.GetInt("DCash") < f[3] * count ? 3 : 0));
            CGameServer.Log("role " + role.UserId + " composes blueprint " + msg.GetInt(1, 0) + " x" + count + ": " + (0 == fail ? "item " + f[1] : "failed " + fail));
            if (0 == fail)
            {
                PayGoldOrDiamonds(session, f[2] * count, 0);
                PayGoldOrDiamonds(session, 0, f[3] * count);
                session.TakeItem(f[0], count);
                session.TakeItem(f[4], f[5] * count);
                session.TakeItem(f[6], f[7] * count);
                for (int i = 0; i < count; ++i)
                {
                    session.GiveItem(f[1], 1, 0);
                }
                CountDone(session, "Compose", count);
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_RESPONSE_COMPOSE);
            a.Push(msg.GetInt(1, 0));
            a.Push(fail);
            session.SendCustom(a);
        }

        static void OnDecompose(CGameSession session, CDataArray msg)
        {
            CRoleItem item = session.m_Role.FindItemById(msg.GetInt(1, 0));
            int[] f = null == item ? null : Array.Find(s_Formulas, x => x[1] == item.ConfigId);
            int fail = null == f ? 1 : (item.Equip ? 2 : 0);
            CGameServer.Log("role " + session.m_Role.UserId + " decomposes item " + msg.GetInt(1, 0) + ": " + (0 == fail ? "fragments " + f[4] + " x" + f[5] + ", " + f[6] + " x" + f[7] : "failed " + fail));
            if (0 == fail)
            {
                session.TakeItem(item.ConfigId, 1);
                session.GiveItem(f[4], f[5], 0);
                session.GiveItem(f[6], f[7], 0);
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_RESPONSE_DECOMPOSE);
            a.Push(msg.GetInt(1, 0));
            a.Push(fail);
            session.SendCustom(a);
        }
    }
}
