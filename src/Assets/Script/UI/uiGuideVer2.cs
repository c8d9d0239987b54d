/*
 * Shows the nodes in m_GuideStep one at a time for a guide task. OnShowGuideStepProc stores the
 * task and shows node 0, each OnNextStepProc call shows the next node, and after the last node
 * CGuideVer2 tears the UI down.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

/// <summary>
/// Ngui引导版本二结点的脚本
/// 脚本作用：点击引导特效以后，分步骤显示隐藏相应结点的脚本
/// </summary>
public class uiGuideVer2 : MonoBehaviour
{
    [SerializeField]
    public GameObject[] m_GuideStep;

    private GuideTaskID m_CurrentGuideModule;
    private int m_CurrentGuideStep;

    /// <summary>
    /// 初始化相应数据
    /// </summary>
    void Awake()
    {
        m_CurrentGuideModule = GuideTaskID.Count;
        m_CurrentGuideStep = 0;
    }

    /// <summary>
    /// 播放当前引导相应引导步骤
    /// </summary>
    /// <param name="taskID">任务ID</param>
    private void OnShowGuideStepProc(int taskID)
    {
        m_CurrentGuideModule = (GuideTaskID)taskID;
        // 刚建立任务引导，当前引导步骤为0；
        m_CurrentGuideStep = 0;
        _SwitchSubStep();
    }

    /// <summary>
    /// 显示下一个子引导步骤，全部显示完毕后删除引导结点
    /// </summary>
    private void OnNextStepProc()
    {
        // Example: with three nodes, the first two calls show nodes 1 and 2, and the third call
        // reaches 3 and destroys the UI; an empty array destroys on the first call.
        m_CurrentGuideStep += 1;
        if (m_CurrentGuideStep < m_GuideStep.Length)
        {
            _SwitchSubStep();
        }
        else
        {
            // 引导切换完成以后删除相应的结点
            CGuideVer2.GetInstance().DestroyUI();
        }
    }

    /// <summary>
    /// 按顺序显示当前引导的子步骤
    /// </summary>
    private void _SwitchSubStep()
    {
        if (m_GuideStep == null || m_GuideStep.Length == 0)
        {
            return;
        }
        for (int i = 0, length = m_GuideStep.Length; i < length; i++)
        {
            CMiscHelp.SetActive(m_GuideStep[i], i == this.m_CurrentGuideStep ? true : false);
        }
    }
}
