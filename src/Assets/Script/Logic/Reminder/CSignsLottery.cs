/*
 * Lottery reminders are never queued or shown. The only active path is DeleteSigns, which ignores
 * its data, removes the Fun resource marker from the main page and asks the server to delete the
 * Chou_Jiang sub-type under main type 8.
 */
using ZaldaDor;
using ZaldaDor.Logic;
using UnityEngine;


public class CSignsLottery : CSignsBase
{
    public CSignsLottery()
    {
        _page_type = enumPersonPage.PersonPage_Lottery;
    }

	public override void OnUpdate (int main_type, int sub_type)
	{
	}

    public override void ShowSigns()
    {
    }
    
	public override void DeleteSigns (CDataArray data)
    {
        CDataArray temp_data = new CDataArray();
        if(null != temp_data)
        {
            temp_data.Push((int)enumFunResource.enumFunRes_Fun);   

            CSignsManager.GetInstance().DeleteSigns(enumPersonPage.PersonPage_Main, temp_data);

			// delete lottery who had keys，send to server
			CSignsManager.GetInstance().RequestForServerToDeleteSigns(8,(int)enumLotteryState.enumLotteryState_Chou_Jiang);
        }
	}

	public override void ClearAllSignsObj ()
	{
        
	}

}
