/*
 * Shows one request to join the guild: name, VIP badge, level, fashion and popularity. It sends
 * the allow or refuse decision for that user's ID.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiJoinRequstListCell : MonoBehaviour
{
    static int MAX_VIP_LEVEL = 9;

    public UISprite m_VipNumber;
    public UILabel m_UserName;
    public UILabel m_UserLevel;
    public UILabel m_FashionVal;
    public UILabel m_PopularityVal;

    private CJoinRequstData m_Data;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetData( CJoinRequstData _data )
    {
        m_Data = _data;

        // name and vip
        m_UserName.text = m_Data.UserName;
        // The name color is looked up from the "member" key plus the member level.
        m_UserName.color = NGUITools.ParseColor( ColorMap.GetColorValue( "member" + m_Data.MemberLevel ),  0);
        // The VIP sprite is shown only when SetVipLevel reports success for this level.
        if ( CVipManager.SetVipLevel( m_VipNumber, (int)m_Data.VipLevel ) )
        {
            m_VipNumber.gameObject.SetActive( true );
        }
        else
        {
            m_VipNumber.gameObject.SetActive( false );
        }
        m_UserLevel.text = m_Data.UserLevel.ToString();
        m_FashionVal.text = m_Data.FashionVal.ToString();
        m_PopularityVal.text = m_Data.PopularityVal.ToString();
    }

    private void OnAllowJoinInProc()
    {
        // true allows the request; the refuse handler sends false.
        CGuildManager.GetInstance().ProcessJoinInRequest( m_Data.UserID, true );
    }

    private void OnRefuseJoinInProc()
    {
        CGuildManager.GetInstance().ProcessJoinInRequest( m_Data.UserID, false );
    }
}
