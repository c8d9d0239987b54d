// The shop, package and gift windows (jobs 22, 23, 24), read off their scripts: the lobby pages Shop (1),
// MyPackage (2) and Gift (24) that CDelayBindWndCtrl makes from text/uiPageCfg (and the rooms' SimplePackage (30)
// and SimpleShop (31): the same windows with SimplePackage / SimpleShop on them), and the windows their code
// loads by path: the renewal box, the send-to-a-friend window, the got-items effect and a gift's effect.
// A list is a DMListView whose row template is a switched-off child; its rows are "item0", "item1"...
// under its "Controler", each with three items "Obj0".."Obj2" (typed lines: "item0/Obj0 OnItemClickedProc").
using System;
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// Registers the nine window builders under the load paths their code uses, then the gift
        /// effects.
        /// </summary>
        static partial void AddShopPrefabs()
        {
            s_Prefabs["Prefab/Wnd_Shop"] = BuildShop;
            s_Prefabs["Prefab/Wnd_MyPackage"] = BuildMyPackage;
            s_Prefabs["Prefab/Wnd_SimpleShop"] = BuildSimpleShop;
            s_Prefabs["Prefab/Wnd_SimplePackage"] = BuildSimplePackage;
            s_Prefabs["Prefab/Wnd_Gift"] = BuildGift;
            s_Prefabs["Prefab/Wnd_RenewBox"] = BuildRenewBox;
            s_Prefabs["Prefab/Wnd_SendEquip"] = BuildSendEquip;
            s_Prefabs["Prefab/uiItemGet"] = BuildItemGet;
            s_Prefabs["ui/FashionEffects/FashionEffects"] = BuildFashionEffects;
            // Four gifts times two counts give eight effect paths, e.g. "ui/giftFX/Charm
            // props/rose99". The builder uses neither gift nor num, so all eight paths make the
            // same "Charm props" object with a uiGiftCheck and its ShowLabel.
            foreach (string gift in new[] { "rose", "lily", "perfume", "crystal" })
            {
                foreach (string num in new[] { "1", "99" })
                {
                    s_Prefabs["ui/giftFX/Charm props/" + gift + num] = () =>
                    {
                        GameObject fx = new GameObject("Charm props");
                        fx.AddComponent<uiGiftCheck>().m_ShowLabel = NewWidget<UILabel>("ShowLabel", fx);
                        return fx;
                    };
                }
            }
        }

        /// <summary>
        /// Shared by every item background in every shop, cart and package row; it is created on
        /// first use and kept from then on.
        /// </summary>
        static UIAtlas s_ItemAtlas;

        // 物品底图: 选中/未选中时按图集里的大小缩放, 所以要有图集 (空白贴图)
        private static UISprite NewItemBackground(GameObject parent)
        {
            // Created on the first background, so windows built later reuse the same atlas.
            if (null == s_ItemAtlas)
            {
                s_ItemAtlas = new GameObject("ItemAtlas").AddComponent<UIAtlas>();
                // The atlas's material carries a blank 256×256 ARGB32 texture without mipmaps, so
                // the atlas has a texture behind it.
                s_ItemAtlas.spriteMaterial = new Material((Shader)null) { mainTexture = new Texture2D(256, 256, TextureFormat.ARGB32, false) };
            }
            UISprite bg = NewWidget<UISprite>("BackGround", parent);
            // Backgrounds always get s_ItemAtlas, and NewCartItem also hands that atlas on to its
            // cash icon.
            bg.atlas = s_ItemAtlas;
            return bg;
        }

        /// <summary>
        /// Makes one child of parent per name and returns the children in the same order; for
        /// example, "Quality2".."Quality5" give four objects with Quality2 at index 0.
        /// </summary>
        private static GameObject[] NewObjs(GameObject parent, params string[] names)
        {
            return Array.ConvertAll(names, n => NewObj(n, parent));
        }

        // 一行三个: 行上的 T (m_Obj0..2) 与三个物品 Obj0..Obj2
        private static GameObject NewRowOfThree<TGroup, TItem>(string name, Func<GameObject, TItem> item, Action<TGroup, TItem[]> bind)
            where TGroup : Component where TItem : Component
        {
            // The row is made without a parent because it is a template handed to NewRowList, not
            // part of the window itself.
            GameObject row = new GameObject(name);
            // The item factory runs for Obj0, Obj1 and Obj2 in that order. Then bind gets the
            // TGroup added to the row together with the three items in that order, and the callers
            // copy them to m_Obj0..m_Obj2.
            TItem[] items = { item(NewObj("Obj0", row)), item(NewObj("Obj1", row)), item(NewObj("Obj2", row)) };
            bind(row.AddComponent<TGroup>(), items);
            return row;
        }

        // 分类按钮列表 (uiBtnList 与它的 DMListView 在同一物体上, uiButtonItem 找 parent.parent)
        private static uiBtnList NewBtnList(GameObject parent)
        {
            // The row template BtnType carries a uiButtonItem with its Active and Disactive
            // sprites.
            GameObject row = new GameObject("BtnType");
            uiButtonItem btn = row.AddComponent<uiButtonItem>();
            btn.m_Active = NewWidget<UISprite>("Active", row);
            btn.m_Disactive = NewWidget<UISprite>("Disactive", row);
            DMListView view = NewRowList("BtnList", parent, row);
            // uiBtnList is added on the list view's own object and pointed back at that view.
            uiBtnList list = view.gameObject.AddComponent<uiBtnList>();
            list.m_ListView = view;
            return list;
        }

        // 服装/道具/活动 三页 (BtnPageEquip, BtnPageProp, BtnPageActivity)
        private static ItemPageGroup NewPageGroup(GameObject parent, int pages)
        {
            // The group stays inactive while its arrays are sized and filled, so ItemPageGroup
            // wakes only after that.
            GameObject root = NewObj("PageGroup", parent);
            root.SetActive(false);
            ItemPageGroup group = root.AddComponent<ItemPageGroup>();
            // Only three page names exist, so pages must be at most 3: the shop passes 3 and the
            // package passes 2 (Equip and Prop).
            string[] names = { "Equip", "Prop", "Activity" };
            group.m_pageMax = pages;
            group.m_btnActive = new GameObject[pages];
            group.m_btnDisactive = new GameObject[pages];
            // Page i gets a BtnPage button that sends its OnClick message to the group root, and
            // its Active and Disactive objects are stored at index i. For example, page 1 makes
            // BtnPageProp with OnClickProp, PropActive and PropDisactive.
            for (int i = 0; i < pages; ++i)
            {
                NewButton("BtnPage" + names[i], root, root, "OnClick" + names[i]);
                group.m_btnActive[i] = NewObj(names[i] + "Active", root);
                group.m_btnDisactive[i] = NewObj(names[i] + "Disactive", root);
            }
            root.SetActive(true);
            return group;
        }

        private static DetailWnd NewDetailWnd(GameObject parent)
        {
            // WndDetail is placed under the given window, and its close button messages WndDetail
            // itself.
            GameObject wnd = NewObj("WndDetail", parent);
            DetailWnd detail = wnd.AddComponent<DetailWnd>();
            detail.m_Desc = NewWidget<UILabel>("Desc", wnd);
            detail.m_Icon = NewWidget<UITexture>("Icon", wnd);
            NewButton("BtnDetailClose", wnd, wnd, "OnClickClose");
            return detail;
        }

        // 商城 (ScenePersonalWndShop): 商品列表, 试穿, 购买确认 (BalanceWnd), 数量, 购物车, 快速购买, 团购与限购
        private static GameObject BuildShop()
        {
            GameObject root = new GameObject("Wnd_Shop");
            // The root stays inactive here and is returned inactive, so none of the shop's scripts
            // wake until whoever shows the window activates it.
            root.SetActive(false);
            ScenePersonalWndShop shop = root.AddComponent<ScenePersonalWndShop>();
            shop.m_Sex = NewWidget<UISprite>("Sex", root).transform;
            shop.m_star_numbers = NewWidget<UILabel>("StarNumbers", root);
            shop.m_btnList = NewBtnList(root);
            shop.m_PageGroup = NewPageGroup(root, 3);
            // These top-level buttons all send to the root, where ScenePersonalWndShop is.
            NewButton("BtnChangeModel", root, root, "OnClkChangeShowModel");
            NewButton("BtnRefreshModel", root, root, "OnClkRefreshModel");
            shop.m_commend = NewButton("BtnCommend", root, root, "OnClkCommend");
            shop.m_QuickBuy = NewButton("BtnQuickBuy", root, root, "OnClkQuickBuy");
            shop.m_IconShop = NewObj("IconShop", root);
            shop.m_IconShopCart = NewObj("IconShopCart", root);
            shop.m_arrowTop = NewObj("ArrowTop", root);
            shop.m_arrowBottom = NewObj("ArrowBottom", root);
            // Each fashion group holds its own sprite, created right after the group so the group
            // can be its parent.
            shop.m_GroupFashionUp = NewObj("GroupFashionUp", root);
            shop.m_SpriteFashionUp = NewWidget<UISprite>("SpriteFashionUp", shop.m_GroupFashionUp);
            shop.m_GroupFashionDown = NewObj("GroupFashionDown", root);
            shop.m_SpriteFashionDown = NewWidget<UISprite>("SpriteFashionDown", shop.m_GroupFashionDown);

            // 商品: 三个一行
            GameObject goods = NewObj("ShopGoods", root);
            ScenePersonalShopList shopList = goods.AddComponent<ScenePersonalShopList>();
            // m_kong gets the child Empty under ShopGoods.
            shopList.m_kong = NewObj("Empty", goods);
            // ShopList's rows come from the ShopRow template: a ScenePersonalShopItemGroup whose
            // m_Obj0..m_Obj2 are three items built by NewShopItem.
            shopList.m_ListView = NewRowList("ShopList", goods, NewRowOfThree<ScenePersonalShopItemGroup, ScenePersonalShopItem>("ShopRow", NewShopItem,
                (g, i) => { g.m_Obj0 = i[0]; g.m_Obj1 = i[1]; g.m_Obj2 = i[2]; }));
            shop.m_ShopList = shopList;
            // BtnCart sits with the goods but sends OnShowShopCartWnd to the shop root.
            NewButton("BtnCart", goods, root, "OnShowShopCartWnd");

            // 购物车: 三个一行, 总价, 结账 (BtnCartBuy)
            GameObject cart = NewObj("ShopCart", root);
            ScenePersonalWndShopCart cartWnd = cart.AddComponent<ScenePersonalWndShopCart>();
            cartWnd.m_LabelTotalPrice = NewWidget<UILabel>("TotalPrice", cart);
            // The cart list is built the same way, from CartRow rows of three NewCartItem cells.
            cartWnd.m_ListView = NewRowList("CartList", cart, NewRowOfThree<ScenePersonalShopCartItemGroup, ScenePersonalShopCartItem>("CartRow", NewCartItem,
                (g, i) => { g.m_Obj0 = i[0]; g.m_Obj1 = i[1]; g.m_Obj2 = i[2]; }));
            // BtnCartBuy sends OnClkBuy to the cart object, where ScenePersonalWndShopCart is.
            NewButton("BtnCartBuy", cart, cart, "OnClkBuy");
            shop.m_ShopCartWnd = cart.transform;
            shop.m_ShopCartCnt = NewWidget<UILabel>("ShopCartCnt", root).transform;
            // m_ShopOwned and m_ShopCartOwned are one-element arrays holding the goods object and
            // the cart object.
            shop.m_ShopOwned = new[] { goods };
            shop.m_ShopCartOwned = new[] { cart };

            // 飞向购物车的图标
            GameObject anim = NewObj("ShopListViewAnim", root);
            shop.m_ShopListViewAnim = anim.AddComponent<ScenePersonalShopListViewAnim>();
            shop.m_ShopListViewAnim.m_OrgAnimItem = NewWidget<UITexture>("AnimItem", anim).gameObject;
            // The flying icon's original is switched off, so it serves as a source and never shows
            // as an item itself.
            shop.m_ShopListViewAnim.m_OrgAnimItem.SetActive(false);
            shop.m_ShopListViewAnim.m_Dest = NewObj("Dest", anim).transform;
            // The animation's m_IconShopCart is the same IconShopCart made earlier, so that object
            // must exist before this line.
            shop.m_ShopListViewAnim.m_IconShopCart = shop.m_IconShopCart.transform;

            shop.m_WndDetail = NewDetailWnd(root);

            // 数量 (道具)
            GameObject amount = NewObj("WndAmount", root);
            AmountWnd amountWnd = amount.AddComponent<AmountWnd>();
            amountWnd.m_ItemIcon = NewWidget<UITexture>("ItemIcon", amount);
            amountWnd.m_ItemName = NewWidget<UILabel>("ItemName", amount);
            amountWnd.m_ItemPrice = NewWidget<UILabel>("ItemPrice", amount);
            amountWnd.m_TotalPrice = NewWidget<UILabel>("TotalPrice", amount);
            amountWnd.m_CountForCal = NewWidget<UILabel>("CountForCal", amount);
            amountWnd.m_ItemCount = NewWidget<UILabel>("ItemCount", amount);
            amountWnd.m_CashIcon_0 = NewWidget<UISprite>("CashIcon0", amount);
            amountWnd.m_CashIcon_1 = NewWidget<UISprite>("CashIcon1", amount);
            // The four amount buttons send to the amount window itself, where AmountWnd is.
            NewButton("BtnAmountAdd", amount, amount, "OnAdd");
            NewButton("BtnAmountSubtract", amount, amount, "OnSubtract");
            NewButton("BtnAmountOK", amount, amount, "OnConfirm");
            NewButton("BtnAmountCancel", amount, amount, "OnCancelAndClose");
            // The amount window is switched off only after all its fields are filled.
            amount.SetActive(false);
            shop.m_WndAmount = amountWnd;

            // 结账确认 (BtnBalanceOK / BtnBalanceCancel)
            GameObject balance = NewObj("WndBalance", root);
            BalanceWnd balanceWnd = balance.AddComponent<BalanceWnd>();
            // Dress and Tool are the two parts of the balance window, with the dress price and the
            // tool unit price, amount and total alongside.
            balanceWnd.m_DressWnd = NewObj("Dress", balance).transform;
            balanceWnd.m_ToolWnd = NewObj("Tool", balance).transform;
            balanceWnd.m_DressPrice = NewWidget<UILabel>("DressPrice", balance);
            balanceWnd.m_ToolUnitPrice = NewWidget<UILabel>("ToolUnitPrice", balance);
            balanceWnd.m_ToolAmount = NewWidget<UILabel>("ToolAmount", balance);
            balanceWnd.m_ToolTotal = NewWidget<UILabel>("ToolTotal", balance);
            balanceWnd.m_DressIcon = NewWidget<UISprite>("DressIcon", balance);
            balanceWnd.m_ToolIcon1 = NewWidget<UISprite>("ToolIcon1", balance);
            balanceWnd.m_ToolIcon2 = NewWidget<UISprite>("ToolIcon2", balance);
            // Both balance buttons message the balance window, where BalanceWnd is.
            NewButton("BtnBalanceOK", balance, balance, "OnClkOK");
            NewButton("BtnBalanceCancel", balance, balance, "OnClkCancel");
            balance.SetActive(false);
            shop.m_WndBlance = balanceWnd;

            // 快速购买 (试穿的全部): BtnQuickBuyBuy / BtnQuickBuyClose
            GameObject quick = NewObj("QuickBuy", root);
            // The quick-buy window is switched off before its script is added, so
            // ScenePersonalShopQuickBuy wakes only when the window is shown.
            quick.SetActive(false);
            ScenePersonalShopQuickBuy quickBuy = quick.AddComponent<ScenePersonalShopQuickBuy>();
            // QuickBuyItem is a parentless row template for QuickBuyList, and its delete button
            // messages the row itself.
            GameObject quickRow = new GameObject("QuickBuyItem");
            ScenePersonalShopQuickBuyItem quickItem = quickRow.AddComponent<ScenePersonalShopQuickBuyItem>();
            quickItem.m_LabelName = NewWidget<UILabel>("Name", quickRow);
            quickItem.m_Price = NewWidget<UILabel>("Price", quickRow);
            quickItem.m_TextureICON = NewWidget<UITexture>("Icon", quickRow);
            quickItem.m_CashIcon = NewWidget<UISprite>("CashIcon", quickRow);
            NewButton("BtnQuickBuyDelete", quickRow, quickRow, "OnClkDelete");
            quickBuy.m_uiListView = NewRowList("QuickBuyList", quick, quickRow);
            quickBuy.m_labelMyGold = NewWidget<UILabel>("MyGold", quick);
            quickBuy.m_labelMyDiamond = NewWidget<UILabel>("MyDiamond", quick);
            quickBuy.m_labelGoldTotalEnough = NewWidget<UILabel>("GoldTotalEnough", quick);
            quickBuy.m_labelGoldTotalNotEnough = NewWidget<UILabel>("GoldTotalNotEnough", quick);
            quickBuy.m_labelDiamondTotalEnough = NewWidget<UILabel>("DiamondTotalEnough", quick);
            quickBuy.m_labelDiamondTotalNotEnough = NewWidget<UILabel>("DiamondTotalNotEnough", quick);
            quickBuy.m_buyBtn = NewButton("BtnQuickBuyBuy", quick, quick, "OnClkBuy");
            NewButton("BtnQuickBuyClose", quick, quick, "OnClkClose");
            // m_ShopRoot points the quick-buy window back at the shop root.
            quickBuy.m_ShopRoot = root;
            shop.m_QuickBuyWnd = quick;

            // 团购 (BtnGroupBuyOK) 与限时限量 (BtnLimitBuyOK)
            GameObject group = NewObj("GroupBuying", root);
            ScenePersonalShopGroupbuying groupBuying = group.AddComponent<ScenePersonalShopGroupbuying>();
            groupBuying.m_uiTextrue = NewWidget<UITexture>("Icon", group);
            groupBuying.m_labelPrice = NewWidget<UILabel>("Price", group);
            groupBuying.m_labelLeftNum = NewWidget<UILabel>("LeftNum", group);
            groupBuying.m_labelTime = NewWidget<UILabel>("Time", group);
            groupBuying.m_uiCurProgress = NewObj("CurProgress", group).transform;
            // Six progress nodes: index i of m_uiProgressNode, m_uipeopleNode and m_uidiscountNode
            // all refer to Node i, whose People and Discount labels are its children.
            groupBuying.m_uiProgressNode = new GameObject[6];
            groupBuying.m_uipeopleNode = new UILabel[6];
            groupBuying.m_uidiscountNode = new UILabel[6];
            for (int i = 0; i < 6; ++i)
            {
                groupBuying.m_uiProgressNode[i] = NewObj("Node" + i, group);
                groupBuying.m_uipeopleNode[i] = NewWidget<UILabel>("People", groupBuying.m_uiProgressNode[i]);
                groupBuying.m_uidiscountNode[i] = NewWidget<UILabel>("Discount", groupBuying.m_uiProgressNode[i]);
            }
            groupBuying.m_uiCashType = NewWidget<UISprite>("CashType", group);
            // Both group-buy buttons message the group-buy window, which is switched off once they
            // exist.
            NewButton("BtnGroupBuyOK", group, group, "OnConfirm");
            NewButton("BtnGroupBuyClose", group, group, "OnClose");
            group.SetActive(false);
            shop.m_uiGorupBuying = groupBuying;
            GameObject limit = NewObj("LimitBuying", root);
            // The limited-buy window follows the same shape: icon, tag, cash type, name, price and
            // time, with its own OK and close buttons messaging it.
            ScenePersonalShopbuying buying = limit.AddComponent<ScenePersonalShopbuying>();
            buying.m_uiTexture = NewWidget<UITexture>("Icon", limit);
            buying.m_uiTag = NewWidget<UISprite>("Tag", limit);
            buying.m_uiCashType = NewWidget<UISprite>("CashType", limit);
            buying.m_LabelName = NewWidget<UILabel>("Name", limit);
            buying.m_LabelPrice = NewWidget<UILabel>("Price", limit);
            buying.m_LabelTime = NewWidget<UILabel>("Time", limit);
            NewButton("BtnLimitBuyOK", limit, limit, "OnConfirm");
            NewButton("BtnLimitBuyClose", limit, limit, "OnClose");
            limit.SetActive(false);
            shop.m_uiBuying = buying;
            return root;
        }

        // 商城的一件商品: 点它 (OnItemClickedProc) 试穿并出现按钮: 购物车/购买 (BtnShopCart), 详情, 赠送
        private static ScenePersonalShopItem NewShopItem(GameObject obj)
        {
            ScenePersonalShopItem item = obj.AddComponent<ScenePersonalShopItem>();
            item.m_UIRoot = NewObj("UIRoot", obj);
            item.m_TextureIcon = NewWidget<UITexture>("Icon", item.m_UIRoot);
            item.m_ObjIfNew = NewWidget<UISprite>("IfNew", item.m_UIRoot).gameObject;
            item.m_LabelName = NewWidget<UILabel>("Name", item.m_UIRoot);
            item.m_LabePrice = NewWidget<UILabel>("Price", item.m_UIRoot);
            item.m_IfOwned = NewObj("IfOwned", item.m_UIRoot);
            // The background sits directly on the item object, beside UIRoot and not inside it.
            item.m_BackGround = NewItemBackground(obj);
            item.m_CashIcon = NewWidget<UISprite>("CashIcon", item.m_UIRoot);
            item.m_Fashion = NewWidget<UILabel>("Fashion", item.m_UIRoot);
            item.m_Empty = NewObj("Empty", obj);
            // ActiveRoot is also beside UIRoot, and its three buttons message the item object.
            item.m_ActiveRoot = NewObj("ActiveRoot", obj);
            item.m_BtnShopCart = NewButton("BtnShopCart", item.m_ActiveRoot, obj, "OnClkShopCart");
            item.m_BtnDetail = NewButton("BtnDetail", item.m_ActiveRoot, obj, "OnClickDetail");
            item.m_BtnSendGift = NewButton("BtnSendGift", item.m_ActiveRoot, obj, "OnClkSendGift");
            item.m_FashionTag = NewObj("FashionTag", item.m_UIRoot);
            item.m_uiVip = NewObj("Vip", item.m_UIRoot);
            // Valid is another direct child of the item object.
            item.m_uiValid = NewWidget<UISprite>("Valid", obj);
            // m_QualitySign holds Quality2 at index 0 through Quality5 at index 3.
            item.m_QualitySign = NewObjs(item.m_UIRoot, "Quality2", "Quality3", "Quality4", "Quality5");
            item.m_uiTimeobj = NewObj("TimeObj", item.m_UIRoot);
            // The time label is a child of TimeObj, not of UIRoot.
            item.m_Labeltime = NewWidget<UILabel>("Time", item.m_uiTimeobj);
            item.m_LabelCount = NewWidget<UILabel>("Count", item.m_UIRoot);
            item.m_uiTagBg = NewWidget<UISprite>("TagBg", item.m_UIRoot);
            item.m_uiStart = NewObj("Start", item.m_UIRoot);
            return item;
        }

        /// <summary>
        /// A cart cell keeps everything under UIRoot, with an amount button and a delete button
        /// that both message the cell.
        /// </summary>
        private static ScenePersonalShopCartItem NewCartItem(GameObject obj)
        {
            ScenePersonalShopCartItem item = obj.AddComponent<ScenePersonalShopCartItem>();
            item.m_UIRoot = NewObj("UIRoot", obj);
            item.m_LabelPrice = NewWidget<UILabel>("Price", item.m_UIRoot);
            item.m_LabelName = NewWidget<UILabel>("Name", item.m_UIRoot);
            item.m_LabelAmount = NewWidget<UILabel>("Amount", item.m_UIRoot);
            item.m_FashionTag = NewObj("FashionTag", item.m_UIRoot);
            item.m_FashionSprite = NewWidget<UISprite>("Fashion", item.m_FashionTag);
            item.m_TextureICON = NewWidget<UITexture>("Icon", item.m_UIRoot);
            // The background is made before the cash icon takes an atlas, since the icon is given
            // the background's s_ItemAtlas.
            item.m_SpriteBG = NewItemBackground(item.m_UIRoot);
            item.m_CashIcon = NewWidget<UISprite>("CashIcon", item.m_UIRoot);
            item.m_CashIcon.atlas = item.m_SpriteBG.atlas;
            // BtnCartAmount is kept as m_ShopCartBtn and sends OnClkShopCart.
            item.m_ShopCartBtn = NewButton("BtnCartAmount", item.m_UIRoot, obj, "OnClkShopCart");
            NewButton("BtnCartDelete", item.m_UIRoot, obj, "OnClkDelete");
            return item;
        }

        // 背包 (ScenePersonalWndMyPackage): 服装/道具两页, 物品三个一行; 点物品 (OnItemPress) 穿上或带入舞蹈,
        // 出现按钮: 使用 (BtnUse), 详情 (BtnDetail), 续费 (BtnRenew)
        private static GameObject BuildMyPackage()
        {
            GameObject root = new GameObject("Wnd_MyPackage");
            root.SetActive(false);
            ScenePersonalWndMyPackage pkg = root.AddComponent<ScenePersonalWndMyPackage>();
            GameObject equip = NewObj("EquipArea", root);
            equip.AddComponent<UIPanel>();
            pkg.m_equipArea = equip.AddComponent<EquipBtnList>();
            pkg.m_equipArea.m_GroupUIRoot = NewObj("EquipGroup", equip).transform;
            // Empty button arrays give the equip area no paged buttons of its own.
            pkg.m_equipArea.m_btnActive = new GameObject[0];
            pkg.m_equipArea.m_btnDisactive = new GameObject[0];
            // The four equipment buttons carry only a BoxCollider. Find then takes each one by its
            // direct child name, so the names in the loop and the names below must match.
            foreach (string name in new[] { "Shoulder", "Leglet", "Socks", "Dress" })
            {
                NewObj("Btn" + name, equip).AddComponent<BoxCollider>();
            }
            pkg.m_equipArea.m_btnShoulder = equip.transform.Find("BtnShoulder").gameObject;
            pkg.m_equipArea.m_btnLeglet = equip.transform.Find("BtnLeglet").gameObject;
            pkg.m_equipArea.m_btnSocks = equip.transform.Find("BtnSocks").gameObject;
            pkg.m_equipArea.m_btnDress = equip.transform.Find("BtnDress").gameObject;
            // PropArea is made as a UIPanel widget and found again by name under root, which needs
            // it to be a direct child named exactly PropArea.
            NewWidget<UIPanel>("PropArea", root);
            pkg.m_propArea = root.transform.Find("PropArea").gameObject.AddComponent<PropBtnList>();
            pkg.m_propArea.m_GroupUIRoot = NewObj("PropGroup", pkg.m_propArea.gameObject).transform;
            pkg.m_propArea.m_btnActive = new GameObject[0];
            pkg.m_propArea.m_btnDisactive = new GameObject[0];
            pkg.m_btnList = NewBtnList(root);
            // Two pages: Equip and Prop.
            pkg.m_pageArea = NewPageGroup(root, 2);
            pkg.m_WndDetail = NewDetailWnd(root);
            pkg.m_starNumber = NewWidget<UILabel>("StarNumber", root);
            pkg.m_arrowTop = NewObj("ArrowTop", root);
            pkg.m_arrowBottom = NewObj("ArrowBottom", root);
            // BuildSimplePackage finds this button by the name BtnToShop and re-points its
            // message, so the two names must stay in step.
            NewButton("BtnToShop", root, root, "OnClkToShop");

            GameObject items = NewObj("PkgItems", root);
            pkg.m_PkgList = items.AddComponent<ScenePersonalPkgList>();
            // Package rows are PkgRow templates of three ScenePersonalPkgItem cells; unlike a shop
            // item, their background and ActiveRoot sit inside UIRoot.
            pkg.m_PkgList.m_ListView = NewRowList("PkgList", items, NewRowOfThree<ScenePersonalPkgItemGroup, ScenePersonalPkgItem>("PkgRow", obj =>
            {
                ScenePersonalPkgItem item = obj.AddComponent<ScenePersonalPkgItem>();
                item.m_UIRoot = NewObj("UIRoot", obj);
                item.m_TextureIcon = NewWidget<UITexture>("Icon", item.m_UIRoot);
                item.m_FashionTag = NewObj("FashionTag", item.m_UIRoot);
                item.m_Fashion = NewWidget<UILabel>("Fashion", item.m_FashionTag);
                item.m_LabelName = NewWidget<UILabel>("Name", item.m_UIRoot);
                item.m_IfEquip = NewObj("IfEquip", item.m_UIRoot);
                item.m_BackGround = NewItemBackground(item.m_UIRoot);
                item.m_LabelDayLeft = NewWidget<UILabel>("DayLeft", item.m_UIRoot);
                item.m_LabelCount = NewWidget<UILabel>("Count", item.m_UIRoot);
                item.m_ActiveRoot = NewObj("ActiveRoot", item.m_UIRoot);
                item.m_BtnUse = NewButton("BtnUse", item.m_ActiveRoot, obj, "OnClickUse");
                item.m_BtnDetail = NewButton("BtnDetail", item.m_ActiveRoot, obj, "OnClickDetail");
                // BtnRenew sends OnClkShopCart, the same message name a shop item's cart button
                // uses.
                item.m_BtnRenew = NewButton("BtnRenew", item.m_ActiveRoot, obj, "OnClkShopCart");
                item.m_QualitySign = NewObjs(item.m_UIRoot, "Quality2", "Quality3", "Quality4", "Quality5");
                return item;
            }, (g, i) => { g.m_Obj0 = i[0]; g.m_Obj1 = i[1]; g.m_Obj2 = i[2]; }));
            root.AddComponent<CPackageScreen>();
            return root;
        }

        // 房间里的商城 (页 31): 商城本身加上 SimpleShop, 它的 OnOpenPackage 换到房间里的背包 (BtnToPackage)
        private static GameObject BuildSimpleShop()
        {
            // The full shop is built first, and SimpleShop is added to its root while the root is
            // still inactive from BuildShop.
            GameObject root = BuildShop();
            root.AddComponent<SimpleShop>();
            // BtnToPackage is the only button the room shop adds.
            NewButton("BtnToPackage", root, root, "OnOpenPackage");
            return root;
        }

        // 房间里的背包 (页 30): 背包本身加上 SimplePackage, BtnToShop 换到房间里的商城 (OnOpenShop)
        private static GameObject BuildSimplePackage()
        {
            GameObject root = BuildMyPackage();
            root.AddComponent<SimplePackage>();
            // Only the message name changes to OnOpenShop; the button and its receiver stay as
            // BuildMyPackage made them.
            root.transform.Find("BtnToShop").GetComponent<UIButtonMessage>().functionName = "OnOpenShop";
            return root;
        }

        // 续费框 (CRenewMsgBoxControl): 续费 (BtnRenewOK) 或关闭 (BtnRenewCancel)
        private static GameObject BuildRenewBox()
        {
            GameObject root = new GameObject("Wnd_RenewBox");
            root.SetActive(false);
            uiRenewBox box = root.AddComponent<uiRenewBox>();
            box.m_uiRenewPanel = NewObj("RenewPanel", root);
            box.m_uiGoodsName = NewWidget<UILabel>("GoodsName", box.m_uiRenewPanel);
            box.m_uiGoodsPrice = NewWidget<UILabel>("GoodsPrice", box.m_uiRenewPanel);
            box.m_uiRenewCost = NewWidget<UILabel>("RenewCost", box.m_uiRenewPanel);
            box.m_uiLevel = NewWidget<UILabel>("Level", box.m_uiRenewPanel);
            box.m_uiGoodsIcon = NewWidget<UITexture>("GoodsIcon", box.m_uiRenewPanel);
            // Both buttons sit in RenewPanel but message the root, where uiRenewBox is; the box is
            // returned inactive.
            NewButton("BtnRenewOK", box.m_uiRenewPanel, root, "OnConfirm");
            NewButton("BtnRenewCancel", box.m_uiRenewPanel, root, "OnCancel");
            return root;
        }

        // 赠送给好友 (ScenePersonalSendEquip): 搜索 (InputSendTarget, btnSearch), 好友/关注/粉丝列表, 确认 (btnOK)
        private static GameObject BuildSendEquip()
        {
            GameObject root = new GameObject("Wnd_SendEquip");
            root.SetActive(false);
            ScenePersonalSendEquip send = root.AddComponent<ScenePersonalSendEquip>();
            send.m_SearchTarget = NewInput("InputSendTarget", root);
            // Target is a parentless row template for TargetList, with level, head photo, name,
            // fashion level and the two state objects.
            GameObject row = new GameObject("Target");
            ScenePersonalSendEquipCell cell = row.AddComponent<ScenePersonalSendEquipCell>();
            cell.m_TargetLevel = NewWidget<UILabel>("Level", row);
            cell.m_HeadPhoto = NewWidget<UITexture>("HeadPhoto", row);
            cell.m_TargetName = NewWidget<UILabel>("Name", row);
            cell.m_FashionLevel = NewObj("FashionLevel", row).transform;
            cell.m_StateActive = NewObj("StateActive", row);
            cell.m_StateDisactive = NewObj("StateDisactive", row);
            send.m_TargetList = NewRowList("TargetList", root, row);
            send.m_ActiveFriend = NewWidget<UISprite>("ActiveFriend", root);
            send.m_DisactiveFriend = NewWidget<UISprite>("DisactiveFriend", root);
            send.m_ActiveFocused = NewWidget<UISprite>("ActiveFocused", root);
            send.m_DisactiveFocused = NewWidget<UISprite>("DisactiveFocused", root);
            send.m_ActiveFans = NewWidget<UISprite>("ActiveFans", root);
            send.m_DisactiveFans = NewWidget<UISprite>("DisactiveFans", root);
            // All six buttons send the same message name, OnBtnClickedProc, to the root.
            foreach (string name in new[] { "btnSearch", "btnFriend", "btnFocused", "btnFans", "btnOK", "btnCancel" })
            {
                NewButton(name, root, root, "OnBtnClickedProc");
            }
            return root;
        }

        // 获得物品的展示 (GetItemWndManager): 单数一排与双数一排, 每件 uiMonoItem
        private static GameObject BuildItemGet()
        {
            GameObject root = new GameObject("uiItemGet");
            // The root stays inactive until both rows are built, and it is activated just before
            // returning.
            root.SetActive(false);
            uiMonoItemGet get = root.AddComponent<uiMonoItemGet>();
            get.m_uiRoot = NewObj("Root", root).transform;
            get.m_BeginGetItemWnd = NewObj("GetItemWnd", get.m_uiRoot.gameObject).transform;
            get.m_OddRoot = NewObj("Odd", get.m_BeginGetItemWnd.gameObject).transform;
            get.m_EvenRoot = NewObj("Even", get.m_BeginGetItemWnd.gameObject).transform;
            // Makes n items named Item0 onward under a row, each a uiMonoItem with an Icon texture
            // and five digit sprites N0..N4 whose transforms fill m_itemCount in that order.
            Func<Transform, int, Transform[]> items = (parent, n) =>
            {
                Transform[] list = new Transform[n];
                for (int i = 0; i < n; ++i)
                {
                    GameObject obj = NewObj("Item" + i, parent.gameObject);
                    uiMonoItem item = obj.AddComponent<uiMonoItem>();
                    item.m_IconTexture = NewWidget<UITexture>("Icon", obj);
                    item.m_itemCount = Array.ConvertAll(NewObjs(obj, "N0", "N1", "N2", "N3", "N4"), o => o.AddComponent<UISprite>().transform);
                    list[i] = obj.transform;
                }
                return list;
            };
            // The odd row gets five items and the even row gets four.
            get.m_OddObjs = items(get.m_OddRoot, 5);
            get.m_EvenObjs = items(get.m_EvenRoot, 4);
            root.SetActive(true);
            return root;
        }

        // 时装值上升的效果 (FashionStarsManager): 上升的数字与两种舞蹈模式的加成
        private static GameObject BuildFashionEffects()
        {
            GameObject root = new GameObject("FashionEffects");
            root.SetActive(false);
            uiFashionStar star = root.AddComponent<uiFashionStar>();
            star._fashion_star_root = NewObj("StarRoot", root).transform;
            star._more_fashion_stars = NewObj("MoreStars", root).transform;
            // Three Up sprites under MoreStars fill _up_star_number, with Up0 at index 0.
            star._up_star_number = Array.ConvertAll(NewObjs(star._more_fashion_stars.gameObject, "Up0", "Up1", "Up2"), o => o.AddComponent<UISprite>());
            star._combo_label_paopao = NewWidget<UILabel>("ComboPaopao", root);
            star._combo_label_classical = NewWidget<UILabel>("ComboClassical", root);
            // The chained assignment gives both combo labels the same starting text.
            star._combo_label_paopao.text = star._combo_label_classical.text = "x{0}";
            root.SetActive(true);
            return root;
        }

        // 送礼 (uiGiftManager): 选礼物 (BtnRose, BtnLily, BtnPerfume, BtnCrystal), 数量 (BtnGiftAdd), 赠送 (BtnGiftSend);
        // 没有礼物时买下并赠送 (BtnBuyAndSend) 或去充值 (BtnRecharge)
        private static GameObject BuildGift()
        {
            GameObject root = new GameObject("Wnd_Gift");
            // The gift window is built inactive and returned inactive.
            root.SetActive(false);
            uiGiftManager gift = root.AddComponent<uiGiftManager>();
            gift.m_LabelCrystal = NewWidget<UILabel>("CrystalCount", root);
            gift.m_LabelLily = NewWidget<UILabel>("LilyCount", root);
            gift.m_LabelPerfume = NewWidget<UILabel>("PerfumeCount", root);
            gift.m_LabelRose = NewWidget<UILabel>("RoseCount", root);
            gift.m_ActiveCrystal = NewWidget<UISprite>("ActiveCrystal", root);
            gift.m_ActiveLily = NewWidget<UISprite>("ActiveLily", root);
            gift.m_ActivePerfume = NewWidget<UISprite>("ActivePerfume", root);
            gift.m_ActiveRose = NewWidget<UISprite>("ActiveRose", root);
            gift.m_DisactiveCrystal = NewWidget<UISprite>("DisactiveCrystal", root);
            gift.m_DisactiveLily = NewWidget<UISprite>("DisactiveLily", root);
            gift.m_DisactivePerfume = NewWidget<UISprite>("DisactivePerfume", root);
            gift.m_DisactiveRose = NewWidget<UISprite>("DisactiveRose", root);
            gift.m_CountCrystal = NewObj("CountCrystal", root);
            gift.m_CountLily = NewObj("CountLily", root);
            gift.m_CountPerfume = NewObj("CountPerfume", root);
            gift.m_CountRose = NewObj("CountRose", root);
            gift.m_RoseName = NewWidget<UILabel>("RoseName", root);
            gift.m_LilyName = NewWidget<UILabel>("LilyName", root);
            gift.m_Perfume = NewWidget<UILabel>("PerfumeName", root);
            gift.m_CrystalName = NewWidget<UILabel>("CrystalName", root);
            gift.m_bgSprite = NewObj("BgSprite", root);
            // The background object starts switched off.
            gift.m_bgSprite.SetActive(false);
            // Rose, Lily and Perfume send OnClk plus their name. Crystal is added on its own
            // because its handler is OnClkCryStal, which the loop would have written as
            // OnClkCrystal.
            foreach (string name in new[] { "Rose", "Lily", "Perfume" })
            {
                NewButton("Btn" + name, root, root, "OnClk" + name);
            }
            NewButton("BtnCrystal", root, root, "OnClkCryStal");
            NewButton("BtnGiftClose", root, root, "OnClkClose");

            // Makes a switched-off window under root with five labels, one per part of the
            // sentence, in the order StartStatic, GiftName, MiddleStatic, UserName, EndStatic.
            Func<string, GameObject> sentence = name =>
            {
                GameObject wnd = NewObj(name, root);
                foreach (string part in new[] { "StartStatic", "GiftName", "MiddleStatic", "UserName", "EndStatic" })
                {
                    NewWidget<UILabel>(part, wnd);
                }
                wnd.SetActive(false);
                return wnd;
            };
            gift.m_WndEnough = sentence("WndEnough");
            uiGiftEnough enough = gift.m_WndEnough.AddComponent<uiGiftEnough>();
            // BindSentence looks up the five labels that sentence just made and writes them into
            // the window's fields through out, so it must run after sentence.
            BindSentence(gift.m_WndEnough, out enough.m_StartStatic, out enough.m_GiftName, out enough.m_MiddleStatic, out enough.m_UserName, out enough.m_EndStatic);
            enough.m_GiftNum = NewWidget<UILabel>("GiftNum", gift.m_WndEnough);
            // BtnDirGiveGift sits in WndEnough but messages the gift root.
            NewButton("BtnDirGiveGift", gift.m_WndEnough, root, "OnClkDirGiveGift");
            gift.m_WndBuyAndSend = sentence("WndBuyAndSend");
            uiGiftBuyAndSend buy = gift.m_WndBuyAndSend.AddComponent<uiGiftBuyAndSend>();
            BindSentence(gift.m_WndBuyAndSend, out buy.m_StartStatic, out buy.m_GiftName, out buy.m_MiddleStatic, out buy.m_UserName, out buy.m_EndStatic);
            buy.m_MyGold = NewWidget<UILabel>("MyGold", gift.m_WndBuyAndSend);
            buy.m_GiftPrice = NewWidget<UILabel>("GiftPrice", gift.m_WndBuyAndSend);
            NewButton("BtnBuyAndSend", gift.m_WndBuyAndSend, root, "OnClkBuyAndSend");
            NewButton("BtnBuyCancel", gift.m_WndBuyAndSend, root, "OnClkBuyCancel");
            // WndNotEnough is a plain object without sentence labels. Both its buttons message the
            // root, and it is switched off once they are added.
            gift.m_WndNotEnough = NewObj("WndNotEnough", root);
            NewButton("BtnRecharge", gift.m_WndNotEnough, root, "OnClkRecharge");
            // BtnNotEnoughCancel shares OnClkBuyCancel with BtnBuyCancel.
            NewButton("BtnNotEnoughCancel", gift.m_WndNotEnough, root, "OnClkBuyCancel");
            gift.m_WndNotEnough.SetActive(false);

            // 赠送数量
            GameObject send = NewObj("NewWndSend", root);
            gift.m_NewWndSend = send.transform;
            gift.m_ItemIcon = NewWidget<UITexture>("ItemIcon", send);
            gift.m_ItemIconNum = NewWidget<UILabel>("ItemIconNum", send);
            gift.m_ItemName = NewWidget<UILabel>("ItemName", send);
            gift.m_ItemDesc = NewWidget<UILabel>("ItemDesc", send);
            gift.m_ItemSendCount = NewWidget<UILabel>("ItemSendCount", send);
            gift.m_labelNotice = NewWidget<UILabel>("Notice", send);
            // Every send-window button sits in NewWndSend but messages the gift root, where
            // uiGiftManager is.
            NewButton("BtnGiftAdd", send, root, "OnAdd");
            NewButton("BtnGiftSubtract", send, root, "OnSubtract");
            NewButton("BtnGiftMax", send, root, "OnClickMaxButton");
            NewButton("BtnGiftSend", send, root, "OnConfirm");
            NewButton("BtnGiftSendCancel", send, root, "OnCancelSendWnd");
            return root;
        }

        /// <summary>
        /// Each label is found as a direct child by name; a missing child makes Find return null,
        /// and GetComponent then throws a NullReferenceException.
        /// </summary>
        private static void BindSentence(GameObject wnd, out UILabel start, out UILabel gift, out UILabel middle, out UILabel user, out UILabel end)
        {
            start = wnd.transform.Find("StartStatic").GetComponent<UILabel>();
            gift = wnd.transform.Find("GiftName").GetComponent<UILabel>();
            middle = wnd.transform.Find("MiddleStatic").GetComponent<UILabel>();
            user = wnd.transform.Find("UserName").GetComponent<UILabel>();
            end = wnd.transform.Find("EndStatic").GetComponent<UILabel>();
        }
    }

    // 没有画面: 背包页 (大厅的页 2, 房间里的页 30) 列出的物品一有变化就打印出来
    public class CPackageScreen : MonoBehaviour
    {
        private string m_Shown;

        /// <summary>
        /// Each frame builds "package:" plus "name;" for each item whose UIRoot is active, e.g.
        /// "package: A; B;", and prints it only when it differs from the last print. Unlike
        /// CHostShownLog, it prints the line even when no item shows.
        /// </summary>
        void Update()
        {
            string text = "package:";
            // Without includeInactive, GetComponentsInChildren skips items on inactive objects, so
            // the switched-off row templates are not counted.
            foreach (ScenePersonalPkgItem item in GetComponentsInChildren<ScenePersonalPkgItem>())
            {
                text += item.m_UIRoot.activeSelf ? " " + item.m_LabelName.text + ";" : string.Empty;
            }
            if (m_Shown != text)
            {
                m_Shown = text;
                Debug.Log("screen: " + text);
            }
        }

        void OnDisable()
        {
            m_Shown = null;     // 再打开时再打印
        }
    }
}
