namespace ZaldaDor
{
    public static class GAME
    {
        // Role property "ActionState": interaction state
        public enum ENUM_ACTION_STATE
        {
            action_state_idle = 0,
        }
    }
}
