using System;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
namespace ZaldaDor.Net
{
	/// <summary>
	/// Define the message processor for Guild system.
	/// </summary>
	public static class CCustomMsgProcGuild
	{
		/// <summary>
		/// Show hint on UI. Error message need process whenver receiving message is failed. 
		/// Pass the message prefix and error code to decide the error message you want to show.
		/// </summary>
		/// <param name="prefix">The prefix of target message.</param>
		/// <param name="errorCode">The specified error code.</param>
		private static void _ShowErrorHint(string prefix, int errorCode)
		{
			// Without a prefix there is no text key to look up, so no hint is shown.
			if (string.IsNullOrEmpty(prefix))
			{
				return;
			}

			// The text key is the prefix followed by the code, e.g. "guild_create_error_" and 3
			// give "guild_create_error_3".
			string common = prefix + errorCode.ToString();
			string str = CTextHelp.GetInstance().GetText(common);
			
			CMsgManager.GetInstance().PushHint(str, false);
		}
		
		/// <summary>
		/// Processes the invitation message when a player is be invited to join in a guild.
		/// Send data to server to accept request.
		/// </summary>
		public static void OnBeInvitedJoinInGuild(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}
			
			// The fields are read in fixed order from index 1 up, because the pre-increment makes
			// the first read index 1; this order must match the server's layout.
			int i = 0;
			int guildId = dataBuffer.GetInt(++i);
			string guildName = dataBuffer.GetWideStr(++i);
			long invitorId = dataBuffer.GetLong(++i);
			string invitorName = dataBuffer.GetWideStr(++i);
			string invitorDuty = dataBuffer.GetWideStr(++i);
			// An invitor with a pending task is ignored, so repeated invitations from one player
			// open only one box.
			if (CGuildManager.GetInstance().InvitorList.IsProcessing(invitorId))
			{
				return;
			}
			
			// The task is registered before any reply, including the automatic refusal below.
			CGuildManager.GetInstance().InvitorList.AddTask(invitorId);
			// When the account does not accept invitations, the invitation is refused at once and
			// no box is shown.
			if (!IHelp.GetAccManager().IfAccept())
			{
				CGuildManager.GetInstance().AckInviteJoinInGuild(false, dataBuffer);
				return;
			}

			string msgToBox = string.Format(CTextHelp.GetInstance().GetText("guild_invitee_response"), 
				invitorName, guildName, invitorDuty);
			// The received buffer is passed as the box's user data, so the accept/cancel callback
			// answers with it.
			CMsgBoxControl.GetInstance().PushUseTextHelp(enumMsgBoxType.enumMsgBox_AcceptCancel, 
				msgToBox, CGuildManager.GetInstance().AckInviteJoinInGuild, dataBuffer,
				enumMsgBoxCustomKey.MsgBoxKey_Guild);
		}

		/// <summary>
		/// Processes the guild list data when received guild infos from server.
		/// Two diffrent kinds: guild list data, search result data.
		/// </summary>
		public static void OnReponseGuildList(CDataArray dataBuffer)
		{			
			if (null == dataBuffer)
			{
				return;
			}
			
			// The message is handled according to the list state; in any other state it is
			// dropped.
			if (CGuildManager.GetInstance().GuildListState == ZaldaDor.Logic.enumGuildListState.GUILD_LIST_PULLLIST)
			{
				CGuildManager.GetInstance().ProcessGuildBaseInfoMessage(dataBuffer);
			}
			else if (CGuildManager.GetInstance().GuildListState == ZaldaDor.Logic.enumGuildListState.GUILD_LIST_SEARCH_RESULT)
			{
				CGuildManager.GetInstance().ProcessResearchResultMessage(dataBuffer);
			}
		}

		/// <summary>
		/// Processes the Message when self's guild infos changed.
		/// </summary>
		public static void OnSelfGuildBaseInfo(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}

