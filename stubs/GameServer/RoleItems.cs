// Plain stand-in for ZaldaDor's game server: the items a role holds (its package), as the jobs that give,
// take and show items share them. An item pushed to the client is a row of 1041 (cbPackage.OnFreshPackage):
// config id, item id, count, quality, then its properties by the property table ("Amount").
namespace ZaldaDor.GameServer
{
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Logic;
    using ZaldaDor.Net;

    public class CRoleItem
    {
        public int ConfigId;
        public int ItemId;
        public int Count;
        public int Quality;
        public int Valid;       // days it is valid for, 0 for ever
        public bool Equip;
    }

    public partial class CRole
    {
        public List<CRoleItem> Items = new List<CRoleItem>();
        public int NextItemId = 1;

        public CRoleItem FindItem(int configId)
        {
            return Items.Find(x => x.ConfigId == configId);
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
        // the client gets the item (1041) and the notice of what it got (1006).
        public CRoleItem GiveItem(int configId, int count, int valid)
        {
            CRoleItem item = CShopManager.IsClothing(configId) ? null : m_Role.FindItem(configId);
            if (null == item)
            {
                item = new CRoleItem { ConfigId = configId, ItemId = m_Role.NextItemId++, Valid = valid };
                m_Role.Items.Add(item);
            }
            item.Count += count;
            CGameServer.Save();
            CGameServer.Log("role " + m_Role.UserId + " gets item " + configId + " x" + count);
            PushItems(new List<CRoleItem> { item });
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
                    PushItems(new List<CRoleItem> { item });
                }
            }
            CGameServer.Save();
            return true;
        }

        public void PushItems(List<CRoleItem> items)
        {
            CDataArray a = CCustomHandlers.NewAnswer(CustomServer.CustomServer_ITEM_EQUIP_RESULT);
            a.Push(items.Count);
            foreach (CRoleItem item in items)
            {
                a.Push(item.ConfigId);
                a.Push(item.ItemId);
                a.Push(item.Count);
                a.Push(item.Quality);
                a.Push(1);
                a.Push(CGameServer.s_PropNames.IndexOf("Amount"));
                a.Push(item.Count);
            }
            SendCustom(a);
        }
    }
}
