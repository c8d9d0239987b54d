/*
 * Shopping award activity built on the template's parsing, differing only in its fixed
 * Activity_Shopping id and name.
 */
namespace ZaldaDor.Logic
{
    public class CActivityShoppingAward : CActivityAwardTemplete
    {
        public CActivityShoppingAward()
        {
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_Shopping;
        }

        public override string GetActivityName()
        {
            return "Activity_Shopping_Award";
        }
    }
}
