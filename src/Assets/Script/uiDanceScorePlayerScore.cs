/*
 * Fills one player's row on the dance score screen. At Start it reads a slot digit from the object
 * name and resolves it to a scene role and that player's total beat-key data. It then sets the
 * name, score, self and follow markers, the mode-specific win or combo display, and a rating
 * sprite. Rows that cannot be resolved deactivate themselves. The resolved data is kept in
 * m_DataTotal for OnClkFocus, which pushes the user ID and hides the follow button.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Logic;
using ZaldaDor.DanceMode;

public class uiDanceScorePlayerScore : MonoBehaviour
{
    private int m_MyIndex;
    private CRoleBeatKeyData_Total m_DataTotal;

    public UILabel m_LabelName;
    public UILabel m_LabelScore;
    public GameObject m_ObjIfMySelf;
    public GameObject m_ObjFocus;
    public UISprite m_SpriteRate;
    public UISprite m_Type;
    public GameObject m_SignX;
    public UISprite m_SpriteWinPt;
    public UILabel m_MaxPerfectCount;

    // Use this for initialization
    private void Awake()
    {
        m_MyIndex = -1;
    }

    public int GetRoleIndex()
    {
        return m_MyIndex;
    }

    // Use this for initialization
    private void Start()
    {
        // The fifth character of the object name gives the slot, e.g. "item3" gives '3'. Names
        // shorter than five characters make this index throw.
        char roleIndex = this.gameObject.name.ToCharArray()[4];
        int iRoleIndex = -1;

        // If the slot character cannot be converted or there is no beat-key manager, the row is
        // hidden.
        if (false == CMiscHelp.ToInt(roleIndex, ref iRoleIndex) || null == IHelp.GetBeatKeyManager())
        {
            this.gameObject.SetActive(false);
            return;
        }

        // 在心动模式时 从场景中搜索对应的player_id
        CRoleBeatKeyData_Total data_total = null;
        ISceneRole scenerole = null;
        // In heart mode, slots below 2 map to team 1 and all others to team 2, and slot % 2 picks
        // the n-th team member in scene order. For example, slot 3 gives team 2 with correctindex
        // 1: the first team-2 role only decrements the count, and the second is taken.
        if (CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_HEART)
        {
            int teamid = 0;
            if (2 <= iRoleIndex) teamid = 2;
            else teamid = 1;

            int correctindex = iRoleIndex % 2;

            int scenecount = 0;
            // The loop exits without a match only when GetRoleObj returns null, which leaves
            // scenerole null and hides the row below.
            while (null != (scenerole = (ISceneRole)IHelp.GetSceneManager().GetRoleObj(scenecount++)))
            {
                int playerteamid = scenerole.GetNetProperty().GetInt("TeamId", 0);
                if (playerteamid == teamid)
                {
                    if (0 == correctindex)
                    {
                        data_total = CDanceModeManager.GetDanceModeIns().GetData_TotalByUserID(scenerole.GetUserId());
                        break;
                    }
                    else
                    {
                        --correctindex;
                    }
                }
            }
        }
        else
        {
            // 积分模式时  战绩模式时 挑战者模式时 搜索方式
            data_total = CDanceModeManager.GetDanceModeIns().GetData_TotalByIndex(iRoleIndex);
            // Other modes index the totals directly and then find the role by the data's user ID.
            // Null data also leaves the role null.
            scenerole = (null == data_total) ? null : IHelp.GetSceneManager().FindRoleByUserID(data_total.userId);
        }

        if (data_total == null || null == scenerole)
        {
            this.gameObject.SetActive(false);
            return;
        }
        //------------------------------------------------------------------------------

        m_DataTotal = data_total;

        // 玩家名字
        m_LabelName.text = data_total.userName;

        //------------------------------------------------------------------------------

        // 玩家分数
        m_LabelScore.text = data_total.score.ToString();

        //------------------------------------------------------------------------------

        bool ifmyself = true;
        bool iffocus = true;
        // The player's own row shows the self marker but never the follow button. Other rows show
        // follow only for player-type objects that are either absent from the friend list or
        // listed as fans.
        if (IHelp.GetMainRole().GetUserId() == data_total.userId)
        {

            ifmyself = true;
            iffocus = false;
        }
        else
        {
            ifmyself = false;
            if (ServerSceneObjType.Type_Player != scenerole.GetServerType()) iffocus = false;

            // 只有非好友是关注状态
            if (iffocus)
            {
                enumFriendType friendType = enumFriendType.enumFriendType_Max;
                if (null != CFriendManager.GetInstance().FindFriend(data_total.userId, ref friendType) &&
                    enumFriendType.enumFriendType_Fans != friendType)
                {
                    iffocus = false;
                }
            }
        }
        m_ObjIfMySelf.SetActive(ifmyself);

        // 关注
        m_ObjFocus.SetActive(iffocus);

        //------------------------------------------------------------------------------

        // 0 是显示连胜数 1是 显示最大连击数和总得分s
        if (PLAY_MODE.PLAY_MODE_SCORE == (byte)CDanceModeManager.PlayMode)
        {
            m_Type.spriteName = "crownIcon";

            CMiscHelp.SetActive(m_Type, true);
            CMiscHelp.SetObjectPositionX(m_Type.gameObject, 50);
            CMiscHelp.SetObjectScale(m_Type.gameObject, 40, 41);

            CMiscHelp.SetActive(m_SignX, true);
            CMiscHelp.SetActive(m_SpriteWinPt, true);
            CMiscHelp.SetActive(m_MaxPerfectCount, false);

            int winpt = data_total.winCount;
            if (null != m_SpriteWinPt)
            {
                // The sprite name is the win count followed by 'a', e.g. 3 wins gives "3a".
                m_SpriteWinPt.spriteName = winpt.ToString() + 'a';
            }
        }
        else if (ENUM_PLAY_MODE.PLAY_MODE_SCORE == CDanceModeManager.PlayMode)
        {
            CMiscHelp.SetActive(m_Type, false);
            CMiscHelp.SetActive(m_SignX, false);
            CMiscHelp.SetActive(m_SpriteWinPt, false);
            CMiscHelp.SetActive(m_MaxPerfectCount, true);
            if (null != m_MaxPerfectCount)
            {
                m_MaxPerfectCount.text = data_total.maxCombo.ToString();
            }

        }
        //------------------------------------------------------------------------------

        // 计算评价
        BeatKeyResult rst = CDanceModeManager.GetDanceModeIns().GetTotalBeatKeyResultByUserId(data_total.userId);
        // The level is computed from the total of perfect, cool and nice hits together with the
        // perfect count. For example, 80 perfect, 15 cool and 5 nice pass 100 and 80.
        enumBeatKeyLevel beatkeylevel = IHelp.GetBeatKeyManager().CalcBeatKeyLevel(rst.m_PerfectCnt + rst.m_CoolCnt + rst.m_NiceCnt, rst.m_PerfectCnt);
        if (enumBeatKeyLevel.BEATKEY_LEVEL_SS == beatkeylevel)
        {
            m_SpriteRate.spriteName = "ss1";
        }
        else if (enumBeatKeyLevel.BEATKEY_LEVEL_S == beatkeylevel)
        {
            m_SpriteRate.spriteName = "s1";
        }
        else if (enumBeatKeyLevel.BEATKEY_LEVEL_A == beatkeylevel)
        {
            m_SpriteRate.spriteName = "a1";
        }
        else if (enumBeatKeyLevel.BEATKEY_LEVEL_B == beatkeylevel)
        {
            m_SpriteRate.spriteName = "b1";
        }
		else if(enumBeatKeyLevel.BEATKEY_LEVEL_C == beatkeylevel)
		{
			m_SpriteRate.spriteName = "c1";
		}
		else
		{
			// Any level other than SS, S, A, B or C falls through to "dd1".
			m_SpriteRate.spriteName = "dd1";
		}

        // The scale is set to the pixel size of the sprite's atlas region, texture size times
        // normalized inner UV size, e.g. a 256-wide texture with 0.25 UV width gives 64.
        m_SpriteRate.transform.localScale = new Vector3(m_SpriteRate.mainTexture.width * m_SpriteRate.innerUV.width, m_SpriteRate.mainTexture.height * m_SpriteRate.innerUV.height, 1);
        //------------------------------------------------------------------------------

    }

    private void OnClkFocus()
    {
        // The slot is re-read the same way as in Start. An unreadable character hides the follow
        // button without pushing anything.
        char roleIndex = gameObject.name.ToCharArray()[4];
        int iRoleIndex = -1;

        if (false == CMiscHelp.ToInt(roleIndex, ref iRoleIndex))
        {
            m_ObjFocus.SetActive(false);
            return;
        }

        CRoleBeatKeyData_Total data_total = m_DataTotal;
        if (null == data_total)
        {
            m_ObjFocus.SetActive(false);
            return;
        }

        int gotoFriendSubCard = 1000;
        // The array is flushed with 1000 first and then the user ID, in push order. The follow
        // button is hidden afterwards.
        CDataArray data = new CDataArray();
        data.Push(gotoFriendSubCard);
        data.Push(data_total.userId);
        data.Flush();

        m_ObjFocus.SetActive(false);
    }
}
