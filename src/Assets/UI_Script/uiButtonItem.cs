/*
 * One category button in the list built by uiBtnList. OnInitData stores the main type and category
 * value, picks sprite names for the active and inactive sprites, and shows the inactive one.
 * OnActive and OnDisactive swap which sprite is visible. OnActive also reports m_equipType to the
 * uiBtnList on the grandparent and plays a click sound.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;

public class uiButtonItem : MonoBehaviour {
  public UISprite m_Active;
  public UISprite m_Disactive;

  /// <summary>
  /// Both stay -1 until OnInitData; m_equipType holds the enum value, not the list position.
  /// </summary>
  int m_mainType = -1;
  int m_equipType = -1;

  /// <summary>
  /// Indexed directly by the clothing enum's integer value, not by position in uiBtnList's lists.
  /// </summary>
  string[] equipActiveNames=new string[]{"btn_0_Active", "btn_1_Active", "btn_2_Active", "btn_3_Active", "btn_4_Active",
    "btn_msic", "btn_jewelry_A", "btn_back_A", "btn_handle_A", "btn_twist_A",
    "btn_socks_A", "btn_epaulets_Active", "btn_leglet", "btn_suit_Active", 
    "btn_dress_Active", "btn_face_Active"
  };
  string[] equipDisactiveNames=new string[]{"btn_0", "btn_1", "btn_2", "btn_3", "btn_4",
    "btn_msic", "btn_jewelry", "btn_back", "btn_handle", "btn_twist",
    "btn_socks", "btn_epaulets", "btn_leglet", "btn_suit",
    "btn_dress", "btn_face"
  };
  /// <summary>
  /// Indexed by the prop enum's integer value; the two string.Empty slots give no sprite name.
  /// </summary>
  string[] propActiveNames=new string[]{"btn_0_Active","btn_dance_Active","btn_Interaction_Active",
    "btn_gift_Active", "btn_Activity_Active", "btn_other_Active",string.Empty,string.Empty, "btn_material_Active",
    "btn_blueprint_Active"
  };
  string[] propDisactiveNames=new string[]{"btn_0", "btn_dance", "btn_Interaction",
    "btn_gift","btn_Activity", "btn_other",string.Empty,string.Empty,"btn_material",
    "blueprint"
  };

  // Use this for initialization
  void Start () {
  }
  
  // Update is called once per frame
  void Update () {
  }

  public void OnInitData(int mainType, int equipType){
    m_mainType = mainType;
    m_equipType = equipType;
    if(m_mainType==0){
      // Only values from 1 up to one below the table length replace the sprite name; 0 and larger
      // values keep the sprite the prefab already has.
      if(equipType>0&&equipType<equipActiveNames.Length){;
        m_Active.spriteName = equipActiveNames[equipType];
      }
      if(equipType>0&&equipType<equipDisactiveNames.Length){
        m_Disactive.spriteName = equipDisactiveNames[equipType];
      }
    }else{
      if(equipType>0&&equipType<propActiveNames.Length){;
        m_Active.spriteName = propActiveNames[equipType];
      }
      if(equipType>0&&equipType<propDisactiveNames.Length){
        m_Disactive.spriteName = propDisactiveNames[equipType];
      }
    }
    m_Active.gameObject.SetActive(false);
    m_Disactive.gameObject.SetActive(true);
  }
  void OnBtnClick(){
    // Looks for uiBtnList on the grandparent; if none is found the page is left unchanged, but the
    // sound still plays.
    Transform thisRoot = transform.parent.parent;
    if(thisRoot!=null){
      uiBtnList  _parent = null!=thisRoot ? thisRoot.GetComponent<uiBtnList>() : null;
      if(_parent != null){
        _parent.ChangePage(m_equipType);
      }
    }
    AudioClip clip = IResourceManager.GetInstance().GetAudioClip("midi/belterio-button01");
    CRoot.GetInstance().GetSoundManager().PlayOnce(clip);
  }
  void OnActive () {
    // Reports the click before switching the visuals.
    OnBtnClick();
    m_Active.gameObject.SetActive(true);
    m_Disactive.gameObject.SetActive(false);
  }
  void OnDisactive () {
    m_Active.gameObject.SetActive(false);
    m_Disactive.gameObject.SetActive(true);
  }
}
