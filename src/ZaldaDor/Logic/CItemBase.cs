/*
 * Holds the data common to an owned item: config id, server id, fashion star value, quality,
 * package type and a CDataProperty bag. The validation and equipState properties read from that
 * bag and fall back to -1 and 0 when the bag is null or lacks the key.
 */
using System;
using UnityEngine;

namespace ZaldaDor.Logic
{
    public class CItemBase
    {
        /// <summary>
        /// The defaults give ids and star value of 0, DEFAULT quality, a new empty property bag and
        /// PackageItemType.Count as the type.
        /// </summary>
        public CItemBase() :
            this(0, 0, 0, ItemQuality.DEFAULT, new CDataProperty(), PackageItemType.Count)
        {
        }

        public CItemBase(int _configId, int _serverId, int _fashionStarValue, ItemQuality _quality, CDataProperty _property, PackageItemType _type)
        {
            m_ConfigID = _configId;
            m_ServerID = _serverId;
            m_FashionStarValue = _fashionStarValue;
            m_Quality = _quality;
            m_Property = _property;
            m_Type = _type;
        }

        /// <summary>
        /// GoldID, DiamondID and ExpID are fixed ids returned as constants.
        /// </summary>
        public static int GoldID
        {
            get
            {
                return 1;
            }
        }

        public static int DiamondID
        {
            get
            {
                return 5;
            }
        }

        public static int ExpID
        {
            get
            {
                return 4;
            }
        }

        public int validation
        {
            get
            {
                // Reads ValidTime, giving -1 for a null property or a missing key.
                return (null != property) ? property.GetInt("ValidTime", -1) : -1;
            }
        }

        public int equipState
        {
            get
            {
                // Reads EquipState, giving 0 for a null property or a missing key.
                return (null != property) ? property.GetInt("EquipState", 0) : 0;
            }
        }

        public int configID
        {
            get
            {
                return m_ConfigID;
            }
            set
            {
                m_ConfigID = value;
            }
        }

        public int serverID
        {
            get
            {
                return m_ServerID;
            }
            set
            {
                m_ServerID = value;
            }
        }

        public int fashionStarValue
        {
            get
            {
                return m_FashionStarValue;
            }
            set
            {
                m_FashionStarValue = value;
            }
        }

        public ItemQuality quality
        {
            get
            {
                return m_Quality;
            }
            set
            {
                m_Quality = value;
            }
        }

        public CDataProperty property
        {
            get
            {
                return m_Property;
            }
            set
            {
                // The setter accepts null, and validation and equipState then return their
                // defaults.
                m_Property = value;
            }
        }

        public PackageItemType type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

        private int m_ConfigID;
        private int m_ServerID;
        private int m_FashionStarValue;
        private ItemQuality m_Quality;
        private CDataProperty m_Property;
        private PackageItemType m_Type;
    }
}
