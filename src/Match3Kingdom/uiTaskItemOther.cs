/*
 * A row for a daily or weekly task. SetTaskOtherId binds the row to a task type and id, fills the
 * description and packs the reward labels into the gift slots, then calls Update at once. After
 * that, Update polls the task each frame to keep the progress text, claim button and done/not-done
 * backgrounds in step with its state. OnUpdateGifts runs from Update and keeps retrying each
 * reward icon until its texture loads, walking the slots in the same order they were filled.
 * Unlike the main-task page, item rewards are fetched but never placed in a slot.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiTaskItemOther : MonoBehaviour
{
	public UILabel  	m_Description;				// 描述 
	public UILabel 		m_Step;
	public UIButton 	m_btnGetAward;		// 领取按钮
	public UISprite 	m_imageGetAward;    // 领取按钮上的图片
	public GameObject 	m_allreadyGet;			// 已经领取图标
	public GameObject 	m_bgDone;				// 完成底图
	public GameObject 	m_bgNotDone;			// 未完成底图,主要用来置灰
	public GameObject 	mGeted;
	public UnityEngine.Transform[] m_wndGifts;
	/// <summary>
	/// Set only by SetTaskOtherId for daily or weekly types; the row looks its task up by this pair
	/// every frame.
	/// </summary>
	private enumTaskType m_type;				// 任务类型
	private int 		m_taskId;				// 任务Id

	/// <summary>
	/// No item flag exists because this row never shows item rewards.
	/// </summary>
	private bool    m_goldImageDone = false;
    private bool    m_expImageDone = false;
    private bool    m_diamondImageDone = false;

	private int m_goldValue;
	private int m_expValue;
	private int m_diamond;
	private int m_itemID;
	private int m_itemCount;
	    
	void Update()
	{
		// A missing task leaves every widget as it was.
		CTaskItem taskItem = CTaskManager.GetInstance().FindTaskItem(m_type, m_taskId);
		if (null == taskItem)
			return;

		m_Step.text = taskItem.GetCurValue() + "/" + taskItem.GetPassValue();
		
		// Three states map to the button: claimed hides it and shows mGeted, done shows an enabled
		// "GetButton", anything else shows a disabled "getMark".
		if (taskItem.GetState() == (int)enumTaskState.enumTaskState_GetedAward)
		{
		    m_btnGetAward.gameObject.SetActive(false);
		    mGeted.SetActive(true);
		}
		else if (taskItem.GetState() == (int)enumTaskState.enumTaskState_Done)
		{
		    m_btnGetAward.gameObject.SetActive(true);
		    m_btnGetAward.isEnabled = true;
		    mGeted.SetActive(false);
		    m_imageGetAward.spriteName = "GetButton";
		}
		else
		{
		    m_btnGetAward.gameObject.SetActive(true);
		    m_btnGetAward.isEnabled = false;
		    mGeted.SetActive(false);
		    m_imageGetAward.spriteName = "getMark";
		}

		// Daily rows never update the already-claimed icon; their claimed state is shown through
		// mGeted only.
		if( m_type != enumTaskType.enumTaskType_Daily )
			m_allreadyGet.SetActive(taskItem.IfGetAward());
		m_bgDone.SetActive(taskItem.IfDone());                               
        m_bgNotDone.SetActive(!taskItem.IfDone());
         
        OnUpdateGifts();
	}
	
	void OnClkGetAward()
	{
		CTaskItem taskItem = CTaskManager.GetInstance().FindTaskItem(m_type, m_taskId);
        if(taskItem != null)
            taskItem.DoGetAward();
    }
	    
	public void SetTaskOtherId( enumTaskType type, int taskId)
	{   
        // Resetting the amounts and icon flags first means a rebound row reloads icons and does
        // not keep the previous task's rewards.
        m_goldImageDone = false;
        m_diamondImageDone = false;
        m_expImageDone = false;
        
        m_goldValue = 0;
        m_expValue = 0;
        m_itemID = 0;
        m_itemCount = 0;
        m_diamond = 0;
        
		// Other types return here with the old type and id still bound, so Update keeps tracking
		// the previous task.
		if( type != enumTaskType.enumTaskType_Daily && type != enumTaskType.enumTaskType_Weekly)
		    return;
		
		m_type = type;
		m_taskId = taskId;
		CTaskItem taskItem = CTaskManager.GetInstance().FindTaskItem(type, taskId);
		if (taskItem != null)
		{
			m_Description.text = CTaskConfig.GetInstance().GetTaskDescription(taskItem.GetTaskID());		

			CTaskConfig.GetInstance().GetTaskAwardInfo(taskItem.GetTaskID(), ref m_goldValue, ref m_diamond, ref m_expValue, ref m_itemID, ref m_itemCount);
			// Slots are packed in the order gold, exp, diamond, skipping zeros; e.g. gold 0, exp
			// 30, diamond 2 puts "x30" in slot 0 and "x2" in slot 1.
			int nPos = 0;
			if( 0 < m_goldValue )
			{
				// 查找Text
				m_wndGifts[nPos].Find("Label").GetComponent<UILabel>().text = "x"+m_goldValue;
				m_wndGifts[nPos].Find("icon").gameObject.SetActive(false);
				m_wndGifts[nPos].gameObject.SetActive(true);
				nPos ++;	
			}
			if( 0 < m_expValue )
			{
				// 查找Text
				m_wndGifts[nPos].Find("Label").GetComponent<UILabel>().text = "x"+m_expValue;
				m_wndGifts[nPos].Find("icon").gameObject.SetActive(false);
				m_wndGifts[nPos].gameObject.SetActive(true);
				nPos ++;	
			}
			if( 0 < m_diamond )
			{
				// 查找Text
				m_wndGifts[nPos].Find("Label").GetComponent<UILabel>().text = "x"+m_diamond;
				m_wndGifts[nPos].Find("icon").gameObject.SetActive(false);
				m_wndGifts[nPos].gameObject.SetActive(true);
				nPos ++;	
			}
			// Hides slots beyond the rewards that were shown.
			for(; nPos < m_wndGifts.Length; nPos++ )
			{
				m_wndGifts[nPos].gameObject.SetActive(false);
			}					
		}			
		else
		{
			// With no task found, the description is blanked and every gift slot is hidden.
			m_Description.text = string.Empty;
			for( int i = 0; i < m_wndGifts.Length; i++ )
				m_wndGifts[i].gameObject.SetActive(false);
		}	
		// Runs the state refresh immediately so the row is correct before the next frame.
		Update();									
    }
    		
	public void SetTaskOtherIndex(enumTaskType type, int index)
	{
    }
    
 	/// <summary>
 	/// Uses the same reward order as SetTaskOtherId so each icon matches the slot whose label was
 	/// set.
 	/// </summary>
 	void OnUpdateGifts()
	{
		int nPos = 0;
		if( 0 < m_goldValue )
		{
			
		     if( !m_goldImageDone )
		    {
		        UnityEngine.Transform  trans = m_wndGifts[nPos].Find("icon");
		        // A slot without an icon child or texture is skipped; its flag stays false, so it
		        // is looked up again each frame.
		        UITexture icon = (null != trans) ? trans.GetComponent<UITexture>() : null;
		        if(null != icon)
		        {
		            // Icons are set to a fixed 70 by 70 scale; the flag is set only when the load
		            // reports success, so a failed load is retried next frame.
		            bool bDone = CMiscHelp.SetTextureIcon( icon, CPropManager.GetIconPath(1), new Vector3(70, 70, 1));
		            if(bDone) m_goldImageDone = true;
		            CMiscHelp.SetActive(trans, true);
		        }
		    }
		    nPos++;
		}
		if( 0 < m_expValue )
		{
			
		    if( !m_expImageDone )
		    {
		        UnityEngine.Transform  trans = m_wndGifts[nPos].Find("icon");
		        UITexture icon = (null != trans) ? trans.GetComponent<UITexture>() : null;
		        if(null != icon)
		        {
		            bool bDone =  CMiscHelp.SetTextureIcon( icon, CPropManager.GetIconPath(4), new Vector3(70, 70, 1));
		            if(bDone) m_expImageDone = true;
		            CMiscHelp.SetActive(trans, true);
		        }
		    }
		    nPos++;
		}
		if( 0 < m_diamond )
		{
			
		     if( !m_diamondImageDone)
		    {
		        UnityEngine.Transform  trans = m_wndGifts[nPos].Find("icon");
		        UITexture icon = (null != trans) ? trans.GetComponent<UITexture>() : null;
		        if(null != icon)
		        {
		            bool bDone = CMiscHelp.SetTextureIcon(icon, CPropManager.GetIconPath(5), new Vector3(70, 70, 1));
		            if(bDone) m_diamondImageDone = true;
		            CMiscHelp.SetActive(trans, true);
		        }
		    }
		    nPos++;	
		}
	}
}
