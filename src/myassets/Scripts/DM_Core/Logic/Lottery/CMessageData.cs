/*
 * Holds one mailbox message: its header fields, its read and claim flags, and an optional list of
 * IAttachMent objects. A static helper builds the displayed text from the message type, subtype
 * and raw content. It looks up localized strings and, for gifts, the item name from local property
 * data. SetState updates the read or claim flag from a text key. The attachment methods give
 * null-tolerant indexed access to the list.
 */
using System;
using System.Collections.Generic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

namespace ZaldaDor.Logic
{
    // 消息数据类型
    public class CMessageData
    {
        public CMessageData()
        {
        }

        /// <summary>
        /// 消息的头部数据
        /// </summary>
        public enumMessageType m_Type;
        /// <summary>
        /// Starts as the unknown subtype, for which GetDescription returns the raw content
        /// unchanged.
        /// </summary>
        public enumPlayerMessageType m_SubType = enumPlayerMessageType.PlayerMsgType_UnKnown;
        public long m_SenderPhoto;
        public long m_SenderID;
        public string m_SenderName;
        public int m_SenderSex;
        public string m_Title;
        public string m_Description;
        public string m_Time;
        public int m_CharmValue; // database charm value : 0 - 10000
        public int m_MsgID;

        public bool m_HasAttachment = false;
        public bool m_IsReadAlready = false;
        public bool m_IsGetAttachment = false;

        // 附件列表
        List<IAttachMent> m_listAttachMent = null;

        public CMessageData(enumMessageType type, long photoID, long senderID, string senderName, int senderSex, string title, string desc, string time, int charmValue, int messageID,
            bool hasAttachment, bool isRead, bool isReceived)
        {
            m_Type = type;
            m_SenderPhoto = photoID;
            m_SenderID = senderID;
            m_SenderName = senderName;
            m_SenderSex = senderSex;
            m_Title = title;
            m_Description = desc;
            m_Time = time;
            m_CharmValue = charmValue;
            m_MsgID = messageID;
            m_HasAttachment = hasAttachment;
            m_IsReadAlready = isRead;
            m_IsGetAttachment = isReceived;
        }

        /// <summary>
        /// Checks in a fixed order: any message with an attachment, and then any system message,
        /// returns content as is. Only player messages reach the subtype switch, and any other type
        /// gives an empty string.
        /// </summary>
        public static string GetDescription(enumMessageType type, enumPlayerMessageType subType, bool bHasAttachment, string content, string sender_name)
        {
            string desc = string.Empty;
            if (bHasAttachment)
            {
                return content;
            }

            if (enumMessageType.enumMessageType_System == type)
            {
                return content;
            }

            if (enumMessageType.enumMessageType_Player == type)
            {
                switch (subType)
                {
                    case enumPlayerMessageType.PlayerMsgType_Praise:
                        desc = CTextHelp.GetInstance().GetText("messagebox_player_praise");
                        break;

                    case enumPlayerMessageType.PlayerMsgType_Gift:
                        string giftname = "???";
                        // Gift content is comma-separated, with the gift ID first and an optional
                        // count second; Convert.ToInt32 throws a FormatException if either part is
                        // not a number.
                        string[] datas = content.Split(new char[] { ',' });
                        if (null != datas && datas.Length > 0)
                        {
                            int giftID = Convert.ToInt32(datas[0]);
                            if (giftID > 0)
                            {
                                // 如果已经是服务器ID就直接使用，没有的话就服务器ID = 本地ID + 20001
                                CDataProperty propData = CPropManager.GetLocalProperty(giftID > 30000 ? giftID : giftID + 20001);

                                giftname = (null != propData) ? propData.GetWideStr("name", "???") : "???";
                            }

                            // 有些邮件需要将发送文本直接放在content附件中而不是attachment中，兼容处理一下，
                            int num = 1;
                            // Example: "5,3" gives the name of property 20006 plus "X3", "5,0"
                            // keeps num at 1 and gives "X1", and "5" alone adds no suffix; a gift
                            // ID of 0 or less keeps "???".
                            if (datas.Length > 1)
                            {
                                int tempNum = Convert.ToInt32(datas[1]);
                                if (0 != tempNum)
                                {
                                    num = tempNum;
                                }

                                giftname = giftname + "X" + num.ToString();
                            }
                        }
                        desc = CTextHelp.GetInstance().GetText("messagebox_player_give_gift");
                        // The sender name and gift name fill the first and second placeholders of
                        // the localized template.
                        desc = string.Format(desc, sender_name, giftname);
                        break;

                    case enumPlayerMessageType.PlayerMsgType_BeAttention:
                        desc = CTextHelp.GetInstance().GetText("messagebox_player_be_attention");
                        break;

                    case enumPlayerMessageType.PlayerMsgType_BeFriend:
                        desc = CTextHelp.GetInstance().GetText("messagebox_player_be_friend");
                        break;
                    case enumPlayerMessageType.PlayerMsgType_UnKnown:
                        return content;
                    case enumPlayerMessageType.PlayerMsgType_Rename:
                        desc = CTextHelp.GetInstance().GetText("change_name_mail");
                        // The raw content is the only format argument for the rename template.
                        desc = string.Format(desc, content);
                        break;
                }
                ;
            }
            // Player subtypes not handled by the switch leave desc empty, so the caller gets
            // string.Empty.
            return desc;
        }

        public static int GetCharmValue(enumMessageType type, enumPlayerMessageType subtype, string content)
        {
            int nCharm = 0;
            return nCharm;
        }

        #region "附件"

        public int GetAttachmentCount()
        {
            return null != m_listAttachMent ? m_listAttachMent.Count : 0;
        }

        public IAttachMent GetAttachment(int nIndex)
        {
            // Null lists, negative indexes and past-the-end indexes all return null rather than
            // throw.
            if (null == m_listAttachMent || 0 > nIndex || m_listAttachMent.Count <= nIndex)
            {
                return null;
            }
            return m_listAttachMent[nIndex];
        }

        /// <summary>
        /// A null attachment is ignored, while a repeated one is appended again.
        /// </summary>
        public void AddAttachMent(IAttachMent ptr)
        {
            if (null == ptr)
            {
                return;
            }
            if (null == m_listAttachMent)
            {
                m_listAttachMent = new List<IAttachMent>();
            }
            m_listAttachMent.Add(ptr);
        }

        #endregion

        #region "设置状态"

        /// <summary>
        /// Matches the key after lowercasing and trimming, so " Read " works. "receive" sets the
        /// claim flag and "read" the read flag; any other key, or a null or empty one, changes
        /// nothing and returns false.
        /// </summary>
        public bool SetState(string type, bool isHappend)
        {
            if (string.IsNullOrEmpty(type))
            {
                return false;
            }
            switch (type.ToLower().Trim())
            {
                case "receive":
                    m_IsGetAttachment = isHappend;
                    return true;
                case "read":
                    m_IsReadAlready = isHappend;
                    return true;
            }
            return false;
        }

        #endregion
    }
}
