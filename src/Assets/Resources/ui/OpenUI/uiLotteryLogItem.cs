/*
 * Fills one row of the lottery win log: SetItem first clears the row with Init and then sets the
 * player name, tinted by sex, a VIP badge for levels 1 to 9, and a text built from the
 * "LotteryInfoDesc" template with the item name.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiLotteryLogItem : MonoBehaviour
{
    public UILabel  _usr_name;
    public UISprite _vip_level;
    public UILabel  _info_desc;
    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {


    }

    void Init()
    {
        //有可能是服务器未知道的角色名
        _usr_name.text = string.Empty;
        _info_desc.text = string.Empty;
        _vip_level.gameObject.SetActive(false);
    }

    public void SetItem(string name, int sex, int vip, string item_name)
    {
        // Clearing first matters because list rows are reused, and an empty name or an
        // out-of-range VIP level would otherwise keep the previous entry's values.
        Init();
        if (!string.IsNullOrEmpty(name))
        {
            _usr_name.text = name;
            _usr_name.color = CMiscHelp.GetRoleNameColor(0, false, sex);
        }

        // Levels 0 and 10 or higher leave the badge hidden.
        if (vip > 0 && vip < 10)
        {
            _vip_level.gameObject.SetActive(true);
            CVipManager.SetVipLevel(_vip_level, vip);
            CMiscHelp.AdjustVipPosition(_usr_name, _vip_level.gameObject);
        }
        string str = CTextHelp.GetInstance().GetText("LotteryInfoDesc");
        _info_desc.text = string.Format(str, item_name);
    }
}
