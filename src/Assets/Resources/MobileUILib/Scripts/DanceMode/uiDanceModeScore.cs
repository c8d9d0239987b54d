/*
 * Keeps the per-slot score widgets in step with the roles in the scene. OnInit shows the root,
 * runs a full refresh flagged as initialization, and shows the PVE panel only in PVE mode. Update
 * consumes one ClassicalKeyLogic refresh flag per frame and clears it before refreshing. The
 * play-result flag is checked before the score flag. RefreshRankList maps each slot to a seat and
 * scans the scene roles for the one whose "OrgPosPoint" matches.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Scene;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

public class uiDanceModeScore : MonoBehaviour {
    public GameObject m_StagePVE;
    public GameObject m_uiRoot;
    public GameStageRoleScore[] m_Roles;


    void OnInit()
    {
        CMiscHelp.SetActive(m_uiRoot, true);
        RefreshRankList(true, false);

        CMiscHelp.SetActive(m_StagePVE, CPveManager.GetInstance().IsPveMode());
    }
    void Update()
    {
        if(ClassicalKeyLogic.GetInstance().IsNeedRefreshPlayResult)
        {
            ClassicalKeyLogic.GetInstance().IsNeedRefreshPlayResult = false;
            RefreshRankList(false, false);
        }
        else if(ClassicalKeyLogic.GetInstance().IsNeedRefreshScore) {
            ClassicalKeyLogic.GetInstance().IsNeedRefreshScore = false;
            RefreshRankList(false, true);
        }
    }

    private void RefreshRankList(bool isInitialization, bool isRefreshScoreOnly)
    {
        for (int arrIdx = 0, arrCnt = m_Roles.Length; arrIdx < arrCnt; ++arrIdx)
        {
            bool foundRole = false;
            int roleIdx = 0;
            ISceneBaseObj sceneRoleBaseObj = null;
            // Slots are not seats: the slot index is converted with CDanceManager.IndexToPos, and
            // roles are compared against that value.
            int curIdx = CDanceManager.IndexToPos(arrIdx);
            // The scan runs from role 0 until GetRoleObj returns null and skips objects that are
            // not ISceneRole. A role without the property reads -1.
            while(null != (sceneRoleBaseObj = IHelp.GetSceneManager().GetRoleObj(roleIdx++)))
            {
                ISceneRole sceneRole = sceneRoleBaseObj as ISceneRole;
                if (null == sceneRole) continue;
                int rolePos = sceneRole.GetUserProperty().GetInt("OrgPosPoint", -1);
                if (rolePos == curIdx)
                {
                    foundRole = true;
                    m_Roles[arrIdx].gameObject.SetActive(true);
                    // On a play-result refresh only the role whose id matches RefreshedUserID gets
                    // new data; other matching slots are just kept visible.
                    if (isInitialization || isRefreshScoreOnly || sceneRole.GetUserId() == ClassicalKeyLogic.GetInstance().RefreshedUserID)
                    {
                        m_Roles[arrIdx].SetData(sceneRole.GetUserId(), isRefreshScoreOnly, isInitialization);
                    }
                    break;
                }
            }
            // Slots with no seated role are hidden.
            if (!foundRole)
            {
                m_Roles[arrIdx].gameObject.SetActive(false);
            }
        }
    }
}
