/*
 * Drives one cell of the personal package grid. SetPkgItemIndex binds the cell to a (main type,
 * sub type, index) slot of CMyPackageManager. OnInit then fills the icon, name, fashion value,
 * validity and quality. Update re-reads the slot every frame to refresh the equip mark, prop count
 * and validity, hides the cell when the slot is empty, and rebinds it when the slot's configID
 * changes. A press makes the cell the active one and opens its button menu, and the previously
 * active cell is reset through ScenePersonalPkgItemGroup. Main type 0 is handled as clothing and 1
 * as props, and the button handlers route to the prop, item, equip and renew managers on that
 * basis.
 */
using UnityEngine;
using ZaldaDor.Net;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class ScenePersonalPkgItem : MonoBehaviour {
    public GameObject m_UIRoot;
	public UITexture m_TextureIcon;
	public UILabel m_Fashion;
    public UILabel m_LabelName;
    public GameObject m_IfEquip;
    public UISprite m_BackGround;
    public UILabel m_LabelDayLeft;
    public UILabel m_LabelCount;
	public GameObject m_FashionTag;
	public GameObject m_BtnUse;
	public GameObject m_BtnDetail;
    public GameObject m_BtnRenew;
    public GameObject m_ActiveRoot;
    public GameObject[] m_QualitySign;
    /// <summary>
    /// True once the real icon has loaded. While false, Update keeps calling LoadImage, which shows
    /// a spinning wait texture instead.
    /// </summary>
    private bool m_bTextureDone;
	private int m_subType;
    private int m_mainType;
	private int m_index;
	/// <summary>
	/// configID bound at the last OnInit, or -1 before any item. Update compares it with the slot's
	/// current configID to notice that the slot now holds another item.
	/// </summary>
	private int m_configId;
    /// <summary>
    /// Set by SetPkgItemIndex, so that an Awake running after the cell was already bound does not
    /// wipe the slot fields back to -1.
    /// </summary>
    private bool m_bIsInit;

    void Awake()
    {
        if (!m_bIsInit)
        {
            m_configId = -1;
            m_index = -1;
            m_subType = -1;
            m_mainType = -1;
            m_bTextureDone = false;
        }        

        // SetQuality shows a sign only for values 2 to 5, so this leaves the signs as
        // ItemQuality.COUNT's numeric value dictates.
        SetQuality(ItemQuality.COUNT);
    }

    /// <summary>
    /// Rebinds the cell and rebuilds it from scratch, and Update also calls it when the slot's item
    /// changes. The texture flag is cleared so the new icon loads. OnMouseOut at the end drops any
    /// highlight and button menu left over from the previous binding.
    /// </summary>
    public void SetPkgItemIndex( int mainType, int subType, int index )
	{
        m_index = index;
        m_subType = subType;
        m_mainType = mainType;

        m_bTextureDone = false;
        m_bIsInit = true;


        // The icon is shown again only by OnInit, once an item exists for the slot.
        m_TextureIcon.gameObject.SetActive(false);
        
        OnInit();
        OnMouseOut();
    }

    private void OnInit()
    {
        m_bTextureDone = false;
        // A null slot hides the whole cell and returns early, leaving m_configId at its previous
        // value.
        CItemBase itemBase = CMyPackageManager.GetInstance().GetItemData(m_mainType, m_subType, m_index);
        if (itemBase == null)
        {
            m_UIRoot.SetActive(false);
            return;
        }
        m_configId = itemBase.configID;
        m_UIRoot.SetActive(true);
        // The button menu always starts closed, and only a press through ShowBtnMenu opens it.
        m_ActiveRoot.SetActive(false);
        if (!m_bTextureDone)
        {
            m_bTextureDone = LoadImage(m_configId);
        }
        m_TextureIcon.gameObject.SetActive(true);

        // Only clothing gets its name here. For props, Update fills the name from CPropManager's
        // local property.
        if (CShopManager.IsClothing(m_configId))
        {
            m_LabelName.text = CShopConfig.GetInstance().GetName(m_configId);
        }
        else
        {
            m_LabelName.text = string.Empty;
        }
        m_LabelCount.gameObject.SetActive(false);

        if (m_mainType == 0)
        {
            //衣服
            m_FashionTag.SetActive(true);
            // FreshFashion writes only positive values, so a value of 0 leaves the label's earlier
            // text in place.
            FreshFashion(itemBase.fashionStarValue);
        }
        else
        {
            //道具
            m_FashionTag.SetActive(false);
        }

        //未知问题：道具类会相应了OnInit和Update两个函数，所以这里判断道具的也不要，
        //最后结果出现一闪一闪的数量
        m_LabelCount.gameObject.SetActive(false);
        CMyPackageManager.GetInstance().SetValidationDesc(m_LabelDayLeft, itemBase.validation);
        SetQuality(itemBase.quality);
    }

    /// <summary>
    /// Runs every frame, so anything set here overrides OnInit. This is why the count label that
    /// OnInit hides is turned back on here for props.
    /// </summary>
    void Update()
    {
        //要根据m_index，从CMyPackageManage集群管理中查询m_subType所在下标，是否存在itembase类型并赋值

        CItemBase itemBase = CMyPackageManager.GetInstance().GetItemData(m_mainType, m_subType, m_index);
        if (itemBase == null)
        {
            //对象未生效，则隐藏当前UI，不在更新Update()
            m_UIRoot.SetActive(false);
            return;
        }


        // The slot now holds a different item, so the cell rebinds completely and skips the rest
        // of this frame.
        if (m_configId != itemBase.configID)
        {
            SetPkgItemIndex(m_mainType, m_subType, m_index);
            return;
        }

        bool isPropItem = true;
        if (CShopManager.IsClothing(itemBase.configID))
        {
            isPropItem = false;
        }
        // The name comes from the prop's local "name" property, with " " used when that property
        // is absent.
        if (isPropItem && CPropManager.GetLocalProperty(itemBase.configID) != null)
        {
            m_LabelName.text = CPropManager.GetLocalProperty(itemBase.configID).GetWideStr("name", " ");
        }

        if (isPropItem)
        {
            //CMyPackageManager.SubType值已更新，需要重新获取CPropManager.SubType对应道具数据
            CPropItem itemData = CPropManager.GetInstance().GetItem(m_subType, m_index);
            if (itemData != null && itemData.property != null)
            {
                // For example, an Amount of 3 shows "x3". An Amount of 0 or a missing one clears
                // the text, but the label is still activated.
                int tempCount = itemData.property.GetInt("Amount", 0);
                if (tempCount > 0)
                {
                    m_LabelCount.text = "x" + tempCount;
                }
                else
                {
                    m_LabelCount.text = string.Empty;
                }
                m_LabelCount.gameObject.SetActive(true);
            }
        }

        // equipState 1 is the only value that shows the equipped mark.
        m_IfEquip.SetActive(itemBase.equipState == 1 ? true : false);

        // The icon load is retried every frame until the resource exists.
        if (!m_bTextureDone)
        {
            m_bTextureDone = LoadImage(itemBase.configID);
        }

        CMyPackageManager.GetInstance().SetValidationDesc(m_LabelDayLeft, itemBase.validation);
    }

    /// <summary>
    /// A negative value counts as expired. OnClkItem defaults a missing ValidTime to -1, so an item
    /// without one is also treated as expired.
    /// </summary>
    private bool IsOutDate(int validTime)
    {
        return (validTime < 0 ? true : false);
    }
    /// <summary>
    /// Returns true only when the icon resource was created. The icon is then scaled to the
    /// texture's pixel size (a 64x64 texture gives scale 64,64,1) and its rotation is reset.
    /// Otherwise the wait texture is shown and false is returned, so the caller tries again.
    /// </summary>
    private bool LoadImage(int configId)
    {
        string iconPath = CShopManager.GetIconPath(configId);
        UnityEngine.Object resIcon = IResourceManager.GetInstance().CreateResource(iconPath, true);
        if (null != resIcon)
        {
            Texture2D tesIcon = resIcon as Texture2D;
            m_TextureIcon.mainTexture = tesIcon;
            m_TextureIcon.transform.localScale = new Vector3(tesIcon.width, tesIcon.height, 1.0f);
            m_TextureIcon.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            return true;
        }
        else
        {
            Texture2D tesWaitIcon = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetTexture("ui/personal/wait");
            if (null != tesWaitIcon)
            {
                m_TextureIcon.mainTexture = tesWaitIcon;
                //rotation action
                float slt = Time.timeSinceLevelLoad;
                // Only the fractional second is used, so the wait icon turns once per second. For
                // example, at 2.25 s the fraction is 0.25, which gives 360 - 90 = 270 degrees.
                slt = 360-360 * (slt - Mathf.Floor(slt));
                m_TextureIcon.transform.localEulerAngles = new Vector3(0.0f, 0.0f, slt);
                m_TextureIcon.transform.localScale = new Vector3(tesWaitIcon.width, tesWaitIcon.height, 1.0f);
            }
        }

        return false;
    }

    private void SetQuality(ItemQuality destLevel)
    {        
        // Values 2 to 5 light exactly one sign, and every other value hides them all.
        int nLevel = (int)destLevel; 
        if (nLevel <=1 || nLevel >= 6)
        {
            //不需要显示，全部隐藏
            for (int index = 0, size =m_QualitySign.Length; index < size; index++)
            {
                CMiscHelp.SetActive(m_QualitySign[index].gameObject, false);
            }
        }
        else
        {
            for (int index = 0, size = m_QualitySign.Length; index < size; index++)
            {
                // The sign index is the level minus 2, so level 3 lights m_QualitySign[1] and the
                // others are switched off.
                CMiscHelp.SetActive(m_QualitySign[index].gameObject, index == nLevel - 2);
            }
        }
    }
	private void FreshFashion( int fashion )
	{
        if (0 < fashion)
        {
            m_Fashion.text = fashion.ToString();
        }
    }
    /// <summary>
    /// Main type 1 toggles the prop's equipped state. Other main types send the item's serverID,
    /// unless the item is expired or missing.
    /// </summary>
    private void OnClkItem()
    {
        if (m_mainType == 1)
        {
            CPropItem propItem = CPropManager.GetInstance().GetItem(m_subType, m_index);
            if (propItem == null)
            {
                return;
            }

            if (CPropEquipManager.GetInstance().IsPropInEquiped(propItem.configID))
            {
                CPropEquipManager.GetInstance().RemoveProp(propItem.configID);
            }
            else
            {
                CPropEquipManager.GetInstance().EquipProp(propItem.configID);
            }
        }
        else
        {
            CItemData itemData = CItemManager.GetInstance().GetItem(m_subType, m_index);
            if (itemData == null)
            {
                return;
            }

            if (IsOutDate(itemData.property.GetInt("ValidTime", -1)))
            {
                return;
            }
            // Pushes the code 925 and the item's serverID into a CDataArray, then flushes it.
            CDataArray userData = new CDataArray();
            userData.Push(925);
            userData.Push(itemData.serverID);
            userData.Flush();
            Debug.Log("OnClkItem:" + itemData.serverID);
        }
    }

    /// <summary>
    /// Acts only for props (main type 1). It branches three ways on the config: rename cards,
    /// configID 10006, and every other prop.
    /// </summary>
    private void OnClickUse()
    {
        if (m_mainType != 1)
        {
            return;
        }

        CPropItem propData = CPropManager.GetInstance().GetItem(m_subType, m_index);
        if (propData == null)
        {
            return;
        }

        if (CChangeNameManager.IsChangeNameCardItem(propData.configID))
        {
            CChangeNameManager.GetInstance().ProcessUseChangeNameCard(propData.serverID);
        }
        else if (propData.configID == 10006)
        {
            // configID 10006 is sent only from the "waitingRoom" scene. In any other scene the
            // player gets the "CannotUseTopCard" hint instead.
            if (Application.loadedLevelName.CompareTo("waitingRoom") == 0)
            {
                CDataArray userData = new CDataArray();
                userData.Push(1125);
                userData.Push(propData.configID);
                userData.Flush();
                Debug.Log("Use top item!");
            }
            else
            {
                CMiscHelp.ShowMessageHint("CannotUseTopCard", true);
            }
        }
        else
        {
            // Every other prop is sent as code 930 plus its serverID.
            CDataArray userData = new CDataArray();
            userData.Push(930);
            userData.Push(propData.serverID);
            userData.Flush();
            Debug.Log("OnClickUse item, barId : " + propData.serverID + ", configId : " + propData.configID);
        }
    }

    private void OnClickDetail()
    {
        Debug.Log("OnClickDetail");
        //建议只有道具有详情，服装无详情
        if (m_mainType != 1)
        {
            return;
        }

        // The detail window receives only the configID, and only when ScenePersonalWndMyPackage
        // currently has an instance.
        CPropItem propData = CPropManager.GetInstance().GetItem(m_subType, m_index);
        if (propData == null)
        {
            return;
        }

        ScenePersonalWndMyPackage wnd = ScenePersonalWndMyPackage.GetInstance();
        if (null != wnd)
        {
            wnd.ShowItemDetailWnd(propData.configID);
        }
    }

    private void OnClkShopCart()
    {
        // The menu closes before the type check, so it also closes for props, even though props
        // get no renewal.
        ShowBtnMenu(false);

        //只有衣服有续购功能,道具不开放
        if (m_mainType == 1)
        {
            return;
        }

        CItemData itemData = CItemManager.GetInstance().GetItem(m_subType,m_index);
        CDataArray cfgData = new CDataArray();
        // The renew box receives the configID followed by the serverID, in that order.
        cfgData.Push(itemData.configID);
        cfgData.Push(itemData.serverID);
        CRenewMsgBoxControl.GetIntance().OpenRenewBox(cfgData);        
    }

    //事件OnItemPress由UIButtonEvent脚本提供，当左键Pressed时触发;
    //事件OnMouseOut由此脚本提供，当左键放开是触发; 当此物品正在Pressed时，焦点移开，鼠标移出也会触发此事件;
    private void OnItemPress()
    {
        // The click action runs first, then the menu opens, then the highlight moves from the
        // previous active cell to this one.
        OnClkItem();
        ShowBtnMenu(true);

        // The previously active cell may sit in another row. It is found by its global index
        // through the parent group's GetItem, and only if that row still exists.
        int index = CItemManager.GetInstance().GetActiveItem();
        if (-1 != index && index != m_index)
        {
            ScenePersonalPkgItemGroup group = (transform.parent as Transform).GetComponent<ScenePersonalPkgItemGroup>();
            ScenePersonalPkgItem item = group.GetItem(index);
            if (null != item)
            {
                item.OnMouseOut();
            }
        }

        // This cell is recorded as active so the next press can reset it.
        CItemManager.GetInstance().SetActiveItem(m_index);
        m_BackGround.spriteName = "itemActive";
        // The background is sized to the sprite's pixel size. For example, an innerUV width of
        // 0.25 on a 512-pixel atlas gives 128.
        m_BackGround.transform.localScale = new Vector3(m_BackGround.innerUV.width*m_BackGround.atlas.texture.width, m_BackGround.innerUV.height*m_BackGround.atlas.texture.height, 1.0f);
    }
    /// <summary>
    /// Resets the highlight and menu. The other cell's OnItemPress calls it directly to reset this
    /// cell.
    /// </summary>
    private void OnMouseOut()
    {
        ShowBtnMenu(false);
        m_BackGround.spriteName = "itemBackground";
        m_BackGround.transform.localScale = new Vector3(m_BackGround.innerUV.width * m_BackGround.atlas.texture.width, m_BackGround.innerUV.height * m_BackGround.atlas.texture.height, 1.0f);
    }
    /// <summary>
    /// Hiding always succeeds. Showing needs a live slot. Clothing gets only the renew button, and
    /// only if CMyPackageManager allows renewal. Props get the detail button, plus the use button
    /// when the prop reports that it is usable.
    /// </summary>
    private void ShowBtnMenu(bool bVisible)
    {        
        if (!bVisible)
        {
            m_ActiveRoot.SetActive(false);
            return;
        }

        CItemBase itemBase = CMyPackageManager.GetInstance().GetItemData(m_mainType, m_subType, m_index);
        if (itemBase == null)
        {
            m_ActiveRoot.SetActive(false);
            return;
        }

        //衣服
        if (m_mainType == 0)
        {
            m_ActiveRoot.SetActive(true);
            m_BtnDetail.SetActive(false);
            m_BtnUse.SetActive(false);
            m_BtnRenew.SetActive(CMyPackageManager.IsEnableRenew(itemBase));
        }//道具 
        else
        {
            m_ActiveRoot.SetActive(true);
            m_BtnDetail.SetActive(true);

            CPropItem propData = CPropManager.GetInstance().GetItem(m_subType, m_index);
            if (bVisible && propData != null && propData.IsEnableUsedActivie())
            {
                m_BtnUse.SetActive(true);
            }
            else
            {
                m_BtnUse.SetActive(false);
            }
            m_BtnRenew.SetActive(false);
        }
    }
}
