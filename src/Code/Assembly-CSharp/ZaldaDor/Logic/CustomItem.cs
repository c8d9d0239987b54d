/*
 * Describes one customizable item: its price in gold and diamonds, its restrictions, and the local
 * player's ownership and equip state.
 */
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Logic
{
    public class CustomItem
    {
        public int      ID = -1;
        public string   Name = string.Empty;
        public int      Gold = 0;
        public int      Diamond = 0;
        public int      FixedSex = 0;
        public int      Validation = 0;
        public int      VipLevel = -1;
        public bool     IsOwned = false;
        public bool     IsEquiped = false;
        public long     RemainderTime = 0;

        /// <summary>
        /// Returns false for null. Only the catalog fields are compared: ID, Name, prices,
        /// FixedSex, Validation and VipLevel. IsOwned, IsEquiped and RemainderTime are ignored, so
        /// an owned and an unowned copy of the same item compare equal.
        /// </summary>
        public bool IsEqual(CustomItem another)
        {
            if (another == null)
            {
                return false;
            }

            return (ID == another.ID && Name == another.Name && Gold == another.Gold && Diamond == another.Diamond && FixedSex == another.FixedSex && Validation == another.Validation && VipLevel == another.VipLevel);
        }

        public override string ToString()
        {
            return string.Format("ID:{0}, Name:{1}, Gold:{2}, Diamond:{3}, FixedSex:{4}, Validation:{5}, VipLevel:{6}, IsOwned:{7}, IsEquiped:{8}, RemainderTime:{9}", 
                ID, Name, Gold, Diamond, FixedSex, Validation, VipLevel, IsOwned ? "true" : "false", IsEquiped ? "true" : "false", RemainderTime);
        }
    }
}
