/*
 * Decodes couple and lover messages, including lover status, couple details, watering results,
 * removal and restore results, gift claims and the love history log. Each message is handed to
 * logicCardManager, CoupleCardManager or CLoveHisManager. Every handler reads its fields in wire
 * order through one incrementing position. The log handler converts each entry's time string into
 * a second count so entries can be sorted oldest first.
 */
using System.Collections;
using System.Collections.Generic;
using ZaldaDor;

using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public static class cbCouple
{
    /// <summary>
    /// Orders history entries by timestamp in ascending order, so earlier entries come first.
    /// </summary>
    private class CCompareTime : IComparer<LoveHisData>
    {
        public int Compare(LoveHisData lhs, LoveHisData rhs)
        {
            if (lhs.timestamp < rhs.timestamp)
                return -1;
            if (lhs.timestamp > rhs.timestamp)
                return 1;
            return 0;
        }
    }

    public static void OnResponseIsLover(CDataArray msg)
    {
        int pos = 0;
        int lover = msg.GetInt(++pos);
        IHelp.GetLogManager().LogConsole("###isLover:" + lover);
        // The lover value is stored, then a refresh flag is raised for whoever polls it.
        logicCardManager.GetInstance().Islover = lover;
        logicCardManager.GetInstance().NeedFreshIsLover = true;
    }

    public static void OnCoupleInfo(CDataArray msg)
    {
        int pos = 0;
        // Needs at least two users; smaller messages are ignored with no effect.
        int num = msg.GetInt(++pos);
        if (num < 2)
            return;
        int Qinmi = msg.GetInt(++pos);
        int QinmiLv = msg.GetInt(++pos);
        int QinmiDayMax = msg.GetInt(++pos);
        int QinmiDay = msg.GetInt(++pos);
        int loverDay = msg.GetInt(++pos);
        string loverDayStr = msg.GetWideStr(++pos);
        int LoveTag = msg.GetInt(++pos);
        long RemoveTime = msg.GetLong(++pos);
        int giftMax = msg.GetInt(++pos);
        int TreeTag = msg.GetInt(++pos);
        int mGiftTag = msg.GetInt(++pos);
        string mGiftInfo = msg.GetWideStr(++pos);
        // The gift string is split on ';' into entries of the form "id|count". At least three
        // entries are needed for the gift parsing below.
        string[] arr = mGiftInfo.Split(';');
        long FirstRemoveUserID = msg.GetLong(++pos);
        int fruit = msg.GetInt(++pos);
        string partnerDay = msg.GetWideStr(++pos);
        CoupleInfo info = new CoupleInfo();
        int tempIndex = 0;
        // The first user fills slot 1 and every later user writes slot 2, so with more than two
        // users the last one ends up in slot 2.
        for (int i = 0; i < num; i++)
        {
            long UserId = msg.GetLong(++pos);
            string Name = msg.GetWideStr(++pos);
            long Photo = msg.GetLong(++pos);
            int Vip = msg.GetInt(++pos);
            int Sex = msg.GetInt(++pos);
            int MemLevel = msg.GetInt(++pos);
            if (tempIndex == 0)
            {
                info.UserId1 = UserId;
                info.Name1 = Name;
                info.Vip1 = Vip;
                info.Photo1 = Photo;
                info.Sex1 = Sex;
                info.MemeberLevel_1 = MemLevel;
                tempIndex = 1;
            }

            else
            {
                info.UserId2 = UserId;
                info.Name2 = Name;
                info.Vip2 = Vip;
                info.Photo2 = Photo;
                info.Sex2 = Sex;
                info.MemeberLevel_2 = MemLevel;
                tempIndex = 1;
            }
        }

        info.LoverLevel = QinmiLv;
        info.Qinmidu = Qinmi;
        info.QinmiduDay = QinmiDay;
        info.QinmiDayMax = QinmiDayMax;
        info.LoveDay = loverDayStr;
        info.LoveTag = LoveTag;
        info.gitfMax = giftMax;
        // The long removal time is narrowed to int when stored.
        info.RemoveTime = (int)RemoveTime;
        info.TreeTag = TreeTag;
        info.FirstRemoveUserId = FirstRemoveUserID;
        info.fruit = fruit;
        info.partnerDay = partnerDay;
        // Gifts are enabled once intimacy reaches the gift threshold, for example 120 against 100
        // gives true.
        if (Qinmi >= giftMax)
        {
            info.mGiftEnable = true;
        }
        else
        {
            info.mGiftEnable = false;
        }
        info.mGiftTag = mGiftTag;// 0未领取 1已经领取
        string[] gift1 = arr[0].Split('|');
        string[] gift2 = arr[1].Split('|');
        string[] gift3 = arr[2].Split('|');
        // Each part is parsed with int.Parse, which throws on text that is not an integer, so both
        // the ID and the count must be present in each of the three entries.
        info.GiftDetail1 = int.Parse(gift1[0]);
        info.num1 = int.Parse(gift1[1]);
        info.GiftDetail2 = int.Parse(gift2[0]);
        info.num2 = int.Parse(gift2[1]);
        info.GiftDetail3 = int.Parse(gift3[0]);
        info.num3 = int.Parse(gift3[1]);


        // The page is switched to the love card before the couple data is set.
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_LoveCard);
        CoupleCardManager.GetInstance().SetCoupleInf(info);
    }

    public static void OnWaterInfo(CDataArray msg)
    {
        int pos = 0;
        int qinmidu = msg.GetInt(++pos);
        int flag = msg.GetInt(++pos);
        int qinmidu_day = msg.GetInt(++pos);//今日已获得亲密度
        int qinmidu_lv = msg.GetInt(++pos);

        // The hint shows the intimacy value through the "couple_tip" template.
        string tipStr = CTextHelp.GetInstance().GetText("couple_tip");
        string strMsg = string.Format(tipStr, qinmidu);
        CMsgManager.GetInstance().PushHint(strMsg, true);

        CoupleCardManager.GetInstance().SetCoupleWater(qinmidu, qinmidu_day, flag, qinmidu_lv);

    }

    public static void OnReliveLoverInfo(CDataArray msg)
    {
        int pos = 0;
        int type = msg.GetInt(++pos);
        int flag = msg.GetInt(++pos);
        int timeDay = msg.GetInt(++pos);
        long userID = msg.GetLong(++pos);
        // Only a flag of 1 has any effect. Type 1 shows the removal hint and type 2 the restore
        // hint; other types show no hint but are still passed on.
        if (flag == 1)
        {
            if (type == 1)//移除
            {
                string tipStr = CTextHelp.GetInstance().GetText("couple_remove");
                CMsgManager.GetInstance().PushHint(tipStr, true);
            }
            else if (type == 2)//恢复
            {
                string tipStr = CTextHelp.GetInstance().GetText("couple_relive");
                CMsgManager.GetInstance().PushHint(tipStr, true);
            }

            CoupleCardManager.GetInstance().ReliveLovers(type, timeDay, userID);
        }
    }

    public static void OnGetGift(CDataArray msg)
    {
        int pos = 0;
        int index = msg.GetInt(++pos);
        CoupleCardManager.GetInstance().GiftResult(index);
    }

    public static void OnLoveLog(CDataArray msg)
    {
        // The layout is a count, then five fields per entry: type, time string, and three string
        // params.
        int i = 0;
        int index = msg.GetInt(++i);
        List<LoveHisData> mList = new List<LoveHisData>();
        for (int j = 0; j < index; j++)
        {
            LoveHisData mData = new LoveHisData();
            int type = msg.GetInt(++i);
            string time = msg.GetWideStr(++i);
            string param1 = msg.GetWideStr(++i);
            string param2 = msg.GetWideStr(++i);
            string param3 = msg.GetWideStr(++i);
            mData.type = type;
            mData.time = time;
            mData.p1 = param1;
            mData.p2 = param2;
            mData.p3 = param3;
            // The entry is added before its timestamp is set; the list holds the same object, so
            // it still receives the value.
            mList.Add(mData);

            // DateTime.Parse follows the current culture and throws if the server time string
            // cannot be parsed.
            System.DateTime startTime = System.DateTime.Parse(time);
            int ts = ConvertDateTimeInt(startTime);
            mData.timestamp = ts;
        }

        // Sorting by the converted seconds puts entries in oldest-first order.
        mList.Sort(new CCompareTime());// 时间戳排序

        // The UI is set up before the sorted list is handed over.
        CLoveHisManager.GetInstance().InitUI();
        CLoveHisManager.GetInstance().SetLoveHisInfo(mList);
    }

    /// <summary>
    /// Returns seconds since the Unix epoch, taking the epoch as local clock time so the result
    /// matches a local parsed time. For example, one hour after the local epoch gives 3600. The
    /// result is truncated to int.
    /// </summary>
    private static int ConvertDateTimeInt(System.DateTime time)
    {
        System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        return (int)(time - startTime).TotalSeconds;
    }
}
