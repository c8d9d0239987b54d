/*
 * Keeps the clip range of the attached UIPanel in proportion to the screen. Start scales it from a
 * 960 by 640 basis, and Update rescales it by new size over old size whenever the screen size
 * changes.
 */
using UnityEngine;

public class PanelAutoFit : MonoBehaviour 
{
    Vector2 V2ScreenSize;
	// Use this for initialization
	void Start () 
    {
        V2ScreenSize = new Vector2(Screen.width, Screen.height);
        UIPanel panel = this.GetComponent<UIPanel>();
        if(null != panel)
        {
            // At 1920 by 1080 the factors are 2 and 1.6875, so a clip of (0, 0, 960, 640) becomes
            // (0, 0, 1920, 1080).
            float multiply1 = (float)Screen.width / 960;
            float multiply2 = (float)Screen.height / 640;
            Vector4 clipRangeData = new Vector4(panel.clipRange.x * multiply1, panel.clipRange.y * multiply2, panel.clipRange.z*multiply1, panel.clipRange.w*multiply2);
            panel.clipRange = clipRangeData;
        }
	}
	
    // Update is called once per frame
	void Update () 
    {
        if( V2ScreenSize.x != Screen.width || V2ScreenSize.y != Screen.height)
        {
            Vector2 V2OldSize = V2ScreenSize;
            // The size is stored before the panel check, so each resize is scaled once, relative
            // to the previous size.
            V2ScreenSize = new Vector2(Screen.width, Screen.height);
            UIPanel panel = this.GetComponent<UIPanel>();
            if (null != panel)
            {
                float multiply1 = (float)Screen.width / V2OldSize.x;
                float multiply2 = (float)Screen.height / V2OldSize.y;
                Vector4 clipRangeData = new Vector4(panel.clipRange.x * multiply1, panel.clipRange.y * multiply2, panel.clipRange.z * multiply1, panel.clipRange.w * multiply2);
                panel.clipRange = clipRangeData;
            }
        }
	}
}
