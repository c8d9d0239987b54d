/*
 * Passes the whole reward-list message to CTopRewardManager without reading any field here.
 */
using ZaldaDor.Framework;
using ZaldaDor.Logic;

namespace ZaldaDor.Net
{
    public static class cbTopRewardList
    {
        public static void RefreshRewardList(CDataArray data)
        {
            CTopRewardManager.GetInstance().PushRewardsList(data);
        }
    }
}
