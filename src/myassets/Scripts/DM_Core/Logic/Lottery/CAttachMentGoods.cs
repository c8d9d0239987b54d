/*
 * Holds an item attachment as three ints (ID, count and a validity value) and moves them through a
 * CDataArray.
 */
using System;
using ZaldaDor.Logic;
namespace ZaldaDor.Logic
{
    /// <summary>
    /// 附件贴道具类 继承IAttachMent类
    /// </summary>
    public class CAttachMentGoods : IAttachMent
    {
        // 附件道具ID
        public int m_GoodsID;
        // 附件道具数量
        public int m_Count;
        // 附件道具是否合法
        public int m_Valid;
        // 构造函数
        public CAttachMentGoods()
        {
        }
        // 系列化存储
        public override void Serial(CDataArray data)
        {
            // Deserial reads these back in this same order, so the two methods must change
            // together.
            data.Push((Int32)m_GoodsID);
            data.Push((Int32)m_Count);
            data.Push((Int32)m_Valid);
        }
        // 反系列化读取
        public override void Deserial(CDataArray data, ref int index)
        {
            // Each read first advances the shared index, so three reads leave it on the validity
            // slot.
            m_GoodsID = data.GetInt(++index, -1);
            m_Count = data.GetInt(++index, -1);
            m_Valid = data.GetInt(++index, -1);
        }
    }
}
