/*
 * Runs a queue of effects (gold, diamond and energy counters, items, fashion stars, level and
 * gifts) one at a time. CEffectWndManager keeps one object per category in a fixed priority list,
 * and OnUpdate drives it each frame. While a category reports IsOnShow, nothing else starts. After
 * MAX_PLAY_TIME seconds on the same category, that category is told to ForceStop. When nothing is
 * showing, the categories are asked in list order to TryExcute, and the first one that starts
 * showing ends that frame's pass. The state is shared with singleton or static managers, whose
 * flags the categories read and flip.
 */
using System;
using System.Collections.Generic;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using UnityEngine;

namespace ZaldaDor.Logic
{
	/// <summary>
	/// Passes every call to the GetItemWndManager singleton. Its IsItemEffectShowing flag is what
	/// the scheduler polls and what ForceStop clears.
	/// </summary>
	public class CEffectWndCategory_Item: IEffectWndBase
	{
		public CEffectWndCategory_Item() :
			base()
		{
		}

		public override bool IsOnShow()
		{
			return GetItemWndManager.GetInstance().IsItemEffectShowing;
		}
		public override void TryExcute()
		{
			GetItemWndManager.GetInstance().OnTryExecuteHead();
		}
		public override void ForceStop()
		{
			GetItemWndManager.GetInstance().IsItemEffectShowing = false;
		}
	}

	// 货币类
	public class CEffectWndCategory_Currency: IEffectWndBase
	{
		/// <summary>
		/// One instance per currency. m_CurrencyType picks the CurrencyUnit, UI window and message
		/// name returned by the private properties below. Any type other than GOLD, DIAMOND or
		/// ENERGY makes every method do nothing.
		/// </summary>
		public CEffectWndCategory_Currency(enumCurrencyType type)
		{
			m_CurrencyType = type;
		}

		public override bool IsOnShow()
		{
			return (null != Currency && Currency.IsShowing);
		}
		public override void TryExcute()
		{
			// Acts only once the unit flags a change. PreValue holds the value last handed to the
			// display.
			if(null == Currency || (!Currency.IsChanged))
			{
				return;
			}
			
			int nNew = Currency.CurValue;
			int nOld = Currency.PreValue;
			
			// A rise plays the change animation with the gain. For example, PreValue 100 and
			// CurValue 150 give DisplayChangeAni(50, 150).
			if (nOld < nNew)
			{
				Currency.DisplayChangeAni(nNew - nOld, nNew);
				Currency.PreValue = nNew;
				Currency.IsChanged = false;
			}
			else if (null != MonoComponent)
			{
				// A drop or an equal value goes straight to the currency window by SendMessage.
				// For gold, a change from 150 to 120 sends DirectChangeGold with 120, and
				// DontRequireReceiver raises no error if nothing handles it. If the window is not
				// found, IsChanged stays set and the update is retried on a later call.
				if(false == String.IsNullOrEmpty(FunctionName))
				{
					MonoComponent.transform.SendMessage(FunctionName, nNew , SendMessageOptions.DontRequireReceiver);
				}
				
				Currency.PreValue = nNew;
				Currency.IsChanged = false;
			}
		}
		public override void ForceStop()
		{
			if(null != Currency)
			{
				Currency.IsShowing = false;
			}
		}
		
		/// <summary>
		/// Maps the type to the matching static unit on CurrencyGetManager, or null for any other
		/// type.
		/// </summary>
		private CurrencyUnit Currency
		{
			get
			{
				switch(m_CurrencyType)
				{
				case enumCurrencyType.GOLD:
					{
						return CurrencyGetManager.Gold;
					}
				case enumCurrencyType.DIAMOND:
					{
						return CurrencyGetManager.Diamond;
					}
				case enumCurrencyType.ENERGY:
					{
						return CurrencyGetManager.Energy;
					}
				default:
					{
						return null;
					}
				}
			}
		}
		/// <summary>
		/// Finds the currency's window component under the UI camera. Returns null when there is no
		/// UI camera or no such component.
		/// </summary>
		private MonoBehaviour MonoComponent
		{
			get
			{
				UnityEngine.Camera UICamera = IHelp.GetUICamera();
				if(null == UICamera)
				{
					return null;
				}
				
				switch(m_CurrencyType)
				{
				case enumCurrencyType.GOLD:
					{
						return UICamera.transform.GetComponentInChildren<uiMyGoldWnd>();
					}
				case enumCurrencyType.DIAMOND:
					{
						return UICamera.transform.GetComponentInChildren<uiMyDiamondWnd>();
					}
				case enumCurrencyType.ENERGY:
					{
						return UICamera.transform.GetComponentInChildren<uiMyEnergyWnd>();
					}
				default:
					{
						return null;
					}
				}
			}
		}
		/// <summary>
		/// Name of the window method that SendMessage calls to set the value without animation.
		/// </summary>
		private string FunctionName
		{
			get
			{
				switch(m_CurrencyType)
				{
				case enumCurrencyType.GOLD:
					{
						return "DirectChangeGold";
					}
				case enumCurrencyType.DIAMOND:
					{
						return "DirectChangeDiamond";
					}
				case enumCurrencyType.ENERGY:
					{
						return "DirectChangeEnergy";
					}
				default:
					{
						return string.Empty;
					}
				}
			}
		}

