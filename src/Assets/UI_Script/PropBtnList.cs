/*
 * Drives a prop-category button bar and slides its group root into view. ChangePage lights one of
 * up to ten button pairs and tells the registered handler which page was picked and whether it is
 * the first pick since the bar was shown. OnPageShow resets the current page to -1, selects the
 * sub type stored by the shop or package manager (depending on the active person page) and starts
 * the slide of m_GroupUIRoot. Update advances that slide only once a page is current. Start
 * rescales the panel's clip range and position to the screen.
 */
using UnityEngine;

public class PropBtnList : MonoBehaviour {
  public Transform m_GroupUIRoot;
  public GameObject[] m_btnActive;
  public GameObject[] m_btnDisactive;
  public delegate void ChangeHandler(int nPageIndex, bool bInit);
  ChangeHandler m_changeHandler = null;

  /// <summary>
  /// -1 means no page has been picked since OnPageShow; Update skips the slide while it stays
  /// negative.
  /// </summary>
  int m_CurActivePage;
  bool m_bChangeGroup, m_bChangeGroupActiveFirst;
  /// <summary>
  /// Seconds elapsed in the current slide, or -1 when no slide is running.
  /// </summary>
  float m_bChangeTimeLabor;
  
	void Awake () {
    m_CurActivePage = -1;

    m_bChangeGroup = false;
    m_bChangeGroupActiveFirst = true;
    m_bChangeTimeLabor = -1;
	}

  void Start() {
    // Both axes use the smaller of the two scale factors, so clipping and position shrink
    // uniformly; e.g. scales 0.8 and 1.0 turn a 400x300 clip into 320x240.
    float rate = Mathf.Min( ZaldaDor.Framework.Misc.CAppOSHelp.GetRealScaleX(), ZaldaDor.Framework.Misc.CAppOSHelp.GetRealScaleY() );
    float mRate = rate;
    float lRate = rate;
    UIPanel uiPanel = GetComponent<UIPanel>();
    Vector4 range = uiPanel.clipRange;
    range.x *= mRate;
    range.y *= lRate;
    range.z *= mRate; 
    range.w *= lRate;
    uiPanel.clipRange = range;
    Vector3 localPos = transform.localPosition;
    localPos.x *= mRate;
    localPos.y *= lRate;
    transform.localPosition = localPos;
  }

  public void OnPageShow () {
    m_CurActivePage = -1;
    ChangePage(ZaldaDor.Logic.CDelayBindWndCtrl.GetInstance().GetActivePage()
               ==ZaldaDor.Logic.enumPersonPage.PersonPage_Shop
               ? ZaldaDor.Logic.CShopManager.GetInstance().SubType
               : ZaldaDor.Logic.CMyPackageManager.GetInstance().SubType);
    ChangeBtnGroup (true);
    // Set after ChangeBtnGroup has drawn the start frame at y 280. Because 0.31 already exceeds
    // the 0.3 s duration, the next Update finishes the slide and leaves the root at y -50.
    m_bChangeTimeLabor = 0.31f;

    transform.gameObject.SetActive (true);
  }
  public void OnPageHide () {
    transform.gameObject.SetActive (false);
  }

  void Update () {
    if( 0>m_CurActivePage ) return;
    OnChangeGroupAnim ();
  }

  public void SetChangedHandle( ChangeHandler handler ) {
    m_changeHandler = handler;
  }

  public void ChangePage( int nPageIndex ) {
    // Out-of-range input is clamped, e.g. 12 becomes 9; the loop below covers the same ten slots
    // and skips any missing from the arrays.
    nPageIndex = Mathf.Clamp( nPageIndex, 0, 9 );

    if( nPageIndex == m_CurActivePage ) return;

    for( int i = 0; i < 10; ++i ) {
      bool active = ( i == nPageIndex ) ? true : false;
      if( m_btnActive.Length>i && null!=m_btnActive[i] )
        m_btnActive[i].SetActive( active );
      if( m_btnDisactive.Length>i && null!=m_btnDisactive[i] )
        m_btnDisactive[i].SetActive( (!active) );
    }
    // Runs while m_CurActivePage still holds the previous page, so right after OnPageShow (value
    // -1) it does nothing.
    Update ();

    if( null != m_changeHandler ) {
      // bInit is true only for the first page chosen after OnPageShow.
      m_changeHandler (nPageIndex, m_CurActivePage==-1);
    }

    m_CurActivePage = nPageIndex;
  }

  void OnChangeGroupAnim () {
    if ( false==m_bChangeGroup ) return ;

    float CHANGE_TIME = 0.3f;

    m_bChangeTimeLabor += Time.deltaTime;
    // Progress runs from 0 to 1 over 0.3 s. Reaching 1 clamps it, stops the slide and marks the
    // timer idle.
    float timePercentage = m_bChangeTimeLabor / CHANGE_TIME;
    if ( 1 <= timePercentage ) {
      m_bChangeGroup = false;
      m_bChangeTimeLabor = -1;
      timePercentage = 1;
    }

    // A first-group slide moves from y 280 to -50, and the other direction moves back; e.g. at
    // 0.15 s progress is 0.5, giving y 115.
    float localPosY = (m_bChangeGroupActiveFirst) ? Mathf.Lerp(280, -50, timePercentage) : Mathf.Lerp(-50, 280, timePercentage);
    Vector3 localPos = m_GroupUIRoot.localPosition;
    localPos.y = localPosY;
    m_GroupUIRoot.localPosition = localPos; 
  }

  void OnClkPropAll () {
    ChangePage (0);
  }
  void OnClkPropDance () {
    ChangePage( 1 );
  }
  void OnClkPropInteract () {
    ChangePage( 2 );
  }
  void OnClkPropPresent () {
    ChangePage( 3 );
  }
  void OnClkPropActivity () {
    ChangePage( 4 );
  }
  void OnClkPropMisc () {
    ChangePage( 5 );
  }

  void ChangeBtnGroup ( bool bFirstGroup ) {
    m_bChangeGroup = true;
    m_bChangeGroupActiveFirst = bFirstGroup;
    // Starting at minus one frame's time makes the immediate call below bring it back to exactly
    // 0, so the first frame draws the start position.
    m_bChangeTimeLabor = -Time.deltaTime;
    OnChangeGroupAnim();
  }
}
