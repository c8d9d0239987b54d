/// <summary>
/// Clears the main page's wish reminder when the wish page shows. OnUpdate sets _is_down for the
/// wish main type; the next ShowSigns resets it and asks CSignsManager to delete MAIN_TYPE_WISH
/// from the main page, so each update causes at most one deletion. The page holds no signs of its
/// own.
/// </summary>
public class CSignsWish : CSignsBase
{
    private bool _is_down;
    public CSignsWish()
    {
        _page_type = ZaldaDor.Logic.enumPersonPage.PersonPage_Wish;
        _is_down = false;
    }

    public override void OnUpdate(int main_type, int sub_type)
    {
        if (main_type == (int)SignsMainType.MAIN_TYPE_WISH)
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

        // Delete the main page ->wish object sign.
        ZaldaDor.CDataArray data = new ZaldaDor.CDataArray();
        if (null != data)
        {
            data.Push((int)SignsMainType.MAIN_TYPE_WISH);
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
