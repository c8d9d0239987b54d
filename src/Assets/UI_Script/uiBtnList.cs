/*
 * Fills a DMListView with category buttons for the current main type and relays the chosen
 * category to a handler. Main type 0 lists clothing types picked by role sex, and 1 lists prop
 * types picked by whether the shop or the package page is active. Any other main type skips the
 * list and reports page 40 directly. Each child's uiButtonItem receives the enum value, and
 * buttons call ChangePage with that value, so pages are enum values rather than list positions.
 * OnSetMainType and OnUpdataRoleSex should be called before OnPageShow, which rebuilds the list
 * and scrolls to the stored sub type.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;

public class uiBtnList : MonoBehaviour {
  public DMListView m_ListView;
  public delegate void ChangeHandler(int nPageIndex, bool bInit);
  ChangeHandler m_changeHandler = null;

  int m_mainType;
  /// <summary>
  /// Stays -1 until OnUpdataRoleSex is called; only 0 picks the male list, so -1 gives the female
  /// list.
  /// </summary>
  int m_roleSex = -1;

  /// <summary>
  /// -1 means nothing has been reported yet; the handler's bInit flag is derived from it.
  /// </summary>
  int m_CurActivePage = -1;

  /// <summary>
  /// The female list has 13 entries; the male list below lacks dress and socks and has 11.
  /// </summary>
  enumShopClothingType[] m_femaleEquipList=new enumShopClothingType[]{
    enumShopClothingType.EquipAll, 
    enumShopClothingType.EquipDress, 
    enumShopClothingType.EquipSuit, 
    enumShopClothingType.EquipHair, 
    enumShopClothingType.EquipCoat,
    enumShopClothingType.EquipTrousers, 
    enumShopClothingType.EquipShoes,
    enumShopClothingType.EquipJeweler,
    enumShopClothingType.EquipBack,
    enumShopClothingType.EquipHandle,
    enumShopClothingType.EquipGlove,
    enumShopClothingType.EquipSocks,
    enumShopClothingType.EquipFace
  };
  enumShopClothingType[] m_maleEquipList=new enumShopClothingType[]{
    enumShopClothingType.EquipAll, 
    enumShopClothingType.EquipSuit, 
    enumShopClothingType.EquipHair, 
    enumShopClothingType.EquipCoat,
    enumShopClothingType.EquipTrousers, 
    enumShopClothingType.EquipShoes,
    enumShopClothingType.EquipJeweler,
    enumShopClothingType.EquipBack,
    enumShopClothingType.EquipHandle,
    enumShopClothingType.EquipGlove,
    enumShopClothingType.EquipFace
  };

  enumPropType[] m_bagPropList=new enumPropType[]{
    enumPropType.enumPropType_All, 
    enumPropType.enumPropType_Dance, 
    enumPropType.enumPropType_Interaction, 
    enumPropType.enumPropType_Present,
    enumPropType.enumPropType_Activity,
    enumPropType.enumPropType_PIECE,
    enumPropType.enumPropType_DRAWING,
    enumPropType.enumPropType_Misc
  };
  /// <summary>
  /// Same as the bag list without PIECE: 7 entries against 8.
  /// </summary>
  enumPropType[] m_shopPropList=new enumPropType[]{
    enumPropType.enumPropType_All, 
    enumPropType.enumPropType_Dance, 
    enumPropType.enumPropType_Interaction, 
    enumPropType.enumPropType_Present,
    enumPropType.enumPropType_Activity,
    enumPropType.enumPropType_DRAWING,
    enumPropType.enumPropType_Misc
  };
  // Use this for initialization
  void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

  /// <summary>
  /// Turns an enum value into its position in the current list by linear search; a value not in the
  /// list, or a null list, gives 0. E.g. EquipHair is position 2 in the male list and 3 in the
  /// female list.
  /// </summary>
  public int CheckTypeIndex(int type){
    if(m_mainType == 0){
      enumShopClothingType[] _clothList = GetClothingTypeList();
      if(null == _clothList){
        return 0;
      }
      for(int i = 0;i<_clothList.Length;i++){
        if((int)_clothList[i] == type){
          return i;
        }
      }
    }else{
      enumPropType[] _propList = GetPropsTypeList();
      if(null == _propList){
        return 0;
      }
      for(int i = 0;i<_propList.Length;i++){
        if((int)_propList[i] == type){
          return i;
        }
      }
    }
    return 0;
  }

   public void SetChangedHandle( ChangeHandler handler ) {
    m_changeHandler = handler;
  }

  public void OnUpdataRoleSex(int nSex){
    m_roleSex = nSex;
  }

  public void OnSetMainType(int type){
    m_mainType = type;
  }
  public void OnPageShow(){
    UpdataBtnList();
    
    // Reset after UpdataBtnList, so for main types other than 0 and 1 the page 40 just stored is
    // cleared, and the next ChangePage reports bInit as true.
    m_CurActivePage = -1;
    int subType = CDelayBindWndCtrl.GetInstance().GetActivePage()==enumPersonPage.PersonPage_Shop
      ? CShopManager.GetInstance().SubType
      : CMyPackageManager.GetInstance().SubType;
    int curSelectIndex = CheckTypeIndex(subType);
    // Scrolls so the selection sits three slots below the first visible one; e.g. index 5 scrolls
    // to 2.
    m_ListView.MoveToIndex(curSelectIndex-3);
    m_ListView.SetActive(curSelectIndex);
  }
  public void UpdataBtnList(){
    // Clearing first lets SetCount recreate exactly as many children as the chosen list has.
    m_ListView.DeleteAll();
    if(m_mainType == 0){
      enumShopClothingType[] _clothList = GetClothingTypeList();
      if(null == _clothList){
        return;
      }
      m_ListView.SetCount(_clothList.Length);
      for(int i =0;i<_clothList.Length;i++){
        Transform trans = m_ListView.GetChild(i);
        // A missing child, or one without uiButtonItem, is skipped and the loop goes on.
        uiButtonItem button =  null!=trans ? trans.GetComponent<uiButtonItem>() : null;
        if(null != button){
          button.OnInitData(m_mainType,(int)_clothList[i]);
        }
      }
    }else if(m_mainType == 1){
      enumPropType[] _propList = GetPropsTypeList();
      if(null == _propList){
        return;
      }
      m_ListView.SetCount(_propList.Length);
      for(int i =0;i<_propList.Length;i++){
        Transform trans = m_ListView.GetChild(i);
        uiButtonItem button =  null!=trans ? trans.GetComponent<uiButtonItem>() : null;
        if(null != button){
          button.OnInitData(m_mainType,(int)_propList[i]);
        }
      }
    }else{
      if(null != m_changeHandler){
        // bInit is computed from the state before this call, and 40 is stored afterwards.
        m_changeHandler(40, m_CurActivePage==-1);
      }
      m_CurActivePage = 40;
    }
  }
  public void ChangePage(int nPageIndex){
    // Picking the current page again is ignored, so the handler runs once per real change.
    if(nPageIndex == m_CurActivePage) return;
    if(null != m_changeHandler){
      m_changeHandler(nPageIndex, m_CurActivePage==-1);
    }
    m_CurActivePage = nPageIndex;
  }

  /// <summary>
  /// Returns null for any main type other than 0, which makes callers fall back or stop early.
  /// </summary>
  enumShopClothingType[] GetClothingTypeList(){
    if(m_mainType!=0) return null;
    return (m_roleSex==0) ? m_maleEquipList : m_femaleEquipList;
  }
  enumPropType[] GetPropsTypeList(){
    if(m_mainType!=1) return null;
    return CDelayBindWndCtrl.GetInstance().GetActivePage()==enumPersonPage.PersonPage_Shop ? m_shopPropList : m_bagPropList;
  }
}
