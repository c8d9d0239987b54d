/*
 * Win point award activity that keeps the template's message parsing and fixes its id to
 * Activity_WinPoint and its name.
 */
namespace ZaldaDor.Logic
{
    public class CActivityWinPointAward : CActivityAwardTemplete
    {
        public CActivityWinPointAward()
        {
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_WinPoint;
        }

        public override string GetActivityName()
        {
            return "Activity_WinPoint_Award";
        }
    }
}
