/*
 * Places reminder signs on entries of the activity list and removes them when an activity reports
 * back. Sub-types come from the "activity" section of the reminder config and are queued by the
 * inherited OnUpdate. ShowSigns then finds each activity's list row through its detail index,
 * where the base class uses the path table. DeleteSigns maps an activity enum to its fixed config
 * sub-type number and removes that sign locally, without a server request.
 */
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

public class CSignsActivity : CSignsBase
{

    public CSignsActivity()
    {
        _page_type = enumPersonPage.PersonPage_Activity;
        // Fills _signs_data_config from the activity section, so OnUpdate only ever queues
        // sub-types listed there.
        LoadSignsBaseDataConfig("activity");
    }

    public override void ShowSigns()
    {
        if(!IfShowSings())
        {
            return;
        }

		Camera ui_cam = CRoot.GetInstance().GetCamera().GetUICamera();
        if(ui_cam == null)
        {
            return;
        }

        // Walks the queued sub-types; for each one, the config's action field is read as the
        // activity to look up.
        Dictionary<int, int>.Enumerator sub_type = _signs_type_list.GetEnumerator();
        while(sub_type.MoveNext())
		{
            if (!_signs_data_config.ContainsKey(sub_type.Current.Key))
            {
                Debug.Log("\n Reminder Base Config ERROR!!! Not Sub-type ID: " + sub_type.Current.Key.ToString() + "\n");
                // A queued sub-type missing from the config ends the whole pass, so later
                // sub-types wait until the next call.
                return;
            }

            if (_signs_obj_list.ContainsKey(sub_type.Current.Key))
            {
                continue;
            }

            int action = _signs_data_config[sub_type.Current.Key].action_type;
            IActivityDetail detail = CActivityManager.GetInstance().GetActivityDetail((enumActivity)action);
            if(detail == null)
            {
                Debug.Log("\n Reminder Base Config ERROR!!! Please see [Activity] section and check the path_id：" + action);
                // Unlike a config miss, an unknown activity only skips this sub-type.
                continue;
            }
            int index = detail.GetIndex();

            // For example, a detail index of 3 gives .../Controler/item3/bgDisactive under the UI
            // camera.
            string txtPath = "Wnd_Activity/innerList/uiNewServerActivities/Controler/item"+ index + "/bgDisactive";
            List<GameObject> temp_list = new List<GameObject>();
            Transform tranform = ui_cam.transform.FindChild(txtPath);
            if (tranform != null)
            {
                if (tranform.gameObject.activeSelf)
                {
                    GameObject sign = CMessageSignMgr.AddSign(tranform.gameObject,
                        UIWidget.Pivot.Center, new Vector3(-20, -40));
                    temp_list.Add(sign);
                }
            }
            // When the row is missing or hidden, nothing is stored, so IfShowSings still counts
            // the sub-type as unshown and the next pass retries it.
            if (temp_list.Count > 0)
            {
                _signs_obj_list.Add(sub_type.Current.Key, temp_list);
            }
        }
    }

    public override void DeleteSigns(CDataArray data)
    {
        if (null == data)
        {
            return;
        }

        // The first int is the activity, and any value outside the cases below is ignored. Each
        // number is a sub_type key of the activity config; for example, Activity_LoginAward
        // removes sub-type 16.
        int type = data.GetInt(0, 0);
        int sub_type = -1;

        switch ((enumActivity)type)
        {
            case enumActivity.Activity_NewPlayerAward:
                {
                    sub_type = 15;
                }
                break;
            case enumActivity.Activity_FstRechargeAward:
                {
                    sub_type = 14;
                }
                break;
            case enumActivity.Activity_LoginAward:
                {
                    sub_type = 16;
                }
                break;
            case enumActivity.Activity_OnlineAward:
                {
                    sub_type = 17;
                }
                break;
            case enumActivity.Activity_CardAward:
                {
                    sub_type = 19;
                }
                break;
            case enumActivity.Activity_FstWinAward:
                {
                    sub_type = 18;
                }
                break;
            case enumActivity.Activity_LevelAward:
                {
                    sub_type = 22;
                }
                break;
            case enumActivity.Activity_Valentine_Day:
                {
                    sub_type = 23;
                }
                break;
            case enumActivity.Activity_New_Year_Eve:
                {
                    sub_type = 24;
                }
                break;
			case enumActivity.Activity_ComulRecharge:
				{
					sub_type = 39;
				}
				break;
			case enumActivity.Activity_InGuildAward:
				{
					sub_type = 32;
				}
				break;
			case enumActivity.Activity_WinPoint:
				{
					sub_type = 33;
				}
				break;
			case enumActivity.Activity_FashionStar:
				{
					sub_type = 34;
				}
				break;
			case enumActivity.Activity_Compose:
				{
					sub_type = 35;
				}
				break;
			case enumActivity.Activity_Shopping:
				{
					sub_type = 36;
				}
				break;
            case enumActivity.Activity_UpgradeLevelNew:
                {
                    sub_type = 37;
                }
                break;
            case enumActivity.Activity_ItemExchange:
                {
                    sub_type = 40;
                }
                break;
            default:
                return;
        }

        // false: the sign and its queue entry go away locally, and the server is not asked to
        // delete anything.
        DeleteSignObjectBySubtype(sub_type, false);
    }
}
