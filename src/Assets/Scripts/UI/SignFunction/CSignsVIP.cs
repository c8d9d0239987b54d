/// <summary>
/// Gives the VIP page no reminders of its own: updates are ignored and ShowSigns does nothing.
/// DeleteSigns ignores its argument, removes the VIP entry from the main page, then calls
/// RequestForServerToDeleteSigns for the VIP main type and the VIP gift sub-type.
/// </summary>
public class CSignsVIP : CSignsBase
{
    public CSignsVIP()
    {
        _page_type = ZaldaDor.Logic.enumPersonPage.PersonPage_VIP;
    }

    public override void OnUpdate(int main_type, int sub_type)
    {
        return;
    }

    public override void ShowSigns()
    {

    }

    /*
     * @brief : delete the sign from this page.
     */
    public override void DeleteSigns(ZaldaDor.CDataArray data)
    {
        ZaldaDor.CDataArray data1 = new ZaldaDor.CDataArray();
        if (null != data1)
        {
            data1.Push((int)SignsMainType.MAIN_TYPE_VIP);
            CSignsManager.GetInstance().DeleteSigns(ZaldaDor.Logic.enumPersonPage.PersonPage_Main, data1);
           
            //Request the server to reset the data.
            CSignsManager.GetInstance().RequestForServerToDeleteSigns(
                (int)SignsMainType.MAIN_TYPE_VIP,
                (int)SignsSubType.SUB_TYPE_VIP_GIFT);
        }
    }

    public override void ClearAllSignsObj()
    {

    }
}
