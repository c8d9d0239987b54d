/*
 * Drives the end-of-round score screen: Start fills the grade or team result, music name, BPM,
 * cover and revenue panel and starts the result animations. A chain of sound-timed callbacks then
 * reveals the rest. While Audio0 plays, Update counts the displayed score up over that clip's
 * length. When the clip ends, OnTellPlayMyLevel shows the grade and plays Audio1, and at 80% of
 * that clip OnTellNextRole starts pulsing the role windows one step every 70% of Audio2's length.
 * In parallel, Update runs a countdown from just under ten seconds shown as digit sprites and
 * calls OnClkContinue once it passes zero.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.DanceMode;

public class uiDanceScoreMyScore : MonoBehaviour {
    public Transform m_ObjZero = null;

    public UILabel m_LabelMusicName = null;

    public UILabel m_LabelBPM = null;

    public UISprite m_MyLevel = null;

    public UITexture m_MusicICON = null;

    public uiDanceRevenue m_RevenueDetail = null;

    public UISprite m_SpriteTime = null;
    
    public AudioClip m_Audio0 = null;
    public AudioClip m_Audio1 = null;
    public AudioClip m_Audio2 = null;

    public GameObject[] m_WndRoles = null;

    public UISprite m_MsgType = null;

    /// <summary>
    /// Count-up duration, set to Audio0's length so the score finishes counting as that clip ends
    /// and the grade appears.
    /// </summary>
    float c_iAnimTime = 0.0F;
    int m_MyScore = 0;
    /// <summary>
    /// Elapsed count-up time; -1 marks it finished, and Update only advances it while it is above
    /// -0.5.
    /// </summary>
    float m_TimeLabor = 0.0F;
    /// <summary>
    /// Remaining countdown seconds; it is set to -2 after firing, below Update's -1.5 guard, so
    /// OnClkContinue runs once.
    /// </summary>
    float m_ContinueTime = 0.0F;
    /// <summary>
    /// Index of the next role window to pulse, advanced by one, or by two in heart mode.
    /// </summary>
    int m_RoleIndex = 0;
	
	void Awake(){   
        m_RoleIndex = 0;
        m_ContinueTime = 9.9999f;
        c_iAnimTime = m_Audio0.length;
	}
	
	void Start(){

        // judge who is winner!
        long MainUserID = ZaldaDor.IHelp.GetMainRole().GetUserId();
        // Initialised to 4 and passed by reference to the lookup, which may change it; the
        // resulting value is what PlayDanceScoreAnim receives in non-heart modes.
        int iCount = 4;
        m_ContinueTime = 9.9999f;
        CRoleBeatKeyData_Total my = CDanceModeManager.GetDanceModeIns().GetData_TotalByUserID(MainUserID, ref iCount);
        // Heart mode picks a team result. Per team (TeamId 1 red, 2 blue) it takes the best
        // individual winCount and the summed score, and compares win counts first and scores
        // second.
        if (CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_HEART)
        {
            int iMaxWinCount = 0;
            int iMaxWinCount_Red = 0;
            int iMaxWinCount_Blue = 0;
            int iScoreCount_Red = 0;
            int iScoreCount_Blue = 0;
            for (int i = 0; i < CDanceModeManager.GetDanceModeIns().GetData_TotalCount(); ++i)
            {
                CRoleBeatKeyData_Total iter = CDanceModeManager.GetDanceModeIns().GetData_TotalByIndex(i);
                if (iter == null)
                {
                    continue;
                }
                iMaxWinCount = Mathf.Max(iMaxWinCount, iter.winCount);
                ZaldaDor.Framework.Scene.ISceneRole role = IHelp.GetSceneManager().FindRoleByUserID(iter.userId);
                // Entries whose user is not found in the scene are left out of both team totals.
                if (role == null)
                {
                    continue;
                }
                int iTeam = role.GetNetProperty().GetInt("TeamId", 0);
                if (iTeam == 1)
                {
                    iMaxWinCount_Red = Mathf.Max(iMaxWinCount_Red, iter.winCount);
                    iScoreCount_Red += iter.score;
                }
                else if (iTeam == 2)
                {
                    iMaxWinCount_Blue = Mathf.Max(iMaxWinCount_Blue, iter.winCount);
                    iScoreCount_Blue += iter.score;
                }
            }

            enumTEAM_ID TeamWin = enumTEAM_ID.TEAM_ID_UNKNOWN;
            // For example, best win counts of 3 and 3 tie, red scores sum to 5000 and blue to
            // 4200, so red wins. If both counts and sums are equal, TeamWin stays unknown and the
            // sprite becomes "draw".
            if (iMaxWinCount_Red == iMaxWinCount_Blue)
            {
                if (iScoreCount_Blue != iScoreCount_Red)
                {
                    TeamWin = iScoreCount_Blue < iScoreCount_Red ? enumTEAM_ID.TEAM_ID_RED : enumTEAM_ID.TEAM_ID_BLUE;
                }
            }
            else
            {
                TeamWin = iMaxWinCount_Blue < iMaxWinCount_Red ? enumTEAM_ID.TEAM_ID_RED : enumTEAM_ID.TEAM_ID_BLUE;
            }

            int iTeamIDMyself = ZaldaDor.IHelp.GetMainRole().GetNetProperty().GetInt("TeamId", 0);
            // A main role without a positive TeamId gets "draw", and the team panels are left as
            // authored.
            if (iTeamIDMyself > 0)
            {
                Transform redwin = transform.Find("red/redwin");
                Transform red = transform.Find("red/red");
                Transform bluewin = transform.Find("blue/bluewin");
                Transform blue = transform.Find("blue/blue");
                UILabel text_redwin = CMiscHelp.GetChildComponent<UILabel>(transform, "red/winpt");
                UILabel text_bluewin = CMiscHelp.GetChildComponent<UILabel>(transform, "blue/winpt");
                bool RedWin = TeamWin == enumTEAM_ID.TEAM_ID_RED ? true : false;
                bool BlueWin = TeamWin == enumTEAM_ID.TEAM_ID_BLUE ? true : false;
                CMiscHelp.SetActive(redwin, RedWin);
                CMiscHelp.SetActive(red, !RedWin);
                CMiscHelp.SetActive(bluewin, BlueWin);
                CMiscHelp.SetActive(blue, !BlueWin);

                if (text_redwin != null)
                {
                    text_redwin.text = iMaxWinCount_Red.ToString();
                }
                if (text_bluewin != null)
                {
                    text_bluewin.text = iMaxWinCount_Blue.ToString();
                }

                if (TeamWin == enumTEAM_ID.TEAM_ID_UNKNOWN)
                {
                    m_MyLevel.spriteName = "draw";
                }
                else if (TeamWin == (enumTEAM_ID)iTeamIDMyself)
                {
                    // Reached when the winning team equals the main role's TeamId integer cast to
                    // the team enum.
                    m_MyLevel.spriteName = "win";
                }
                else
                {
                    m_MyLevel.spriteName = "lose";
                }
            }
            else
            {
                m_MyLevel.spriteName = "draw";
            }
        }

		m_TimeLabor = 0.0F;
        m_MyScore = my != null ? my.score : 0;

		CMusicDescription thisMusic = CMusicManager.GetInstance().GetCurMusicDescription();
		m_LabelMusicName.text = thisMusic._MusicName;
		int bpm = thisMusic._Bpm;
		m_LabelBPM.text = "BPM : " + bpm.ToString();

        // Cover art is looked up by the current music ID; without a dance manager or texture the
        // icon is hidden.
        Texture2D res = CRoot.GetInstance().GetDanceManager() != null ? IResourceManager.GetInstance().GetTexture("SoundInfo/image/" + CRoot.GetInstance().GetDanceManager().GetCurMusicID()) : null;
		if(null!=res){
			m_MusicICON.gameObject.SetActive(true);
			m_MusicICON.mainTexture = res;
		}else{
			m_MusicICON.gameObject.SetActive(false);
		}
	
        IHelp.GetSoundManager().PlayOnce(m_Audio0);
        // The grade reveal is scheduled for the end of Audio0, the same moment the count-up
        // reaches the final score.
        IHelp.GetEventManager().PushOnce(m_Audio0.length, OnTellPlayMyLevel);
        BeatKeyResult result = CDanceModeManager.GetDanceModeIns().GetMyTotalBeatKeyResult();
        enumBeatKeyLevel eLevel = enumBeatKeyLevel.BEATKEY_LEVEL_D;
        if (IHelp.GetBeatKeyManager() != null)
        {
            // The grade is computed from the sum of perfect, cool and nice hits together with the
            // perfect count, and stays D when there is no beat-key manager.
            eLevel = IHelp.GetBeatKeyManager().CalcBeatKeyLevel(result.m_PerfectCnt + result.m_CoolCnt + result.m_NiceCnt, result.m_PerfectCnt);
        }

        // Skipped in heart mode, so the win, lose or draw sprite chosen above is kept.
        if (CDanceModeManager.PlayMode != ENUM_PLAY_MODE.PLAY_MODE_HEART)
        {
            if (eLevel == enumBeatKeyLevel.BEATKEY_LEVEL_SS)
            {
                m_MyLevel.spriteName = "SS";
            }
            else if (eLevel == enumBeatKeyLevel.BEATKEY_LEVEL_S)
            {
                m_MyLevel.spriteName = "S";
            }
            else if (eLevel == enumBeatKeyLevel.BEATKEY_LEVEL_A)
            {
                m_MyLevel.spriteName = "A";
            }
            else if (eLevel == enumBeatKeyLevel.BEATKEY_LEVEL_B)
            {
                m_MyLevel.spriteName = "B";
            }
            else if (eLevel == enumBeatKeyLevel.BEATKEY_LEVEL_C)
            {
                m_MyLevel.spriteName = "C";
            }
            else
            {
                m_MyLevel.spriteName = "D";
            }
        }

        if (null != m_RevenueDetail)
        {
            m_RevenueDetail.SetData();
        }

        IHelp.GetMainRole().SetIdleAnim(null);
        if (CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_HEART)
        {
            int iTeam = IHelp.GetMainRole().GetNetProperty().GetInt("TeamId", 0);
            // One win flag, the main role's winCount above 3, is applied to every teammate's
            // animation.
            bool bWin = my != null && my.winCount > 3 ? true : false;
            ZaldaDor.Framework.Scene.ISceneRole role = null;
            int move_to_index = 0;
            // Walks scene roles by increasing index until the lookup returns null.
            while ((role = IHelp.GetSceneManager().GetRoleObj(move_to_index++) as ZaldaDor.Framework.Scene.ISceneRole) != null)
            {
                if (iTeam == role.GetNetProperty().GetInt("TeamId", 0))
                {
                    // The main role on a winning team gets "misc/heart/result/L_Win_Score", while
                    // a teammate gets "misc/heart/result/R_Win_Score".
                    string name = "misc/heart/result/";
                    if (IHelp.GetMainRole().GetUserId() == role.GetUserId())
                    {
                        name += "L_";
                    }
                    else
                    {
                        name += "R_";
                    }
                    if (bWin)
                    {
                        name += "Win";
                    }
                    else
                    {
                        name += "Fail";
                    }
                    name += "_Score";
                    AnimationClip ckMusicOver = CAnimManager.GetAnimClip(name);
                    if (null != ckMusicOver)
                    {
                        role.PlayAnimClip(ckMusicOver, name, 1.0F, ckMusicOver.length - 0.001F, 0.0F, false, 0.0F);
                    }
                }
            }
        }
        else
        {
            IHelp.GetMainRole().PlayDanceScoreAnim(iCount);
        }

        if (null != m_MsgType)
        {
            // Only point and score modes change the message sprite; other modes leave it as
            // authored.
            if (CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_POINT)
            {
                m_MsgType.spriteName = "point";
                CMiscHelp.SetObjectScaleX(m_MsgType.gameObject, 83);
            }
            else if (CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_SCORE)
            {
                if (CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS)
                {
                    m_MsgType.spriteName = "P";
                    CMiscHelp.SetObjectScaleX(m_MsgType.gameObject, 127);
                }
                else
                {
                    m_MsgType.spriteName = "combo";
                    CMiscHelp.SetObjectScaleX(m_MsgType.gameObject, 106);
                }
            }
        }
	}

    /// <summary>
    /// Sizes the grade sprite to its atlas region in pixels (texture size times the sprite's UV
    /// rectangle) and shows its parent. It then plays Audio1 and schedules the first role step at
    /// 80% of Audio1's length, so the two overlap.
    /// </summary>
    void OnTellPlayMyLevel(bool firstCall, float fTimeDelta, int userData)
    {
        if (null != m_MyLevel && null != m_MyLevel.transform.parent)
        {
            if (null != m_MyLevel.mainTexture)
            {
                m_MyLevel.transform.localScale = new Vector3(m_MyLevel.mainTexture.width * m_MyLevel.innerUV.width, m_MyLevel.mainTexture.height * m_MyLevel.innerUV.height, 1.0F);
            }
            CMiscHelp.SetActive(m_MyLevel.transform.parent, true);
        }
        IHelp.GetSoundManager().PlayOnce(m_Audio1);
        IHelp.GetEventManager().PushOnce(m_Audio1.length * 0.8F, OnTellNextRole);
    }

    /// <summary>
    /// Heart mode pulses two windows at a time, m_RoleIndex and the one after it, and steps by two.
    /// Other modes pulse one window only if it is active in the hierarchy and step by one. Each
    /// step reschedules itself at 70% of Audio2's length while windows remain, so successive pulses
    /// overlap.
    /// </summary>
    void OnTellNextRole(bool firstCall, float fTimeDelta, int userData)
    {
        if (CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_HEART)
        {
            if (m_WndRoles.Length > m_RoleIndex)
            {
                IHelp.GetSoundManager().PlayOnce(m_Audio2);
                IHelp.GetEventManager().Push(0.0F, m_Audio2.length, OnTellUIRoleAnim, m_RoleIndex);
                IHelp.GetEventManager().Push(0.0F, m_Audio2.length, OnTellUIRoleAnim, m_RoleIndex + 1);
            }
            m_RoleIndex += 2;
            if (m_WndRoles.Length > m_RoleIndex)
            {
                IHelp.GetEventManager().PushOnce(m_Audio2.length * 0.7F, OnTellNextRole);
            }
        }
        else
        {
            if (m_WndRoles.Length > m_RoleIndex && m_WndRoles[m_RoleIndex].activeInHierarchy)
            {
                IHelp.GetSoundManager().PlayOnce(m_Audio2);
                IHelp.GetEventManager().Push(0.0F, m_Audio2.length, OnTellUIRoleAnim, m_RoleIndex);
            }
            ++m_RoleIndex;
            if (m_WndRoles.Length > m_RoleIndex)
            {
                IHelp.GetEventManager().PushOnce(m_Audio2.length * 0.7F, OnTellNextRole);
            }
        }
    }

    /// <summary>
    /// Progress p is elapsed time over Audio2's length, clamped to 0..1. The window's y scale rises
    /// linearly from 1.0 to 1.2 over the first 30% and falls back to 1.0 over the rest, so p 0.15
    /// and p 0.65 both give 1.1.
    /// </summary>
    void OnTellUIRoleAnim(bool firstCall, float fTimeDelta, int userData)
    {
        float fRhythm = Mathf.Clamp(fTimeDelta / m_Audio2.length, 0.0F, 1.0F);
        float fScale = 1.0F;
        if (0.3F > fRhythm)
        {
            fScale = 1.0F + 0.2F * fRhythm / 0.3F;
        }
        else
        {
            fScale = 1.2F - 0.2F * (fRhythm - 0.3F) / 0.7F;
        }
        Vector3 v = m_WndRoles[userData].transform.localScale;
        v.y = fScale;
        m_WndRoles[userData].transform.localScale = v;
    }

    /// <summary>
    /// Runs after Update and the animation step each frame, pairing CRoot's OnAfterAnim with the
    /// OnTick call in Update.
    /// </summary>
    void LateUpdate()
    {
        CRoot.GetInstance().OnAfterAnim();
    }

	void Update(){
        CRoot.GetInstance().OnTick(Time.deltaTime);
        if (-0.5F < m_TimeLabor)
        {
            m_TimeLabor += Time.deltaTime;
            OnCalcScore();
        }

        if (-1.5F < m_ContinueTime)
        {
            m_ContinueTime -= Time.deltaTime;
            if (0.0F > m_ContinueTime)
            {
                m_ContinueTime = -2.0F;
                OnClkContinue();
            }
            else
            {
                // Whole seconds rounded up and clamped to 1..10: 9.9999 shows "d10" and 0.3 shows
                // "d1".
                int iTimeIndex = Mathf.CeilToInt(m_ContinueTime);
                iTimeIndex = Mathf.Clamp(iTimeIndex, 1, 10);
                m_SpriteTime.spriteName = "d" + iTimeIndex.ToString();

                // Same pixel sizing as the grade sprite, redone each frame because the sprite name
                // changes.
                m_SpriteTime.transform.localScale =
                    new Vector3(m_SpriteTime.mainTexture.width * m_SpriteTime.innerUV.width, m_SpriteTime.mainTexture.height * m_SpriteTime.innerUV.height, 1.0F);
            }
        }
	}

    /// <summary>
    /// Shows round(p × final score), where p is the elapsed share of c_iAnimTime; a final score of
    /// 12340 at p 0.25 shows 3085. Once the elapsed time reaches the duration, it snaps to the
    /// exact score and stops.
    /// </summary>
    void OnCalcScore()
    {
        float fRhythm = Mathf.Clamp(m_TimeLabor / c_iAnimTime, 0.0F, 1.0F);
        int iCurrentScore = (int)System.Math.Round((double)fRhythm * m_MyScore);
        if (c_iAnimTime <= m_TimeLabor)
        {
            m_TimeLabor = -1.0F;
            iCurrentScore = m_MyScore;
        }

        string str = iCurrentScore.ToString();

        float fX = 0.0F;
        GameObject goModel = m_ObjZero.gameObject;
        UISprite modelIcon = goModel.GetComponent<UISprite>();
        float fSpriteWidth = modelIcon.mainTexture.width;
        float fSpriteHeight = modelIcon.mainTexture.height;

        // Digits are placed right to left: j 0 is the ones digit, read from the end of the string,
        // and keeps its own x, while each further digit goes one width further left.
        for (int j = 0; j < str.Length; ++j)
        {
            // Digit objects are found by the name "Result" plus index under the template's parent.
            // They are cloned from m_ObjZero the first time and reused on later frames.
            Transform ChildI = m_ObjZero.parent.Find("Result" + j.ToString());
            if (null == ChildI)
            {
                GameObject newScore = CMiscHelp.Instantiate(goModel) as GameObject;
                newScore.transform.parent = m_ObjZero.parent;
                newScore.name = ("Result" + j.ToString());
                newScore.transform.localPosition = new Vector3(goModel.transform.localPosition.x, goModel.transform.localPosition.y, goModel.transform.localPosition.z);
                ChildI = newScore.transform;
            }

            string iconName = str.Substring(str.Length - j - 1, 1);
            UISprite childIcon = ChildI.GetComponent<UISprite>();
            childIcon.atlas = modelIcon.atlas;
            childIcon.spriteName = iconName;
            float w = fSpriteWidth * childIcon.innerUV.width;
            ChildI.localScale = new Vector3(w, fSpriteHeight * childIcon.innerUV.height, 1.0F);

            // A "1" is nudged: away from the ones place it sits 6 to the right and the next digit
            // lands 4 farther left. In the ones place its own x is kept and the next digit lands
            // 10 farther left.
            if (string.Compare("1", iconName) == 0)
            {
                fX += 6.0F;
                w += 10.0F;
            }
            if (j != 0)
            {
                ChildI.localPosition = new Vector3(fX, ChildI.localPosition.y, ChildI.localPosition.z);
                fX -= w;
            }
            else
            {
                fX = ChildI.localPosition.x - w;
            }
        }
    }

    /// <summary>
    /// Called once when the countdown expires, and does nothing unless
    /// UserGuideManager.Instance.CheckOver() returns true.
    /// </summary>
    void OnClkContinue()
    {
        if (UserGuideManager.Instance.CheckOver())
        {
            CDataArray arg = new CDataArray();
            arg.Push(101);
            arg.Flush();
        }
    }

    /// <summary>
    /// Shares a screenshot with the localized "Share_1" text as its message.
    /// </summary>
    void OnClkShareMyScore()
    {
        ZaldaDor.Framework.Plugin.CShareApi.GetInstance().ScreenShotShare(CTextHelp.GetInstance().GetText("Share_1"));
    }
}
