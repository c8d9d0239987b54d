/*
 * Forwards three kinds of incoming achievement data unchanged to the shared achievement data
 * manager singleton, which does all parsing and storage.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Plugin;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Net
{
   public static class cbAchievement
   {
      /// <summary>
      /// Each handler passes the whole message through, so the manager reads its own field
      /// positions.
      /// </summary>
      public static void OnFreshAchList(CDataArray msg)
      {
         //刷新成就列表
         CAchievementDataMgr.GetInstance().FreshAchItemList(msg);
      }
      public static void OnFreshProgress(CDataArray msg)
      {
         //刷新成就进度
         CAchievementDataMgr.GetInstance().FreshAchProgress(msg);
      }
      public static void OnFreshDetail(CDataArray msg)
      {
         //刷新成就详情
         CAchievementDataMgr.GetInstance().FreshAchDetailData(msg);
      }
   }
}
