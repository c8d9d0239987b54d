/// <summary>
/// Plain data for one contribution-shop item; buyNum defaults to 1.
/// </summary>
public class ContriShopItemData
{
    public int id;
    public int needLevel;
    public int needContri;
    public int tag;
    public int leftNum;
    public string time;
    public int buyNum = 1;

    public ContriShopItemData()
    {
    }
}
