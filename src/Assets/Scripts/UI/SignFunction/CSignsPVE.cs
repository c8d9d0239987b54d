/// <summary>
/// Keeps configured main types as reminders for the PVE page. Friend-request sub-types are dropped
/// before any check, and a main type is recorded only once. DeleteSigns removes the type read from
/// data and ignores types not present.
/// </summary>
public class CSignsPVE : CSignsBase {
public CSignsPVE()

{

    _page_type = ZaldaDor.Logic.enumPersonPage.PersonPage_PVE;

    LoadSignsBaseDataConfig("pve");

}
public override void OnUpdate(int main_type, int sub_type)
{
    if (sub_type == (int)SignsSubType.SUB_TYPE_FRIEND_REQUEST)
    {
        return;
    }

    if (_signs_data_config.ContainsKey(main_type) == false)
    {
        return;
    }
    // the same type not to signs.
    if (_signs_type_list.ContainsKey(main_type) == true)
    {
        return;
    }
    _signs_type_list.Add(main_type, sub_type);
}

public override void DeleteSigns(ZaldaDor.CDataArray data)
{
    // Check the argument.
    if (null == data)
    {
        return;
    }

    int type = data.GetInt(0, 0);

    if (_signs_type_list.ContainsKey(type) == false)
    {
        return;
    }
    _signs_type_list.Remove(type);
}
}