			// Sixteen fields are read in wire order, and two of them come from the local clock or
			// filter rather than directly from the buffer.
			int i = 0;
			CGuildData guildInfoData = new CGuildData();
			guildInfoData.GuildID = dataBuffer.GetInt(++i);
			guildInfoData.GuildName = dataBuffer.GetWideStr(++i);
			guildInfoData.PhotoID = dataBuffer.GetLong(++i);
			guildInfoData.CreateDate = dataBuffer.GetWideStr(++i);
			guildInfoData.DistrictID = dataBuffer.GetInt(++i);
			guildInfoData.OwnerName = dataBuffer.GetWideStr(++i);
			guildInfoData.CurMemberCount = dataBuffer.GetInt(++i);
			guildInfoData.MaxMemberCount = dataBuffer.GetInt(++i);
			guildInfoData.GuildLevel = dataBuffer.GetInt(++i);
			guildInfoData.CurLevelExperience = dataBuffer.GetInt(++i);
			guildInfoData.Signature = CSensitiveWordManager.GetInstance().FilterSensitiveWord(dataBuffer.GetWideStr(++i));
			guildInfoData.Notice = CSensitiveWordManager.GetInstance().FilterSensitiveWord(dataBuffer.GetWideStr(++i));
			guildInfoData.DissolveTime = dataBuffer.GetWideStr(++i);
			guildInfoData.CurServerTime = dataBuffer.GetWideStr(++i);
			// This is the local clock at the moment of receipt, stored beside the server time
			// string.
			guildInfoData.CurClientTime = DateTime.Now;
			guildInfoData.UpLevelExperience = dataBuffer.GetInt(++i);
			
			// A freshly built CGuildData would reset IsBeApplying, so the flag is copied from the
			// cached guild when one exists.
			CGuild guild = CGuildManager.GetInstance().GetGuildByID(guildInfoData.GuildID);
			if (guild != null)
			{
				//! Attention: Message OnSelfGuildBaseInfo only process self guild, so restore IsBeApplying is ok.
				guildInfoData.IsBeApplying = guild.Data.IsBeApplying;
			}
			CGuildManager.GetInstance().UpdateGuild(guildInfoData, true);
			
