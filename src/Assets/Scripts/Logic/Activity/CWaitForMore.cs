/*
 * Activity detail that carries no data: its Deserial reads nothing and always returns true, and
 * only its fixed id and name set it apart.
 */
namespace ZaldaDor.Logic
{
    public class CWaitForMore : IActivityDetail
    {
        public CWaitForMore()
        {
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_WaitForMore;
        }

        protected override bool Deserial(CDataArray msg)
        {
            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_Waite_For_More";
        }
    }
}