		private enumCurrencyType m_CurrencyType;
	}

	/// <summary>
	/// Reacts to the "Fashion" property site by comparing its history length with the last length
	/// seen.
	/// </summary>
	public class CEffectWndCategory_Fashion : IEffectWndBase
	{
		public CEffectWndCategory_Fashion()
			: base()
		{
		}

		public override bool IsOnShow()
		{
			return FashionStarsManager.GetInstance().IsShowingEffect;
		}
		public override void TryExcute()
		{
			CPropertySite site = CPropertySiteManager.GetInstance().FindSite("Fashion");
			if(null != site)
			{
				int nCurCount = site.GetPropHistoryCount();
				// Only a new, non-zero history length triggers work, so calls with no new entry do
				// nothing.
				if (nCurCount > 0 && nCurCount != m_lastFashionSiteCount)
				{	
					m_lastFashionSiteCount = nCurCount;
					// With two or more entries, the latest value goes to IsFashionStarChanged.
					// With a single entry, it only seeds CurrentFashionStar once and plays no
					// effect.
					if(nCurCount >= 2)
					{
						int nCurValue = site.GetPropData(site.GetPropHistoryCount() - 1).GetInt();
						FashionStarsManager.GetInstance().IsFashionStarChanged(nCurValue);
					}
					else if(false == FashionStarsManager.GetInstance().IsInitialized)
					{
						FashionStarsManager.GetInstance().IsInitialized = true;
						FashionStarsManager.GetInstance().CurrentFashionStar = site.GetPropData(site.GetPropHistoryCount() - 1).GetInt();
	                }
				}
			}

		}
		public override void ForceStop()
		{
			FashionStarsManager.GetInstance().IsShowingEffect = false;
		}
		
		/// <summary>
		/// Static, so all instances share the last seen length. The starting value of -1 lets the
		/// first non-empty history count as a change.
		/// </summary>
		private static int m_lastFashionSiteCount = -1;
	}
	
	/// <summary>
	/// Copies the latest "Level" value into CAniTipManager.LevelNumber once the site has at least
	/// two history entries. This happens on every call that reaches it, not only on a change.
	/// </summary>
	public class CEffectWndCategory_Level : IEffectWndBase
	{
		public CEffectWndCategory_Level()
			: base()
		{
		}
		
		public override bool IsOnShow()
		{
			return CAniTipManager.IsShowingLevelEffect;
		}
		public override void TryExcute()
		{
			CPropertySite site = CPropertySiteManager.GetInstance().FindSite("Level");
			if (null != site && site.GetPropHistoryCount() >= 2)
			{
				int nCurValue = site.GetPropData(site.GetPropHistoryCount() - 1).GetInt();
				CAniTipManager.LevelNumber = nCurValue;
			}
			
		}
		public override void ForceStop()
		{
			CAniTipManager.IsShowingLevelEffect = false;
		}
	}
	
	/// <summary>
	/// ForceStop leaves CGiftManager untouched, so a gift effect ends only when CGiftManager.isShow
	/// becomes false.
	/// </summary>
	public class CEffectWndCategory_Gift : IEffectWndBase
	{
		public CEffectWndCategory_Gift()
			: base()
		{
		}
		
		public override bool IsOnShow()
		{
			return CGiftManager.isShow;
		}
		public override void TryExcute()
		{
			CGiftManager.GetInstance().OnTryExecuteHead();
		}
		public override void ForceStop()
		{
		}
	}

	/**
	  	这个类是所有特效窗口的存储类
		所有的特效都必须实现IEffectWndBase接口    
		添加好新的特效类，CManager会调用相应的方法来执行
		类添加进CEffectWndManager就行了 尽量不要修改其它任何逻辑代码
	*/ 
	// 用于所有特效窗口的基类
	public abstract class IEffectWndBase
	{
		protected IEffectWndBase(){}
	
