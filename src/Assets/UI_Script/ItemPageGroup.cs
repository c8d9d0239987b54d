/*
 * Switches a row of top-level tabs. Each index below m_pageMax has an "active" and an "inactive"
 * object, and only the chosen index shows its active one. Clicks reach ChangeMainType, which
 * redraws the tabs, resets the shop manager's active page to 0 and then reports the index to the
 * handler set by SetChangedHandler. InitPageIndex draws the same state without resetting or
 * reporting.
 */
using UnityEngine;

public class ItemPageGroup : MonoBehaviour {
  public int m_pageMax;
  public GameObject[] m_btnActive;
  public GameObject[] m_btnDisactive;
  public GameObject[] m_btnGroup;
  public delegate void PageChangedHandler( int nPageIndex );
  PageChangedHandler m_changedHandler = null;

  void Start() {
  }

  void Update() {
  }

  void OnClickEquip() {ChangeMainType( 0 );}
  void OnClickProp() {ChangeMainType (1);}
  void OnClickActivity() {ChangeMainType (2);}

  /// <summary>
  /// The tab index is the clicked object's position in m_btnGroup, so a click on an object not in
  /// that array does nothing.
  /// </summary>
  void OnClickPage( GameObject gameObject ) {
    if( null == m_btnGroup ) return;

    for( int i = 0; i < m_btnGroup.Length; ++i ) {
      if( gameObject.Equals ( m_btnGroup[i] ) ) {
        ChangeMainType( i );
      }
    }
  }

  void ChangeMainType( int type ) {
    if(null == m_btnActive || null == m_btnDisactive)
      return;
    // Slots past the end of either array, or holding null, are skipped, so the arrays may be
    // shorter than m_pageMax.
    for( int i = 0; i < m_pageMax; ++i ) {
      bool active = ( i == type ) ? true : false;
      if( m_btnActive.Length>i && null!=m_btnActive[i] )
        m_btnActive[i].SetActive( active );
      if( m_btnDisactive.Length>i && null!=m_btnDisactive[i] )
        m_btnDisactive[i].SetActive( (!active) );
    }
    // The shop page reset happens only when a handler is registered, and always before the handler
    // runs.
    if(null != m_changedHandler){
      ZaldaDor.Logic.CShopManager.GetInstance().SetActivePage(0);
      m_changedHandler(type);
    }
  }
  public void InitPageIndex(int pageIndex){
    if(null == m_btnActive || null == m_btnDisactive)
      return;
    for( int i = 0; i < m_pageMax; ++i ) {
      bool active = ( i == pageIndex ) ? true : false;
      if( m_btnActive.Length>i && null!=m_btnActive[i] )
        m_btnActive[i].SetActive( active );
      if( m_btnDisactive.Length>i && null!=m_btnDisactive[i] )
        m_btnDisactive[i].SetActive( (!active) );
    }
  }
  public void SetChangedHandler( PageChangedHandler handler){
    m_changedHandler = handler;
  }
}
