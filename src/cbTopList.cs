/*
 * Passes the whole top-list message to CTopListManager, which does all the parsing.
 */
using ZaldaDor;
using ZaldaDor.Logic;
namespace ZaldaDor.Net
{
    public static class CCustomMsgProcTopList
    {
        public static void OnFreshTopList(CDataArray data)
        {
            CTopListManager.GetInstance().PushList(data);
        }
    }
}
