// Plain stand-in for ZaldaDor's game server: the currencies. Energy (the role's "Tili", what it has
// got and spent): the price list by VIP level (1503 -> 1502 [n, (vip, buys a day, diamonds, energy)]), a buy
// for diamonds (1502) up to the VIP level's buys a day (BuyTiliCount), and the day's free energy (1504) while
// TiliActSDTime shows it. Exchange: the day's exchanges left (959 -> 1190 [left, a day]) and diamonds into gold
// (960 [diamonds] -> 1191 [result, diamonds, gold, surprise, left]) at the rates of s_ExchangeRates. VIP: the
// gifts of Config/vipCfg (1046 [level] -> 1075 [result, level]) for the levels the role has reached (Vip), once
// each (VipGiftFlag: one char a level, '1' got). Membership (970 -> 1535 [days left, prices, update, got]).
// The first and the day recharge activities' details (936 [2 or 14] -> 0x461) with their awards.
// Recharge is the platform's billing (the PriroNor SDK), which nobody answers here: nothing is paid, so nothing
// raises DCash, Vip, GrowValue or IsRecharge, and the first recharge's bonus (DoubleRecharge 0) stays open.
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;
    using ZaldaDor;
    using ZaldaDor.Logic;
    using ZaldaDor.Net;
    using ZaldaDor.Net.Protocol;

    public partial class CRole
    {
        public string CurrencyDay = string.Empty;       // the day that BuyTiliCount and ExchangeLeft count
        public int ExchangeLeft;
        public string EnergyAwardDay = string.Empty;    // the day the free energy was got
    }

    public static partial class CCustomHandlers
    {
        public const int ENERGY_COST = 20, ENERGY_GOT = 30, ENERGY_AWARD = 20, EXCHANGE_TIMES = 10;
        public const string ENERGY_AWARD_TIME = "00:00-24:00";
        public const string MEMBER_PRICES = "15,60,90";
        // diamonds -> gold (uiExchange's two buttons)
        public static readonly Dictionary<int, int> s_ExchangeRates = new Dictionary<int, int> { { 10, 100 }, { 100, 1250 } };
        // activity awards (config id, count, days valid): the first recharge's three, the day recharge's
        static readonly int[] s_FstRechargeAwards = { 10001, 10002, 50001 };
        static readonly int[,] s_DayRechargeAwards = { { 30001, 5, 999 }, { 10001, 2, 999 } };

        static partial void AddCurrency()
        {
            CGameServer.AddProp("BuyTiliCount", emUnitType.UNIT_TYPE_DWORD);
            CGameServer.AddProp("TiliActSDTime", emUnitType.UNIT_TYPE_WIDESTR);
            CGameServer.AddProp("GrowValue", emUnitType.UNIT_TYPE_FLOAT);
            CGameServer.AddProp("VipGiftFlag", emUnitType.UNIT_TYPE_WIDESTR);
            CGameServer.AddProp("DoubleRecharge", emUnitType.UNIT_TYPE_DWORD);
            s_Table[(int)CustomClient.CustomClient_REQUEST_ENERGY_CONFIG] = OnEnergyConfig;
            s_Table[(int)CustomClient.CustomClient_REQUEST_BUY_ENERGY] = OnBuyEnergy;
            s_Table[(int)CustomClient.CustomClient_GET_ENERGY_AWARD] = OnGetEnergyAward;
            s_Table[(int)CustomClient.CustomClient_REQUEST_EXCHANGE_TIMES] = OnExchangeTimes;
            s_Table[(int)CustomClient.CustomClient_SEND_EXCHANGE_REQUEST] = OnExchange;
            s_Table[(int)CustomClient.CustomClient_REQUEST_GET_VIP_GIFT] = OnGetVipGift;
            s_Table[(int)CustomClient.CustomClient_REQUEST_MEMBER] = OnMember;
            s_Table[936] = OnRechargeActivityDetail;
            s_OnEnterLobby.Add(session => NewCurrencyDay(session, true));
        }

        // buys of energy a day at a VIP level
        public static int EnergyBuyTimes(int vip)
        {
            return 2 + vip;
        }

        // A new day: the day's energy buys and exchanges start again, and its free energy is shown.
        static void NewCurrencyDay(CGameSession session, bool bEnterLobby)
        {
            CRole role = session.m_Role;
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            Dictionary<string, string> props = new Dictionary<string, string>();
            if (role.CurrencyDay != today)
            {
                role.CurrencyDay = today;
                role.ExchangeLeft = EXCHANGE_TIMES;
                props["BuyTiliCount"] = "0";
            }
            if (bEnterLobby)
            {
                props["TiliActSDTime"] = role.EnergyAwardDay != today ? ENERGY_AWARD_TIME : string.Empty;
                foreach (string key in new[] { "GrowValue", "DoubleRecharge" })
                {
                    props[key] = role.Props.ContainsKey(key) ? role.Props[key] : "0";
                }
                props["VipGiftFlag"] = role.Props.ContainsKey("VipGiftFlag") ? role.Props["VipGiftFlag"] : string.Empty;
            }
            if (0 < props.Count)
            {
                session.SetProps(props);
            }
        }

        // A line of the system info (SMsgSystemInfo): a hint, or a message box offering to get more.
        static void SendCurrencyNotice(CGameSession session, enumNoticeType type, string textId)
        {
            BetterList<byte> b = CGameSession.Begin(enumS2C.SERVER_SYSTEM_INFO);
            Help.Push(ref b, (short)type);
            Help.Push(ref b, textId, 32);
            Help.Push(ref b, (byte)0);
            session.Send(b);
        }

        static void OnEnergyConfig(CGameSession session, CDataArray msg)
        {
            CDataArray a = NewAnswer(CustomServer.CustomServer_REQUEST_ENERGY_CONFIG_ACK);
            a.Push(Common.MAX_VIP_LEVEL + 1);
            for (int vip = 0; vip <= Common.MAX_VIP_LEVEL; ++vip)
            {
                a.Push(vip);
                a.Push(EnergyBuyTimes(vip));
                a.Push(ENERGY_COST);
                a.Push(ENERGY_GOT);
            }
            session.SendCustom(a);
        }

        static void OnBuyEnergy(CGameSession session, CDataArray msg)
        {
            NewCurrencyDay(session, false);
            CRole role = session.m_Role;
            int count = role.GetInt("BuyTiliCount");
            int times = EnergyBuyTimes(role.GetInt("Vip"));
            int dcash = role.GetInt("DCash");
            if (count >= times || dcash < ENERGY_COST)
            {
                CGameServer.Log("role " + role.UserId + " buys energy: refused (" + count + " of " + times + " buys today, " + dcash + " diamonds)");
                SendCurrencyNotice(session, count >= times ? enumNoticeType.INFORM_BYTE_NOTIFY : enumNoticeType.INFORM_BYTE_MSGBOX, count >= times ? "buy_energy_no_times" : "905");
                return;
            }
            CGameServer.Log("role " + role.UserId + " buys " + ENERGY_GOT + " energy for " + ENERGY_COST + " diamonds (buy " + (count + 1) + " of " + times + " today)");
            session.SetProps(new Dictionary<string, string> {
                { "DCash", (dcash - ENERGY_COST).ToString() },
                { "BuyTiliCount", (count + 1).ToString() },
                { "Tili", (role.GetInt("Tili") + ENERGY_GOT).ToString() } });
        }

        static void OnGetEnergyAward(CGameSession session, CDataArray msg)
        {
            CRole role = session.m_Role;
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            if (role.EnergyAwardDay == today)
            {
                CGameServer.Log("role " + role.UserId + " free energy: already got today");
                SendCurrencyNotice(session, enumNoticeType.INFORM_BYTE_NOTIFY, "get_energy_award_none");
                return;
            }
            role.EnergyAwardDay = today;
            CGameServer.Log("role " + role.UserId + " gets the day's free " + ENERGY_AWARD + " energy");
            session.SetProps(new Dictionary<string, string> {
                { "TiliActSDTime", string.Empty },
                { "Tili", (role.GetInt("Tili") + ENERGY_AWARD).ToString() } });
        }

        static void OnExchangeTimes(CGameSession session, CDataArray msg)
        {
            NewCurrencyDay(session, false);
            CDataArray a = NewAnswer(CustomServer.CustomServer_RESPONSE_EXCHANGE_TIMES);
            a.Push(session.m_Role.ExchangeLeft);
            a.Push(EXCHANGE_TIMES);
            session.SendCustom(a);
        }

        // result: 0 done, 1 none left today, 2 too few diamonds, 3 no such amount (Exchange_failed_errorCode_N)
        static void OnExchange(CGameSession session, CDataArray msg)
        {
            NewCurrencyDay(session, false);
            CRole role = session.m_Role;
            int diamonds = msg.GetInt(1, 0);
            int gold;
            int dcash = role.GetInt("DCash");
            int result = !s_ExchangeRates.TryGetValue(diamonds, out gold) ? 3 : (0 >= role.ExchangeLeft ? 1 : (dcash < diamonds ? 2 : 0));
            CDataArray a = NewAnswer(CustomServer.CustomServer_RESPONSE_EXCHANGE_RESULT);
            a.Push(result);
            if (0 != result)
            {
                CGameServer.Log("role " + role.UserId + " exchanges " + diamonds + " diamonds: refused (" + result + ")");
                session.SendCustom(a);
                return;
            }
            role.ExchangeLeft--;
            CGameServer.Log("role " + role.UserId + " exchanges " + diamonds + " diamonds for " + gold + " gold (" + role.ExchangeLeft + " left today)");
            session.SetProps(new Dictionary<string, string> {
                { "DCash", (dcash - diamonds).ToString() },
                { "GCash", (role.GetInt("GCash") + gold).ToString() } });
            a.Push(diamonds);
            a.Push(gold);
            a.Push(0);      // no surprise (the x2, x4 of uiMonoGoldGet)
            a.Push(role.ExchangeLeft);
            session.SendCustom(a);
        }

        // The gifts of a VIP level in Config/vipCfg: (item, count).
        static List<int[]> VipGifts(int level)
        {
            List<int[]> gifts = new List<int[]>();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(((TextAsset)Resources.Load("Config/vipCfg")).text);
            foreach (XmlNode vip in doc.DocumentElement.ChildNodes)
            {
                if (vip is XmlElement && ((XmlElement)vip).GetAttribute("level") == level.ToString())
                {
                    foreach (XmlNode gift in vip.SelectNodes("gift"))
                    {
                        gifts.Add(new[] { int.Parse(((XmlElement)gift).GetAttribute("id")), int.Parse(((XmlElement)gift).GetAttribute("count")) });
                    }
                }
            }
            return gifts;
        }

        static void OnGetVipGift(CGameSession session, CDataArray msg)
        {
            CRole role = session.m_Role;
            int level = msg.GetInt(1, 0);
            string flag;
            role.Props.TryGetValue("VipGiftFlag", out flag);
            flag = (flag ?? string.Empty).PadRight(Math.Max(level, 0), '0');
            List<int[]> gifts = VipGifts(level);
            bool bOk = 1 <= level && level <= role.GetInt("Vip") && 0 < gifts.Count && '1' != flag[level - 1];
            CGameServer.Log("role " + role.UserId + " VIP " + role.GetInt("Vip") + " asks the gift of VIP " + level + ": " + (bOk ? "given" : "refused"));
            if (bOk)
            {
                session.SetProp("VipGiftFlag", flag.Substring(0, level - 1) + "1" + flag.Substring(level));
                foreach (int[] gift in gifts)
                {
                    session.GiveItem(gift[0], gift[1], 0);
                }
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_GET_VIP_GIFT_RESULT);
            a.Push(bOk ? 1 : 0);
            a.Push(level);
            session.SendCustom(a);
        }

        // No membership is sold here (it is bought by recharge): the role's level and no days left.
        static void OnMember(CGameSession session, CDataArray msg)
        {
            CGameServer.Log("role " + session.m_Role.UserId + " membership: level " + session.m_Role.GetInt("mbship_lv") + ", 0 days left");
            CDataArray a = NewAnswer(CustomServer.CustomServer_RESPONSE_MEMBER);
            a.Push(0);
            a.Push(MEMBER_PRICES);
            a.Push(0);
            a.Push(0);
            session.SendCustom(a);
        }

        // The first recharge (2) and the day recharge (14): not recharged, so their awards are shown, not given.
        static void OnRechargeActivityDetail(CGameSession session, CDataArray msg)
        {
            int id = msg.GetInt(1, 0);
            if ((int)enumActivity.Activity_FstRechargeAward != id && (int)enumActivity.Activity_DayRecharge != id)
            {
                CGameServer.Log("activity " + id + ": no handler");
                return;
            }
            CGameServer.Log("role " + session.m_Role.UserId + " activity " + id + ": not recharged");
            CDataArray a = NewAnswer(CustomServer.CustomServer_MSG_GET_ACTIVITY_DATA_ACK);
            a.Push(id);
            if ((int)enumActivity.Activity_FstRechargeAward == id)
            {
                a.Push(0);          // recharged
                a.Push(0);          // award state: not got
                a.Push(0L);         // time left (ms, s)
                a.Push(0L);
                foreach (int award in s_FstRechargeAwards)
                {
                    a.Push(award);
                }
                a.Push(0);          // recharged within the hour
            }
            else
            {
                a.Push(0);          // 0 not recharged today, 1 to get, 2 got
                a.Push(s_DayRechargeAwards.GetLength(0));
                for (int i = 0; i < s_DayRechargeAwards.GetLength(0); ++i)
                {
                    a.Push(s_DayRechargeAwards[i, 0]);
                    a.Push(s_DayRechargeAwards[i, 1]);
                    a.Push(s_DayRechargeAwards[i, 2]);
                }
            }
            session.SendCustom(a);
        }
    }
}
