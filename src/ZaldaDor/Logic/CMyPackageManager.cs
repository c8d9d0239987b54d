/*
 * Keeps the backpack UI's current main tab, sub tab and selected index. It routes item queries to
 * CPropManager for props or to CItemManager for clothing. It also decides whether a clothing item
 * can be renewed and writes a remaining-days label in a matching color.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class CMyPackageManager
    {
        private CMyPackageManager()
        {
            m_uiMainType = 0;			//背包主标签
            m_uiSubType = 0;			//背包时装子标签
            m_uiActiveItem = -1;		//激活的物品大Index(由于Group中加载物品有可能不是物品的服务器ID所以记录Index最好和serverID一起使用)
        }

        private static CMyPackageManager s_Instance = null;
        public static CMyPackageManager GetInstance()
        {
            if (null == s_Instance)
            {
                s_Instance = new CMyPackageManager();
            }

            return s_Instance;
        }

        public static bool IsEnableRenew(CItemBase item)
        {
            // Only clothing can be renewed.
            if ((PackageItemType)item.type != PackageItemType.eCLOTH_PACKAGE)
            {
                return false;
            }

            // Only a validation from 0 to 998 passes. A null property gives -1 and returns here,
            // before the property is read below.
            if (item.validation >= 999 || item.validation < 0)
            {
                return false;
            }

            // A missing UsePayType defaults to 1 before it is compared with the Money type.
            int payType = item.property.GetInt("UsePayType", 1);

            return payType == (int)enumUserLimitTimeType.enumUserLimitType_Money;
        }

        public int GetTotalCount(int mainType, int subType)
        {
            //道具
            if (mainType == (int)PackageItemType.ePROP_PACKAGE)
            {
                // Prop tabs count the prop group for subType; every other main type counts a
                // CItemManager group.
                return CPropManager.GetInstance().GetGroup(subType).GetCount();
            }

            return CItemManager.GetInstance().GetItemGroupCount(subType);
        }

        public CItemBase GetItemData(int mainType, int subType, int index)
        {
            CItemBase item = null;
            // Here only clothing goes to CItemManager; every other main type, props included, is
            // looked up in CPropManager.
            if (mainType == (int)PackageItemType.eCLOTH_PACKAGE)
            {
                item = CItemManager.GetInstance().GetItem(subType, index);
            }
            else
            {
                item = CPropManager.GetInstance().GetItem(subType, index);
            }

            return item;
        }

        public CItemBase GetItemData(int configId, int serverId)
        {
            //道具
            if (configId < Common.MIN_CLOTH_CONFIG_ID)
            {
                return CPropManager.GetInstance().GetPropItem(serverId);
            }

            return CItemManager.GetInstance().GetItemByServerId(serverId);
        }

        public void SetValidationDesc(UILabel host, int dayLeft)
        {
            // A null label is ignored.
            if (null == host)
            {
                return;
            }

            // The branches are tested in order: negative, then 999 and above, then exactly 0. For
            // example, dayLeft 5 reaches the last branch and formats the dayTimeParam text with 5.
            if (dayLeft < 0)
            {
                host.text = CTextHelp.GetInstance().GetText("dayOverTime");
                host.color = Color.red;
            }
            else if (dayLeft >= 999)
            {
                host.text = CTextHelp.GetInstance().GetText("dayForver");
                host.color = Color.yellow;
            }
            else if (0 == dayLeft)
            {
                host.text = CTextHelp.GetInstance().GetText("dayWithinOneday");
                host.color = Color.white;
            }
            else
            {
                host.text = string.Format(CTextHelp.GetInstance().GetText("dayTimeParam"), dayLeft);
                host.color = Color.white;
            }
        }

        public int MainType
        {
            get
            {
                // MainType, SubType and ActiveItem are plain stored values; nothing in this class
                // acts on them.
                return m_uiMainType;
            }
            set
            {
                m_uiMainType = value;
            }
        }

        public int SubType
        {
            get
            {
                return m_uiSubType;
            }
            set
            {
                m_uiSubType = value;
            }
        }

        public int ActiveItem
        {
            get
            {
                return m_uiActiveItem;
            }
            set
            {
                m_uiActiveItem = value;
            }
        }

        private int m_uiMainType;
        private int m_uiSubType;
        private int m_uiActiveItem;
    }
}
