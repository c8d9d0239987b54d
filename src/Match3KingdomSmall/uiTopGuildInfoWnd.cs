/*
 * Shows details for one guild in one of two window layouts: one without an apply button, for a
 * player who is already in a guild or when the guild's IsBeApplying flag is set, and one with the
 * button otherwise. OnInitPage stores the guild id and tries to draw. If the guild's data is not
 * ready yet, base info is requested, and Update redraws once the manager's change flag is set and
 * the guild reports ready. Hiding the window also notifies the rank window so it can react.
 */
using UnityEngine;
using ZaldaDor.Logic;

public class uiTopGuildInfoWnd : MonoBehaviour
{
	public GameObject m_DetailWindowNoBtn;
    public GameObject m_DetailWindow;
    /// <summary>
    /// Each label array holds one entry per layout: index 0 belongs to the no-button window and
    /// index 1 to the window with the apply button.
    /// </summary>
    public UILabel[] m_DetailGuildName;
    public UILabel[] m_DetailGuildID;
    public UILabel[] m_DetailOwnerName;
    public UILabel[] m_DetailCreateDate;
    public UILabel[] m_DetailDistrict;
    public UILabel[] m_DetailLevel;
    public UILabel[] m_DetailMemberCount;
    public UILabel[] m_DetailSignature;
    public Transform m_Background;
	private int _guild_id;  
  			
	void Start () 
	{
		
	}
	
	void Update()
	{
		if (CGuildManager.GetInstance().IsSelfGuildBaseChanged)
		{
		    CGuild guild = CGuildManager.GetInstance().GetGuildByID(_guild_id);
            if (null != guild && guild.IsBaseInfoReady)
            {
                // The flag is cleared only once this guild's data is ready, so it stays set while
                // the request is pending.
                CGuildManager.GetInstance().IsSelfGuildBaseChanged = false;
                ShowDetailWindow();
            }
		}
	}

	void OnClickApplyGuild()
    {
    	CGuildManager.GetInstance().RequestJoinInGuild(_guild_id, true);
         OnHideGuildInfo();
    }
    
    void ShowDetailWindow()
    {
        CGuild guild = CGuildManager.GetInstance().GetGuildByID(_guild_id);
        // Without cached data nothing is drawn; the requested info arrives later and Update calls
        // back here.
        if( guild == null || guild.Data == null)
        {
            CGuildManager.GetInstance().RequestGuildBaseInfo(_guild_id);
            return;
        }
        m_Background.gameObject.SetActive(true);
        
        CGuildData data = guild.Data;
        int i = 0;
        if (data.IsBeApplying || CGuildManager.GetInstance().IsAlreayInGuild())
        {
            m_DetailWindow.gameObject.SetActive(false);
            m_DetailWindowNoBtn.gameObject.SetActive(true);
            i = 0;
        }
        else
        {
            m_DetailWindow.gameObject.SetActive(true);
            m_DetailWindowNoBtn.gameObject.SetActive(false);
            i = 1;
        }
        
        // Layout is chosen before this check, so the correct window is already visible while the
        // base info is still loading.
        if (true != guild.IsBaseInfoReady)
        {
            CGuildManager.GetInstance().RequestGuildBaseInfo(guild.GuildID);
            return;
        }
    		                   
        m_DetailGuildName[i].text = data.GuildName;
        m_DetailGuildID[i].text = " (ID: " + data.GuildID + ")";
        m_DetailOwnerName[i].text = data.OwnerName;
        m_DetailCreateDate[i].text = data.CreateDate;
        m_DetailDistrict[i].text = CGuildManager.GetInstance().GetDistrictName((enumGuildDistrictID)data.DistrictID);
        m_DetailLevel[i].text = data.GuildLevel.ToString();
        m_DetailMemberCount[i].text = data.CurMemberCount+"/"+data.MaxMemberCount;
        m_DetailSignature[i].text = data.Signature;

        // Places the ID label right after the drawn guild name: a name at x 10 that draws 120
        // pixels wide puts the ID label at x 130.
        ZaldaDor.Framework.Misc.CMiscHelp.SetObjectPositionX(m_DetailGuildID[i].gameObject, 
            (m_DetailGuildName[i].transform.localPosition.x + ZaldaDor.Framework.Misc.CFontHelp.GetDrawPixelWidth(m_DetailGuildName[i])));
    }
    
    void OnInitPage(int guild_id)
	{
		_guild_id = guild_id;
		ShowDetailWindow();
	}
    
    void OnHideGuildInfo()
    {
    	m_Background.gameObject.SetActive(false);
    	gameObject.SetActive(false);

		Camera ui_camera = ZaldaDor.CRoot.GetInstance().GetCamera().GetUICamera();
		if( null != ui_camera )
		{
			// The rank window is found by its child name under the UI camera; if it is missing, no
			// message is sent.
			Transform wnd_rank = ui_camera.transform.FindChild("Wnd_Rank_");
			if( wnd_rank != null )
			{
				wnd_rank.SendMessage("OnHideGuildInfo", SendMessageOptions.DontRequireReceiver);	
			}			
		}
    }
}
