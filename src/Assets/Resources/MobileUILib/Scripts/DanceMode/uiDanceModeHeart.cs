/*
 * Drives the two team heart displays at the top of the dance screen and the round badge at the
 * bottom. Start looks up the two GameStageHeart children by path, tags each with its team, and
 * finds the badge sprite. Update polls the dance mode manager's section index every frame and
 * renames the sprite only when the index changes. OnSectionResult passes the section result on to
 * each heart that was found.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;

public class uiDanceModeHeart : MonoBehaviour {
    GameStageHeart m_stageHeartBlue;
    GameStageHeart m_stageHeartRed;
    UISprite m_spriteSection;
    int m_sectionOld;
	// Use this for initialization
	void Start () {
        m_stageHeartBlue = CMiscHelp.GetChildComponent<GameStageHeart>(transform, "anchorTop/root/teamBlue");
        if(null != m_stageHeartBlue) m_stageHeartBlue.SetTeamID(ZaldaDor.DanceMode.enumTEAM_ID.TEAM_ID_BLUE);

        m_stageHeartRed = CMiscHelp.GetChildComponent<GameStageHeart>(transform, "anchorTop/root/teamRed");
        if (null != m_stageHeartRed) m_stageHeartRed.SetTeamID(ZaldaDor.DanceMode.enumTEAM_ID.TEAM_ID_RED);

        // Starting at 0 means the badge is not renamed while the section stays 0, so it keeps the
        // sprite it already has until the index first changes.
        m_sectionOld = 0;
        m_spriteSection = CMiscHelp.GetChildComponent<UISprite>(transform, "anchorBottom/scoreRoot/ScoreBG");
	}

    void OnInit(){
        
    }
	
	// Update is called once per frame
	void Update () {
        if (null != m_spriteSection)
        {
            int section = ZaldaDor.DanceMode.CDanceModeManager.GetDanceModeIns().GetSectionIndex();
            if (section != m_sectionOld)
            {
                m_sectionOld = section;
                // Sections count from 0 and sprite names from 1, so section 2 selects "round3".
                m_spriteSection.spriteName = "round" + (section + 1);
            }
        }
	}

    void OnSectionResult()
    {
        if (null != m_stageHeartBlue)
        {
			m_stageHeartBlue.OnSectionResult();
        }
        if(null != m_stageHeartRed)
        {
			m_stageHeartRed.OnSectionResult();
        }
    }
}
