/*
 * Turns an achievement-page update into a one-shot removal of the achievement marker on the main
 * page. OnUpdate only raises a flag, and the next ShowSigns clears it and asks the sign manager to
 * delete that marker. DeleteSigns and ClearAllSignsObj are overridden as empty, so the base
 * clearing never runs.
 */
using ZaldaDor;
using ZaldaDor.Logic;
using UnityEngine;


public class CSignsAchievement : CSignsBase
{
    bool _is_down;

    public CSignsAchievement()
    {
        _page_type = enumPersonPage.PersonPage_Achievement;
        _is_down = false;
    }

	public override void OnUpdate (int main_type, int sub_type)
	{
        if(main_type == (int)enumPersonPage.PersonPage_Achievement)
        {
            _is_down = true;
        }
	}

    public override void ShowSigns()
    {
        if(!_is_down)
        {
            return;
        }
        _is_down = false;
        CDataArray data = new CDataArray();
        if(null != data)
        {
            data.Push((int)enumPersonPage.PersonPage_Achievement);
            CSignsManager.GetInstance().DeleteSigns(enumPersonPage.PersonPage_Main,data);
        }
    }
    
	public override void DeleteSigns (CDataArray data)
	{
        
	}

	public override void ClearAllSignsObj ()
	{
        
	}

}
