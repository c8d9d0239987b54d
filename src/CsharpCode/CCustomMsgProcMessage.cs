using ZaldaDor.Logic;
namespace ZaldaDor.Net
{
	/// <summary>
	/// Define the message processor for mail system.
	/// </summary>
	public static class CCustomMsgProcMessage
	{
		/// <summary>
		/// Processe the sending-mail-result message from server.
		/// </summary>
		public static void OnSendMailResult(CDataArray msg)
		{
		}
		
		/// <summary>
		/// Processe the new-mail-arrived message from server.
		/// </summary>
		public static void OnNewMailNotify(CDataArray msg)
		{
			CMsgManager.GetInstance().PushHintUseTextHelp("mail_new_arrived", true);
		}
		
		/// <summary>
		/// Processe the mail-list message from server.
		/// Receive mail's simple info.
		/// </summary>
		public static void OnMailListData(CDataArray msg)
		{
			if (null == msg)
			{
				return;
			}
			
			// The header holds the mail type, the total count stored per type, and the number of
			// records that follow in this message.
			int i = 0;
			int mailType = msg.GetInt(++i);
			int messageNum = msg.GetInt(++i);
			int messageCount = msg.GetInt(++i);
		
			for (int j = 0; j < messageCount; ++j)
			{
				CMessageData data = new CMessageData();

				data.m_MsgID = msg.GetInt(++i);
				data.m_SenderName = msg.GetWideStr(++i);
				data.m_SenderID = msg.GetLong(++i);
				data.m_SenderSex = msg.GetInt(++i);
				data.m_SenderPhoto = msg.GetLong(++i);
				data.m_Title = msg.GetWideStr(++i);
				// This field must be read to keep later indices aligned, and it feeds the charm
				// value and the description.
				string fTitle = msg.GetWideStr(++i); //Feature Title
				data.m_Time = msg.GetWideStr(++i);

				int temp = 0;
				temp = msg.GetInt(++i);
				// The flag is inverted: 1 means unread, and any other value means read.
				data.m_IsReadAlready = (temp == 1 ? false : true);
				
				temp = msg.GetInt(++i);
				// Any non-zero value means the mail has an attachment.
				data.m_HasAttachment = (temp == 0 ? false : true);
				
				temp = msg.GetInt(++i);
				// The flag is inverted: 1 means not yet taken.
				data.m_IsGetAttachment = (temp == 1 ? false : true);
				
				data.m_SubType = (enumPlayerMessageType)(msg.GetInt(++i));
				data.m_Type = (enumMessageType)mailType;

				data.m_CharmValue = CMessageData.GetCharmValue((enumMessageType)mailType, data.m_SubType, fTitle);
				data.m_Description = CMessageData.GetDescription((enumMessageType)mailType,data.m_SubType, data.m_HasAttachment, fTitle, data.m_SenderName);
			
				CMessageManager.GetInstance().AddMessage(data);
			}
			
			// Type 1 flags player mail and type 0 flags system mail; other types are still added
			// and counted but raise no flag.
			if (mailType == 1)
			{
				CMessageManager.GetInstance().IsPlayerMsgChanged = true;
			}
			else if (mailType == 0)
			{
				CMessageManager.GetInstance().IsSystemMsgChanged = true;
			}

			CMessageManager.GetInstance().SetMessageTotalCount(mailType, messageNum);
		}
		
		/// <summary>
		/// Processe the send message from server.
		/// Receive mail's detail info.
		/// </summary>
		public static void OnMailInfoData(CDataArray msg)
		{
			if (null == msg)
			{
				return;
			}
			
			int i = 0;
			int msgID = msg.GetInt(++i);
			// The mail is looked up in the system list first, then in the player list.
			CMessageData msgToChanged = CMessageManager.GetInstance().GetMessageByMessageID(enumMessageType.enumMessageType_System, msgID)
				?? CMessageManager.GetInstance().GetMessageByMessageID(enumMessageType.enumMessageType_Player, msgID);
			if (msgToChanged == null)
			{
				IHelp.GetLogManager().LogConsole("[Error]:Can't find mail ID : " + msgID.ToString());
				return;
			}

			//! Set the mail alread reading when received the message.
			msgToChanged.m_IsReadAlready = true;
			// The short description built from the list is replaced by the full text.
			msgToChanged.m_Description = msg.GetWideStr(++i);
			// The attachment block is present only for mails flagged with an attachment.
			if (!msgToChanged.m_HasAttachment)
			{
				return;
			}
			
			int attachmentType = msg.GetInt(++i);
			int propertyNum = msg.GetInt(++i);
			for (int j = 0; j < propertyNum; ++j)
			{
				int propertyType = msg.GetInt(++i);
				IAttachMent pro = IAttachMent.Alloc((AttachmentType)propertyType);
				// An unknown attachment type ends parsing, because its size is unknown and the
				// index cannot be advanced past it; the remaining attachments are skipped.
				if (null == pro)
				{
					return;
				}
				// Deserial advances i past the fields it consumes.
				pro.Deserial(msg, ref i);
				msgToChanged.AddAttachMent(pro);
			}
		}		
		
		/// <summary>
		/// Processe the result-of-deleting-mail message from server.
		/// </summary>
		public static void OnDeleteMailResult(CDataArray msg)
		{	
		}
	}
}
