/*
 * Package states: None is -1, then Waitting, Running, Success and Failed run 0 to 3.
 */
namespace ZaldaDor.Framework.Package
{
    public enum enumPackageState
    {
        enumPackageState_None = -1,
        enumPackageState_Waitting = 0,
        enumPackageState_Running = 1,
        enumPackageState_Success = 2,
        enumPackageState_Failed = 3
    }
}
