/*
 * Compose award activity that reuses the template's parsing and storage, fixing only its id to
 * Activity_Compose and its name.
 */
namespace ZaldaDor.Logic
{
    public class CActivityComposeAward : CActivityAwardTemplete
    {
        public CActivityComposeAward()
        {
        }

        public override string GetActivityName()
        {
            return "Activity_Compose_Award";
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_Compose;
        }
    }
}
