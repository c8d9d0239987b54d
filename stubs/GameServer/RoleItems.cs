// Plain stand-in for ZaldaDor's game server: the items a role holds (its package), as the jobs that give,
// take and show items share them. A new item goes to the client as a row of 1041 (cbPackage.OnFreshPackage):
// config id, item id, count (clothes: their fashion value), quality, then its properties by the property
// table (ValidTime: days left, 999 for ever, -1 run out; EquipState; BuyDay). A change of an item the client
// holds goes by its own update path, SERVER_ITEM_PROPERTY (CPropManager.FreshPropItem, CItemManager.ChangeItemProperty),
// as the client's pool keeps the first row of an item id.
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Logic;
    using ZaldaDor.Net;
    using ZaldaDor.Net.Protocol;

    public class CRoleItem
    {
        public int ConfigId;
        public int ItemId;
        public int Count;
        public int Quality;
        public int Valid;       // days it is valid for, 0 (or 999 and more) for ever
        public long Until;      // when it runs out (UTC ticks), 0 for ever
        public bool Equip;

        public bool IsForEver()
        {
            return 0 == Until;
        }

        // days left, 999 for ever, -1 when run out (CMyPackageManager.SetValidationDesc)
        public int DaysLeft()
        {
            TimeSpan left = new TimeSpan(Until - DateTime.UtcNow.Ticks);
            return IsForEver() ? 999 : (left.Ticks <= 0 ? -1 : (int)left.TotalDays);
        }

        public void AddDays(int days)
        {
            Until = (0 >= days || 999 <= days) ? 0 : Math.Max(Until, DateTime.UtcNow.Ticks) + TimeSpan.FromDays(days).Ticks;
        }
    }

    public partial class CState
    {
        public int NextItemId = 1;      // item ids are unique on the server, as the client's pool keeps them
    }

    public partial class CRole
    {
        public List<CRoleItem> Items = new List<CRoleItem>();

        public CRoleItem FindItem(int configId)
        {
            return Items.Find(x => x.ConfigId == configId);
        }

        public CRoleItem FindItemById(int itemId)
        {
            return Items.Find(x => x.ItemId == itemId);
        }

        public int CountItem(int configId)
        {
            int count = 0;
            Items.ForEach(x => count += x.ConfigId == configId ? x.Count : 0);
            return count;
        }
    }

    public partial class CGameSession
    {
        // An item into the package: a prop of the same config is stacked, clothes are one item each;
        // the client gets the item (1041, or its new count) and the notice of what it got (1006).
        public CRoleItem GiveItem(int configId, int count, int valid)
        {
            CRoleItem item = CShopManager.IsClothing(configId) ? null : m_Role.FindItem(configId);
            bool bNew = null == item;
            if (bNew)
            {
                item = new CRoleItem { ConfigId = configId, ItemId = CGameServer.s_State.NextItemId++, Valid = valid, Quality = CCustomHandlers.GetGoodsLevel(configId) };
                item.AddDays(valid);
                m_Role.Items.Add(item);
            }
            item.Count += count;
            CGameServer.Save();
            CGameServer.Log("role " + m_Role.UserId + " gets item " + configId + " x" + count);
            if (bNew)
            {
                PushItems(new List<CRoleItem> { item });
            }
            else
            {
                UpdateItem(item);
            }
            CDataArray notice = CCustomHandlers.NewAnswer(CustomServer.CustomServer_GET_ITEM_NOTICE);
            notice.Push(1);
            notice.Push(configId);
            notice.Push(count);
            notice.Push(valid);
            SendCustom(notice);
            return item;
        }

        // Takes count of a config's items; false (and nothing taken) when the package holds fewer.
        public bool TakeItem(int configId, int count)
        {
            if (m_Role.CountItem(configId) < count)
            {
                return false;
            }
            foreach (CRoleItem item in m_Role.Items.ToArray())
            {
                int n = System.Math.Min(count, item.ConfigId == configId ? item.Count : 0);
                item.Count -= n;
                count -= n;
                if (0 < n && 0 == item.Count)
                {
                    m_Role.Items.Remove(item);
                    CDataArray del = CCustomHandlers.NewAnswer(CustomServer.CustomServer_ITEM_DELETE);
                    del.Push(item.ItemId);
                    SendCustom(del);
                }
                else if (0 < n)
                {
                    UpdateItem(item);
                }
            }
            CGameServer.Save();
            return true;
        }

        // an item's properties as the client reads them
        static Dictionary<string, string> ItemProps(CRoleItem item)
        {
            Dictionary<string, string> props = new Dictionary<string, string>();
            props["ValidTime"] = item.DaysLeft().ToString();
            props["EquipState"] = item.Equip ? "1" : "0";
            props["BuyDay"] = item.Valid.ToString();
            if (!CShopManager.IsClothing(item.ConfigId))
            {
                props["Amount"] = item.Count.ToString();
            }
            return props;
        }

        public void PushItems(List<CRoleItem> items)
        {
            CDataArray a = CCustomHandlers.NewAnswer(CustomServer.CustomServer_ITEM_EQUIP_RESULT);
            a.Push(items.Count);
            foreach (CRoleItem item in items)
            {
                bool bClothing = CShopManager.IsClothing(item.ConfigId);
                a.Push(item.ConfigId);
                a.Push(item.ItemId);
                a.Push(bClothing ? CCustomHandlers.GetGoodsFashion(item.ConfigId) : item.Count);
                a.Push(item.Quality);
                Dictionary<string, string> props = ItemProps(item);
                props.Remove("Amount");     // the count above is the prop's Amount (cbPackage)
                a.Push(props.Count);
                foreach (KeyValuePair<string, string> kv in props)
                {
                    a.Push(CGameServer.s_PropNames.IndexOf(kv.Key));
                    a.Push(int.Parse(kv.Value));
                }
            }
            SendCustom(a);
        }

        // An item the client holds has changed (count, worn, validity): SERVER_ITEM_PROPERTY.
        public void UpdateItem(CRoleItem item)
        {
            BetterList<byte> b = Begin(enumS2C.SERVER_ITEM_PROPERTY);
            Help.Push(ref b, item.ItemId);
            CGameServer.PushProps(ref b, ItemProps(item));
            Send(b);
        }
    }
}
