/// <summary>
/// Tracks mail reminder sub-types and draws their signs under the UI camera. OnUpdate records each
/// configured sub-type once, keyed by sub-type with its main type as value, and tells
/// CMessageManager which message tab changed. ShowSigns later turns each recorded sub-type into
/// sign objects at its configured paths, kept in _signs_obj_list. DeleteSigns maps a message type
/// back to a sub-type id and removes its signs.
/// </summary>
public class CSignsMail : CSignsBase {
public CSignsMail()

{

    _page_type = ZaldaDor.Logic.enumPersonPage.PersonPage_Message;

    LoadSignsBaseDataConfig("mail");

}
public override void OnUpdate(int main_type, int sub_type)
{
    // Unlike most pages, this one keys by sub_type. Sub-types that are not configured or are
    // already recorded are ignored, so repeats do not re-trigger the page state.
    if (_signs_data_config.ContainsKey(sub_type) == false)
        return;
    if (_signs_type_list.ContainsKey(sub_type) == true)
        return;

    _signs_type_list.Add(sub_type, main_type);
      ZaldaDor.Logic.enumMessageType message_type = ZaldaDor.Logic.enumMessageType.enumMessageType_Count;
    //触发逻辑

    switch ((SignsSubType)sub_type)
    {
        case SignsSubType.SUB_TYPE_PLAYER_MAIL:
            message_type = ZaldaDor.Logic.enumMessageType.enumMessageType_Player;
            break;
        case SignsSubType.SUB_TYPE_SYSTEM_MAIL:
            message_type = ZaldaDor.Logic.enumMessageType.enumMessageType_System;
            break;
        // Other sub-types stay recorded in _signs_type_list but do not change the message page
        // state.
        default:
            return;
    }
   
    ZaldaDor.Logic.CMessageManager.GetInstance().SetPageChangeState(message_type);
}

public override void ShowSigns()
{
    if (IfShowSings() == false)
    {
        return;
    }
   
    UnityEngine.Camera camera = ZaldaDor.CRoot.GetInstance().GetCamera().GetUICamera();
    if (camera == null)
    {
        return;
    }

    // Sub-types that already have sign objects are skipped, so repeated calls only build signs for
    // new entries.
    System.Collections.Generic.Dictionary<int, int>.Enumerator type_it = _signs_type_list.GetEnumerator();
    while (type_it.MoveNext())
    {
        // Check the sub-type.
        if (!_signs_data_config.ContainsKey(type_it.Current.Key))
        {
            UnityEngine.Debug.Log("\n Reminder Base Config ERROR!!! Not Sub-type ID: " + type_it.Current.Key.ToString() + "\n");
            // A missing config stops the whole pass, so later sub-types stay unshown until the
            // next call.
            return;
        }
        // Skip the sub-type whose signs already exist.
        if (_signs_obj_list.ContainsKey(type_it.Current.Key))
        {
            continue;
        }
        // Search the object-list by sub-type.
        int path_id = _signs_data_config[type_it.Current.Key].path_id;
        System.Collections.Generic.List<CSignsManager.SignPathData> path_list = CSignsManager.GetInstance().GetPathDataByID(path_id);
        if (null == path_list)
        {
            UnityEngine.Debug.Log("\n Remidner Path Config Error! Not Path ID: " + path_id.ToString() + "\n");
            return;
        }

        System.Collections.Generic.List<UnityEngine.GameObject> create_objlist = new System.Collections.Generic.List<UnityEngine.GameObject>();
        // Search the path from the current camera.
        for (int i = 0; i < path_list.Count; ++i)
        {
            UnityEngine.Transform trans = camera.transform.FindChild(path_list[i].path_name);
            // A path that does not resolve, or whose object is inactive, yields no sign, and that
            // makes the count check below fail.
            if (null == trans || false == trans.gameObject.activeSelf)
            {
                continue;
            }
            UnityEngine.GameObject sign = ZaldaDor.Logic.CMessageSignMgr.AddSign(trans.gameObject, UIWidget.Pivot.Center, path_list[i].position);

            // Save the create object in the NGUI or the 3D scene.
            create_objlist.Add(sign);
        }
        // "Search the path in NGUI or the 3D scene display the prompt.Error!!!"
        if (create_objlist.Count != path_list.Count)
        {
            // Signs are all-or-nothing. With three paths of which two are found, two signs are
            // created; since 2 != 3, both are destroyed and the sub-type is deleted instead of
            // showing a partial set.
            for (int i = 0; i < create_objlist.Count; ++i)
            {
                UnityEngine.Object.Destroy(create_objlist[i]);
            }
            create_objlist.Clear();
            // Search from the current page and can't show the type, then deleted the sub-type.
            DeleteSignObjectBySubtype(type_it.Current.Key, true);
            // Just search from the current page.
            return;
        }
        else if (create_objlist.Count != 0)
        {
            _signs_obj_list.Add(type_it.Current.Key, create_objlist);
        }
    }
}
public override void DeleteSigns(ZaldaDor.CDataArray data)
{
    // Check the argument.
    if (null == data)
    {
        return;
    }

    int type = data.GetInt(0, 0);
    int deletetype = -1;
    // System mail maps to sub-type id 4 and player mail to 5. Any other value leaves signs
    // untouched.
    switch ((ZaldaDor.Logic.enumMessageType)type)
    { 
        case ZaldaDor.Logic.enumMessageType.enumMessageType_System:
            deletetype = 4;
            break;
        case ZaldaDor.Logic.enumMessageType.enumMessageType_Player:
            deletetype = 5;
            break;
        default:
            return;
    }

    DeleteSignObjectBySubtype(deletetype, true);
}
}
