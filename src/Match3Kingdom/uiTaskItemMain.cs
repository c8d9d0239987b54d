/*
 * A row in the main-task list. It keeps the task index it was assigned and the task's state as a
 * step of 0 (in progress or missing), 1 (claimable) or 2 (claimed). Each frame it polls the
 * manager and rewrites its status label only when that step changes. Activating the row writes its
 * index to the manager, which uiMainTask notices as a change of active index.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiTaskItemMain : MonoBehaviour
{
	public GameObject		m_bgActive;			// 展开的状态
	public GameObject		m_bgDisactive;		// 收缩的状态
	public GameObject		m_bgDisEnable;
	public GameObject		m_spriteDoing;
	public UILabel			m_Description;		// 任务描述
 	
	private int				m_curIndex;			// 当前项对应的Index
	private int				m_stepVal;			// 进度条
	// Use this for initialization
	void Awake () 
	{
		// A step of -1 matches no real step, so the first Update always writes the label.
		m_curIndex = -1;
		m_stepVal = -1;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// 检查状态是否改变
		CTaskItem taskItem = CTaskManager.GetInstance().FindTaskItemByIndex(enumTaskType.enumTaskType_Main, m_curIndex);
		
		int val = GetTaskStep(taskItem);
		if( val != m_stepVal )
		{
			m_stepVal = val;
			
			m_Description.text = GetTaskDescriptionByStep(m_stepVal);
		}	
	}
	
	public void SetTaskMainIndex( int index, bool active)
	{
		m_curIndex = index;	
		
		// Exactly one of the active and collapsed backgrounds is shown; the disabled background is
		// always cleared here.
		m_bgActive.SetActive(active);
		m_bgDisEnable.SetActive(false);
		m_bgDisactive.SetActive(!active);
		
		CTaskItem taskItem = CTaskManager.GetInstance().FindTaskItemByIndex(enumTaskType.enumTaskType_Main, index);
		
		m_stepVal = GetTaskStep(taskItem);
		m_Description.text = GetTaskDescriptionByStep(m_stepVal);
		
		if(taskItem != null)
		{
			// The in-progress marker stays until the award is claimed and is hidden when no task
			// exists at this index.
			m_spriteDoing.SetActive(!taskItem.IfGetAward());	
		}
		else{
			m_spriteDoing.SetActive(false);
		}
	}
		
	// 得到任务的状态，具体见步骤
	int GetTaskStep(CTaskItem taskItem)
	{
		// Checks are ordered so that a task not yet done returns 0 before its award state is
		// looked at.
		if(taskItem == null )
                return 0;
            
        if(!taskItem.IfDone() )
            return 0;
                                    
        if( taskItem.IfGetAward() )
            return 2;
                
        return 1;
	}
	
	// 通过步骤得到描述
	string GetTaskDescriptionByStep( int stepVal)
	{
		if( stepVal == 1 )
			return CTextHelp.GetInstance().GetText("taskCanGetAward");
		
		// 任务已完成
		if( stepVal == 2 )
			return CTextHelp.GetInstance().GetText("taskDone");
			
		// 进行中的任务
		return CTextHelp.GetInstance().GetText("taskDoing");
	}
	
	void OnActive()
    {
        m_bgDisactive.SetActive(false);
        m_bgActive.SetActive(true);
		// Setting the manager's active index makes uiMainTask rebuild its detail panel on its next
		// Update.
		CTaskManager.GetInstance().SetActiveMainIndex(m_curIndex);
    }
    
    void OnDisactive()
    {
        m_bgActive.SetActive(false);
        m_bgDisactive.SetActive(true);
    }
}
