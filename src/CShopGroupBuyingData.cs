/*
 * Plain data holder for one group-buying offer: a config-table index, stock left, time left, join
 * count, gold and gem prices before and after discount, and promotion text.
 */
using System;

namespace ZaldaDor.Logic
{
	public class CShopGroupBuyingData
	{
        //商品配置信息表的索引
        public int nConfigid;

        //库存信息
        public int nLeftNum;

        //进度条
        public int nLeftTime;

        //剩余人数（亲友团的人数）
        public int joinNum;
		
		//原价值（对于不同的时装，折扣不同）
		public int OriginPriceGold;

        //根据不同的时装（或者整套时装进行）
        public int CurPrice;


		public int OriginPriceGem;
		public int CurPriceGem;

        //“开团”期间优惠信息（如部分充值得几倍，加速奖励等等）
        public string discount_info;

        public CShopGroupBuyingData()
        {
            // -1 marks an offer not yet tied to any config entry; every other field starts at zero
            // or empty.
            nConfigid = -1;
            nLeftNum = 0;
            nLeftTime = 0;
            joinNum = 0;
			OriginPriceGold = 0;
			CurPrice = 0;
			OriginPriceGem = 0;
			CurPriceGem = 0;
            discount_info = String.Empty;
        }
	}
}