		// 查询当前特效是否在显示，如果不是在显示，那么可以立刻被响应
		public abstract bool IsOnShow();
		// 执行当前特效
		public abstract void TryExcute();
		// 强制停止显示当前特效，针对于某时间内循环不结束的控件，这样将强制进入另一个特效。	
		public abstract void ForceStop();
	}

	public class CEffectWndManager
	{
        /// <summary>
        /// Builds the fixed category list. A category's index is its priority in both passes of
        /// OnUpdate, lowest first.
        /// </summary>
        private CEffectWndManager()
		{
			m_listArray = new List<IEffectWndBase>();
			m_lastPlayedType = -1;
			m_TimeElapsed = 0.0F;
            m_IsPaused = false;

            //这个顺序不能随便改变（执行可能有先后顺序的依赖）
            m_listArray.Add(new CEffectWndCategory_Currency(enumCurrencyType.GOLD) );		
            m_listArray.Add(new CEffectWndCategory_Currency(enumCurrencyType.DIAMOND) );		
            m_listArray.Add(new CEffectWndCategory_Currency(enumCurrencyType.ENERGY) );

            m_listArray.Add(new CEffectWndCategory_Item());

            m_listArray.Add(new CEffectWndCategory_Fashion());
			m_listArray.Add(new CEffectWndCategory_Level() );
			
			m_listArray.Add(new CEffectWndCategory_Gift() );
		}

        private static CEffectWndManager s_instance;

        /// <summary>
        /// Creates the single instance on first call.
        /// </summary>
        public static CEffectWndManager GetInstance()
        {
            if (s_instance != null)
            {
                return s_instance;
            }
            s_instance = new CEffectWndManager();
            return s_instance;
        }

		/// <summary>
		/// While paused, OnUpdate returns at once, so no timer advances and nothing executes.
		/// </summary>
		public void Pause()
        {
            m_IsPaused = true;
		}

		public void Resume()
		{
            m_IsPaused = false;
		}

        public void OnUpdate()
        {
            if (m_IsPaused)
            {
                return;
            }

            // Forgets the current effect once it stops showing, so the next showing one counts as
            // new.
            if (m_lastPlayedType >= 0 && !m_listArray[m_lastPlayedType].IsOnShow())
            {
                m_lastPlayedType = -1;
            }

            // First pass: the lowest-index category that is showing owns the frame. If it was not
            // the last one played, it becomes so, the timer resets, and the frame ends there.
            for (int i = 0; i < m_listArray.Count; ++i)
            {
                if (m_listArray[i].IsOnShow())
                {
                    if (m_lastPlayedType != i)
                    {
                        m_lastPlayedType = i;
                        m_TimeElapsed = 0.0f;
                        return;
                    }

                    // Same category as before: the frame time is added, and the frame ends while
                    // the total stays under MAX_PLAY_TIME. Once the limit is reached, the category
                    // is force-stopped and the scan continues. For example, after 10 s of gold
                    // with energy also showing, energy becomes current in that same frame.
                    m_TimeElapsed += Time.deltaTime;
                    if (m_TimeElapsed < MAX_PLAY_TIME)
                    {
                        return;
                    }
                    else
                    {
                        m_listArray[i].ForceStop();
                    }
                }
            }

            // Second pass, reached only when no category holds the frame. Each category gets
            // TryExcute in order, and the first that begins showing stops the pass.
            for (int i = 0; i < m_listArray.Count; ++i)
            {
                m_listArray[i].TryExcute();

                // break the current wnd(execute the next time)
                if (m_listArray[i].IsOnShow())
                {
                    break;
                }
            }
        }
		
		/// <summary>
		/// Force-stops every category but leaves m_lastPlayedType as it is. The next OnUpdate
		/// resets it if that category no longer shows.
		/// </summary>
		public void ClearAll()
		{
			for(int i = 0; i < m_listArray.Count; ++i)
			{
				m_listArray[i].ForceStop();
			}
		}
		
		// 一次播放特效的最长时间，超过这个时间将强制进入到下一个特效显示
		private static readonly float MAX_PLAY_TIME = 10.0f;
        private List<IEffectWndBase> m_listArray;
		/// <summary>
		/// Index in m_listArray of the effect being timed, or -1 when there is none.
		/// </summary>
		private int m_lastPlayedType;		
		/// <summary>
		/// Seconds the current effect has shown, summed from Time.deltaTime.
		/// </summary>
		private float m_TimeElapsed;
        private bool m_IsPaused;
	}
}
