/*
 * Drives one player's entry on the in-stage score board. SetData is called with isInitialization
 * to bind the user and reset the entry. Later calls without it show the rank and score and, unless
 * isRefreshScoreOnly is set, the latest key judgement. Update keeps calling
 * CMiscHelp.GetCustomUserPhoto each frame until it reports success, passing the user, the photo
 * id, the sex and the head's original scale recorded in Awake.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.DanceMode;
using ZaldaDor.Logic;

public class GameStageRoleScore : MonoBehaviour
{
    public  UITexture               m_uiHeatPic         = null;
    public  UILabel                 m_uiName            = null;
    public  UILabel                 m_uiScore           = null;
    public  GameObject              m_uiSelfSign        = null;
    public  GameObject              m_uiSignFirst       = null;
    public  UISprite                m_uiRank            = null;
    public  uiKeyEvaluation         m_uiPlayResult      = null;
    public  GameObject              m_uiPlayResultBG    = null;

    private long m_UserID = 0;
	private long m_PhotoID = 0;
	private int m_Sex = 0;
	private Vector3 m_OriginalSize = Vector3.zero;
	private bool m_IsLoadSuccess = false;

    // Use this for initialization
    void Awake()
    {
		m_OriginalSize = m_uiHeatPic.transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
		// 加载图片
        if (!m_IsLoadSuccess)   //图片未成功加载
        {
			m_IsLoadSuccess = CMiscHelp.GetCustomUserPhoto(m_uiHeatPic, m_UserID, m_PhotoID, m_Sex, m_OriginalSize);
        }
    }

    public void SetData(long userID, bool isRefreshScoreOnly, bool isInitialization)
    {
		m_UserID = userID;

		ISceneRole role = IHelp.GetSceneManager().FindRoleByUserID(userID);
        // A user with no scene role hides the whole entry, although m_UserID has already been
        // changed.
        if (null == role)
        {
			gameObject.SetActive(false);
            return;
        }

		if (isInitialization) {
			// 先设置默认图
			m_IsLoadSuccess = false;
			// Clearing m_IsLoadSuccess above makes Update load the photo again for this user.
			m_PhotoID = role.GetNetProperty().GetLong("HeadPhoto", 0);
			m_Sex = role.GetNetProperty().GetInt("Sex", 0);

			// 名字
			m_uiName.text = role.GetNetProperty().GetWideStr("Name", string.Empty);

			// 分数
			m_uiScore.text = "0";

			// 是否为本角色
			CMiscHelp.SetActive(m_uiSelfSign, IHelp.GetMainRole().GetUserId() == m_UserID);

			// 冠军
			CMiscHelp.SetActive(m_uiSignFirst, false);

			// 排名
			CMiscHelp.SetActive(m_uiRank, false);

			// 结果
			m_uiPlayResult.SetResult(enumJudgeResult.KEY_INIT);

			// 条幅
			CMiscHelp.SetActive(m_uiPlayResultBG, ENUM_KEY_MODE.KEY_MODE_CLASSICS == CDanceModeManager.KeyMode);
			return;
		}

		// 排名
		int rank = -1;
		CRoleBeatKeyData_Section secData = CDanceModeManager.GetDanceModeIns().GetData_SectionRank(m_UserID, ClassicalKeyLogic.FakeSectionID, ref rank);
		// rank is zero-based: rank 0 gives sprite Num1 and shows the first-place sign.
		m_uiRank.spriteName = "Num" + (rank + 1);
		CMiscHelp.SetActive(m_uiSignFirst, 0 == rank);
        CMiscHelp.SetActive(m_uiRank, true);

		// 分数
		m_uiScore.text = null != secData ? secData._score.ToString() : "0";

		if (!isRefreshScoreOnly) {
	        CRoleBeatKeyData_Active active = CDanceModeManager.GetDanceModeIns().GetData_Active(m_UserID);
	        if (null != active)
	        {
				enumJudgeResult result = active._playResult;
				int combo = 0;
				// A combo count is only passed for perfect hits, and it is at least 1, so a
				// perfect with _combo 0 shows combo 1; other results pass 0.
				if (active._playResult == enumJudgeResult.KEY_PERFECT) {
					combo = active._combo;
					if (0 >= combo) {
						combo = 1;
					}
				}

	            //结果显示
	            m_uiPlayResult.SetResult(result, combo);
	        }
	        else
	        {
	            // With no active data for this user, KEY_MAX is passed instead of a judgement.
	            m_uiPlayResult.SetResult(enumJudgeResult.KEY_MAX);
	        }
    	}
    }

}
