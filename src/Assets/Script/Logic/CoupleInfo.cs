/*
 * Plain data holder for a pair of users: fields suffixed 1 describe the first, fields suffixed 2
 * the second, and the rest belong to the pair.
 */
using UnityEngine;

public class CoupleInfo
{
    public long UserId1;
    public string Name1;
    public int Vip1;
    public long Photo1;
    public int Sex1;
    public int MemeberLevel_1;

    public long UserId2;
    public string Name2;
    public int Vip2;
    public long Photo2;
    public int Sex2;
    public int MemeberLevel_2;

    public int LoverLevel;
    public int Qinmidu;
    public int QinmiduDay;
    public int QinmiDayMax;
    public string LoveDay;
    public int LoveTag;
    public int gitfMax;
    public int QinmiMax;
    public int RemoveTime;
    public int TreeTag;
    public bool mGiftEnable;
    public int mGiftTag;
    public int num1;
    public int num2;
    public int num3;
    public long FirstRemoveUserId;
    public int fruit;
    public string partnerDay;

    /// <summary>
    /// Each new instance starts with these three ids until a caller overwrites them.
    /// </summary>
    public int GiftDetail1 = 30001;
    public int GiftDetail2 = 30002;
    public int GiftDetail3 = 30003;
}
