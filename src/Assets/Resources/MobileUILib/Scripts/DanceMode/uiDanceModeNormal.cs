/*
 * Switches between two stage panels, a PVE panel and three win point markers during a dance.
 * Stage0 is used for section 0 and odd sections, and Stage1 for even sections from 2 on.
 * OnDefaultEffect applies that choice when the scene effect manager's default-time callback fires,
 * and OnShowTime hides Stage0. On even server sections from 2, OnSectionResult shows the result
 * root, hides Stage0 and the PVE panel, and hides Stage1 1.2 seconds later. Update hides both
 * stages while no dance runs, and when the local player's win count changes it shows a marker and
 * plays a crown sound.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Task;

public class uiDanceModeNormal : MonoBehaviour {
    public GameObject m_Stage0;
    public GameObject m_Stage1;
    public GameObject m_StagePVE;
    public GameObject m_WinPoint0;
    public GameObject m_WinPoint1;
    public GameObject m_WinPoint2;
    public GameStageSectionResult m_uiRootSectionResult;

    private int m_lastMyWinCount;
    private bool m_ActiveStage0;

    void Awake()
    {
        m_ActiveStage0 = true;
        m_lastMyWinCount = 0;
    }

	// Use this for initialization
	void Start () {
        if (null != m_uiRootSectionResult)
        {
            m_uiRootSectionResult.gameObject.SetActive(false);
        }

        CSceneEffectManager.GetInstance().RegisterDefaultTimeCallback(OnDefaultEffect);
        CSceneEffectManager.GetInstance().RegisterShowTimeCallback(OnShowTime);
    }

    void OnInit()
    {
        m_ActiveStage0 = true;
        // m_ActiveStage0 was just set true, so Stage1 is hidden and Stage0 is shown and sent
        // OnInit.
        m_Stage1.SetActive(!m_ActiveStage0);
        m_StagePVE.SetActive(CPveManager.GetInstance().IsPveMode());
        m_Stage0.SetActive(true);
        m_Stage0.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
    }

    void OnSectionResult()
    {
        int serverSectionIdx = CDanceModeManager.GetDanceModeIns().GetServerSectionIndex();
        // Server sections 2, 4, 6 and so on show the result; section 0 is excluded by the lower
        // bound.
        if (serverSectionIdx >= 2 && 0 == serverSectionIdx % 2)
        {           
            if (null != m_uiRootSectionResult)
            {
                m_uiRootSectionResult.gameObject.SetActive(true);
                m_uiRootSectionResult.OnVisible();
            }
            CMiscHelp.SetActive(m_Stage0, false);
            CMiscHelp.SetActive(m_StagePVE, false);
            if(null != m_Stage1) m_Stage1.SendMessage("OnSectionResult", SendMessageOptions.DontRequireReceiver);
            // After 1.2 seconds OnWinPtEffEnd hides Stage1, which was told about the result just
            // above.
            IHelp.GetEventManager().PushOnce(1.2f, OnWinPtEffEnd);
        }
        // On odd server sections, Stage1 is re-initialised if the local section index selects it,
        // which means an even, nonzero index.
        if (0 != serverSectionIdx % 2)
        {
            int sectionIdx = CDanceModeManager.GetDanceModeIns().GetSectionIndex();
            // Section 0 gives true, 1 gives true, 2 gives false and 3 gives true, so Stage1 is
            // chosen only for even sections from 2 on.
            bool isActiveStage0 = 0 == sectionIdx || 0 != (sectionIdx % 2);
            if (!isActiveStage0 && null != m_Stage1)
            {
                m_Stage1.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnWinPtEffEnd(bool firstCall, float fTimeDelta, int userData)
    {
        CMiscHelp.SetActive(m_Stage1, false);
    }

    void OnShowTime(float fTimeDuration)
    {
        m_Stage0.SetActive(false);
    }
    void OnDefaultEffect(float fTimeDuration)
    {
        m_StagePVE.SetActive(CPveManager.GetInstance().IsPveMode());
        int sectionIdx = CDanceModeManager.GetDanceModeIns().GetSectionIndex();
        bool isActiveStage0 = 0 == sectionIdx || 0 != (sectionIdx % 2);
        m_ActiveStage0 = isActiveStage0;
        m_Stage0.SetActive(m_ActiveStage0);
        if (m_ActiveStage0)
        {
            m_Stage0.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
        }
        m_Stage1.SetActive(!m_ActiveStage0);
        if (!m_ActiveStage0)
        {
            m_Stage1.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
        }
    }
	
	// Update is called once per frame
	void Update () {
        // This check does not return, so the win count logic below still runs while both stages
        // are hidden.
        if (null == CRoot.GetInstance().GetDanceManager() || !CRoot.GetInstance().GetDanceManager().IfDancing())
        {
            m_Stage0.SetActive(false);
            m_Stage1.SetActive(false);
        }
        if (null == IHelp.GetBeatKeyManager())
        {
            return;
        }

        CRoleBeatKeyData_Total dataTotal = CDanceModeManager.GetDanceModeIns().GetData_TotalByUserID(
            IHelp.GetMainRole().GetUserId());
        // A missing total counts as 0 wins, and because m_lastMyWinCount starts at 0, nothing
        // plays until the first win.
        int winCount = null != dataTotal ? dataTotal.winCount : 0;
        if (m_lastMyWinCount != winCount)
        {
            int sectionIdx = CDanceModeManager.GetDanceModeIns().GetSectionIndex();
            m_lastMyWinCount = winCount;
            GameObject objToShow = null;
            if (0 >= sectionIdx)
            {
                objToShow = m_WinPoint2;
            }
            // Any index that passes the check above also passes this one. Indexes up to 3,
            // including 0 and negatives, end with WinPoint0, 4 and 5 select WinPoint1, and 6 and
            // above select WinPoint2.
            if (3 >= sectionIdx)
            {
                objToShow = m_WinPoint0;
            }
            else if (5 >= sectionIdx)
            {
                objToShow = m_WinPoint1;
            }
            else
            {
                objToShow = m_WinPoint2;
            }

            // A marker is only switched on here and never switched off, so one that is already
            // active stays as it is.
            if (null != objToShow && !objToShow.activeSelf)
            {
                objToShow.SetActive(true);
                //display win Point animation
            }

            // The sound plays on every change of the count, a drop included.
            AudioClip clip = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetAudioClip("Midi/get_crown");
            IHelp.GetSoundManager().PlayOnce(clip);
        }
	}
}
