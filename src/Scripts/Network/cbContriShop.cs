/*
 * Decodes the contribution shop reply into header settings and per-item records. Calls to the shop
 * manager must follow a set order: pre-data, UI setup, one SetData per item, then a final Refresh.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Net
{
	public static class cbContriShop
	{
		/// <summary>
		/// The header is shop ID, param, level, item count, and one more value; items follow at
		/// seven fields each.
		/// </summary>
		public static void OnResponseContriShop(CDataArray msg)
		{
			int pos = 0;
			int sid = msg.GetInt (++pos);
			int param1 = msg.GetInt (++pos);
			// A param of -1 is stored as 0.
			if (param1 == -1)
				param1 = 0;

			int level = msg.GetInt (++pos);
			int num = msg.GetInt (++pos);
			int size = msg.GetInt (++pos);

			// Level and param are applied and the UI is set up before any item is added.
			ContriShopManager.GetInstance ().SetPreData (level, param1);
			ContriShopManager.GetInstance ().InitUI ();

			for (int i=0; i<num; i++) {
				int id = msg.GetInt (++pos);
				int needLevel = msg.GetInt (++pos);
				int needContri = msg.GetInt (++pos);
				// Every item field must be read in order, even those not copied into the record,
				// because each read advances pos.
				int maxNum = msg.GetInt(++pos);
				int tag = msg.GetInt (++pos);
				int leftNum = msg.GetInt (++pos);
				string time = msg.GetWideStr (++pos);
				ContriShopItemData mData = new ContriShopItemData ();
				mData.id = id;
				mData.needLevel = needLevel;
				mData.needContri = needContri;
				mData.tag = tag;
				mData.leftNum = leftNum;
				mData.time = time;
				ContriShopManager.GetInstance ().SetData (mData);
			}
			// Refresh runs once, after all items are stored.
			ContriShopManager.GetInstance ().Refresh ();
		}
	}
}
