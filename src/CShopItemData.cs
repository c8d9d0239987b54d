/*
 * Plain data holder for one shop item as the cart and the shop config use it; itemServerID is the
 * key that both CShopCartManager and CShopConfig use to find, merge or store entries.
 */
namespace ZaldaDor.Logic
{
public class CShopItemData
{
    //商品的ID（套装，武器 或者 宠物）
    public int modelID;

    //商品在商城表里面的ID（每一个商城表里的ID全局唯一）
    public int itemServerID;

    //商品的价格
    public int itemPrice;

    //购买所用的钻石
    public int itemDiamond;

    //商品的时效
    public int itemLife;

    //商品的Tag
    public ItemTag itemTag;

    //是否已经拥有了商品
    public bool itemOwnd;

    //时装的星级
    public int itemFashion;

    //商品购买(使用)的数量
    public int itemAmount;

    // 是否仅VIP可用
    public bool itemVip;

    //购买限制的获取
    public int buyLimited;

    public ItemQuality qualityLevel;

    public int nleftNum;
    public int nLeftTime;
    public int nStartTime;

    public CShopItemData()
    {
        modelID = 0;
        itemServerID = 0;
        itemPrice = 0;
        itemDiamond = 0;
        itemLife = 0;
        itemTag = ItemTag.COUNT;
        itemOwnd = false;

        itemFashion = 0;

        // Amount starts at 1, so the cart counts a fresh item once when it sums price times
        // amount.
        itemAmount = 1;


        itemVip = false;
        buyLimited = 0;

        qualityLevel = ItemQuality.DEFAULT;

        nleftNum = 0;
        nLeftTime = 0;
        nStartTime = 0;
    }
}
}
