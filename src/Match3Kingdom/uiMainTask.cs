/*
 * Drives the main-task page. It looks up its widgets once. Each frame it compares the task
 * manager's active and last-shown main-task indices, and when they differ it refills the three
 * reward slots and the detail panel for the active task. Reward amounts are cached in fields so
 * OnUpdateGifts can keep retrying icon loads on later frames, walking the slots in the same order
 * they were filled. When the manager reports a change, the list is rebuilt, each row is told its
 * index and whether it is highlighted, and the change flag is cleared. All selection state lives
 * in the CTaskManager singleton, not in this component.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

public class uiMainTask : MonoBehaviour {

	private GameObject 		m_uiRootMain;
	public DMListView 		m_uiListMain;
	private UILabel			m_mainDescription;
	private UILabel			m_mainStep;						// 进度
	private UIButton		m_mainbtnGetAward;
	private UISprite		m_iconBtnGetAward;
	private GameObject 		m_mainAllreadyGet;
	private GameObject		m_mainbgDone;
	private GameObject		m_mainbgNotDone;
	
	/// <summary>
	/// Three reward slots, filled in the fixed order gold, exp, item, diamond; unused slots are
	/// hidden.
	/// </summary>
	private UnityEngine.Transform[] m_wndGifts;
	
	/// <summary>
	/// Guards OnPageInit so the transform lookups run once, whether Awake or Start calls first.
	/// </summary>
	private bool isPageInit;

	void OnPageInit()
	{
		if (isPageInit == false)
		{
			isPageInit = true;
			// All paths are fixed child paths under this object; renaming a node in the prefab
			// breaks these lookups.
			m_uiRootMain = transform.Find("PanelShared/uiRootMin/uiRoot/wndMain").gameObject;
			m_mainDescription = transform.Find("PanelShared/uiRootMin/uiRoot/wndMain/right/LabelDescription").GetComponent<UILabel>();
			m_mainStep = transform.Find("PanelShared/uiRootMin/uiRoot/wndMain/right/LabelFactor").GetComponent<UILabel>();
			m_mainbtnGetAward = transform.Find("PanelShared/uiRootMin/uiRoot/wndMain/right/btn_GetAward").GetComponent<UIButton>();
			m_iconBtnGetAward = transform.Find("PanelShared/uiRootMin/uiRoot/wndMain/right/btn_GetAward/button").GetComponent<UISprite>();
			m_mainAllreadyGet = transform.Find("PanelShared/uiRootMin/uiRoot/wndMain/right/SpriteDone").gameObject;
			m_mainbgDone = transform.Find("PanelShared/uiRootMin/uiRoot/wndMain/right/bgDone").gameObject;
			m_mainbgNotDone = transform.Find("PanelShared/uiRootMin/uiRoot/wndMain/right/bgNotDone").gameObject;
			
			m_wndGifts = new UnityEngine.Transform[3];
			m_wndGifts[0] = transform.Find("PanelShared/uiRootMin/uiRoot/wndMain/right/gift1");
			m_wndGifts[1] = transform.Find("PanelShared/uiRootMin/uiRoot/wndMain/right/gift2");
			m_wndGifts[2] = transform.Find("PanelShared/uiRootMin/uiRoot/wndMain/right/gift3");
		}
	}
	
	void Awake()
	{
		OnPageInit();
	}

	void Start () 
	{
		OnPageInit();
	}
	
	public void SetEnable(bool bEnable)
	{
		if (bEnable)
			ShowPage();
		else
			HidePage();
	}
	
	void ShowPage()
	{
		enabled = true;

		// Setting last to -1 and active to 0 makes them differ, so the Update call below takes the
		// rebuild branch for task 0.
		SetLastMainIndex(-1);
		SetActiveMainIndex(0);
		m_uiRootMain.SetActive(true);
		m_uiListMain.gameObject.SetActive(true);
		// 显示所有的任务
		CTaskManager.GetInstance().SetChanged(true);
		// Called directly so the page is filled in the same frame it is shown rather than on the
		// next tick.
		Update();
	}
	
	void HidePage()
	{
		m_uiRootMain.SetActive(false);
		m_uiListMain.gameObject.SetActive(false);
		enabled = false;
	}
	
	int GetActiveMainIndex()
	{
		return CTaskManager.GetInstance().GetActiveMainIndex();
	}
	
	void SetActiveMainIndex( int index )
	{
		CTaskManager.GetInstance().SetActiveMainIndex(index);
	}
	
	int GetLastMainIndex()
	{
		return CTaskManager.GetInstance().GetLastMainIndex();
	}
	
	void SetLastMainIndex( int index )
	{
		CTaskManager.GetInstance().SetLastMainIndex(index);
	}
					
	/// <summary>
	/// Claims the award of whichever main task is currently active in the manager; does nothing if
	/// no task sits at that index.
	/// </summary>
	public void OnClkGetAward()
	{
		CTaskItem taskItem = CTaskManager.GetInstance().FindTaskItemByIndex(enumTaskType.enumTaskType_Main, GetActiveMainIndex());
		if( taskItem != null )
			taskItem.DoGetAward();
	}
	
	void Update()
	{
		// 检查是否改变Active Rank
		if (GetLastMainIndex() != GetActiveMainIndex())
		{	// 打开主任务 界面
			// Clearing the cached amounts and icon flags makes OnUpdateGifts reload icons for the
			// new slot layout; if no task is found, the values stay zero and no icons load.
			m_goldImageDone = false;
			m_diamondImageDone = false;
			m_expImageDone = false;
			m_itemImageDone = false;
			m_goldValue = 0;
			m_diamond = 0;
			m_expValue = 0;
			m_itemID = 0;
			m_itemCount = 0;  
			
			CTaskItem taskItem = CTaskManager.GetInstance().FindTaskItemByIndex(enumTaskType.enumTaskType_Main, GetActiveMainIndex());
			if (taskItem != null)
			{
				CTaskConfig.GetInstance().GetTaskAwardInfo(taskItem.GetTaskID(), ref m_goldValue, ref m_diamond, ref m_expValue, ref m_itemID, ref m_itemCount);
				// Slots are packed left to right, skipping zero rewards. Example: gold 100, exp 0,
				// item 3 with count 2, diamond 5 gives slot 0 "x100", slot 1 "x2", slot 2 "x5".
				// Icons stay hidden until OnUpdateGifts loads them.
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
				if( 0 < m_itemID && 0 < m_itemCount )
				{
					// 查找Text
					m_wndGifts[nPos].Find("Label").GetComponent<UILabel>().text = "x"+m_itemCount;
					m_wndGifts[nPos].Find("icon").gameObject.SetActive(false);
					m_wndGifts[nPos].gameObject.SetActive(true);
					nPos ++;	
				}
				// Diamond is the only reward checked against the slot count, since it can be the
				// fourth candidate.
				if( 0 < m_diamond && nPos < m_wndGifts.Length )
				{
					// 查找Text
					m_wndGifts[nPos].Find("Label").GetComponent<UILabel>().text = "x"+m_diamond;
					m_wndGifts[nPos].Find("icon").gameObject.SetActive(false);
					m_wndGifts[nPos].gameObject.SetActive(true);
					nPos ++;	
				}
				// Hides any slot left over from a previous task that had more rewards.
				for(; nPos < m_wndGifts.Length; nPos++ )
				{
					m_wndGifts[nPos].gameObject.SetActive(false);
				}		
			}						
			// Records the active index as last-shown when the task exists, so this branch does not
			// repeat next frame.
			SetMainPageList();
		}

		// Runs every frame so icons whose load failed are retried until SetTextureIcon reports
		// success.
		OnUpdateGifts();
		
        if( CTaskManager.GetInstance().IfChanged() )
        {
        	// 重置数据
      		enumTaskType type = CTaskManager.GetInstance().GetCurTaskType();
            int count = CTaskManager.GetInstance().GetTaskCount(type);

            // The list is sized by the manager's current task type, while the unread search below
            // always uses the main type.
            m_uiListMain.Reset();
            m_uiListMain.SetCount(count);

            // Selects the last task first; SetMainPageList then stores it as last-shown when that
            // task exists.
            SetActiveMainIndex(count-1);
            SetMainPageList();

            // 定位到第一个未读的任务
            int index = CTaskManager.GetInstance().FindFirstUnreadTaskIndex(enumTaskType.enumTaskType_Main);
			// With no unread task, the first row (index 0) is highlighted.
			index = index == -1? 0 : index;
			for( int i = 0; i < count; i++ )
			{
				// GetChild results without a uiTaskItemMain are skipped.
				uiTaskItemMain mainItem = m_uiListMain.GetChild(i).GetComponent<uiTaskItemMain>();
				if( mainItem != null )
					mainItem.SetTaskMainIndex(i, index == i);
			}
			m_uiListMain.SetActive( index ); 			                 
            
			// Clearing the flag stops the list from being rebuilt every frame.
			CTaskManager.GetInstance().SetChanged(false);
        }
	}

	/// <summary>
	/// Fills the right-hand detail panel for the active task, or hides the whole panel when no task
	/// sits at that index.
	/// </summary>
	void SetMainPageList()
	{
		CTaskItem taskItem = CTaskManager.GetInstance().FindTaskItemByIndex(enumTaskType.enumTaskType_Main, GetActiveMainIndex());
		if( taskItem != null )
		{
			m_uiRootMain.SetActive( true );
			SetLastMainIndex( GetActiveMainIndex() );
			
			m_mainStep.text = taskItem.GetCurValue() + "/" + taskItem.GetPassValue();                   
            // The claim button is visible until the award is taken and clickable only once the
            // task is done; after claiming, the SpriteDone marker shows instead.
            m_mainbtnGetAward.gameObject.SetActive( !taskItem.IfGetAward() );
			m_mainbtnGetAward.isEnabled = taskItem.IfDone();
			m_iconBtnGetAward.spriteName = taskItem.IfDone()? "GetButton":"getMark";
            m_mainAllreadyGet.SetActive(taskItem.IfGetAward());
           	m_mainbgDone.SetActive(taskItem.IfDone());                               
            m_mainbgNotDone.SetActive(!taskItem.IfDone());
            
			m_mainDescription.text = CTaskConfig.GetInstance().GetTaskDescription(taskItem.GetTaskID());	            
		}
		else{
			m_uiRootMain.SetActive( false );
		}
	}
	
	
	/// <summary>
	/// Award amounts for the active task, written by GetTaskAwardInfo; zero means that reward is
	/// absent.
	/// </summary>
	private int 	m_goldValue;
	private int		m_expValue;
	private int		m_diamond;
	private int		m_itemID;
	private int		m_itemCount;

	/// <summary>
	/// Set once the matching slot icon texture has loaded, so OnUpdateGifts stops retrying it.
	/// </summary>
	private bool    m_goldImageDone = false;
    private bool    m_diamondImageDone = false;
    private bool    m_expImageDone = false;
    private bool    m_itemImageDone = false;

	/// <summary>
	/// Must test rewards in the same order and with the same conditions as the filling code in
	/// Update, or an icon would land in the wrong slot.
	/// </summary>
	void OnUpdateGifts()
	{
		int nPos = 0;
		if( 0 < m_goldValue && nPos < m_wndGifts.Length )
		{
			
		     if( !m_goldImageDone )
		    {
		        UnityEngine.Transform  trans = m_wndGifts[nPos].Find("icon");
		        UITexture icon = trans.GetComponent<UITexture>();
		        // The scale argument is the icon's own current local scale; the id passed to
		        // GetIconPath is fixed per reward kind.
		        m_goldImageDone = CMiscHelp.SetTextureIcon( icon, CShopManager.GetIconPath(1), icon.transform.localScale );
		        trans.gameObject.SetActive(true);
		    }
		    nPos++;
		}
		if( 0 < m_expValue && nPos < m_wndGifts.Length )
		{
			
		     if( !m_expImageDone )
		    {
		        UnityEngine.Transform  trans = m_wndGifts[nPos].Find("icon");
		        UITexture icon = trans.GetComponent<UITexture>();
		        m_expImageDone = CMiscHelp.SetTextureIcon( icon, CShopManager.GetIconPath(4), icon.transform.localScale );
		        trans.gameObject.SetActive(true);
		    }
		    nPos++;
		}
		if( 0 < m_itemID && 0 < m_itemCount && nPos < m_wndGifts.Length )
		{
			
		     if( !m_itemImageDone )
		    {
		        UnityEngine.Transform  trans = m_wndGifts[nPos].Find("icon");
		        UITexture icon = trans.GetComponent<UITexture>();
		        // For items the icon path comes from the configured item id rather than a fixed
		        // id.
		        m_itemImageDone = CMiscHelp.SetTextureIcon( icon, CShopManager.GetIconPath(m_itemID), icon.transform.localScale );
		        trans.gameObject.SetActive(true);
		    }
		    nPos++;	
		}
		if( 0 < m_diamond && nPos < m_wndGifts.Length )
		{
			
		     if( !m_diamondImageDone)
		    {
		        UnityEngine.Transform  trans = m_wndGifts[nPos].Find("icon");
		        UITexture icon = trans.GetComponent<UITexture>();
		        m_diamondImageDone = CMiscHelp.SetTextureIcon(icon, CShopManager.GetIconPath(5), icon.transform.localScale);
		        trans.gameObject.SetActive(true);
		    }
		    nPos++;	
		}
	}
}
