namespace ZaldaDor.Logic
{
    // CStateManager.ChangeMainRoleState 的操作: 1 进入状态, 0 结束
    public enum ChangeState
    {
        ChangeState_Over = 0,
        ChangeState_Begin = 1,
    }
}