			CGuildManager.GetInstance().IsSelfGuildBaseChanged = true;
			// The other-guild view is flagged only while the player is not in a guild.
			CGuildManager.GetInstance().IsOtherGuildInfoChanged = !CGuildManager.GetInstance().IsAlreayInGuild();
			// Member info is requested only when this guild is the player's own.
			if (CGuildManager.GetInstance().GetSelfGuild() == CGuildManager.GetInstance().GetGuildByID(guildInfoData.GuildID))
			{
				CGuildManager.GetInstance().RequestGuildMemberInfo();	// the own guild's page waits for its members too
			}
		}
		
		/// <summary>
		/// Processes the Message when self's guild member infos changed.
		/// </summary>
		public static void OnSelfGuildMemberInfo(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}
			
			CGuild guild = CGuildManager.GetInstance().GetSelfGuild();
			if (null == guild)
			{
				return;
			}
			
			// The list is cleared first, so each message replaces all members; a count of 0 leaves
			// the list empty.
			guild.ClearMember();
			
			int i = 0;
			int count = dataBuffer.GetInt(++i);
			for (int j = 0; j < count; ++j)
			{
				CMemberData member = new CMemberData();
				member.UserID = dataBuffer.GetLong(++i);
				member.Name = dataBuffer.GetWideStr(++i);
				member.Sex = dataBuffer.GetInt(++i);
				member.Level = dataBuffer.GetInt(++i);
				
				member.Duty = dataBuffer.GetInt(++i);
				member.TitleID = dataBuffer.GetInt(++i);
				member.ConValue = dataBuffer.GetInt(++i);
				// Only 1 counts as true for the three flags; any other value is false.
				member.IsOnline = dataBuffer.GetInt(++i) == 1 ? true : false;
				member.IsConcern = dataBuffer.GetInt(++i) == 1 ? true : false;
				member.VipLevel = dataBuffer.GetInt(++i);
				member.IsSignIn = dataBuffer.GetInt(++i) == 1 ? true : false;
				member.PhotoID = dataBuffer.GetLong(++i);
				
				//! new key.
				member.MemberLevel = dataBuffer.GetInt(++i);
				
				guild.AddMember(member);
			}

			CGuildManager.GetInstance().IsSelfGuildMemberChanged = true;
			
			var camera = CRoot.GetInstance().GetCamera().GetUICamera();
			// DontRequireReceiver keeps the broadcast from logging errors when no UI object
			// handles the message.
			camera.gameObject.BroadcastMessage("OnGuildMemberListInitialized", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Processes the Message when self's guild notice infos changed.
		/// </summary>
		public static void OnSelfGuildNoticeInfo(CDataArray dataBuffer)
		{
			CGuild guild = CGuildManager.GetInstance().GetSelfGuild();
			if (null == dataBuffer || null == guild)
			{
				return;
			}

			// The notice is the only field, at index 1.
			guild.Data.Notice = CSensitiveWordManager.GetInstance().FilterSensitiveWord(dataBuffer.GetWideStr(1));
			CGuildManager.GetInstance().IsSelfGuildBaseChanged = true;
		}

		/// <summary>
		/// Processes the Message when self's guild log infos changed.
		/// </summary>
		public static void OnSelfGuildLogInfo(CDataArray dataBuffer)
		{
		}
		
		/// <summary>
		/// Process message when distrubte right in gulid operation finished.
		/// </summary>
		public static void OnDistributeRightResult(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}
			
			int i = 0;
			int errorCode = dataBuffer.GetInt(++i);
			// For this message 1 means success, while transfer, sign-in and dissolve results use
			// 0.
			if (errorCode == 1)
			{
				// The target id and duty follow only on success.
				long targetId = dataBuffer.GetLong(++i);
				int targetDuty = dataBuffer.GetInt(++i);
				
				CGuildManager.GetInstance().UpdateGuildMemberInfo(targetId, "duty", targetDuty.ToString());
				
				CGuildManager.GetInstance().IsSelfGuildMemberChanged = true;
			}
			else
			{
				_ShowErrorHint("guild_distributeRight_error_", errorCode);
			}
		}
		
		/// <summary>
		/// Process message when requst joining in a guild operation finished.
		/// </summary>
		public static void OnRequestJoinInResult(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}
			
			int i = 0;
			int guildID = dataBuffer.GetInt(++i);
			int errorCode = dataBuffer.GetInt(++i);
			if (errorCode == 1)
			{
				CGuild guild = CGuildManager.GetInstance().GetGuildByID(guildID);
				if (guild != null)
				{
					guild.Data.IsBeApplying = true;
					CGuildManager.GetInstance().UpdateGuild(guild.Data, false);
					
					CGuildManager.GetInstance().IsGuildListChanged = true;
				}
			}
			else
			{
				_ShowErrorHint("guild_requestJoin_error_", errorCode);
			}
		}
		
		/// <summary>
		/// Process message when canceling request operation finished with guild.
		/// </summary>
		public static void OnCancelJoinInResult(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}
			
			int i = 0;
			int guildID = dataBuffer.GetInt(++i);
			int errorCode = dataBuffer.GetInt(++i);
			
			// The applying flag is cleared whatever the error code is, and no hint is shown.
			CGuild guild = CGuildManager.GetInstance().GetGuildByID(guildID);
			if (guild != null)
			{
				guild.Data.IsBeApplying = false;
				CGuildManager.GetInstance().UpdateGuild(guild.Data, false);
				
				CGuildManager.GetInstance().IsGuildListChanged = true;
			}
		}
		
		/// <summary>
		/// Process message when creating guild operation is finished.
		/// </summary>
		public static void OnCreateGuildResult(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}
			
			// Success here is 1.
			int errorCode = dataBuffer.GetInt(1);
			if (errorCode == 1)
			{
				CGuildManager.GetInstance().IsCreateGuildSuccess = true;
			}
			else
			{
				_ShowErrorHint("guild_create_error_", errorCode);
			}
		}
		
		/// <summary>
		/// Process message when expelling member operation is finished.
		/// </summary>
		public static void OnExpelMemberResult(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}

			int i = 0;
			int errorCode = dataBuffer.GetInt(++i);
			if (errorCode == 1)
			{
				long targetId = dataBuffer.GetLong(++i);
				
				CGuildManager.GetInstance().UpdateGuildMemberInfo(targetId, "decrease", string.Empty);
				
				CGuildManager.GetInstance().IsSelfGuildMemberChanged = true;
			}
			else
			{
				_ShowErrorHint("guild_expelMember_error_", errorCode);
			}
		}
		
		/// <summary>
		/// Process message when transfering guild's ownership operation is finished.
		/// </summary>
		public static void OnTransferMasterResult(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}
			
			int i = 0;
			int errorCode = dataBuffer.GetInt(++i);
			// Success here is 0, unlike distribute, request-join, create and expel, which use 1.
			if (errorCode == 0)
			{
				long targetId = dataBuffer.GetLong(++i);
				
				CGuildManager.GetInstance().UpdateGuildMemberInfo(targetId, "transfer", string.Empty);

				CGuildManager.GetInstance().IsSelfGuildBaseChanged = true;
				CGuildManager.GetInstance().IsSelfGuildMemberChanged = true;
				CGuildManager.GetInstance().IsGuildDutyChanged = true;
			}
			else
			{
				_ShowErrorHint("guild_transferMaster_error_", errorCode);
			}
		}
		
		/// <summary>
		/// Process message when request join in the self's guild.
		/// </summary>
		public static void OnRequestJoinInList(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}
			
			CGuild guild = CGuildManager.GetInstance().GetSelfGuild();
			if (null == guild)
			{
				return;
			}
			
			// Old requests are dropped first, so each message replaces the whole request list.
			guild.ClearJoinInRequest();
			int i = 0;
			int count = dataBuffer.GetInt(++i);
			for (int j = 0; j < count; ++j)
			{
				CJoinRequstData request = new CJoinRequstData();
				request.UserID = dataBuffer.GetLong(++i) ;
				request.UserName = dataBuffer.GetWideStr(++i);
				request.UserLevel = dataBuffer.GetInt(++i);
				request.FashionVal = dataBuffer.GetInt(++i);
				request.PopularityVal = dataBuffer.GetInt(++i);
				request.VipLevel = dataBuffer.GetInt(++i);
				
				//! new key.
				request.MemberLevel = dataBuffer.GetInt(++i);
				
				guild.AddJoinInRequest(request);
			}
			
			CGuildManager.GetInstance().IsSelfJoinInRequestChanged = true;
		}
		
		/// <summary>
		/// Processe message when receiving guild's log info.
		/// </summary>
		public static void OnGuildLogList(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}

			CGuild guild = CGuildManager.GetInstance().GetSelfGuild();
			if (null == guild)
			{
				return;
			}
			
			// Old entries are dropped first, so each message replaces the whole log.
			guild.ClearLog();
			int i = 0;
			int count = dataBuffer.GetInt(++i);
			for (int j = 0; j < count; ++j)
			{
				CLogData guildLog = new CLogData();
				
				guildLog.OpType = dataBuffer.GetInt(++i);
				guildLog.OpTime = dataBuffer.GetWideStr(++i);
				guildLog.Operator = dataBuffer.GetWideStr(++i);
				guildLog.Operatee = dataBuffer.GetWideStr(++i);
				guildLog.Params = dataBuffer.GetWideStr(++i);
				
				guild.AddLog(guildLog);
			}

			CGuildManager.GetInstance().IsSelfGuildLogChanged = true;
		}
		
		/// <summary>
		/// Process message when adding contrubution value.
		/// </summary>
		public static void OnAddContributionValue(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}
			
			int i = 0;
			long userId = dataBuffer.GetLong(++i);
			int addValue = dataBuffer.GetInt(++i);

			CGuildManager.GetInstance().UpdateGuildMemberInfo(userId, "add_contribution", addValue.ToString());
			CGuildManager.GetInstance().IsSelfGuildMemberChanged = true;
		}
		
		/// <summary>
		/// Process message when guild's signing info finished.
		/// </summary>
		public static void OnGuildSignInResult(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}

			int i = 0;
			int errorCode = dataBuffer.GetInt(++i);
			// Success is 0; the message carries no user id, so the local role's id is used.
			if (errorCode == 0)
			{
				long userId = IHelp.GetMainRole().GetUserId();
				
				CGuildManager.GetInstance().UpdateGuildMemberInfo(userId, "sign_in_ok", string.Empty);

				CGuildManager.GetInstance().IsSelfGuildMemberChanged = true;
			}
			else
			{
				_ShowErrorHint("guild_signIn_error_", errorCode);
			}
		}
		
		/// <summary>
		/// Process message when accepting or refusing a request finished.
		/// </summary>
		public static void OnJoinRequestProcessResult(CDataArray dataBuffer)
		{			
			if (null == dataBuffer)
			{
				return;
			}
			
			CGuild guild = CGuildManager.GetInstance().GetSelfGuild();
			if (null == guild)
			{
				return;
			}

			int i = 0;
			long userID = dataBuffer.GetLong(++i);
			int errorCode = dataBuffer.GetInt(++i);
			
			// The request is removed whatever the error code is.
			guild.DelJoinInRequest(userID);
			CGuildManager.GetInstance().IsSelfJoinInRequestChanged = true;
		}
		
		/// <summary>
		/// Processes the level up message, update the member limit of guild and show reward.
		/// </summary>
		public static void OnGuildLevelUp(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}
			
			CGuild guild = CGuildManager.GetInstance().GetSelfGuild();
			if (null == guild || null == guild.Data)
			{
				return;
			}

			int i = 0;
			// The four values replace the cached ones in wire order.
			guild.Data.GuildLevel = dataBuffer.GetInt(++i);
			guild.Data.MaxMemberCount = dataBuffer.GetInt(++i);
			guild.Data.CurLevelExperience = dataBuffer.GetInt(++i);
			guild.Data.UpLevelExperience = dataBuffer.GetInt(++i);
			
			CGuildManager.GetInstance().IsSelfGuildBaseChanged = true;
		}
		
		/// <summary>
		/// Process message when requesting dissolution of current gulid is finished.
		/// </summary>
		public static void OnRequestDissolveResult(CDataArray dataBuffer)
		{			
			if (null == dataBuffer)
			{
				return;
			}
			
			CGuild guild = CGuildManager.GetInstance().GetSelfGuild();
			if (null == guild || null == guild.Data)
			{
				return;
			}

			int i = 0;
			int errorCode = dataBuffer.GetInt(++i);
			// Success is 0; the dissolve time and server time follow only then.
			if (errorCode == 0)
			{
				guild.Data.DissolveTime = dataBuffer.GetWideStr(++i);
				guild.Data.CurServerTime = dataBuffer.GetWideStr(++i);
				
				CGuildManager.GetInstance().IsSelfGuildBaseChanged = true;
			}
			else
			{
				_ShowErrorHint("guild_dissolve_error_", errorCode);
			}
		}
		
		/// <summary>
		/// Process message when canceling the dissolution of current gulid is finished.
		/// </summary>
		public static void OnCancelDissolveResult(CDataArray dataBuffer)
		{			
			if (null == dataBuffer)
			{
				return;
			}
			
			CGuild guild = CGuildManager.GetInstance().GetSelfGuild();
			if (null == guild || null == guild.Data)
			{
				return;
			}

			int i = 0;
			int errorCode = dataBuffer.GetInt(++i);
			if (errorCode == 0)
			{
				// Empty strings mark the guild as no longer dissolving.
				guild.Data.DissolveTime = string.Empty;
				guild.Data.CurServerTime = string.Empty;
				
				CGuildManager.GetInstance().IsSelfGuildBaseChanged = true;
			}
			else
			{
				_ShowErrorHint("guild_cancelDissolve_error_", errorCode);
			}
		}
		
		/// <summary>
		/// Called when creating guild conditions arrived.
		/// 1. Create Guild.
		/// 2. Decoration.
		/// </summary>
		public static void OnCreateGuildContion(CDataArray dataBuffer)
		{
			if (null == dataBuffer)
			{
				return;
			}

			int i = 0;
			CGuildManager cgm = CGuildManager.GetInstance();
			int createCondition = dataBuffer.GetInt(++i);
			int decorationMoney = dataBuffer.GetInt(++i);

			// The third value is read inline after decorationMoney, and the change flag is set
			// only when SetCreateCondtion returns true.
			if (cgm.SetCreateCondtion(createCondition, decorationMoney, dataBuffer.GetInt(++i)))
			{
				CGuildManager.GetInstance().IsCreateConditonChanged = true;
			}
		}
	}
}
