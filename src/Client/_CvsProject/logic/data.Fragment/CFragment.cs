/*
 * Represents one fragment by its config ID, with a fixed type, a quality, a validation value and a
 * blueprint flag. Count, IconPath and Name are not stored. They are read from CPropManager and
 * CShopManager on each access, so they follow the current inventory and config.
 */
namespace ZaldaDor.Logic
{
    public class CFragment
    {
        private int m_ConfigID;
        private FragmentFixedType m_FixedType;
        private ItemQuality m_Quality;
        private int m_Validation;
        private bool m_IsBlueprint;

        /// <summary>
        /// Uses config ID 0 and the same default validation as the one-argument constructor.
        /// </summary>
        public CFragment() : this(0, 0x3e7)
        {
        }

        public CFragment(int configID) : this(configID, 0x3e7)
        {
        }

        /// <summary>
        /// The fixed type starts as Count, the quality as DEFAULT and the blueprint flag as false.
        /// </summary>
        public CFragment(int configID, int validation)
        {
            this.ConfigID = configID;
            this.FixedType = FragmentFixedType.Count;
            this.Quality = ItemQuality.DEFAULT;
            this.Validation = validation;
            this.IsBlueprint = false;
        }

        /// <summary>
        /// The owned amount, fetched again on every read.
        /// </summary>
        public int Count
        {
            get
            {
                return CPropManager.GetInstance().GetPropAmount(this.ConfigID);
            }
        }

        public string IconPath
        {
            get
            {
                return CShopManager.GetIconPath(this.ConfigID);
            }
        }

        public string Name
        {
            get
            {
                return CPropManager.GetName(this.ConfigID);
            }
        }

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public int FashionStarCount
        {
            get
            {
                return 0;
            }
        }

        public int ConfigID
        {
            get
            {
                return this.m_ConfigID;
            }
            set
            {
                this.m_ConfigID = value;
            }
        }

        public FragmentFixedType FixedType
        {
            get
            {
                return this.m_FixedType;
            }
            set
            {
                this.m_FixedType = value;
            }
        }

        public ItemQuality Quality
        {
            get
            {
                return this.m_Quality;
            }
            set
            {
                this.m_Quality = value;
            }
        }

        public int Validation
        {
            get
            {
                return this.m_Validation;
            }
            set
            {
                this.m_Validation = value;
            }
        }

        public bool IsBlueprint
        {
            get
            {
                return this.m_IsBlueprint;
            }
            set
            {
                this.m_IsBlueprint = value;
            }
        }
    }
}
