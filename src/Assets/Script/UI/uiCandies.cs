using UnityEngine;
using ZaldaDor.Logic;

// The wedding candies in the marriage room: shows how many are left and takes some on a click.
public class uiCandies : MonoBehaviour
{
    public UILabel m_LabelNum;

    void OnEnable()
    {
        FreshNum();
    }

    //cbMarry marks a new count as Changed; the room shows this window on it.
    void Update()
    {
        if (CCandyManager.GetInstance().Changed)
        {
            CCandyManager.GetInstance().Changed = false;
            FreshNum();
        }
    }

    void FreshNum()
    {
        if (null != m_LabelNum)
        {
            m_LabelNum.text = CCandyManager.GetInstance().GetNum().ToString();
        }
    }

    void OnClick()
    {
        CCandyManager.GetInstance().GetCandy();
    }
}
