/*
 * Holds a gold-amount attachment and moves it through a CDataArray as a single int.
 */
using ZaldaDor.Logic;
namespace ZaldaDor.Logic
{
    /// <summary>
    /// 附件金币类 继承IAttachMent类
    /// </summary>
    public class CAttachMentGold : IAttachMent
    {
        // 附件金币数量
        public int m_GoldNumber;
        // 构造函数
        public CAttachMentGold()
        {
        }
        // 系列化存储
        public override void Serial(CDataArray data)
        {
            data.Push(m_GoldNumber);
        }
        // 反系列化读取
        public override void Deserial(CDataArray data, ref int index)
        {
            // Pre-increments, so the caller's index, left on the last slot read, moves onto this
            // value's slot and stays there for the next reader.
            m_GoldNumber = data.GetInt(++index, -1);
        }
    }
}
