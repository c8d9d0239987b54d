using System;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// 获取嘤语多频道相关信息格式
    /// </summary>
    public class CChannelInfo
    {
        /// <summary>
        /// 当前频道标识
        /// </summary>
        public string curChannelId;
        /// <summary>
        /// 当前是用户第几页
        /// </summary>
        public int curPage;
        /// <summary>
        /// 总共最大页数
        /// </summary>
        public int maxPage;
        /// <summary>
        /// 当前频道的聊天用户列表
        /// </summary>
        public System.Collections.Generic.List<string> channelList;

        /// <summary>
        /// Starts with an empty id, zero pages and an empty list, so readers never meet a null
        /// field before the first update.
        /// </summary>
        public CChannelInfo()
        {
            curChannelId = String.Empty;
            curPage = 0;
            maxPage = 0;
            channelList = new System.Collections.Generic.List<string>();
        }
    }
}
