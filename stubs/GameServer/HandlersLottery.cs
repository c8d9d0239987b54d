// Plain stand-in for ZaldaDor's game server: the lottery wheel and the wish fountain.
// The wheel (1525 -> the costs 1526 and the wheel 1525): eight slots, each an award times the wheel's level; a
// spin (1526 -> 1527: 1, last slot, slot won, item) costs 100 gold times the spin's number in the round (or ten
// times fewer diamonds when the gold is short), draws one of the slots not yet won, and keeps its award until it is
// accepted (1529); a reset (1527, 10 diamonds) starts a new round on the next level (answered by 1525); 1528 lists
// the last winners. A new day gives a new wheel at level 1.
// The fountain (1140 -> 1200, the free draws used, their CD, the ten diamond draws' price): five free gold wishes a
// day, ten minutes apart, and one free diamond wish; a wish (1141: money 1 gold or 2 diamonds, kind 3 one gold,
// 4 one diamond, 5 ten gold, 6 ten diamonds -> 1201: money, kind, 1 and the items, or 2 when the money is short)
// costs 100 gold, 20 diamonds, 900 gold or 180 diamonds and gives the items of the fountain's pool in turn (each
// role goes on where its last wish stopped); each diamond wish counts to DCashTreviCurIndex, whose hundredth gives
// a legend item (the legend list: 1142 -> 1202).
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Logic;
    using ZaldaDor.Net;

    public class CLotteryState
    {
        public int Day;
        public int Level = 1;
        public int Count;           // spins in this round
        public int Dice = 1;        // the slot the wheel stands on
        public List<int> Used = new List<int>();
        public int PrizeId;         // the award won and not yet accepted
        public int PrizeCount;
    }

    public class CTreviState
    {
        public int Day;
        public int GoldFree;        // free wishes used today
        public int DiamondFree;
        public long GoldFreeAt;     // time of the last free gold wish
    }

    public partial class CRole
    {
        public CLotteryState Lottery = new CLotteryState();
        public CTreviState Trevi = new CTreviState();
        public int TreviDrawn;      // items the fountain gave: the next wish goes on from there in its pool
    }

    public static partial class CCustomHandlers
    {
        const int LOTTERY_SLOTS = 8, LOTTERY_RESET_DIAMONDS = 10;
        const int TREVI_GOLD_FREE = 5, TREVI_GOLD_CD = 600, TREVI_TEN_DIAMONDS = 180;
        // 转盘各格的奖励 (物品, 数量, 乘以转盘等级); 许愿池的奖池与传说物品 (物品, 数量, 品级)
        static readonly int[][] s_Wheel = { new[] { 10001, 1 }, new[] { 10002, 1 }, new[] { 80001, 2 }, new[] { 80002, 2 }, new[] { 90001, 1 }, new[] { 10001, 3 }, new[] { 10002, 2 }, new[] { 80001, 5 } };
        static readonly int[][] s_WishPool = { new[] { 80001, 1, 2 }, new[] { 80002, 1, 2 }, new[] { 90001, 1, 3 }, new[] { 10001, 1, 1 }, new[] { 10002, 1, 2 } };
        static readonly int[][] s_Legend = { new[] { 10200101, 1, 5 }, new[] { 20200101, 1, 5 } };
        static readonly List<CRole> s_LotteryWinners = new List<CRole>();
        static readonly List<int> s_LotteryWon = new List<int>();
        static readonly Random s_Random = new Random();

        static void AddLottery()
        {
            s_Table[(int)CustomClient.CustomClient_OPEN_LOTTERY_UI] = (session, msg) => SendLottery(session, 0);
            s_Table[(int)CustomClient.CustomClient_BEGEN_LOTTERY] = OnLotterySpin;
            s_Table[(int)CustomClient.CustomClient_RESET_AWARD_LIST] = OnLotteryReset;
            s_Table[(int)CustomClient.CustomClient_REQUSET_LOTTERY_AWARD_GET_INFO] = OnLotteryWinners;
            s_Table[(int)CustomClient.CustomClient_GET_LOTTERY_PRIZE] = OnLotteryAccept;
        }

        static void AddWish()
        {
            CGameServer.AddProp("DCashTreviCurIndex", emUnitType.UNIT_TYPE_DWORD);
            s_Table[(int)CustomClient.CustomClient_GET_TREVI_DATA] = (session, msg) => SendTrevi(session);
            s_Table[(int)CustomClient.CustomClient_GET_TREVI_LOTTERY_AWARD] = OnWish;
            s_Table[(int)CustomClient.CustomClient_GET_TREVI_LEGEND_AWARD] = OnWishLegend;
        }

        static int DayNumber()
        {
            return DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear;
        }

        static int SecondsToMidnight()
        {
            return (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds + 1;
        }

        // 付钱: 先金币, 金币不够再钻石; 都不够时 false, 什么也不扣
        static bool PayGoldOrDiamonds(CGameSession session, int gold, int diamond)
        {
            if (0 < gold && gold <= session.m_Role.GetInt("GCash"))
            {
                session.SetProp("GCash", session.m_Role.GetInt("GCash") - gold);
                CountDone(session, "Spent", gold);
                return true;
            }
            if (0 < diamond && diamond <= session.m_Role.GetInt("DCash"))
            {
                session.SetProp("DCash", session.m_Role.GetInt("DCash") - diamond);
                return true;
            }
            return gold <= 0 && diamond <= 0;
        }

        static CLotteryState GetLottery(CRole role)
        {
            if (role.Lottery.Day != DayNumber())
            {
                role.Lottery = new CLotteryState { Day = DayNumber(), PrizeId = role.Lottery.PrizeId, PrizeCount = role.Lottery.PrizeCount };
            }
            return role.Lottery;
        }

        // 各次的花费 (1526), 再是转盘 (1525): 所在格、是否单独刷新、等级、已转次数、已中的格、重置倒计时、各格奖励
        static void SendLottery(CGameSession session, int single)
        {
            CLotteryState l = GetLottery(session.m_Role);
            CDataArray cost = NewAnswer(CustomServer.CustomServer_Get_Cost_Config);
            cost.Push(LOTTERY_SLOTS);
            for (int n = 1; n <= LOTTERY_SLOTS; ++n)
            {
                cost.Push(n);
                cost.Push(0);
                cost.Push(0);
                cost.Push(100 * n);
                cost.Push(10 * n);
            }
            session.SendCustom(cost);
            CDataArray a = NewAnswer(CustomServer.CustomServer_OPEN_LOTTERY_UI);
            a.Push(l.Dice);
            a.Push(single);
            a.Push(l.Level);
            a.Push(l.Count);
            a.Push(string.Join("|", l.Used));
            a.Push(SecondsToMidnight());
            a.Push(LOTTERY_SLOTS);
            for (int i = 0; i < LOTTERY_SLOTS; ++i)
            {
                a.Push(i + 1);
                a.Push(s_Wheel[i][0]);
                a.Push(s_Wheel[i][1] * l.Level);
            }
            session.SendCustom(a);
        }

        static void OnLotterySpin(CGameSession session, CDataArray msg)
        {
            CLotteryState l = GetLottery(session.m_Role);
            int n = l.Count + 1;
            // 金币多于花费才付金币, 如客户端所问 (ScenePersonalWnd_Lottery 的 GCash > cost_gold); 不然付钻石
            int gold = 100 * n < session.m_Role.GetInt("GCash") ? 100 * n : 0;
            if (LOTTERY_SLOTS < n || !PayGoldOrDiamonds(session, gold, 10 * n))
            {
                CGameServer.Log("role " + session.m_Role.UserId + " spins the wheel: refused (" + (LOTTERY_SLOTS < n ? "every slot won" : "too little money") + ")");
                CDataArray no = NewAnswer(CustomServer.CustomServer_LOTTERY_RESULT);
                no.Push(0);
                session.SendCustom(no);
                SendLottery(session, 0);
                return;
            }
            OnLotteryAccept(session, msg);
            List<int> free = new List<int>();
            for (int slot = 1; slot <= LOTTERY_SLOTS; ++slot)
            {
                if (!l.Used.Contains(slot))
                {
                    free.Add(slot);
                }
            }
            int won = free[s_Random.Next(free.Count)];
            int last = l.Dice;
            l.Dice = won;
            l.Used.Add(won);
            l.Count = n;
            l.PrizeId = s_Wheel[won - 1][0];
            l.PrizeCount = s_Wheel[won - 1][1] * l.Level;
            CGameServer.Log("role " + session.m_Role.UserId + " spins the wheel: slot " + won + ", item " + l.PrizeId + " x" + l.PrizeCount);
            s_LotteryWinners.Insert(0, session.m_Role);
            s_LotteryWon.Insert(0, l.PrizeId);
            CDataArray a = NewAnswer(CustomServer.CustomServer_LOTTERY_RESULT);
            a.Push(1);
            a.Push(last);
            a.Push(won);
            a.Push(l.PrizeId);
            session.SendCustom(a);
            CountDone(session, "Spin", 1);
        }

        // 1529: 领取转到的奖励
        static void OnLotteryAccept(CGameSession session, CDataArray msg)
        {
            CLotteryState l = session.m_Role.Lottery;
            if (0 != l.PrizeId)
            {
                CGameServer.Log("role " + session.m_Role.UserId + " accepts the wheel's award");
                int id = l.PrizeId;
                l.PrizeId = 0;
                session.GiveItem(id, l.PrizeCount, 0);
            }
        }

        static void OnLotteryReset(CGameSession session, CDataArray msg)
        {
            CLotteryState l = GetLottery(session.m_Role);
            bool bOk = PayGoldOrDiamonds(session, 0, LOTTERY_RESET_DIAMONDS);
            CGameServer.Log("role " + session.m_Role.UserId + " resets the wheel: " + (bOk ? "level " + Math.Min(LOTTERY_SLOTS, l.Level + 1) : "refused"));
            if (bOk)
            {
                l.Level = Math.Min(LOTTERY_SLOTS, l.Level + 1);
                l.Count = 0;
                l.Used.Clear();
                CGameServer.Save();
            }
            SendLottery(session, bOk ? 1 : 0);
        }

        // 1528: 最近的中奖者: 性别、VIP、名字、物品
        static void OnLotteryWinners(CGameSession session, CDataArray msg)
        {
            int count = Math.Min(10, s_LotteryWinners.Count);
            CDataArray a = NewAnswer(CustomServer.CustomServer_LOTTERY_AWARD_GET_INFO);
            a.Push(count);
            for (int i = 0; i < count; ++i)
            {
                a.Push(s_LotteryWinners[i].GetInt("Sex"));
                a.Push(s_LotteryWinners[i].GetInt("Vip"));
                a.Push(s_LotteryWinners[i].GetName());
                a.Push(s_LotteryWon[i].ToString());
            }
            session.SendCustom(a);
        }

        static CTreviState GetTrevi(CRole role)
        {
            if (role.Trevi.Day != DayNumber())
            {
                role.Trevi = new CTreviState { Day = DayNumber() };
            }
            return role.Trevi;
        }

        static int TreviGoldCD(CTreviState t)
        {
            return TREVI_GOLD_FREE <= t.GoldFree ? 0 : (int)Math.Max(0, t.GoldFreeAt + TREVI_GOLD_CD - DateTimeOffset.Now.ToUnixTimeSeconds());
        }

        // 1200: 金币的免费次数已用、总数、冷却, 钻石的同样三项, 十连的折扣与原价
        static void SendTrevi(CGameSession session)
        {
            CTreviState t = GetTrevi(session.m_Role);
            CDataArray a = NewAnswer(CustomServer.CustomServer_GET_TREVI_DATA_ACK);
            a.Push(t.GoldFree);
            a.Push(TREVI_GOLD_FREE);
            a.Push(TreviGoldCD(t));
            a.Push(t.DiamondFree);
            a.Push(1);
            a.Push(0 < t.DiamondFree ? SecondsToMidnight() : 0);
            a.Push(10);
            a.Push(TREVI_TEN_DIAMONDS);
            session.SendCustom(a);
        }

        static void OnWish(CGameSession session, CDataArray msg)
        {
            int money = msg.GetInt(1, 0), kind = msg.GetInt(2, 0);
            bool bGold = 1 == money, bOne = 3 == kind || 4 == kind;
            CTreviState t = GetTrevi(session.m_Role);
            bool bFree = bOne && (bGold ? t.GoldFree < TREVI_GOLD_FREE && 0 == TreviGoldCD(t) : 0 == t.DiamondFree);
            int price = bFree ? 0 : (bGold ? (bOne ? 100 : 900) : (bOne ? 20 : TREVI_TEN_DIAMONDS));
            CDataArray a = NewAnswer(CustomServer.CustomServer_TREVI_LOTTERY_AWARD_ACK);
            a.Push(money);
            a.Push(kind);
            if ((1 != money && 2 != money) || kind < 3 || 6 < kind || !PayGoldOrDiamonds(session, bGold ? price : 0, bGold ? 0 : price))
            {
                CGameServer.Log("role " + session.m_Role.UserId + " wishes (" + money + ", " + kind + "): refused");
                a.Push(2);
                session.SendCustom(a);
                return;
            }
            if (bFree && bGold)
            {
                t.GoldFree++;
                t.GoldFreeAt = DateTimeOffset.Now.ToUnixTimeSeconds();
            }
            else if (bFree)
            {
                t.DiamondFree++;
            }
            int count = bOne ? 1 : 10;
            CGameServer.Log("role " + session.m_Role.UserId + " wishes (" + money + ", " + kind + ")" + (bFree ? " free" : " for " + price) + ": " + count + " items");
            a.Push(1);
            a.Push(count);
            for (int i = 0; i < count; ++i)
            {
                int[] item = s_WishPool[session.m_Role.TreviDrawn++ % s_WishPool.Length];
                a.Push(item[0]);
                a.Push(item[1]);
                a.Push(0);
                a.Push(item[2]);
                session.GiveItem(item[0], item[1], 0);
            }
            session.SendCustom(a);
            if (!bGold)
            {
                int index = session.m_Role.GetInt("DCashTreviCurIndex") + count;
                if (100 <= index)
                {
                    int[] legend = s_Legend[s_Random.Next(s_Legend.Length)];
                    session.GiveItem(legend[0], legend[1], 0);
                }
                session.SetProp("DCashTreviCurIndex", index % 100);
            }
            CountDone(session, "Wish", 1);
            SendTrevi(session);
        }

        // 1202: 传说物品: 物品、数量、品级
        static void OnWishLegend(CGameSession session, CDataArray msg)
        {
            CDataArray a = NewAnswer(CustomServer.CustomServer_GET_TREVI_LEGEND_AWARD_ACK);
            a.Push(s_Legend.Length);
            foreach (int[] legend in s_Legend)
            {
                a.Push(legend[0]);
                a.Push(legend[1]);
                a.Push(legend[2]);
            }
            session.SendCustom(a);
        }
    }
}
