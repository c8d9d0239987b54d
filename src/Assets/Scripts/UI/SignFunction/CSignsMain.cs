/// <summary>
/// Keeps the set of configured main types that should show a reminder on the main page. OnUpdate
/// adds a configured main type once, and DeleteSigns removes the type read from data; unknown types
/// are ignored.
/// </summary>
public class CSignsMain : CSignsBase {
public CSignsMain()

{

    _page_type = ZaldaDor.Logic.enumPersonPage.PersonPage_Main;

    LoadSignsBaseDataConfig("main");

}
public override void OnUpdate(int main_type, int sub_type)
{
    if (_signs_data_config.ContainsKey(main_type) == false)
        return;
    if (_signs_type_list.ContainsKey(main_type) == true)
        return;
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
