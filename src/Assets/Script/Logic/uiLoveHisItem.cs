/*
 * Turns one LoveHisData into a single row: type picks a localized template, p1 to p3 fill its
 * placeholders, and time goes into the second label.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiLoveHisItem : MonoBehaviour
{
    public UILabel mLabel1;
    public UILabel mLabel2;

    public void Init(LoveHisData lhd)
    {
        string str = string.Empty;
        string strText = string.Empty;
        // Types 1 to 7 each use their couple_his_N template; any other type leaves mLabel1 as it
        // was.
        switch (lhd.type)
        {
            case 1:
                str = CTextHelp.GetInstance().GetText("couple_his_1");
                strText = string.Format(str, lhd.p1, lhd.p2);
                mLabel1.text = strText;
                break;

            case 2:
                str = CTextHelp.GetInstance().GetText("couple_his_2");
                strText = string.Format(str, lhd.p1);
                mLabel1.text = strText;
                break;

            case 3:
                str = CTextHelp.GetInstance().GetText("couple_his_3");
                // For type 3, p2 is parsed as a shop item id, so a non-numeric p2 throws
                // FormatException before the label is set; an empty name falls back to showing the
                // raw p2 text.
                string giftName = CShopConfig.GetInstance().GetName(int.Parse(lhd.p2));
                if (giftName == string.Empty)
                {
                    giftName = lhd.p2;
                }
                strText = string.Format(str, lhd.p1, giftName, lhd.p3);
                mLabel1.text = strText;
                break;

            case 4:
                str = CTextHelp.GetInstance().GetText("couple_his_4");
                strText = string.Format(str, lhd.p1);
                mLabel1.text = strText;
                break;

            case 5:
                str = CTextHelp.GetInstance().GetText("couple_his_5");
                // Type 5 uses its template as-is, with no arguments.
                mLabel1.text = str;
                break;

            case 6:
                str = CTextHelp.GetInstance().GetText("couple_his_6");
                strText = string.Format(str, lhd.p1, lhd.p2, lhd.p3);
                mLabel1.text = strText;
                break;

            case 7:
                str = CTextHelp.GetInstance().GetText("couple_his_7");
                strText = string.Format(str, lhd.p1, lhd.p2);
                mLabel1.text = strText;
                break;
        }

        // Set for every type, including unknown ones.
        mLabel2.text = lhd.time;
    }
}
