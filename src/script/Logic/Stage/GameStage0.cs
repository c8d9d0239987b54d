/*
 * Shows a stage role slot for each seat that a scene role occupies and hides the rest. A slot
 * matches when its index, converted with CDanceManager.IndexToPos, equals the role's
 * "OrgPosPoint". Each shown slot gets that role's user id and one shared order index.
 */
using UnityEngine;
using ZaldaDor.Framework.Scene;
using ZaldaDor.DanceMode;
using ZaldaDor.Logic;
using ZaldaDor;

public class GameStage0 : MonoBehaviour
{
	public GameStageRole[] Roles;
		

	void OnInit()
	{
		int orderIndex = 0;
		if(IHelp.GetBeatKeyManager() != null) {
			// The order index is the next server section, clamped to a valid section. With 4
			// sections, server section 1 gives 2 and server section 3 gives 3, not 4. It stays 0
			// when there is no beat-key manager.
			orderIndex = Mathf.Clamp(CDanceModeManager.GetDanceModeIns().GetServerSectionIndex()+1, 0, CDanceModeManager.GetDanceModeIns().GetSectionCount()-1);
		}
		
		for(int i = 0; i < Roles.Length; i++)
		{
			bool bRoleIsUsed = false;
			int n = 0;
			ISceneBaseObj ptrRoleObj = null;
			int nPos = CDanceManager.IndexToPos(i);
			// Roles without "OrgPosPoint" read -1, so they never match a slot. The first matching
			// role wins.
			while((ptrRoleObj = IHelp.GetSceneManager().GetRoleObj(n++)) != null)
			{
				int nRolePos = ptrRoleObj.GetUserProperty().GetInt("OrgPosPoint", -1);
				if(nRolePos == nPos)
				{
					bRoleIsUsed = true;
					Roles[i].gameObject.SetActive(true);
					Roles[i].SetUserID(((ISceneRole)ptrRoleObj).GetUserId(), orderIndex);
					break;
				}
			}
			
			if(!bRoleIsUsed)
			{
				Roles[i].gameObject.SetActive(false);
			}
		}
	}
}
