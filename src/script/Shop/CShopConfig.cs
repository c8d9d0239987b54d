/*
 * Singleton with two lookups. Static per-id data (name, quality, fashion star) comes from the XML
 * text asset requested in the constructor and parsed in OnLoad. Goods entries keyed by
 * itemServerID are added at run time from CShopItemData. Until OnLoad has filled the table, the
 * getters return 0, ItemQuality.DEFAULT or an empty string, the same as for an unknown id.
 */
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace ZaldaDor.Logic
{
public class CShopConfig : ITextBase
{
    private Dictionary<int, GoodsConfig> m_goodsPool;
    private Dictionary<int, StaticConfigUnit> m_Diction;

    private static CShopConfig s_Instance;

    private CShopConfig()
    {
        m_Diction = new Dictionary<int, StaticConfigUnit>();
        m_goodsPool = new Dictionary<int, GoodsConfig>();
        PushTask("text/shopCfg", 0);
    }

    public static CShopConfig GetInstance()
    {
        if (s_Instance != null)
        {
            return s_Instance;
        }

        s_Instance = new CShopConfig();

        return s_Instance;
    }

    public int GetFashionStarValue(int id) 
    {
        StaticConfigUnit node = null;
        if (m_Diction.TryGetValue(id, out node) && null != node) 
        {

            return node.FashionStar;
        }

        return 0;
    }

    public ItemQuality GetQualityLevel(int id) 
    {
        StaticConfigUnit node = null;
        if (m_Diction.TryGetValue(id, out node) && null != node)
        {

            return node.QualityLevel;
        }

        return ItemQuality.DEFAULT;
    }

    public string GetName(int id) 
    {
        // Only clothing names come from this table; other ids read the "name" property from
        // CPropManager, giving an empty string when there is none.
        if (!CShopManager.IsClothing(id)) 
        {
            //武器和宠物名称读取服务器
            var propInfo = CPropManager.GetLocalProperty(id);
            return (null == propInfo ? string.Empty : propInfo.GetWideStr("name", string.Empty));
        }

        StaticConfigUnit node = null;
        if (m_Diction.TryGetValue(id, out node) && null != node)
        {

            return node.Name;
        }

        return string.Empty;
    }
    
    protected override bool OnLoad(TextAsset loadedObj, int UnUsed)
    {
        if (null == loadedObj)
        {
            IHelp.GetLogManager().LogConsole("[Error]:Can't Load ShopConfig File!");
            return false;
        }

        try 
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(loadedObj.text);

            loadedObj = null;

            //添加配置
            XmlNode rootElement = doc;
            // The root is the document's first child taken as an element. If that child is not an
            // element, the null result throws on ChildNodes and the catch below returns false.
            rootElement = rootElement.FirstChild as XmlElement;
            XmlNodeList nodeList = rootElement.ChildNodes;

            if (null == nodeList)
            {
                return false;
            }

            // The old table is cleared only after the text has parsed as XML, so malformed text
            // keeps it; an exception inside the loop leaves it partly filled.
            m_Diction.Clear();

            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlElement rt = nodeList.Item(i) as XmlElement;

                int id = CMiscHelp.GetXmlElemInt(rt, "id", -1);
                // A missing id reads as -1, so it and any id of zero or less are skipped.
                if (0 >= id) 
                {
                    continue;
                }

                StaticConfigUnit node = new StaticConfigUnit();
                node.Name = CMiscHelp.GetXmlElemString(rt, "name");
                // A missing level attribute gives (ItemQuality)1, not the DEFAULT used by
                // StaticConfigUnit; a missing fashion attribute gives 0.
                node.QualityLevel = (ItemQuality)(rt.HasAttribute("level") ? CMiscHelp.GetXmlElemInt(rt, "level", 1) : 1);
                node.FashionStar = (rt.HasAttribute("fashion") ? CMiscHelp.GetXmlElemInt(rt, "fashion", 0) : 0);

                // Indexer assignment, so a repeated id keeps the last element.
                m_Diction[id] = node;
            }

            return true;
        }
        catch 
        {

        }

        // Any exception during parsing is swallowed and reported as false.
        return false;
    }

    public void AddGoodsConfig(CShopItemData itemPtr) 
    {
        // Keyed by itemServerID, replacing any earlier entry; itemAmount is not copied, and
        // GoodsConfig always starts with an amount of 1.
        m_goodsPool[itemPtr.itemServerID] 
            = new GoodsConfig(itemPtr.modelID, itemPtr.itemPrice, itemPtr.itemDiamond,
                              itemPtr.itemLife, itemPtr.itemFashion, itemPtr.itemTag, 
                              itemPtr.itemVip, itemPtr.buyLimited, itemPtr.qualityLevel);
    }

    /// <summary>
    /// Returns null for unknown config ids.
    /// </summary>
    public GoodsConfig GetGoodsConfig(int configId) 
    {
        GoodsConfig item = null;
        if (m_goodsPool.TryGetValue(configId, out item)) 
        {
            return item;
        }

        return null;
    }

    #region 道具配置

    public class GoodsConfig
    {
         public int _modelId;
         public int _price;
         public int _diamond;
         public int _valid;
         public int _fashion;
         public ItemTag _tag;
         public int _amount;
         public bool _onlyForVip;
         public int _buyLimited;
         public ItemQuality _qualityLevel;

          public GoodsConfig(int modelId, int price, int diamond, 
                            int valid, int fashion, ItemTag tag, 
                            bool onlyVip, int buyLimited, ItemQuality level) 
        {
            _modelId = modelId;
            _price = price;
            _diamond = diamond;
            _valid = valid;
            _fashion = fashion;
            _tag = tag;
            _amount = 1;
            _onlyForVip = onlyVip;
            _buyLimited = buyLimited;
            _qualityLevel = level;
        }
    }


    	public class StaticConfigUnit
		{
			public string Name;
			public ItemQuality QualityLevel;
			public int FashionStar;
			
			/// <summary>
			/// Defaults only; OnLoad overwrites all three fields for every loaded id.
			/// </summary>
			public StaticConfigUnit ()
			{
				Name = string.Empty;
				QualityLevel = ItemQuality.DEFAULT;
				FashionStar = 0;
			}
		}
    #endregion
}
}
