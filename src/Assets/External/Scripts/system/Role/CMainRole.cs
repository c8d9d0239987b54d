/*
 * Extends the scene role for the locally controlled player with two jobs. One plays score and
 * result animations. The other reacts to server property updates by forwarding them to currency,
 * energy, customization, activity, recharge, story, wish-fountain and newbie-guide managers.
 * OnNetPropChangeBefore receives the incoming value as newData and mostly pushes it on directly.
 * OnNetPropChangeEnd reads the stored property instead. Both call the base hook first.
 */
using System;

using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;





namespace ZaldaDor.Framework.Scene
{
    public class CMainRole : ISceneRole
    {
        public CMainRole()
        {
        }

        public override enumSceneObjType GetObjType()
        {   //重写场景类型选择
            return enumSceneObjType.SCENE_OBJ_MAIN_ROLE;
        }

        //加入到场景节点上去
        public override void SubmitToScene()
        {
            base.SubmitToScene();
        }

        public override void OnReady()
        {
            base.OnReady();
        }

        public void PlayDanceScoreAnim(int rankLevel)
        {
            // Sex 0 selects the boy clips and any other value the girl clips.
            string animName = (GetSex() == 0) ? "misc/boy/B_Score" : "misc/girl/G_Score";
            rankLevel = Mathf.Clamp(rankLevel, 0, 3);
            // The clamped rank picks a letter suffix: rank 2 gives 'C', so a girl gets
            // "misc/girl/G_ScoreC"; ranks below 0 or above 3 become 'A' or 'D'.
            char suffix = (char)('A' + rankLevel);
            animName += suffix;
            AnimationClip anim = CAnimManager.GetAnimClip(animName);
            if (null != anim)
            {
                // The end time is set just short of the clip length; nothing plays if the clip is
                // not found.
                PlayAnimClip(anim, animName, 1.0f, anim.length - 0.001f, 0f, false, 0f);
            }
        }

        public void PlayDanceScoreAnim(bool bSuccess)
        {
            // The result picks the suffix, e.g. a boy who loses gets "misc/1V1/boy/B_Fail".
            string animName = (GetSex() == 0) ? "misc/1V1/boy/B_" : "misc/1V1/girl/G_";
            animName += bSuccess ? "Win" : "Fail";
            AnimationClip anim = CAnimManager.GetAnimClip(animName);
            if (null != anim)
            {
                PlayAnimClip(anim, animName, 1.0f, anim.length - 0.001f, 0f, false, 0f);
            }
        }
        
        //属性改变函数
        protected override void OnNetPropChangeBefore(string key, CPropData newData)
        {
            base.OnNetPropChangeBefore(key, newData);

            // Each key is tested separately, so one call handles only the branch whose name
            // matches exactly.
            if (String.Compare("GCash", key) == 0)
            {
                CurrencyGetManager.Gold.SetValue(newData.GetInt());
            }
            if (String.Compare("DCash", key) == 0)
            {
                CurrencyGetManager.Diamond.SetValue(newData.GetInt());
            }
            if (String.Compare("Tili", key) == 0)
            {
                CEnergyManager.GetInstance().ResetWaitingSign();
                CurrencyGetManager.Energy.SetValue(newData.GetInt());
            }

            if (String.Compare("DanceShowAction", key) == 0)
            {
                // The equip ID is read from the stored property rather than from newData, and only
                // positive IDs are applied.
                int nNewEquip = GetNetProperty().GetInt("DanceShowAction", -1);
                if (nNewEquip > 0)
                {
                    CCustomizationManager.GetInstance().ChangeEquipState(
                        enumCustomizationType.DanceShowAction, nNewEquip, false);
                }
            }

            if (String.Compare("IsRecharge", key) == 0)
            {
                // Treated as a first recharge only when the stored value is 0, the new value is
                // positive and the first-recharge activity is the current one.
                if (GetNetProperty().GetFloat("IsRecharge", 0).CompareTo(0) == 0 && newData.GetFloat() > 0 && CActivityManager.CurrentActivityID == enumActivity.Activity_FstRechargeAward)
                {
                    // 第一次充值成功则刷新活动数据
                    CActivityManager.GetInstance().RequestActivityDetail(enumActivity.Activity_FstRechargeAward);
                }
            }
        }

        protected override void OnNetPropChangeEnd(string key)
        {
            base.OnNetPropChangeEnd(key);

            if (IsValid())
            {
                // The key is s_EuqipWords followed by "12"; the idle clip is refreshed only in the
                // "Personal" and "waitingRoom" scenes, and Update(0.01f) applies it at once.
                if (key.CompareTo(s_EuqipWords + 12.ToString()) == 0)
                {
                    if (Application.loadedLevelName.CompareTo("Personal") == 0 || Application.loadedLevelName.CompareTo("waitingRoom") == 0)
                    {
                        AnimationClip pPlayAction = CAnimManager.GetAnimClip(GetIdleAnimName());
                        if (null != pPlayAction)
                        {
                            SetIdleAnim(pPlayAction);
                            Update(0.01f);
                        }
                    }
                }
            }
            if (String.Compare("MonthlyCard", key) == 0)
            {
                // A stored value of exactly 1 disables recharge entry 0; any other value enables
                // it again.
                bool bNewHas = (1 == GetNetProperty().GetInt("MonthlyCard", 0));
                if (bNewHas)
                {
                    CRechargeConfig.Disable(0);
                    
                }
                else
                {
                    CRechargeConfig.Enable(0);
                }

                if (CActivityManager.CurrentActivityID == enumActivity.Activity_CardAward)
                {
                    CActivityManager.GetInstance().RequestActivityDetail(enumActivity.Activity_CardAward);
                }
            }
            if (String.Compare("IsRecharge", key) == 0)
            {
                float fLastReCharge = GetNetProperty().GetFloat("IsRecharge", 0);
                // Any positive stored value marks the recharge unit as changed; zero or negative
                // leaves the flag untouched.
                if (fLastReCharge > 0.0f)
                {
                    CRechargeConfig.IsRechargeUnitChange = true;
                }
            }

            if (key.CompareTo("PVEStoryIndex") == 0)
            {
                CPveManager.GetInstance().OnFreshStoryIndex();
            }

            //许愿池稀有道具变更，刷新提示数据
            if (key.CompareTo("DCashTreviCurIndex") == 0)
            {
                CWishFountainMgr.GetInstance().IsLegendItemTimesChanged = true;
            }

            if (key.CompareTo("NewbieGuideStep") == 0)
            {
                // The step is read through IHelp.GetMainRole() and passed with the fixed first
                // argument 10; a missing property gives -1.
                int totalVal = IHelp.GetMainRole().GetNetProperty().GetInt("NewbieGuideStep", -1);
                UserGuideManager.Instance.SetStep(10, totalVal);            
            }
        }
    }

}
