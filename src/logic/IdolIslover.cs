namespace ZaldaDor.Logic
{
    // The lover state logicCardManager.Islover keeps as an int (cbCouple.OnResponseIsLover).
    public struct IdolIslover
    {
        public const int NotIdol = 0;   //no lover
        public const int HadIdol = 1;   //lovers
        public const int IsIdols = 2;   //partners (married)

        private int m_Value;

        public static implicit operator IdolIslover(int value)
        {
            IdolIslover ret;
            ret.m_Value = value;
            return ret;
        }

        public static implicit operator int(IdolIslover lover)
        {
            return lover.m_Value;
        }
    }
}
