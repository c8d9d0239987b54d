/*
 * Runs a two-slot master/challenger stage. OnInit binds the roles flagged IsMaster or IsChallenger
 * to their slots and hides the lose markers, but only on even order indexes. OnSectionResult finds
 * the role whose position fell from 1000 or above to below 1000. It compares that role's user id
 * with the ids bound in OnInit, shows the matching lose marker and hides the losing slot.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.DanceMode;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;

public class GameStage1 : MonoBehaviour {
	public GameStageRole m_Challenger;
	public GameStageRole m_Master;	
	public Transform m_LoseLeft;
	public Transform m_LoseRight;
	void OnInit()
	{
		
		int orderIndex = Mathf.Clamp(CDanceModeManager.GetDanceModeIns().GetServerSectionIndex()+1, 0, CDanceModeManager.GetDanceModeIns().GetSectionCount()-1);
		// On an odd order index it returns at once, so slots and lose markers keep whatever state
		// they already had.
		if(orderIndex % 2 != 0) {
			return;
		}
		
		int n = 0;
		ISceneBaseObj ptrRoleObj = null;
		bool bFindMaster = false;
		bool bFindChallenger = false;
		while((ptrRoleObj = IHelp.GetSceneManager().GetRoleObj(n++)) != null) {
			bool bIsMaster = 0 != ptrRoleObj.GetUserProperty().GetInt("IsMaster", 0);
			bool bIsChallenger = 0 != ptrRoleObj.GetUserProperty().GetInt("IsChallenger", 0);
			// A role with both flags counts as master. If several roles carry the same flag, the
			// last one seen stays bound.
			if(bIsMaster) {
				bFindMaster = true;
				m_Master.gameObject.SetActive(true);		
				m_Master.SetUserID(((ISceneRole)ptrRoleObj).GetUserId(), orderIndex);
			} else if(bIsChallenger) {
				bFindChallenger = true;
				m_Challenger.gameObject.SetActive(true);
				m_Challenger.SetUserID(((ISceneRole)ptrRoleObj).GetUserId(), orderIndex);				
			}
		}
		
		if(!bFindMaster) {
			m_Master.gameObject.SetActive(false);			
		}
		if(!bFindChallenger) {
			m_Challenger.gameObject.SetActive(false);			
		}
		
		CMiscHelp.SetActive(m_LoseLeft, false);
		CMiscHelp.SetActive(m_LoseRight, false);
	}
	
	
	void OnSectionResult() {
		int nLoser = 0;
		int n = 0;
		ISceneRole sceneRole = null;
		while((sceneRole = CRoot.GetInstance().GetSceneService().GetRoleObj(n++) as ISceneRole) != null) {
			int p = sceneRole.GetNetProperty().GetInt("PosPoint", 0);
			int oldP = sceneRole.GetUserProperty().GetInt("OldPosPoint", -1);
			// Example: OldPosPoint 1200 and PosPoint 800 counts as a drop. A role with no
			// OldPosPoint reads -1 and never matches. The loop stops at the first drop, even if
			// that role is in neither slot, and then nLoser stays 0.
			if(1000 <= oldP && 1000 > p) {
				if(null != m_Challenger && sceneRole.GetUserId() == m_Challenger.GetUserID()) {
					nLoser = 1;
				} else if(null != m_Master && sceneRole.GetUserId() == m_Master.GetUserID()) {
					nLoser = 2;	
				}
				break;
			}
		}
		
		if(0 == nLoser) {
			CMiscHelp.SetActive(m_LoseLeft, false);
			CMiscHelp.SetActive(m_LoseRight, false);
		} else if(1 == nLoser) {
			CMiscHelp.SetActive(m_LoseRight, false);
			if ( null != m_LoseLeft ) {
				CMiscHelp.SetActive(m_LoseLeft, true);
				CMiscHelp.ResetAnim(m_LoseLeft.gameObject);
			}
			CMiscHelp.SetActive(m_Challenger.gameObject, false);
		} else if(2 == nLoser) {
			CMiscHelp.SetActive(m_LoseLeft, false);
			if ( null != m_LoseRight ) {
				CMiscHelp.SetActive(m_LoseRight, true);
				CMiscHelp.ResetAnim(m_LoseRight.gameObject);
			}
			CMiscHelp.SetActive(m_Master.gameObject, false);
		}
	}	
}
