/*
 * Fashion star award activity: parsing and storage come from the template, with the id fixed to
 * Activity_FashionStar and its own name.
 */
namespace ZaldaDor.Logic
{
    public class CActivityFashionStarAward : CActivityAwardTemplete
    {
        public CActivityFashionStarAward()
        {
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_FashionStar;
        }

        public override string GetActivityName()
        {
            return "Activity_FashionStar_Award";
        }
    }
}
