/*
 * Handles server messages for marriage proposals, wedding candies, marriage tags and blessings,
 * reading each field from the message array by an index that is advanced before every read, so the
 * first field sits at index 1. A proposal shows an accept/cancel box whose answer goes to
 * OnCallBack, which sends message 1514 with 1 for accept or 2 for refuse and clears the shared
 * list of pending proposer names.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

namespace ZaldaDor.Net
{
	public static  class cbMarry
	{
		/// <summary>
		/// Proposer names whose box is already shown; a repeated proposal from a listed name is
		/// ignored until any answer clears the whole list.
		/// </summary>
		private static List<string> mApplyName = new List<string>();
		#region marry messge call back
		public static void OnMarryApply(CDataArray msg)
		{
			// While the "Introduction" level is loaded, the proposal is refused at once through
			// OnCallBack(false), which sends result 2.
			if(Application.loadedLevelName.CompareTo("Introduction") == 0)
			{
				OnCallBack(false,null);
				return;
			}
			int i = 0;
			int timeout = msg.GetInt(++i,0);
			string from = msg.GetWideStr(++i,string.Empty);
			int sex = msg.GetInt(++i,0);
			if(mApplyName.Contains(from))
			{
				return;
			}
			mApplyName.Add(from);
			string msgToBox = string.Empty;
			// A sex value of 0 picks the "marry_apply_male" text; any other value picks the female
			// text.
			if(sex == 0)
			{
				msgToBox = CTextHelp.GetInstance().GetText("marry_apply_male");
			}
			else
			{
				msgToBox = CTextHelp.GetInstance().GetText("marry_apply_female");
			}
			msgToBox = string.Format(msgToBox, from);
			string textTitle = CTextHelp.GetInstance().GetText("marry_notice");
			CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_AcceptCancel, msgToBox, OnCallBack, null, 
				enumMsgBoxCustomKey.MsgBoxKey_Count, timeout, textTitle);
		}

		private static void OnCallBack(bool bConfirmed,CDataArray userData)
		{
			int result = 0;
			mApplyName.Clear();
			if(bConfirmed)
			{
				result = 1;
			}
			else
			{
				result = 2;
			}
			CDataArray msg = new CDataArray();
			msg.Push(1514);
			msg.Push(result);
			Debug.Log("send answer marry apply:" + result);
			msg.Flush();
		}

		public static void OnGiveCandies(CDataArray msg)
		{
			int i = 0;
			long from = msg.GetLong(++i,0);
			int num = msg.GetInt(++i,0);
			if(num > 0)
			{
				CCandyManager.GetInstance().SetGiveNum(num);
				CCandyManager.GetInstance().Changed = true;
			}
		}

		public static void OnRefreshCandies(CDataArray msg)
		{
			int i = 0;
			long from = msg.GetLong(++i,0);
			int maleNum = msg.GetInt(++i,0);
			long to = msg.GetLong(++i,0);
			int femaleNum = msg.GetInt(++i,0);
			// The two counts are summed, so 3 and 2 give 5 candies; a sum of zero or less closes
			// the candy UI instead.
			maleNum = maleNum + femaleNum;
			if(maleNum > 0)
			{
				CCandyManager.GetInstance().SetCandyInfo(maleNum);
				CCandyManager.GetInstance().Changed = true;
			}
			else
			{
				CCandyManager.GetInstance().DestroyUI();
			}
		}

		public static void OnGetCandies(CDataArray msg)
		{
			int i = 0;
			int result = msg.GetInt(++i,0);
			if(result == 1)
			{
				CCandyManager.GetInstance().DestroyUI();
			}
		}

		public static void OnStartMarry(CDataArray msg)
		{
			CMarryListManager.GetInstance().MarryStart = true;
		}
		
		public static void OnRefreshMarryTag(CDataArray msg)
		{
			int i = 0;
			long userId = msg.GetLong(++i, 0);
			int tag = msg.GetInt(++i, 0);
			// Only tags 0, 1 and 2 are stored; other values, and users not found in the friend
			// list, leave the friend data unchanged.
			if(tag < 0 || tag > 2)
			{
				return;
			}
			CFriendInfo info = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Friend,userId);
			if(info == null)
			{
				return;
			}
			info._isLover = tag;
			CFriendManager.GetInstance().SetChanged(true);
		}

		public static void OnResponseBless(CDataArray msg)
		{
			int i = 0;
			int result = msg.GetInt(++i, 0);
			int code = msg.GetInt(++i,0);
			if(code == 1)
			{
				string hint = CTextHelp.GetInstance().GetText("bles_success");
				CMsgManager.GetInstance().PushHint(hint, true);
				CBlessManager.GetInstance().HideDetail();
			}
		}

		public static void OnResponseBlessList(CDataArray msg)
		{
			int i = 0;
			int goalNum = msg.GetInt(++i, 0);
			int code = msg.GetInt(++i, 0);
			List<BlessListData> blessData = new List<BlessListData>();
			// Each entry takes six fields in this order: number, first name, its vip level, second
			// name, its vip level, bless count.
			for(int z = 0; z < goalNum; z++)
			{
				BlessListData temp = new BlessListData();
				int no = msg.GetInt(++i, 0);
				string name1 = msg.GetWideStr(++i,string.Empty);
				int vip1 = msg.GetInt(++i,0);
				string name2 = msg.GetWideStr(++i,string.Empty);
				int vip2 = msg.GetInt(++i,0);
				int bless = msg.GetInt(++i,0);
				temp.no = no;
				temp.name1 = name1;
				temp.vip1 = vip1;
				temp.name2 = name2;
				temp.vip2 = vip2;
				temp.bless = bless;
				blessData.Add(temp);
			}
			CMarryListManager.GetInstance().InitBlessData(blessData, code);
		}
		#endregion
	}
}
