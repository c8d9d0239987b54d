namespace ZaldaDor
{
    public static class DMDefine
    {
        // Custom message ids of the player card edit
        public enum enumPlayerProperyOpType
        {
            OpType_Replace = 1013,      // replace the card data that follows
        }

        // Card data ids, each followed by its value
        public enum enumPlayerProperyData
        {
            EnumProperty_Description = 1,
            EnumProperty_Sign = 2,
            EnumProperty_Home = 3,
            EnumProperty_CurTitleID = 4,
            EnumProperty_StarSignID = 5,
        }
    }
}
