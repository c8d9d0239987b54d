/*
 * Shows the current song's info card. OnInitMusicInfo loads the cover and writes the BPM as digit
 * sprites. OnInit fills in difficulty, stars, title and singer and starts a timer. Update then
 * hides the effects root after 1.1 s and the cover and labels after 2.9 s. Both setup methods read
 * the song from CMusicManager's current description.
 */
using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.DanceMode;

public class uiMusicInfo : MonoBehaviour {
  public GameObject m_WndFxRoot;
  public UITexture m_WndTexture;
  public UILabel m_LabelMusicName;
  public UILabel m_LabelSinger;
  public Transform m_SingerDash;
  public UISprite m_BPM0;
  public UISprite m_BPM1;
  public UISprite m_BPM2;
  public UISprite m_Difficute;
  public GameObject[] m_SpritStars;

  /// <summary>
  /// -1 means idle; Update ignores values below -0.5, and OnInit starts it at 0.
  /// </summary>
  float m_fTimeLabor;

	void Awake () {
    m_fTimeLabor = -1;
	}

  void Start () {

  }
	
	void Update () {
    if ( -0.5f>m_fTimeLabor ) return;
    m_fTimeLabor += Time.deltaTime;
    // These checks are thresholds, not one-shot events, so once passed they run again every frame
    // while the timer keeps counting.
    if ( 2.9f <= m_fTimeLabor ) {
      m_WndTexture.gameObject.SetActive (false);
      m_LabelMusicName.gameObject.SetActive (false);
      m_LabelSinger.gameObject.SetActive (false);
    }
    if ( 1.1f <= m_fTimeLabor ) {
      if ( m_WndFxRoot.activeSelf )
        m_WndFxRoot.SetActive (false);
    }
	}

  public void OnInitMusicInfo( string name ) {
    // A missing cover hides the texture object instead of showing whatever it held before.
    Texture2D cover = IResourceManager.GetInstance().GetTexture ("SoundInfo/image/"+name);
    if(null != cover){
      m_WndTexture.mainTexture = cover;
    }else{
      m_WndTexture.gameObject.SetActive (false);
    }
    CMusicDescription md = CMusicManager.GetInstance().GetCurMusicDescription();
    int _num = md._Bpm;
    // Splits the BPM into digit sprites; e.g. 128 gives "1", "2", "8". For 95 the tens and ones
    // show "9" and "5" and the hundreds sprite is hidden.
    if(_num >= 100){
      int i = _num / 100;
      _num -= i*100;
      int h = _num / 10;
      int f = _num % 10;
      m_BPM0.spriteName = i.ToString();
      m_BPM1.spriteName = h.ToString();
      m_BPM2.spriteName = f.ToString();
    }else{
      int h = _num / 10;
      int f = _num % 10;
      m_BPM1.spriteName = h.ToString();
      m_BPM2.spriteName = f.ToString();
      m_BPM0.gameObject.SetActive(false);
    }
  }

  void OnInit() {
    m_fTimeLabor = 0;
    int star = 1;
    // Reads MusicLevel, passing 1 as the fallback value.
    int musicLevel = ZaldaDor.IHelp.GetSceneManager().GetSceneNetProperty().GetInt("MusicLevel", 1);
    CMusicDescription md = CMusicManager.GetInstance().GetCurMusicDescription();
    // Classic key mode overrides the level: the label shows Normal and the star count comes from
    // the BPM.
    if(CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS){
      m_Difficute.spriteName = "Normal";
      star = CMusicManager.GetInstance().GetClassicalKeyStarCount(md._Bpm);
    }else if ( musicLevel== 0 ) {
      m_Difficute.spriteName = "Easy";
      star = md._StarEasy;
    }
    else if ( musicLevel == 2 ) {
      m_Difficute.spriteName = "Hard";
      star = md._StarHard;
    }
    else {
      m_Difficute.spriteName = "Normal";
      star = md._StarNormal;
    }
    for( int i = 0; i < m_SpritStars.Length; ++i ) {
      // Shows the first `star` objects; e.g. 3 stars with 5 objects activates indices 0 to 2.
      bool active = ( star > i ) ? true : false;
      m_SpritStars[i].SetActive( active );
    }
    m_LabelMusicName.text = md._MusicName;
    m_LabelSinger.text = md._Singer;
    float width = CFontHelp.GetDrawPixelWidth ( m_LabelSinger );
    if ( null != m_SingerDash ) {
      Vector3 localPos = m_SingerDash.localPosition;
      // Puts the dash 6 units left of the label's x minus its drawn width, so it follows the
      // length of the singer name.
      localPos.x = m_LabelSinger.transform.localPosition.x - width - 6;
      m_SingerDash.localPosition = localPos;
    }
  }
}
