/*
 * Displays one entry of the shop cart, found by its index in CShopCartManager. Static fields such
 * as price and fashion level are filled once per index. Every frame the item is checked again, the
 * icon keeps loading until it arrives, and the highlight is dropped when the manager's active
 * index moves elsewhere. A click on a clothing item selects it and dresses the shop model; a click
 * on another item opens the amount window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class ScenePersonalShopCartItem : MonoBehaviour
{
    //物品展示
    public UILabel m_LabelPrice;
    public UILabel m_LabelName;
    public UILabel m_LabelAmount;
    public UISprite m_FashionSprite;
    public UITexture m_TextureICON;
    public UISprite m_SpriteBG;
    public UISprite m_CashIcon;
    public GameObject m_ShopCartBtn;
    public GameObject m_UIRoot;
    public GameObject m_FashionTag;

    //数据
    private int m_Index;
    private bool m_IconDone;
    private bool m_bMyActive;

    ///////////////////////////////////////////////////////////
    //框架函数
    void Awake()
    {
        m_Index = -1;
        m_IconDone = false;
        m_bMyActive = false;
    }

    /// <summary>
    /// Resets the icon state for the new index, fills the fixed fields, and then runs Update at
    /// once so the first frame already shows content.
    /// </summary>
    public void SetShopCartIndex(int index)
    {
        m_Index = index;
        m_IconDone = false;

        OnFillUI();
        m_TextureICON.gameObject.SetActive(false);
        m_ShopCartBtn.SetActive(false);
        Update();
    }

    /// <summary>
    /// A null cart entry hides the whole root each frame, which covers indices that were removed or
    /// are out of range.
    /// </summary>
    void Update()
    {
        CShopItemData destData = CShopCartManager.GetInstance().GetItem(m_Index);
        if (null == destData)
        {
            m_UIRoot.SetActive(false);
            return;
        }

        m_UIRoot.SetActive(true);

        //道具显示名称
        if (!CShopManager.IsClothing(destData.modelID) && string.IsNullOrEmpty(m_LabelName.text) && (null != CPropManager.GetLocalProperty(destData.modelID)))
        {
            // OnFillUI blanks the name for non-clothing items, so this lookup runs while the label
            // is empty and stops once the name has been set.
            m_LabelName.text = CPropManager.GetLocalProperty(destData.modelID).GetWideStr("name", " ");
        }

        //道具数量 和时装显示冲突 道具不显示时装标记
        if (!CShopManager.IsClothing(destData.modelID))
        {
            // Non-clothing items hide the fashion tag that OnFillUI turned on and show the amount
            // instead; for example, an amount of 3 displays "X3".
            m_FashionTag.SetActive(false);
            
            //修改道具数量显示
            m_LabelAmount.text = "X" + destData.itemAmount;
            m_LabelAmount.gameObject.SetActive(true);
        }
        
        // Only a cell that highlighted itself reverts, and it reverts once another index becomes
        // active in the manager.
        if (m_bMyActive && (CShopCartManager.GetInstance().GetActiveIndex() != m_Index) )
        {
            m_bMyActive = false;
            m_SpriteBG.spriteName = "itemBackground";
            // The scale is the sprite's inner UV fraction times the atlas size in pixels; for
            // example, 0.25 of a 512-pixel atlas gives 128.
            m_SpriteBG.transform.localScale = new Vector3(m_SpriteBG.innerUV.width * m_SpriteBG.atlas.texture.width, m_SpriteBG.innerUV.height * m_SpriteBG.atlas.texture.height, 1.0f);
        }

        if (m_IconDone == false)
        {
            string path = CShopManager.GetIconPath(destData.modelID);
            UnityEngine.Object clonedObj = IResourceManager.GetInstance().CreateResource(path, true);
            // While the icon resource is unavailable, a wait texture spins and the load is retried
            // on the next frame.
            if (null == clonedObj)
            {
                //下载图片显示
                Texture2D wait = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
                if (null != wait)
                {
                    m_TextureICON.mainTexture = wait;
                    float fAngle = Time.timeSinceLevelLoad;
                    // The angle is 360 minus 360 times the fractional seconds, giving one full
                    // turn per second; at 2.25 seconds the fraction is 0.25 and the angle is 270.
                    fAngle = 360 - 360 * (fAngle - Mathf.Floor(fAngle));
                    m_TextureICON.transform.localEulerAngles = new Vector3(0, 0, fAngle);
                    m_TextureICON.transform.localScale = new Vector3(wait.width, wait.height, 1);
                }               
            }
            else
            {
                //使用下载的图片
                m_IconDone = true;

                // Once the icon arrives, m_IconDone stops further loading, and the size and
                // rotation are reset to the texture's own pixel size.
                Texture2D destTexture2d = (Texture2D)clonedObj;
                m_TextureICON.mainTexture = destTexture2d;
                m_TextureICON.transform.localScale = new Vector3(destTexture2d.width, destTexture2d.height, 1);
                m_TextureICON.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
        }

        m_TextureICON.gameObject.SetActive(true);
    }

    void OnFillUI()
    {
        CShopItemData destData = CShopCartManager.GetInstance().GetItem(m_Index);
        if (null == destData)
        {
            m_UIRoot.SetActive(false);
            return;
        }

        m_UIRoot.SetActive(true);
        // A gold price of exactly zero means the item is priced in diamonds, and the matching
        // currency icon is chosen.
        if (destData.itemPrice == 0)
        {
            m_LabelPrice.text = CMiscHelp.ToCacheFormat(destData.itemDiamond);
            m_CashIcon.spriteName = "diamondIcon";
        }
        else
        {
            m_LabelPrice.text = CMiscHelp.ToCacheFormat(destData.itemPrice);
            m_CashIcon.spriteName = "goldIcon";
        }

        //时装显示名称
        if (null != destData && CShopManager.IsClothing(destData.modelID))
        {
            m_LabelName.text = CShopConfig.GetInstance().GetName(destData.modelID);
        }
        else
        {
            m_LabelName.text = string.Empty;
        }

        //数量
        m_LabelAmount.gameObject.SetActive(false);
        m_FashionTag.SetActive(true);

        //时装等级
        if (0 < destData.itemFashion)
        {
            // The level is drawn as one sprite per decimal digit. For 123 the prototype shows
            // "Fashion2_1", and sprites named sprit1 and sprit2 show 2 and 3, each placed one
            // sprite width to the right of the last.
            char[] destChar = destData.itemFashion.ToString().ToCharArray();
            float destX = m_FashionSprite.transform.localPosition.x;
            int i = 0;
            for (; i < destChar.Length; ++i)
            {
                if (i == 0)
                {
                    m_FashionSprite.spriteName = ("Fashion2_" + destChar[i].ToString());
                    destX += m_FashionSprite.transform.localScale.x;
                }
                else
                {
                    //未经缓存重新产生
                    string destObjName = "sprit" + i.ToString();
                    GameObject destCloneObj = null;
                    // Digit sprites are looked up by name under the same parent and reused, so
                    // filling the cell again does not add duplicates.
                    Transform destTrans = m_FashionSprite.transform.parent.Find(destObjName);
                    if (null == destTrans)
                    {
                        //从原型克隆
                        destCloneObj = (GameObject)CMiscHelp.Instantiate(m_FashionSprite.gameObject);
                        destCloneObj.transform.parent = m_FashionSprite.transform.parent;
                        destCloneObj.name = destObjName;
                    }
                    else
                    {
                        //直接使用
                        destCloneObj = destTrans.gameObject;
                    }
                    destCloneObj.gameObject.SetActive(true);
                    UISprite destCloneSprite = destCloneObj.GetComponent<UISprite>();
                    destCloneSprite.spriteName = ("Fashion2_" + destChar[i].ToString());
                    destCloneSprite.transform.localPosition = new Vector3(destX, m_FashionSprite.transform.localPosition.y, m_FashionSprite.transform.localPosition.z);
                    destCloneSprite.transform.localScale = m_FashionSprite.transform.localScale;
                    destX += destCloneSprite.transform.localScale.x;
                }
            }

            //继续隐藏无效的时装等级槽位
            for (;i<5; ++i)
            {
                // After the digits, slots up to sprit4 are hidden; for a 3-digit level, sprit3 and
                // sprit4 are hidden.
                string destObjName = "sprit" + i.ToString();
                Transform destInvalidTrans = m_FashionSprite.transform.parent.Find(destObjName);
                if (null != destInvalidTrans)
                {
                    destInvalidTrans.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // A level of zero or less shows only the prototype sprite with digit 0.
            m_FashionSprite.spriteName = ("Fashion2_0");
        }
    }
    
    /// <summary>
    /// Only non-clothing entries open the amount window, which receives the cart index so the
    /// change applies to this entry; clothing entries do nothing here.
    /// </summary>
    void OnClkShopCart()
    {
        CShopItemData destData = CShopCartManager.GetInstance().GetItem(m_Index);
        if (null == destData)
        {
            return;
        }

        if (!CShopManager.IsClothing(destData.modelID))
        {
            ScenePersonalWndShop personalShopWnd = ScenePersonalWndShop.GetInstance();
            if (null != personalShopWnd)
            {
                personalShopWnd.OpenAmountWndInShopCart(destData.itemServerID, destData.itemPrice, destData.itemAmount, m_LabelName.text,
                    CShopManager.GetIconPath(destData.modelID), m_Index, (0 != destData.itemDiamond));
            }

            return;
        }
    }

    void OnItemPress()
    {
        CShopItemData destData = CShopCartManager.GetInstance().GetItem(m_Index);
        if (null == destData)
        {
            return;
        }
    }

    void OnMouseOut()
    {
        CShopItemData destData = CShopCartManager.GetInstance().GetItem(m_Index);
        if (null == destData)
        {
            return;
        }

        // The cart button is hidden only for non-clothing items.
        if (null != m_ShopCartBtn && !CShopManager.IsClothing(destData.modelID) )
        {
            m_ShopCartBtn.SetActive(false);
        }
    }

    void OnClkDelete()
    {
        // Removal is by index, so which entry each cell shows depends on how the manager handles
        // the indices after the removal.
        CShopCartManager.GetInstance().Remove(m_Index);
    }

    /// <summary>
    /// Non-clothing items go to the amount window. Clothing items become the manager's active
    /// index, get the active background and are worn on the current shop model.
    /// </summary>
    void OnClkItem()
    {
        CShopItemData destData = CShopCartManager.GetInstance().GetItem(m_Index);
        if (null == destData)
        {
            return;
        }

        if (!CShopManager.IsClothing(destData.modelID))
        {
            OnClkShopCart();
            return;
        }

        m_bMyActive = true;
        CShopCartManager.GetInstance().SetActiveIndex(m_Index);
        m_SpriteBG.spriteName = "itemActive";
        m_SpriteBG.transform.localScale = new Vector3(m_SpriteBG.innerUV.width * m_SpriteBG.atlas.texture.width, m_SpriteBG.innerUV.height * m_SpriteBG.atlas.texture.height, 1.0f);

        //更新形象
        shopModel.GetInstance().GetCurShopModel().PlayChangeItemAnim();
        shopModel.GetInstance().GetCurShopModel().WearSubModel(destData.itemServerID, true, true);

        //如果是武器播一下武器配置的状态
        int part = 0, type = 0, index = 0;
        // The sub-model info fills type, and a weapon type reloads the idle animation clip when
        // the clip can be found.
        CItemManager.GetSubModelInfo(destData.modelID, ref part, ref type, ref index);
        if (type == (int)enumPropItemType.enumPropItemType_Weapon)
        {
            AnimationClip clip = CAnimManager.GetAnimClip(shopModel.GetInstance().GetCurShopModel().GetIdleAnimName());
            if (null != clip)
            {
                shopModel.GetInstance().GetCurShopModel().SetIdleAnim(clip);
            }
        }
    }
}
