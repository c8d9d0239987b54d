/*
 * Forwards incoming activity messages (activity details, award claim results, the activity list
 * and gift code settings) unchanged to the shared activity manager singleton, which parses and
 * applies them.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Plugin;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Net
{
   public static class cbActivity
   {
      /// <summary>
      /// No fields are read here, so the message layout is defined only by the matching manager
      /// method.
      /// </summary>
      public static void FreshActivityDetail(CDataArray msg)
      {
         //返回活动详情
         CActivityManager.GetInstance().FreshActivityDetail(msg);
      }

      public static void AcceptAwardResult(CDataArray msg)
      {
         //返回领取奖品的结果
         CActivityManager.GetInstance().AcceptAwardResult(msg);
      }

      public static void FreshActivityList(CDataArray msg)
      {
         //刷新可见且进行中的活动
         CActivityManager.GetInstance().FreshActivityList(msg);
      }

      public static void FreshGiftConfig(CDataArray msg)
      {
         //刷新礼品码配置
         CActivityManager.GetInstance().FreshGiftConfig(msg);
      }
    }
}
