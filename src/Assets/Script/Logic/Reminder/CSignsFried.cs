/*
 * Handles reminder signs for the friend page, using the "friend" section of the reminder config.
 * ShowSigns follows the base class with one difference: a sub-type whose UI nodes are not all
 * present and active is dropped, and the server is asked to delete it, where the base class would
 * leave it queued for a retry. DeleteSigns maps a friend list type to its config sub-type and
 * removes that sign with a server request.
 */
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;


public class CSignsFriend : CSignsBase
{
    public CSignsFriend()
    {
        _page_type = enumPersonPage.PersonPage_Friend;
        LoadSignsBaseDataConfig("friend");
    }

    public override void ShowSigns()
    {
        if (!IfShowSings())
        {
            return;
        }

        Camera ui_cam = CRoot.GetInstance().GetCamera().GetUICamera();
        if (ui_cam == null)
        {
            return;
        }
        // Only sub-types queued by the inherited OnUpdate and not yet shown are placed.
        Dictionary<int, int>.Enumerator sub_type = _signs_type_list.GetEnumerator();
        while (sub_type.MoveNext())
        {
            if (!_signs_data_config.ContainsKey(sub_type.Current.Key))
            {
                Debug.Log("\n Reminder Base Config ERROR!!! Not Sub-type ID: " + sub_type.Current.Key.ToString() + "\n");
                return;
            }

            if (_signs_obj_list.ContainsKey(sub_type.Current.Key))
            {
                continue;
            }

            int path_id = _signs_data_config[sub_type.Current.Key].path_id;
            List<CSignsManager.SignPathData> path_data = CSignsManager.GetInstance().GetPathDataByID(path_id);
            if (null == path_data)
            {
                Debug.Log("\n Remidner Path Config Error! Not Path ID: " + path_id.ToString() + "\n");
                return;
            }

            List<GameObject> temp_list = new List<GameObject>();
            for (int index = 0; index < path_data.Count; index++)
            {
                Transform tranform = ui_cam.transform.FindChild(path_data[index].path_name);
                if (tranform != null)
                {
                    if (tranform.gameObject.activeSelf)
                    {
                        GameObject sign = CMessageSignMgr.AddSign(tranform.gameObject,
                            UIWidget.Pivot.Center, path_data[index].position);
                        temp_list.Add(sign);
                    }
                }
            }
            // Partial placement: the new signs are destroyed, the sub-type is unqueued with a
            // server delete request, and the pass ends before the enumerator is advanced again.
            if (temp_list.Count != path_data.Count)
            {
                for (int index = 0; index < temp_list.Count; index++)
                {
                    GameObject.Destroy(temp_list[index]);
                }
                temp_list.Clear();
                DeleteSignObjectBySubtype(sub_type.Current.Key,true);
                return;
            }
            if (temp_list.Count > 0)
            {
                _signs_obj_list.Add(sub_type.Current.Key, temp_list);
            }
        }
    }

	public override void DeleteSigns (CDataArray data)
    {
        if (null == data)
        {
            return;
        }

        // The first int is a friend list type: Fans gives sub-type 2, Focused gives 3 and Friend
        // gives 1; any other value is ignored.
        int type = data.GetInt(0, 0);
        int sub_type = -1;

        switch((enumFriendType)type)
        {
            case enumFriendType.enumFriendType_Fans:
                {
                    sub_type = 2;
                }
                break;
            case enumFriendType.enumFriendType_Focused:
                {
                    sub_type = 3;
                }
                break;
            case enumFriendType.enumFriendType_Friend:
                {
                    sub_type = 1;
                }
                break;
            default:
                return ;
        }

        // true: besides local removal, the server is asked to delete the sign, and the main-page
        // marker goes once nothing is queued.
        DeleteSignObjectBySubtype(sub_type, true);
	}
}
