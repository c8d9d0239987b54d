namespace ZaldaDor.Logic
{
    public static class GameDefine_Globals
    {
        // Role property "IsPVEAward" + section: 0 until the section award is taken
        public enum PveAward_State
        {
            PVE_STATE_ALLREADY_GOT = 1,
        }
    }
}
