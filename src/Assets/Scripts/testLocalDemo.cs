/*
 * Drives a local startup path by scene index. Start registers property names and types, then
 * Update waits in scenes 0, 1 and 3 before acting once in each. Scene 0 loads the loading scene
 * aimed at Login, scene 1 fills the main role with fixed test data, and scene 3 starts a PVE
 * stage.
 */
using UnityEngine;

using ZaldaDor;

using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Version;
using ZaldaDor.Logic;
using ZaldaDor.Net;

public class testLocalDemo : MonoBehaviour
{
    private float m_fTimeLabor;
	
    private int m_curLevelStep;
    private int CurLevelStep
    {
        get{ return m_curLevelStep; }
        set
        {
            // Setting the same step does nothing, so the timer keeps running. A new step restarts
            // the timer and allows one more commit.
            if( m_curLevelStep == value ) return;
            m_curLevelStep = value;
            m_fTimeLabor = 0.0f;
            m_bCommitFlag = false;
        }
    }
    private bool m_bCommitFlag;
    
    void Awake()
    {
        // Starting from -1 makes the assignment to 0 differ, so the setter's reset runs.
        m_curLevelStep = -1;
        CurLevelStep = 0;
        m_fTimeLabor = 0.0f;
        m_bCommitFlag = false;
    }
    
	// Use this for initialization
	void Start()
	{
        CPropDictionary.Push( emUnitType.UNIT_TYPE_DWORD , "Sex" );
        CPropDictionary.Push( emUnitType.UNIT_TYPE_DWORD , "MusicId" );
        CPropDictionary.Push( emUnitType.UNIT_TYPE_DWORD , "MusicLevel" );
        CPropDictionary.Push( emUnitType.UNIT_TYPE_DWORD , "Model" );
        CPropDictionary.Push( emUnitType.UNIT_TYPE_DWORD , "PosPoint" );
        CPropDictionary.Push( emUnitType.UNIT_TYPE_DWORD , "Fashion" );
        CPropDictionary.Push( emUnitType.UNIT_TYPE_DWORD , "Vip" );
        
        CPropDictionary.Push( emUnitType.UNIT_TYPE_FLOAT , "GrowValue" );

        CPropDictionary.Push( emUnitType.UNIT_TYPE_WIDESTR , "Name" );
        CPropDictionary.Push( emUnitType.UNIT_TYPE_WIDESTR , "VipGiftFlag" );

        CPropDictionary.Push( emUnitType.UNIT_TYPE_LONG , "HeadPhoto" );
        // Registers 17 DWORD keys, s_EuqipWords combined with 1 through 17.
        for( int i=1; i<18; i++ ) {
            CPropDictionary.Push( emUnitType.UNIT_TYPE_DWORD, ISceneRole.s_EuqipWords + i );
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        int nLevel = Application.loadedLevel;
        // The frame that sees a new scene index only records it, so timing starts on the next
        // frame.
        if( CurLevelStep != nLevel ) {
            CurLevelStep = nLevel;
            return;
        }
        
        if( 0 == CurLevelStep && !m_bCommitFlag ) {
            m_fTimeLabor += Time.deltaTime;
            if( 2.0f < m_fTimeLabor ) {
                // While the package system is in use and the version check isn't done, the flag
                // stays false and this check repeats every frame after the 2 seconds.
                if( CResourceAdapter.GetInstance().IfUsePkgSystem() && !CVersionManager.GetInstance().IfDone() ) {
                    return;
                }
                m_bCommitFlag = true;
                
                CRoot.GetInstance().GetNetControl().SetNetState( enumNetState.enumNetStateAccSuccess );
                CRoot.GetInstance().SetLoadingSceneName( "Login" );
                Application.LoadLevel( "loading" );
            }
        } else if( 1 == CurLevelStep && !m_bCommitFlag ) {
            m_fTimeLabor += Time.deltaTime;
            if( 2.0f < m_fTimeLabor ) {
                m_bCommitFlag = true;
                
                CRoot.GetInstance().GetNetControl().SetNetState( enumNetState.enumNetStateLogonLobby );
                IHelp.GetMainRole().SetUserId( 1002 );
                IHelp.GetMainRole().GetNetProperty().SetInt( "Sex", 0 );
                IHelp.GetMainRole().GetNetProperty().SetString( "Name", "test" );
                // Equipment slots 2, 7, 13 and 15 get the default hair, coat, underwear and shoe
                // items.
                IHelp.GetMainRole().GetNetProperty().SetInt( ISceneRole.s_EuqipWords + 2, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem( true, enumModelCategory.CategoryHair ) );
                IHelp.GetMainRole().GetNetProperty().SetInt( ISceneRole.s_EuqipWords + 7, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem( true, enumModelCategory.CategoryCoat ) );
                IHelp.GetMainRole().GetNetProperty().SetInt( ISceneRole.s_EuqipWords + 13, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem( true, enumModelCategory.CategoryUnderwear ) );
                IHelp.GetMainRole().GetNetProperty().SetInt( ISceneRole.s_EuqipWords + 15, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem( true, enumModelCategory.CategoryShoes ) );
            }
        } else if( 3 == CurLevelStep && !m_bCommitFlag ) {
            m_fTimeLabor += Time.deltaTime;
            // Scene 3 waits 8 seconds instead of 2. Scenes other than 0, 1 and 3 never act.
            if( 8.0f < m_fTimeLabor ) {
                m_bCommitFlag = true;
                
                CPveManager.GetInstance().SetCurLevel( 1, 1 );
                CPveManager.GetInstance().StartPveMode();
                CPveManager.GetInstance().CommitToStage();
            }
        }
    }
}
