/*
 * Switches the scene between a storyboard sequence and the normal view. Starting hides the UI and
 * 3D cameras, shows the storyboard and clears the idle animation of each valid, enabled role.
 * Ending restores white ambient light, sets the marriage-end flag, brings the cameras back and
 * returns each role to its networked scene point with its idle animation.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

public class CMarriageCtrl : MonoBehaviour
{
    public GameObject StoryBoard;
    public GameObject CameraUI;
    public GameObject Camera3D;

	void OnStartStoryBoard()
	{
        CMiscHelp.SetActive(CameraUI, false);
        CMiscHelp.SetActive(Camera3D, false);

        CMiscHelp.SetActive(StoryBoard, true);
        int id = 0;
        ISceneRole role = null;
        // Role IDs are probed from 0 upward until GetRoleObj returns null, so the first missing ID
        // ends the scan.
        while ((role = (ISceneRole)IHelp.GetSceneManager().GetRoleObj(id++)) != null)
        {
            if (role.IsValid() && role.IsEnable())
            {
                role.SetIdleAnim(null);
                role.Update(0.001f);
            }
        }
	}

    void OnStoryBoardEnd()
    {
        RenderSettings.ambientLight = Color.white;

        CMarryListManager.GetInstance().MarryEnd = true;
        CMiscHelp.SetActive(StoryBoard, false);
        CMiscHelp.SetActive(CameraUI, true);
        CMiscHelp.SetActive(Camera3D, true);

        int id = 0;
        ISceneRole role = null;
        while ((role = (ISceneRole)IHelp.GetSceneManager().GetRoleObj(id++)) != null)
        {
            if (role.IsValid() && role.IsEnable())
            {
                role.SetAttachTransform(null);
                // After the attach transform is cleared, the role is placed at its "PosPoint"
                // network property, 0 when absent.
                role.SetScenePoint(role.GetNetProperty().GetInt("PosPoint", 0));
                role.StopAnim();
                string idle = role.GetIdleAnimName();
                AnimationClip clip = CAnimManager.GetAnimClip(idle);
                if (null != clip)
                {
                    role.SetIdleAnim(clip);
                    role.Update(0.001f);
                }
            }
        }
    }

}
