/*
 * Holds the state of one gift-sending action in a lazily created singleton: the target friend
 * type, user, gift ID, name and count, plus a price cached in one currency. InitUI creates the
 * send window under the UI camera and names it, so GetUI can find it again by that name and
 * DestroyUI can remove it. InitVar resets the selection between uses.
 */
using System;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Logic
{
	public class shopSendGiftTarget
	{
		private shopSendGiftTarget()
		{
			// Starts with enumFriendType_Max and no user or gift. The TargetType setter runs here
			// too, so the changed flag is raised whenever Max differs from the field's default
			// value.
			InitVar(enumFriendType.enumFriendType_Max);
		}

		private static shopSendGiftTarget s_Instance = null;

        // 需要无论何种情况下，都需要查看各种礼物属性，以周知礼物详情
		public static readonly bool s_IsNeedShowAll = true;

		public static shopSendGiftTarget GetInstance()
		{
			if(s_Instance == null)
			{
				s_Instance = new shopSendGiftTarget();
			}

			return s_Instance;
		}

		public GameObject InitUI()
		{
			UnityEngine.Camera uiCrm = CRoot.GetInstance().GetCamera().GetUICamera();
			if(null == uiCrm)
			{
				return null;
			}

			GameObject myObj = GetUI();
			if(null == myObj)
			{
				// The template is loaded only when no instance exists yet, so repeated InitUI
				// calls return the same window.
				GameObject areaTemplate = IResourceManager.GetInstance().GetGameObj("Prefab/Wnd_SendEquip");

				myObj = CMiscHelp.Instantiate(areaTemplate) as GameObject;
				
				myObj.transform.parent = uiCrm.transform;
				myObj.transform.localPosition = new Vector3(0,0,-11);
				myObj.transform.localRotation = Quaternion.identity;
				myObj.transform.localScale = Vector3.one;
				// This name must match the one GetUI searches for; otherwise each InitUI call
				// would create another copy.
				myObj.name = "Wnd_SendEquip";
			}

			return myObj;
		}

		public void DestroyUI()
		{
			GameObject myObj = GetUI();
			if(null != myObj)
			{
				GameObject.Destroy(myObj);
			}
		}

		public GameObject GetUI()
		{
			UnityEngine.Camera uiCrm = CRoot.GetInstance().GetCamera().GetUICamera();
			if(null == uiCrm)
			{
				return null;
			}

			// Transform.Find with a plain name looks only at direct children, which matches the
			// parent set in InitUI.
			Transform myObj = uiCrm.transform.Find("Wnd_SendEquip");
			if(null != myObj)
			{
				return myObj.gameObject;
			}

			return null;
		}

		public void CacheGiftPrice(int price)
		{
			CacheGiftPrice(price, false);
		}

		/// <summary>
		/// Stores the price in one currency and zeroes the other, so afterwards at most one of
		/// PriceGolden and PriceDiamond is nonzero.
		/// </summary>
		public void CacheGiftPrice(int price, bool isDiamond)
		{
			if(true == isDiamond)
			{
				m_PriceGolden = 0;
				m_PriceDiamond = price;
            }
			else
			{
				m_PriceGolden = price;
				m_PriceDiamond = 0;
			}
		}

		public bool CheckSex(int targetSex)
		{
			int fitSex = 0;
			return CheckSex(targetSex, ref fitSex);
		}

		/// <summary>
		/// Reads a sex value for TargetGiftID and shifts it down by one. The gift fits when the
		/// shifted value is 2 or equals targetSex. Example: a stored 3 gives fitSex 2 and fits any
		/// target, while a stored 1 gives 0 and fits only targetSex 0.
		/// </summary>
		public bool CheckSex(int targetSex, ref int fitSex)
		{
			int sex = 0;int cr = 0;int gr = 0;
            CItemManager.GetSubModelInfo(TargetGiftID, ref sex, ref cr, ref gr);

			fitSex = sex - 1;
			if(fitSex == 2 || fitSex == targetSex)
			{
				return true;
			}
			return false;
		}

		public void InitVar(enumFriendType type)
		{
			TargetType = type;
			TargetUserName = string.Empty;
			TargetGiftName = string.Empty;
			TargetGiftID = -1;
			// Writes the field directly, which bypasses the TargetGiftCount setter and its
			// clothing check.
			m_TargetGiftCount = 1;
			TargetUserId = -1L;
		}

		public enumFriendType TargetType
		{
			set
			{
				// Assigning the same type again leaves IsTargetTypeChanged untouched. The flag
				// stays true until a caller clears it.
				if(true == value.Equals(m_TargetType))
				{
					return;
				}
				m_TargetType = value;
				IsTargetTypeChanged = true;
			}
			get
			{
				return m_TargetType;
			}
		}

		public bool IsTargetTypeChanged
		{
			get{return m_IsTargetTypeChanged;}
			set{m_IsTargetTypeChanged = value;}
		}

		public string TargetUserName
		{
            set
            {
				m_TargetUserName = value;
			}

			get
            {
				return m_TargetUserName;
			}
		}

		public string TargetGiftName
		{
			set
            {
				m_TargetGiftName = value;
			}

			get
            {
				return m_TargetGiftName;
			}
		}

		public int TargetGiftID
		{
			set
            {
				m_TargetGiftID = value;
			}

			get
            {
				return m_TargetGiftID;
			}
		}

		public long TargetUserId
		{
			set
			{
				m_TargetUserID = value;
			}
			get
			{
				return m_TargetUserID;
			}
		}

		public int TargetGiftCount
		{
			set
            {
				// Depends on TargetGiftID, so set the gift ID before the count. For clothing the
				// count is forced to 1 whatever value is given.
				if(CShopManager.IsClothing(TargetGiftID))
                {
					m_TargetGiftCount = 1;
                }
                else
                {
			        m_TargetGiftCount = value;
                }
			}

			get
            {
				return m_TargetGiftCount;
			}
		}

		public int PriceGolden
		{
			get{return m_PriceGolden;}
		}

		public int PriceDiamond
		{
			get{return m_PriceDiamond;}
		}

		private enumFriendType m_TargetType;
		private bool m_IsTargetTypeChanged;
		private long m_TargetUserID;
		private string m_TargetUserName;
		private string m_TargetGiftName;
		private int m_TargetGiftID;
		private int m_TargetGiftCount;
		private int m_PriceGolden;
		private int m_PriceDiamond;
    }
}
