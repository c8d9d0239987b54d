// Plain stand-in for ZaldaDor's game server: the shop, the package and gifts (jobs 22, 23, 24). The goods
// and their prices are the rows of the client's own text/shopCfg (the client reads id, name, level, fashion;
// the server also price (gold), diamond, valid (days, 999 for ever), tag (ItemTag), limit, and for a group
// buy stock, hours and discount "people-tenths;..."); what a prop does when used is its row in text/propsAll
// (useProp: the role property it raises, useValue: by how much). Money is the role's GCash and DCash.
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;
    using ZaldaDor;
    using ZaldaDor.Framework.Scene;
    using ZaldaDor.Logic;
    using ZaldaDor.Net;

    public class CGoods
    {
        public int Id, Level, Fashion, Price, Diamond, Valid, Tag, Limit, Stock, Hours;
        public string Discount = string.Empty;

        public bool IsActivity()
        {
            return Tag == (int)ItemTag.GROUP || Tag == (int)ItemTag.LIMTN || Tag == (int)ItemTag.LIMTT;
        }
    }

    public partial class CState
    {
        public Dictionary<int, int> GroupJoined = new Dictionary<int, int>();   // group buy: config id -> buyers
    }

    public partial class CRole
    {
        public int Charm;       // raised by the gifts it gets
    }

    public static partial class CCustomHandlers
    {
        public const int RENEW_DISCOUNT = 8;        // a renewal costs the diamond price at 8/10 (uiRenewBox)
        static readonly Dictionary<int, CGoods> s_Goods = new Dictionary<int, CGoods>();
        static readonly Dictionary<int, XmlElement> s_PropCfg = new Dictionary<int, XmlElement>();

        static partial void AddShop()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(((TextAsset)Resources.Load("text/shopCfg")).text);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                XmlElement e = node as XmlElement;
                if (null == e)
                {
                    continue;
                }
                Func<string, int> num = key => e.HasAttribute(key) ? int.Parse(e.GetAttribute(key)) : 0;
                CGoods g = new CGoods { Id = num("id"), Level = num("level"), Fashion = num("fashion"), Price = num("price"), Diamond = num("diamond"),
                    Valid = num("valid"), Tag = num("tag"), Limit = num("limit"), Stock = num("stock"), Hours = num("hours"), Discount = e.GetAttribute("discount") };
                s_Goods[g.Id] = g;
                int sex = 0, cat = 0, index = 0;
                CItemManager.GetSubModelInfo(g.Id, ref sex, ref cat, ref index);
                if (CShopManager.IsClothing(g.Id) && !CGameServer.s_PropNames.Contains(ISceneRole.s_EuqipWords + cat))
                {
                    CGameServer.AddProp(ISceneRole.s_EuqipWords + cat, emUnitType.UNIT_TYPE_DWORD);     // the worn item of a part
                }
            }
            doc.LoadXml(((TextAsset)Resources.Load("text/propsAll")).text);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node is XmlElement e)
                {
                    s_PropCfg[int.Parse(e.GetAttribute("ID"))] = e;
                }
            }
            foreach (string name in new[] { "ValidTime", "EquipState", "BuyDay", "RoseCount", "LilyCount", "PerfumeCount", "CrystalCount", "Charm" })
            {
                if (!CGameServer.s_PropNames.Contains(name))
                {
                    CGameServer.AddProp(name, emUnitType.UNIT_TYPE_DWORD);
                }
            }

            s_Table[(int)CustomClient.CustomClient_REQUEST_SHOP_DATA] = OnShopData;
            s_Table[(int)CustomClient.CustomClient_SPECIAL_STORE_ITEM] = OnActivityGoods;
            s_Table[(int)CustomClient.CustomClient_GROUP_BUYING_DATA] = OnGroupBuyingData;
            s_Table[(int)CustomClient.CustomClient_BUY_SHOP_ITEM] = OnBuy;
            s_Table[(int)CustomClient.CustomClient_CUSTOMMSG_TEST_BUY_ITEM] = OnQuickBuy;
            s_Table[(int)CustomClient.CustomClient_GET_RENEW_ITEM_PRICE] = OnRenewPrice;
            s_Table[(int)CustomClient.CustomClient_RENEW_ITEM] = OnRenew;
            s_Table[(int)CustomClient.CustomClient_REQUEST_ITEM_EQUIP_DATA] = (s, m) => s.PushItems(s.m_Role.Items);
            s_Table[(int)CustomClient.CustomClient_WARE_ITEM_EQUIP] = OnWear;
            s_Table[(int)CustomClient.CustomClient_CUSTOMMSG_USE_ITEM] = OnUse;
            s_Table[(int)CustomClient.CustomClient_CUSTOMMSG_Equip_ITEM] = OnPropEquip;
            s_Table[(int)CustomClient.CustomClient_Use_Top_Card] = OnTopCard;
            s_Table[(int)CustomClient.CustomClient_GIVE_ITEM] = OnGiveItem;
            s_Table[(int)CustomClient.CustomClient_Give_Gift] = OnGift;
        }

        public static CGoods FindGoods(int configId)
        {
            CGoods g;
            return s_Goods.TryGetValue(configId, out g) ? g : null;
        }

        public static int GetGoodsLevel(int configId)
        {
            CGoods g = FindGoods(configId);
            return null != g ? g.Level : 0;
        }

        public static int GetGoodsFashion(int configId)
        {
            CGoods g = FindGoods(configId);
            return null != g ? g.Fashion : 0;
        }

        // The shop pages a goods is listed in: clothes under all, their part (and misc); props under 30 and
        // 30 + their prop type; the activity goods under 40 only.
        static List<int> GroupsOf(CGoods g)
        {
            if (g.IsActivity())
            {
                return new List<int> { 40 };
            }
            if (!CShopManager.IsClothing(g.Id))
            {
                int[] types = { 0, 1, 2, 3, 4, 5, 5, 0, 8, 9 };     // EnumPropGroup (id / 10000) -> enumPropType
                return new List<int> { 30, 30 + types[Math.Min(g.Id / 10000, 9)] };
            }
            int sex = 0, cat = 0, index = 0;
            CItemManager.GetSubModelInfo(g.Id, ref sex, ref cat, ref index);
            List<int> groups = new List<int> { 0, (int)CItemManager.SubCategoryToEquipType(cat) };
            if (CItemManager.IfMiscType(cat))
            {
                groups.Add((int)enumShopClothingType.EquipMisc);
            }
            return groups;
        }

        // a role's sex (0 boy, 1 girl) can wear it: clothes carry theirs in the id (1 boy, 2 girl, 3 both)
        static bool FitsSex(CGoods g, int sex)
        {
            int idSex = g.Id / 10000000 - 1;
            return !CShopManager.IsClothing(g.Id) || idSex == sex || 2 == idSex;
        }

        static List<CGoods> GoodsOf(int group, int sex)
        {
            List<CGoods> list = new List<CGoods>();
            foreach (CGoods g in s_Goods.Values)
            {
                if (FitsSex(g, sex) && GroupsOf(g).Contains(group))
                {
                    list.Add(g);
                }
            }
            list.Sort((a, b) => a.Id.CompareTo(b.Id));
            return list;
        }

        // a group buy's price (tenths) with this many buyers: the best step reached
        static int GroupDiscount(CGoods g, int joined)
        {
            int tenths = 100;
            foreach (string step in g.Discount.Split(';'))
            {
                string[] pair = step.Split('-');
                if (2 == pair.Length && joined >= int.Parse(pair[0]))
                {
                    tenths = int.Parse(pair[1]);
                }
            }
            return tenths;
        }

        static int Joined(CGoods g)
        {
            int joined;
            return CGameServer.s_State.GroupJoined.TryGetValue(g.Id, out joined) ? joined : 0;
        }

        // what one of it costs now (gold, diamonds)
        static int[] UnitPrice(CGoods g)
        {
            int tenths = g.Tag == (int)ItemTag.GROUP ? GroupDiscount(g, Joined(g)) : 100;
            return new[] { g.Price * tenths / 100, g.Diamond * tenths / 100 };
        }

        static void PushGoods(CDataArray a, CGoods g, CRole role, bool bActivity)
        {
            a.Push(g.Id);
            a.Push(g.Id);
            a.Push(g.Price);
            a.Push(g.Diamond);
            a.Push(g.Valid);
            a.Push(g.Tag);
            a.Push(0);
            a.Push(CShopManager.IsClothing(g.Id) && null != role.FindItem(g.Id) ? 1 : 0);
            a.Push(g.Fashion);
            a.Push(g.Level);
            a.Push(g.Limit);
            if (bActivity)
            {
                a.Push(Math.Max(0, g.Stock - Joined(g)));
                a.Push(g.Hours * 3600);
                a.Push(0);
            }
        }

        // 926 [sex, page, first, last] -> 1003 [sex, page, total, n, goods...]
        static void OnShopData(CGameSession session, CDataArray msg)
        {
            int sex = msg.GetInt(1, 0), group = msg.GetInt(2, 0), first = msg.GetInt(3, 0), last = msg.GetInt(4, 0);
            List<CGoods> list = GoodsOf(group, sex);
            CDataArray a = NewAnswer(CustomServer.CustomServer_SHOP_PAGE_DATA_RESULT);
            a.Push(sex);
            a.Push(group);
            a.Push(list.Count);
            int end = Math.Min(last, list.Count - 1);
            a.Push(Math.Max(0, end - first + 1));
            for (int i = first; i <= end; ++i)
            {
                PushGoods(a, list[i], session.m_Role, false);
            }
            session.SendCustom(a);
        }

        // 933 [sex] -> 1009 [sex, n, goods with stock left, hours left, start...]
        static void OnActivityGoods(CGameSession session, CDataArray msg)
        {
            int sex = msg.GetInt(1, 0);
            List<CGoods> list = GoodsOf(40, sex);
            CDataArray a = NewAnswer(CustomServer.CustomServer_SPECIAL_STORE_ITEM);
            a.Push(sex);
            a.Push(list.Count);
            list.ForEach(g => PushGoods(a, g, session.m_Role, true));
            session.SendCustom(a);
        }

        // 934 [config] -> 1008 [config, stock left, seconds left, buyers, gold, gold now, diamonds, diamonds now, discount]
        static void OnGroupBuyingData(CGameSession session, CDataArray msg)
        {
            CGoods g = FindGoods(msg.GetInt(1, 0));
            if (null == g || g.Tag != (int)ItemTag.GROUP)
            {
                return;
            }
            int[] now = UnitPrice(g);
            CDataArray a = NewAnswer(CustomServer.CustomServer_GROUP_BUYING_DATA);
            a.Push(g.Id);
            a.Push(Math.Max(0, g.Stock - Joined(g)));
            a.Push(g.Hours * 3600);
            a.Push(Joined(g));
            a.Push(g.Price);
            a.Push(now[0]);
            a.Push(g.Diamond);
            a.Push(now[1]);
            a.Push(g.Discount);
            session.SendCustom(a);
        }

        static bool Pay(CGameSession session, int gold, int diamonds)
        {
            CRole role = session.m_Role;
            if (role.GetInt("GCash") < gold || role.GetInt("DCash") < diamonds)
            {
                CGameServer.Log("role " + role.UserId + " has too little money for " + gold + " gold, " + diamonds + " diamonds");
                return false;
            }
            session.SetProps(new Dictionary<string, string> { { "GCash", (role.GetInt("GCash") - gold).ToString() }, { "DCash", (role.GetInt("DCash") - diamonds).ToString() } });
            return true;
        }

        // 927 [wear, (config, amount, valid)...] -> 1004 [1, (config, page, tag)...], or [0] when a goods is
        // unknown, sold out or the money is too little; what is bought is in the package for the goods' days.
        static void OnBuy(CGameSession session, CDataArray msg)
        {
            bool bWear = 1 == msg.GetInt(1, 0);
            List<CGoods> goods = new List<CGoods>();
            List<int> amounts = new List<int>();
            int gold = 0, diamonds = 0;
            for (int i = 2; i + 2 < msg.GetCount(); i += 3)
            {
                CGoods g = FindGoods(msg.GetInt(i, 0));
                int amount = null != g && CShopManager.IsClothing(g.Id) ? 1 : Math.Max(1, msg.GetInt(i + 1, 1));
                bool bSoldOut = null != g && 0 < g.Stock && g.Stock - Joined(g) < amount;
                if (null == g || bSoldOut)
                {
                    goods = null;
                    break;
                }
                int[] unit = UnitPrice(g);
                gold += unit[0] * amount;
                diamonds += unit[1] * amount;
                goods.Add(g);
                amounts.Add(amount);
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_SHOP_BUY_RESULT);
            if (null == goods || 0 == goods.Count || !Pay(session, gold, diamonds))
            {
                a.Push(0);
                session.SendCustom(a);
                return;
            }
            a.Push(1);
            for (int i = 0; i < goods.Count; ++i)
            {
                CGoods g = goods[i];
                if (0 < g.Stock)
                {
                    CGameServer.s_State.GroupJoined[g.Id] = Joined(g) + amounts[i];
                }
                CRoleItem item = session.GiveItem(g.Id, amounts[i], g.Valid);
                if (bWear && CShopManager.IsClothing(g.Id))
                {
                    Wear(session, item);
                }
                a.Push(g.Id);
                a.Push(GroupsOf(g)[CShopManager.IsClothing(g.Id) && !g.IsActivity() ? 1 : 0]);
                a.Push(g.Tag);
            }
            CGameServer.Log("role " + session.m_Role.UserId + " buys " + goods.Count + " goods for " + gold + " gold, " + diamonds + " diamonds");
            session.SendCustom(a);
            CountDone(session, "Buy", goods.Count);
        }

        // Puts a worn-able item on: the part's other item comes off; the role's Equip_<part> and Fashion change.
        static bool Wear(CGameSession session, CRoleItem item)
        {
            if (null == item || !CShopManager.IsClothing(item.ConfigId) || 0 > item.DaysLeft())
            {
                return false;
            }
            int sex = 0, cat = 0, index = 0, fashion = 0;
            CItemManager.GetSubModelInfo(item.ConfigId, ref sex, ref cat, ref index);
            foreach (CRoleItem other in session.m_Role.Items)
            {
                int osex = 0, ocat = 0, oindex = 0;
                CItemManager.GetSubModelInfo(other.ConfigId, ref osex, ref ocat, ref oindex);
                if (other.Equip && ocat == cat && other != item)
                {
                    other.Equip = false;
                    session.UpdateItem(other);
                }
            }
            item.Equip = true;
            session.UpdateItem(item);
            session.m_Role.Items.ForEach(x => fashion += x.Equip ? GetGoodsFashion(x.ConfigId) : 0);
            session.SetProps(new Dictionary<string, string> { { ISceneRole.s_EuqipWords + cat, item.ConfigId.ToString() }, { "Fashion", fashion.ToString() } });
            CGameServer.Log("role " + session.m_Role.UserId + " wears " + item.ConfigId);
            return true;
        }

        // 925 [item] -> the item worn (its EquipState, the role's Equip_<part>); a run-out item is not
        static void OnWear(CGameSession session, CDataArray msg)
        {
            CRoleItem item = session.m_Role.FindItemById(msg.GetInt(1, 0));
            if (!Wear(session, item))
            {
                CGameServer.Log("role " + session.m_Role.UserId + " cannot wear item " + msg.GetInt(1, 0));
            }
        }

        // 928 [worn models...] -> 1043 [gold, diamonds, n, (model, gold, diamonds)...]: the goods worn on try-on
        // that the role does not hold yet
        static void OnQuickBuy(CGameSession session, CDataArray msg)
        {
            List<CGoods> list = new List<CGoods>();
            for (int i = 1; i < msg.GetCount(); ++i)
            {
                CGoods g = FindGoods(msg.GetInt(i, 0));
                if (null != g && null == session.m_Role.FindItem(g.Id) && !list.Contains(g))
                {
                    list.Add(g);
                }
            }
            int gold = 0, diamonds = 0;
            list.ForEach(g => { gold += UnitPrice(g)[0]; diamonds += UnitPrice(g)[1]; });
            CDataArray a = NewAnswer(CustomServer.CustomServer_CUSTOMMSG_TEST_BUY_ITEM);
            a.Push(gold);
            a.Push(diamonds);
            a.Push(list.Count);
            list.ForEach(g => { a.Push(g.Id); a.Push(UnitPrice(g)[0]); a.Push(UnitPrice(g)[1]); });
            session.SendCustom(a);
        }

        // the item a renewal is for: limited in time and sold for diamonds
        static CRoleItem RenewTarget(CGameSession session, CDataArray msg, out CGoods g)
        {
            CRoleItem item = session.m_Role.FindItemById(msg.GetInt(2, 0));
            g = null != item && item.ConfigId == msg.GetInt(1, 0) && !item.IsForEver() ? FindGoods(item.ConfigId) : null;
            return null != g && 0 < g.Diamond ? item : null;
        }

        // 951 [config, item] -> 1171 [config, item, diamonds, discount]; 0 diamonds: it cannot be renewed
        static void OnRenewPrice(CGameSession session, CDataArray msg)
        {
            CGoods g;
            CRoleItem item = RenewTarget(session, msg, out g);
            CDataArray a = NewAnswer(CustomServer.SERVER_CUSTOMMSG_RENEW_ITEM_PRICE);
            a.Push(msg.GetInt(1, 0));
            a.Push(msg.GetInt(2, 0));
            a.Push(null != item ? g.Diamond : 0);
            a.Push((float)RENEW_DISCOUNT);
            session.SendCustom(a);
            CGameServer.Log("renewal of item " + msg.GetInt(2, 0) + ": " + (null != item ? g.Diamond * RENEW_DISCOUNT / 10 + " diamonds" : "none"));
        }

        // 950 [config, item] -> the item's days go on by the goods' days, for its discounted price; 1170 [1 or 0]
        static void OnRenew(CGameSession session, CDataArray msg)
        {
            CGoods g;
            CRoleItem item = RenewTarget(session, msg, out g);
            bool bOk = null != item && Pay(session, 0, g.Diamond * RENEW_DISCOUNT / 10);
            CDataArray a = NewAnswer(CustomServer.SERVER_CUSTOMMSG_RENEW_ITEM);
            a.Push(bOk ? 1 : 0);
            if (bOk)
            {
                item.AddDays(g.Valid);
                CGameServer.Save();
                session.UpdateItem(item);
                CGameServer.Log("role " + session.m_Role.UserId + " renews item " + item.ItemId + ": " + item.DaysLeft() + " days left");
            }
            session.SendCustom(a);
        }

        static string PropCfg(int configId, string name)
        {
            XmlElement e;
            if (s_PropCfg.TryGetValue(configId, out e))
            {
                foreach (XmlNode node in e.ChildNodes)
                {
                    if (node is XmlElement n && n.GetAttribute("name") == name)
                    {
                        return n.GetAttribute("value");
                    }
                }
            }
            return string.Empty;
        }

        // 930 [item] -> one of a usable prop is used: its useProp goes up by its useValue, the count down
        static void OnUse(CGameSession session, CDataArray msg)
        {
            CRoleItem item = session.m_Role.FindItemById(msg.GetInt(1, 0));
            if (null == item || "1" != PropCfg(item.ConfigId, "enableUse") || 0 > item.DaysLeft())
            {
                CGameServer.Log("role " + session.m_Role.UserId + " cannot use item " + msg.GetInt(1, 0));
                return;
            }
            string prop = PropCfg(item.ConfigId, "useProp");
            session.TakeItem(item.ConfigId, 1);
            if (!string.IsNullOrEmpty(prop))
            {
                session.SetProp(prop, session.m_Role.GetInt(prop) + int.Parse(PropCfg(item.ConfigId, "useValue")));
            }
            CGameServer.Log("role " + session.m_Role.UserId + " uses " + item.ConfigId + (string.IsNullOrEmpty(prop) ? string.Empty : ": " + prop + " " + session.m_Role.GetInt(prop)));
        }

        // 931 [item, 1 on / 0 off] -> the props of its config are taken into the dance or not (EquipState)
        static void OnPropEquip(CGameSession session, CDataArray msg)
        {
            CRoleItem item = session.m_Role.FindItemById(msg.GetInt(1, 0));
            if (null == item)
            {
                return;
            }
            foreach (CRoleItem x in session.m_Role.Items.FindAll(x => x.ConfigId == item.ConfigId))
            {
                x.Equip = 1 == msg.GetInt(2, 0);
                session.UpdateItem(x);
            }
            CGameServer.Save();
        }

        // 1125 [config]: a top card used in the waiting room is spent (what it does to the room list is the rooms')
        static void OnTopCard(CGameSession session, CDataArray msg)
        {
            bool bUsed = session.TakeItem(msg.GetInt(1, 0), 1);
            CGameServer.Log("role " + session.m_Role.UserId + (bUsed ? " uses a top card" : " has no top card"));
        }

        // 1023 [name, config, count, user] -> the goods are bought and go to the friend by mail; 1076 [user, 0 sent,
        // 1 refused, 2 no such goods] (CCustomMsgProcPlayerContact.OnGiveGift)
        static void OnGiveItem(CGameSession session, CDataArray msg)
        {
            CGoods g = FindGoods(msg.GetInt(2, 0));
            int count = CShopManager.IsClothing(msg.GetInt(2, 0)) ? 1 : Math.Max(1, msg.GetInt(3, 1));
            long userId = msg.GetLong(4, 0);
            CRole target = CGameServer.FindRole(userId) ?? CGameServer.s_State.Roles.Find(r => r.GetName() == msg.GetWideStr(1, string.Empty));
            int stat = null == g ? 2 : 1;
            if (null != g && null != target && target != session.m_Role && Pay(session, UnitPrice(g)[0] * count, UnitPrice(g)[1] * count))
            {
                stat = 0;
                CMail mail = new CMail { Type = 1, SenderId = session.m_Role.UserId, SenderName = session.m_Role.GetName(), SenderSex = session.m_Role.GetInt("Sex"),
                    Title = "A present", Text = session.m_Role.GetName() + " sends you a present." };
                mail.Attach.Add(new CMailAttach { Type = (int)AttachmentType.TYPE_GOODS, ConfigId = g.Id, Count = count, Valid = g.Valid });
                SendMail(target.UserId, mail);
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_GIVE_GIFT_RESULT);
            a.Push(null != target ? target.UserId : userId);
            a.Push(stat);
            session.SendCustom(a);
        }

        // 1008 [user, gift, count] -> the gifts the role holds are given, the rest bought at the gift's price;
        // 1076 [user, 0 / 1 / 2] to the giver, 1529 [1 given / 0 got, other's id, name, gift, count] to both;
        // the receiver's count of that gift (RoseCount ...) and its charm go up.
        static void OnGift(CGameSession session, CDataArray msg)
        {
            long userId = msg.GetLong(1, 0);
            int giftId = msg.GetInt(2, 0), count = Math.Max(1, msg.GetInt(3, 1));
            CGoods g = FindGoods(giftId);
            string propName = CGiftManager.GetGiftPropName((enumGift)giftId);
            CRole target = CGameServer.FindRole(userId);
            int stat = (null == g || string.IsNullOrEmpty(propName)) ? 2 : 1;
            int held = Math.Min(count, session.m_Role.CountItem(giftId));
            if (2 != stat && null != target && target != session.m_Role && Pay(session, g.Price * (count - held), g.Diamond * (count - held)))
            {
                stat = 0;
                session.TakeItem(giftId, held);
                target.Charm += count;
                Dictionary<string, string> props = new Dictionary<string, string> { { propName, (target.GetInt(propName) + count).ToString() }, { "Charm", target.Charm.ToString() } };
                CGameSession other = CGameServer.FindSession(userId);
                if (null != other)
                {
                    other.SetProps(props);
                    other.SendCustom(GiftResult(0, session.m_Role, giftId, count));
                }
                else
                {
                    foreach (KeyValuePair<string, string> kv in props)
                    {
                        target.Props[kv.Key] = kv.Value;
                    }
                    CGameServer.Save();
                }
                session.SendCustom(GiftResult(1, target, giftId, count));
                CGameServer.Log("role " + session.m_Role.UserId + " gives " + count + " of " + giftId + " to " + userId + ": charm " + target.Charm);
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_GIVE_GIFT_RESULT);
            a.Push(userId);
            a.Push(stat);
            session.SendCustom(a);
        }

        static CDataArray GiftResult(int isSend, CRole other, int giftId, int count)
        {
            CDataArray a = NewAnswer(CustomServer.CustomServer_GIVE_ITEM_GLAMOUR);
            a.Push(isSend);
            a.Push(other.UserId);
            a.Push(other.GetName());
            a.Push(giftId);
            a.Push(count);
            return a;
        }
    }
}
