/*
 * Plays a particle effect on the main role when the "Level" or "Fashion" property site records a
 * new history entry, and ticks the effect-window manager every frame. It also pins this object in
 * 3D to the screen point that m_uiWatchPos's local position maps to, redoing that only when the
 * screen size or watch target changes.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor.DanceMode;

public class DanceScoreRole : MonoBehaviour {

	public Transform m_uiWatchPos = null;

	public Camera m_3dCamera = null;
	
	Transform m_CurNewUICenter = null;
	
	int m_OldScreenSizeX = 0;
	int m_OldScreenSizeY = 0;

    /// <summary>
    /// Static, so the last announced history index survives across instances and a recreated
    /// component does not replay an entry already shown.
    /// </summary>
    static int s_showLevelIndex = 0;
    static int s_showFashionIndex = 0;

	void Start(){
        m_OldScreenSizeX = 0;
        m_OldScreenSizeY = 0;

        this.m_CurNewUICenter = m_uiWatchPos;

        // Zeroing the cached size forces the first call to place the object at once.
        Update();
	}
	void Update(){
        CPropertySite siteLevel = CPropertySiteManager.GetInstance().FindSite("Level");
        if (siteLevel != null && siteLevel.GetPropHistoryCount() >= 2 && s_showLevelIndex + 1 != siteLevel.GetPropHistoryCount() && IHelp.GetMainRole().IsValid() && IHelp.GetMainRole().IsEnable())
        {
            IHelp.GetMainRole().PlayEffect("1000", enumEffectType.enumEffect_Partical, 5f);
            s_showLevelIndex = siteLevel.GetPropHistoryCount() - 1;
        }

        CPropertySite siteFashion = CPropertySiteManager.GetInstance().FindSite("Fashion");
        if (siteFashion != null && siteFashion.GetPropHistoryCount() >= 2 && s_showFashionIndex + 1 != siteFashion.GetPropHistoryCount() && IHelp.GetMainRole().IsValid() && IHelp.GetMainRole().IsEnable())
        {
            if (siteFashion.IsIncrease(emUnitType.UNIT_TYPE_DWORD))
            {
                IHelp.GetMainRole().PlayEffect("1013", enumEffectType.enumEffect_Partical, 5f);
            }
            // The index advances even when the value did not increase, so a decrease is consumed
            // without an effect.
            s_showFashionIndex = siteFashion.GetPropHistoryCount() - 1;
        }

        CEffectWndManager.GetInstance().OnUpdate();

		if(null==m_3dCamera){
			return;
		}
		
		if(this.m_CurNewUICenter==this.m_uiWatchPos
		&& UnityEngine.Screen.width==m_OldScreenSizeX
		&& UnityEngine.Screen.height==m_OldScreenSizeY
		){
			return;
		}
		m_OldScreenSizeX = UnityEngine.Screen.width;
		m_OldScreenSizeY = UnityEngine.Screen.height;		
		// With no target the watch position is cleared, so later frames at the same screen size
		// return at the check above.
		if(null==this.m_CurNewUICenter){
			this.m_uiWatchPos = null;
			return;
		}else{
			this.m_uiWatchPos = this.m_CurNewUICenter;
		}

		Vector3 v = m_3dCamera.WorldToScreenPoint(this.transform.position);
        // Local x and y are scaled around the screen centre: at 960x640 a local position of (240,
        // -160) gives screen (720, 160), and keeping v.z holds the object at its current camera
        // depth.
        Vector3 posNewScreen = new Vector3(UnityEngine.Screen.width * 0.5F * (1.0F + m_uiWatchPos.localPosition.x / 480.0F), UnityEngine.Screen.height * 0.5F * (1.0F + m_uiWatchPos.localPosition.y / 320.0F), v.z);
        transform.position = m_3dCamera.ScreenToWorldPoint(posNewScreen);
	}
}
