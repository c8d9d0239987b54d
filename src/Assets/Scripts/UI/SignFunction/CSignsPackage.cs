/// <summary>
/// Clears the main page's package reminder when the package page shows. OnUpdate sets _is_down for
/// the package main type; the next ShowSigns resets it and asks CSignsManager to delete
/// MAIN_TYPE_PACKAGE from the main page, so each update causes at most one deletion. The page holds
/// no signs of its own.
/// </summary>
public class CSignsPackage : CSignsBase
{
    private bool _is_down;
    public CSignsPackage()
    {
        _page_type = ZaldaDor.Logic.enumPersonPage.PersonPage_MyPackage;
        _is_down = false;
    }

    public override void OnUpdate(int main_type, int sub_type)
    {
        if (main_type == (int)SignsMainType.MAIN_TYPE_PACKAGE)
        {
            _is_down = true;
        }
    }

    public override void ShowSigns()
    {
        if (false == _is_down)
        {
            return;
        }
        _is_down = false;

        // Delete the main page ->package object sign.
        ZaldaDor.CDataArray data = new ZaldaDor.CDataArray();
        if (null != data)
        {
            data.Push((int)SignsMainType.MAIN_TYPE_PACKAGE);
            CSignsManager.GetInstance().DeleteSigns(ZaldaDor.Logic.enumPersonPage.PersonPage_Main, data);
        }
    }

    public override void DeleteSigns(ZaldaDor.CDataArray data)
    {

    }

    public override void ClearAllSignsObj()
    {

    }
}
