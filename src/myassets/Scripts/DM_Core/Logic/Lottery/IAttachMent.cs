/*
 * Abstract base for mail attachments that write themselves to and read themselves from a
 * CDataArray, with a factory that picks the subclass by attachment type.
 */
using System;
using ZaldaDor.Logic;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// 附件类虚基类 附件（金币，材料，装备）
    /// </summary>
    public abstract class IAttachMent
    {
        // 系列化存储
        public abstract void Serial(CDataArray data);

        // 反系列化读取
        public abstract void Deserial(CDataArray data, ref int index);

        // 构造函数
        protected IAttachMent()
        {
        }

        // 根据附件类型创建附件
        public static IAttachMent Alloc(AttachmentType Type)
        {
            // Any type besides goods and gold returns null, so callers must check the result
            // before calling Deserial.
            switch (Type)
            {
                case AttachmentType.TYPE_GOODS:
                    return new CAttachMentGoods();
                case AttachmentType.TYPE_GOLD:
                    return new CAttachMentGold();
                default: break;
            }
            return null;
        }
    }
}
