/*
 * Drives one row of a leaderboard UI: SetItem takes a ranked entry and a photo size, fills in the
 * name, VIP badge, rank digits or medal sprite, and the block for the active list type. The list
 * type comes from CTopListItemManager and is read again when the row is clicked. The entry is kept
 * in m_item, and Update keeps asking CMiscHelp for the head photo until a call reports it loaded.
 * Clicking opens a guild or common menu for the entry, then passes this row's GameObject to a
 * "SetItemDisable" handler three transforms up so that handler can mark the row as selected.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiTopListItem : MonoBehaviour
{
    public UILabel _Name;
    public UISprite _VIPLevel;
    public UITexture _HeadPhoto;
    public UISprite[] _ranks_sprite;
    public UISprite _special_rank_value;
    public UILabel _guild_name;
    public UISprite _guild_level;
    public UILabel _user_name;
    public UISprite _user_vip_level;
    public GameObject _ActiveBG;
    public GameObject _DisactiveBG;
    
    public Transform _root_level;
    public Transform _root_fashion;
    public Transform _root_money;
    public Transform _root_common;
    public Transform _root_guild;
    
    /// <summary>
    /// Entry currently shown; it stays null until a SetItem call gets past every early return, and
    /// every getter and click handler checks it first.
    /// </summary>
    private ITopListItem m_item;

    /// <summary>
    /// Set to the result of each photo request, so Update keeps retrying while it is false.
    /// </summary>
    private bool _is_photo_loaded;
    /// <summary>
    /// Chosen by SetItem from the photo size and passed into every photo request.
    /// </summary>
    private bool _is_big_photo;
    private Vector3 _photo_size;
    
    void Awake()
    {
        _is_photo_loaded = false;
        _is_big_photo = false;
    }

	void Start()
	{
	}

	void Update()
	{
        // Polls every frame rather than once, because GetCustomUserPhoto can return false while
        // the picture is not ready yet.
        if (!_is_photo_loaded && m_item != null)
        {
            _is_photo_loaded = CMiscHelp.GetCustomUserPhoto(_HeadPhoto, m_item._userID, m_item._photoID, m_item._sex, _photo_size, _is_big_photo);
        }
    }


    public string GetItemUserName()
    {
        // Returns empty and -1 when no entry is set; the page's click handler treats those exact
        // values as "nothing to show".
        return m_item != null ? m_item._name : string.Empty;
    }

    public long GetItemUserID()
    {
        return m_item != null ? m_item._userID : -1;
    }

    public int GetItemUserSex()
    {
        return m_item != null ? m_item._sex : -1;
    }
    
    /// <summary>
    /// Exactly one of the two backgrounds is ever active after this call.
    /// </summary>
    public void SetSelectedBG(bool is_active)
    {
        _ActiveBG.SetActive(is_active);
        _DisactiveBG.SetActive(!is_active);
    }

    public void OnClickItem()
    {
        if (m_item == null)
        {
            return;
        }
        
        if (CTopListItemManager.GetInstance().TopListType == enumTopListType.enumTaskType_guild)
        {
            CMenuManager.GetInstance().OnShowMenu(
                    MainMenuType.MAIN_MENU_TYPE_TOP_GUILD,
                    m_item._userID,
                    m_item._guildID,
                    m_item._name
                );
        }
        else
        {
            CMenuManager.GetInstance().OnShowMenu(
                    MainMenuType.MAIN_MENU_TYPE_TOP_COMMON,
                    m_item._userID, 
                    m_item._name
                );
        }
        
        // SendMessage goes to the transform three levels up and passes this row's GameObject; with
        // DontRequireReceiver, nothing is raised if no component there has SetItemDisable.
        transform.parent.parent.parent.SendMessage("SetItemDisable", gameObject, SendMessageOptions.DontRequireReceiver);
    }

    public void SetItem(ITopListItem item, RankPhotoSize photo_type)
    {
        if (item == null)
        {
            return;
        }
        
        // Stops without changing anything for any photo type at or above PHOTO_SIZE_MAX and below
        // PHOTO_SIZE_MAXIMUM.
        if (photo_type < RankPhotoSize.PHOTO_SIZE_MAXIMUM
            && photo_type >= RankPhotoSize.PHOTO_SIZE_MAX)
        {
            return;
        }

        // Skips the redraw when user, photo, rank and value all match the current entry, so a
        // repeated refresh neither resets the photo state nor rebuilds the sprites.
        if (m_item != null
            && m_item._userID == item._userID
            && m_item._photoID == item._photoID
            && m_item._rank == item._rank
            && m_item._value == item._value)
        {
            return;
        }
        
        // All five value blocks are hidden first, so only the one picked by the switch below is
        // visible afterwards.
        _root_common.gameObject.SetActive(false);
        _root_fashion.gameObject.SetActive(false);
        _root_level.gameObject.SetActive(false);
        _root_money.gameObject.SetActive(false);
        _root_guild.gameObject.SetActive(false);

        _is_photo_loaded = false;
        _photo_size = CTopListItemManager.GetInstance().GetPhotoSize(photo_type);
        // A zero size stops here with every block hidden and m_item still holding the previous
        // entry.
        if (_photo_size == Vector3.zero)
        {
            return;
        }
        
        m_item = item;

        if (CTopListItemManager.GetInstance().TopListType == enumTopListType.enumTaskType_guild)
        {
            _Name.gameObject.SetActive(false);
            _VIPLevel.gameObject.SetActive(false);
            _guild_name.text = m_item._guildName;
            _user_name.text = m_item._name;
            _user_name.color = CMiscHelp.GetRoleNameColor(m_item._member_level, m_item._userID, m_item._sex);
            
            // The guild list shows a VIP badge only for levels 1 through 9; the other lists ask
            // CVipManager.IsValid instead.
            if (0 < m_item._vipLevel && m_item._vipLevel < 10)
            {
                _user_vip_level.spriteName = "V" + m_item._vipLevel;
                _user_vip_level.gameObject.SetActive(true);
                CVipManager.SetVipLevel(_user_vip_level, m_item._vipLevel);
                CMiscHelp.AdjustVipPosition(_user_name, _user_vip_level.gameObject);
            }
            else
            {
                _user_vip_level.gameObject.SetActive(false);
            }
        }
        else
        {
            _guild_name.gameObject.SetActive(false);
            _guild_level.gameObject.SetActive(false);
            _user_name.gameObject.SetActive(false);
            _user_vip_level.gameObject.SetActive(false);
            _Name.text = m_item._name;
            _Name.color = CMiscHelp.GetRoleNameColor(m_item._member_level, m_item._userID, m_item._sex);
            
            if (CVipManager.GetInstance().IsValid(m_item._vipLevel))
            {
                _VIPLevel.spriteName = "V" + m_item._vipLevel;
                _VIPLevel.gameObject.SetActive(true);
                CVipManager.SetVipLevel(_VIPLevel, m_item._vipLevel);
                CMiscHelp.AdjustVipPosition(_Name, _VIPLevel.gameObject);
            }
            else
            {
                _VIPLevel.gameObject.SetActive(false);
            }
        }

        // Both sides must exceed 150; a 200x120 size stays small.
        if (_photo_size.x > 150 && _photo_size.y > 150)
        {
            _is_big_photo = true;
        }
       
        _is_photo_loaded = CMiscHelp.GetCustomUserPhoto(_HeadPhoto, m_item._userID, m_item._photoID, m_item._sex, _photo_size, _is_big_photo);

        // Rows with digit sprites spell the rank out; rows without them fall to the medal sprites
        // below, which cover only ranks 1 to 3.
        if (_ranks_sprite.Length != 0 
            && item._rank != 0)
        {
            // A one-digit rank uses only the middle sprite; for rank 7 it is set to "N7" and the
            // other two are hidden.
            if (item._rank > 0 && item._rank < 10)
            {
                _ranks_sprite[0].gameObject.SetActive(false);
                _ranks_sprite[2].gameObject.SetActive(false);
                _ranks_sprite[1].gameObject.SetActive(true);
                _ranks_sprite[1].spriteName = "N" + item._rank;
            }
            else if(item._rank > 9 && item._rank < 100)
            {
                _ranks_sprite[0].gameObject.SetActive(true);
                _ranks_sprite[1].gameObject.SetActive(true);
                _ranks_sprite[2].gameObject.SetActive(false);

                string value = item._rank.ToString();
                _ranks_sprite[0].spriteName = "N" + value[0];
                _ranks_sprite[1].spriteName = "N" + value[1];
            }
            else
            {
                // Any other rank writes one character per sprite across the whole array; rank 123
                // with three sprites gives "N1", "N2", "N3".
                string value = item._rank.ToString();
                for (int i = 0; i < _ranks_sprite.Length; ++i)
                {
                    _ranks_sprite[i].spriteName = "N" + value[i];
                    _ranks_sprite[i].gameObject.SetActive(true);
                }
            }
        }
        else if (item._rank == 1)
        {
            _special_rank_value.spriteName = "Bigone";
        }
        else if (item._rank == 2)
        {
            _special_rank_value.spriteName = "Bigtwo";
        }
        else if (item._rank == 3)
        {
            _special_rank_value.spriteName = "Bigthree";
        }

        // Picks which value block to show from the list type; an unknown type returns with every
        // block left hidden.
        switch (CTopListItemManager.GetInstance().TopListType)
        {
            case enumTopListType.enumTaskType_Level:
                {
                    SetRootLevel();
                };
                break;
            case enumTopListType.enumTaskType_Fashion:
                {
                    SetRootFashion();
                };
                break;
            case enumTopListType.enumTaskType_cost_gold:
                {
                    SetRootMoney();
                };
                break;
            case enumTopListType.enumTaskType_Charm:
            case enumTopListType.enumTaskType_score:
            case enumTopListType.enumTaskType_win:
            case enumTopListType.enumTaskType_fans:
                {
                    SetRootCommon();
                }
                break;
            case enumTopListType.enumTaskType_guild:
                {
                    SetRootGuild();
                };
                break;
            default:
                return;
        }
    }
    /// <summary>
    /// Shows raw experience as text and the derived level as digit sprites, then moves the "LV"
    /// marker to the x position that AdjustNumberLocation writes back.
    /// </summary>
    void SetRootLevel()
    {
        _root_level.gameObject.SetActive(true);
        Transform tempTransform;
        tempTransform = _root_level.FindChild("label_level");

        if(tempTransform == null)
        {
            return;
        }

        UILabel label = tempTransform.gameObject.GetComponent<UILabel>();

        if (label == null)
        {
            return;
        }
        label.text = m_item._value.ToString();

        int level_current = (int)LevelConfig.GetInstance().GetLevelFromExp(m_item._value);
        // Level 0 stops after the text label is set, leaving the digit sprites and "LV" marker as
        // they were.
        if (level_current == 0)
        {
            return;
        }
        Transform numTransform = _root_level.Find("Number0");
		
		// Rows with rank digit sprites use the standard number layout; rows without them use the
		// layout meant for the first rows.
		if (_ranks_sprite.Length != 0)
		{
			float x = 0f;
            CTopListItemManager.GetInstance().AdjustNumberLocation(numTransform, level_current, "F", ref x);
			
			Transform LV = _root_level.FindChild("LV");
			if (LV != null)
			{
				LV.transform.localPosition = new Vector3(x, LV.transform.localPosition.y, LV.transform.localPosition.z);
			}
		}
		else
		{
            CTopListItemManager.GetInstance().AdjustNumberLocationForFirst(numTransform, level_current);
		}
        
    }

    /// <summary>
    /// Lays out _value as digits, then places the "star" sprite 15 units left of the x returned by
    /// the layout call.
    /// </summary>
    void SetRootFashion()
    {
        _root_fashion.gameObject.SetActive(true);

        Transform numTransform = _root_fashion.Find("Number0");
        
		if (_ranks_sprite.Length != 0)
		{
			float x = 0f;
            CTopListItemManager.GetInstance().AdjustNumberLocation(numTransform, m_item._value, "F", ref x);
			Transform starTransform = _root_fashion.FindChild("star");
			if (starTransform != null)
			{
				starTransform.transform.localPosition = new Vector3(x - 15, starTransform.transform.localPosition.y, starTransform.transform.localPosition.z);
			}
		}
		else
		{
            CTopListItemManager.GetInstance().AdjustNumberLocationForFirst(numTransform, m_item._value);
		}
        
    }

    /// <summary>
    /// Same layout as the fashion block, but the sprite that moves is "zuan".
    /// </summary>
    void SetRootMoney()
    {
        _root_money.gameObject.SetActive(true);
        Transform numTransform = _root_money.FindChild("Number0");
        
		if (_ranks_sprite.Length != 0)
		{
			float x = 0f;
            CTopListItemManager.GetInstance().AdjustNumberLocation(numTransform, m_item._value, "F", ref x);
			Transform money = _root_money.FindChild("zuan");
			if (money != null)
			{
				money.transform.localPosition = new Vector3(x - 15, money.transform.localPosition.y, money.transform.localPosition.z);
			}
		}
		else
		{
            CTopListItemManager.GetInstance().AdjustNumberLocationForFirst(numTransform, m_item._value);
		}
        
    }

    /// <summary>
    /// Only lays out _value; no marker sprite follows it here.
    /// </summary>
    void SetRootCommon()
    {
        _root_common.gameObject.SetActive(true);
        Transform numTransform = _root_common.FindChild("Number0");
        
		if (_ranks_sprite.Length != 0)
		{
			float x = 0f;
            CTopListItemManager.GetInstance().AdjustNumberLocation(numTransform, m_item._value, "F", ref x);
		}
		else
		{
            CTopListItemManager.GetInstance().AdjustNumberLocationForFirst(numTransform, m_item._value);
		}
    }
    
    /// <summary>
    /// Same steps as SetRootLevel, but the level comes from GetGuildLevelFromExp and the children
    /// come from the guild block.
    /// </summary>
    void SetRootGuild()
    {
        _root_guild.gameObject.SetActive(true);
        Transform tempTransform = _root_guild.FindChild("label_level");

        if(tempTransform == null)
        {
            return;
        }

        UILabel label = tempTransform.gameObject.GetComponent<UILabel>();

        if (label == null)
        {
            return;
        }
        label.text = m_item._value.ToString();

        int level_current = LevelConfig.GetInstance().GetGuildLevelFromExp(m_item._value);
        if (level_current == 0)
        {
            return;
        }
        Transform numTransform = _root_guild.Find("Number0");
		
		if (_ranks_sprite.Length != 0)
		{
			float x = 0f;
            CTopListItemManager.GetInstance().AdjustNumberLocation(numTransform, level_current, "F", ref x);
			
			Transform LV = _root_guild.FindChild("LV");
			if (LV != null)
			{
				LV.transform.localPosition = new Vector3(x, LV.transform.localPosition.y, LV.transform.localPosition.z);
			}
		}
		else
		{
            CTopListItemManager.GetInstance().AdjustNumberLocationForFirst(numTransform, level_current);
		}
        
    }

    /// <summary>
    /// Hides every digit sprite, then shows one sprite per leading character of value, using the
    /// "F" prefix or, for ranks, "N". Extra characters are dropped: 12345 with three sprites shows
    /// "F1", "F2", "F3".
    /// </summary>
    void SetRoot(UISprite[] digits, int value, bool is_rank_value)
    {
        if (digits.Length == 0)
        {
            return;
        }
        
        // clear
        for (int i = 0; i < digits.Length; i++)
        {
            digits[i].gameObject.SetActive(false);
        }
        
        char[] value_digits = value.ToString().ToCharArray();
        int count = (value_digits.Length > digits.Length) ? digits.Length : value_digits.Length;
        for (int i = 0; i < count; ++i )
        {
            if (!is_rank_value)
            {
                digits[i].spriteName = "F" + value_digits[i];
            }
            else
            {
                digits[i].spriteName = "N" + value_digits[i];
            }
            digits[i].gameObject.SetActive(true);
        }
    }
}
