/*
 * Builds prop items from a config id and a server id, and gives them access to their local config
 * and network properties. Create chooses a subclass from the config id's group, which is the id
 * divided by 10000, and then fills the inherited CItemBase fields through init. Both property
 * lookups go through static CPropManager methods: local data by config id, network data by server
 * id. The subclasses differ only in the enumPropType they report.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public abstract class CPropItem : CItemBase
    {
        public abstract void DoUsePropItem();
        public abstract enumPropType GetPropType();

        protected CPropItem()
        {
        }

        /**
         * The Factory Method
         * New PropItem
         */
        public static CPropItem Create(int configId, int serverId, ItemQuality quality, CDataProperty property, PackageItemType type)
        {
            CPropItem item = null;
            // Integer division keeps the digits above the lowest four; for example, configId 30512
            // gives group 3, and any id below 10000 gives group 0.
            int groupID = configId / 10000;
            switch (groupID)
            {
                case (int)EnumPropGroup.ePROP_GROUP_ENABLE_USE:
                    item = new DancePropItem();
                    break;

                case (int)EnumPropGroup.ePROP_GROUP_INTERACTIVE:
                    item = new InteractionPropItem();
                    break;

                case (int)EnumPropGroup.ePROP_GROUP_FLOWER:
                    item = new PresentPropItem();
                    break;

                case (int)EnumPropGroup.ePROP_GROUP_ACTIVE:
                    item = new ActivityPropItem();
                    break;

                case (int)EnumPropGroup.ePROP_GROUP_PIECE:
                    item = new PiecePropItem();
                    break;

                case (int)EnumPropGroup.ePROP_GROUP_DRAWING:
                    item = new DrawingPropItem();
                    break;

                case 0:     // 组外的道具: 改名卡 (CChangeNameManager.enumItemID.Change_name_card = 6)
                case (int)EnumPropGroup.ePROP_GROUP_HADA:
                case (int)EnumPropGroup.ePROP_GROUP_MISC:
                    item = new MiscPropItem();
                    break;

                default:
                    // A group outside the listed cases yields null instead of an item.
                    return null;
            }

            if(null != item)
            {
                item.init(configId, serverId, quality, property, type);
            }
            
            return item;
        }

        void init(int _configId, int _serverId, ItemQuality _quality, CDataProperty _property, PackageItemType _type)
        {
            // Overwrites what the base constructor set, replacing its empty CDataProperty with the
            // given property, and always resets fashionStarValue to 0.
            configID = _configId;
            serverID = _serverId;
            fashionStarValue = 0;
            quality = _quality;
            property = _property;
            type = _type;
            
            //预载入本地属性以备后续使用
            GetLocalConfig();
        }

        public CDataProperty GetLocalConfig()
        {
            // Negative config ids return null without a lookup.
            if (configID < 0)
            {
                return null;
            }
            
            return CPropManager.GetLocalProperty(configID);
        }

        public CDataProperty GetNetProperty()
        {
            // Looked up by serverID on every call rather than kept on the item.
            return CPropManager.GetNetProperty(serverID);
        }

        //查看道具是否可用，从本地配置里获取
        public virtual bool IsEnableUsedActivie()
        {
            // True only when the local config exists and its enableUse value is nonzero; a missing
            // value counts as 0.
            CDataProperty pp = CPropManager.GetLocalProperty(configID);
            if (null == pp)
            {
                return false;
            }

            if (pp.GetInt("enableUse", 0) != 0)
            {
                return true;
            }

            return false;
        }

        public virtual bool IsCanSendAsGift()
        {
            // No prop type in this file overrides this, so none can be sent as a gift here.
            return false;
        }
    }

    //===============================================================================================================//
    public class MiscPropItem : CPropItem
    {
        public override void DoUsePropItem()
        {

        }

        public override enumPropType GetPropType()
        {
            // Groups 0, HADA and MISC all end up reporting Misc.
            return enumPropType.enumPropType_Misc;
        }
    }

    //===============================================================================================================//
    public class DancePropItem : CPropItem
    {
        public override void DoUsePropItem()
        {

        }

        public override enumPropType GetPropType()
        {
            // Reported by items created from the ENABLE_USE group.
            return enumPropType.enumPropType_Dance;
        }
    }

    //===============================================================================================================//
    public class InteractionPropItem : CPropItem
    {
        public override void DoUsePropItem()
        {

        }

        public override enumPropType GetPropType()
        {
            // Reported by items created from the INTERACTIVE group.
            return enumPropType.enumPropType_Interaction;
        }
    }

    //===============================================================================================================//
    public class PresentPropItem : CPropItem
    {
        public override void DoUsePropItem()
        {

        }

        public override enumPropType GetPropType()
        {
            // Reported by items created from the FLOWER group.
            return enumPropType.enumPropType_Present;
        }
    }

    //===============================================================================================================//
    public class ActivityPropItem : CPropItem
    {
        public override void DoUsePropItem()
        {

        }

        public override enumPropType GetPropType()
        {
            // Reported by items created from the ACTIVE group.
            return enumPropType.enumPropType_Activity;
        }
    }

    //===============================================================================================================//
    public class PiecePropItem : CPropItem
    {
        public override void DoUsePropItem()
        {

        }

        public override enumPropType GetPropType()
        {
            // Reported by items created from the PIECE group.
            return enumPropType.enumPropType_PIECE;
        }
    }

    //===============================================================================================================//
    public class DrawingPropItem : CPropItem
    {
        public override void DoUsePropItem()
        {

        }

        public override enumPropType GetPropType()
        {
            // Reported by items created from the DRAWING group.
            return enumPropType.enumPropType_DRAWING;
        }
    }
}
