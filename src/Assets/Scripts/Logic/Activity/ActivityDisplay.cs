/*
 * Plays the level-up animation tip when the stored level changes. Setting LevelNumber clamps the
 * value, and only a real change runs _OnLevelUp. That method finds or builds the AnimationTips
 * object under the UI camera, informs the user guide and sends the object a show message.
 * DestroyAll removes the object.
 */
using System;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// 动态小TIP管理类（比如升级、升级技能的时候要显示这个效果）
    /// </summary>
    public static class CAniTipManager
    {
		#region member
		public static Boolean IsShowingLevelEffect = false;
        public static Boolean IsShowingExpEffect = false;

        public static int LevelNumber
        {
            get { return s_LevelNumber; }
            // s_LevelNumber starts at 0, so the first assignment that clamps to any other value
            // also counts as a change and plays the tip.
            set { int newNumber = Mathf.Clamp(value, Common.MIN_LEVEL_NUMBER, Common.MAX_LEVEL_NUMBER);
                  if (newNumber != s_LevelNumber)
                  {
                      s_LevelNumber = newNumber;
                      _OnLevelUp();
                  }
            }
        }
        #endregion

		#region private method
		/// <summary>
		///  升级
		/// </summary>
		static void _OnLevelUp()
		{
			UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
			
			if (null == uiCamera)
			{
				// With no UI camera the new level stays stored, but no tip is shown and the guide
				// is not told.
				return;
			}
			Transform tips = uiCamera.transform.Find("AnimationTips");
			if (null == tips)
			{
				GameObject prefObj = IResourceManager.GetInstance().GetGameObj("Prefab/AnimationTips");
				GameObject tipsObj = CMiscHelp.Instantiate(prefObj) as GameObject;
				tipsObj.transform.parent = uiCamera.transform;
				tipsObj.transform.localPosition = new Vector3(0, 0, -15);
				tipsObj.transform.localScale = Vector3.one;
				tipsObj.transform.localRotation = Quaternion.identity;
				// The name must match the Find above so that later level ups reuse this instance
				// instead of creating another one.
				tipsObj.name = "AnimationTips";
				tips = tipsObj.transform;
			}
            UserGuideManager.Instance.SetLevelUp();
            // DontRequireReceiver stops SendMessage from logging an error when no component on the
            // object handles OnShowAnimationTip.
            tips.SendMessage("OnShowAnimationTip", enumTipSign.LevelUp, SendMessageOptions.DontRequireReceiver);
		}
		#endregion

		#region public method
		public static void DestroyAll()
		{
			UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
			
			if (uiCamera != null)
			{
				Transform tips = uiCamera.transform.Find("AnimationTips");
				if (null != tips)
				{
					UnityEngine.Object.Destroy(tips.gameObject);
				}
			}
		}
		#endregion

		#region key member
        private static int s_LevelNumber = 0;
		#endregion
	}
}
