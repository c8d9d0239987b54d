/*
 * Runs a carousel over the logicActivityPic pictures using two uiActivityBilCell views that swap
 * roles on each swipe. Update first reads touch input in DoCheckUIMove. On release after a
 * horizontal drag of at least 20 scaled pixels, it calls MoveOneTick. That method advances the
 * index with wrap-around, gives the new and old pictures to the two cells and starts a timer.
 * OnUIMoving then slides both cells 640 units over about 0.3 s and hides the outgoing one. All
 * pictures are destroyed with this object.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiActivityBillList : MonoBehaviour
{
    public UILabel m_billIndex;
    public uiActivityBilCell m_Texture0;
    public uiActivityBilCell m_Texture1;

    /// <summary>
    /// Zero-based picture index; the label shows it plus one.
    /// </summary>
    int                     m_curPicIndex;
    /// <summary>
    /// Index shown by the outgoing cell during a slide.
    /// </summary>
    int                     m_OldFadeOut;

    /// <summary>
    /// True when m_Texture0 holds the current picture, in which case m_Texture1 is the outgoing
    /// one.
    /// </summary>
    bool                    m_active0;

    //touch 相关
    bool                    m_bClkingInside;
    /// <summary>
    /// Largest drag distance per axis during the current press, with its sign kept.
    /// </summary>
    Vector2                 m_MaxOffset;
    Vector2                 m_ClkPos;

    //Tick 计算
    float                   m_fTime;
    /// <summary>
    /// Direction of the running slide; true after a drag to the right.
    /// </summary>
    bool                    m_bToLower;

    void Awake()
    {
        m_curPicIndex = 0;
        m_OldFadeOut = -1;

        m_active0 = true;

        m_bClkingInside = false;
        m_MaxOffset = Vector2.zero;
        m_ClkPos = Vector2.zero;

        m_fTime = -1.0f;
    }

    void OnDestroy()
    {
        // Frees every loaded picture when the list goes away.
        logicActivityPic.GetInstance().DestroyAll();
    }

    void Start()
    {
        string str = CTextHelp.GetInstance().GetText("text_color_yellow");
        // Builds "n/count", with n passed through the yellow colour format text.
        m_billIndex.text = string.Format(str, m_curPicIndex + 1) + "/" +  logicActivityPic.GetInstance().GetCount().ToString();
        m_Texture0.gameObject.SetActive(true);
        m_Texture0.SetIndex(0);
        m_Texture1.gameObject.SetActive(false);
    }

    void Update()
    {
        DoCheckUIMove();
        OnUIMoving();
    }

    void OnUIMoving()
    {
        if (-0.5f > m_fTime)
            return;

        m_fTime += Time.deltaTime;

        // At 0.3 s the slide ends: the current cell snaps to the centre and the other is hidden.
        if (0.3f <= m_fTime)
        {
            if (m_active0)
            {
                m_Texture0.transform.localPosition = Vector3.zero;
                m_Texture1.gameObject.SetActive(false);
            }
            else
            {
                m_Texture1.transform.localPosition = Vector3.zero;
                m_Texture0.gameObject.SetActive(false);
            }

            m_fTime = -1.0f;
        }
        else
        {
            // Maps elapsed time to about 0..1; 0.3 * 3.3 = 0.99, so the last frame before the snap
            // is near the target but not on it.
            float dt = m_fTime * 3.3f;
            
            // Toward a lower index, the current picture enters from -640 and the old one leaves
            // toward +640; e.g. at dt 0.5 they sit at -320 and +320.
            if (m_bToLower)
            {
                float t0 = Mathf.Lerp(-640f, 0, dt);
                float t1 = Mathf.Lerp(0, 640f, dt);


                if (m_active0)
                {
                    m_Texture0.transform.localPosition = new Vector3(t0, 0, 0);
                    m_Texture1.transform.localPosition = new Vector3(t1, 0, 0);
                }
                else
                {
                    m_Texture1.transform.localPosition = new Vector3(t0, 0, 0);
                    m_Texture0.transform.localPosition = new Vector3(t1, 0, 0);
                }
            }
            else
            {
                // Toward a higher index the movement is mirrored: the current picture enters from
                // +640 and the old one leaves toward -640.
                float t0 = Mathf.Lerp(640f, 0, dt);
                float t1 = Mathf.Lerp(0, -640f, dt);

                if (m_active0)
                {
                    m_Texture0.transform.localPosition = new Vector3(t0, 0, 0);
                    m_Texture1.transform.localPosition = new Vector3(t1, 0, 0);
                }
                else
                {
                    m_Texture1.transform.localPosition = new Vector3(t0, 0, 0);
                    m_Texture0.transform.localPosition = new Vector3(t1, 0, 0);
                }
            }
        }
    }

    void DoCheckUIMove()
    {
        // Swiping is off with zero or one picture.
        if (1 >= logicActivityPic.GetInstance().GetCount())
            return;

        // Scales a 960x640 design layout to the screen; the touch rect covers the first 640x640
        // design units from the origin.
        float rateWidth  = ((float)Screen.width) / 960.0f;
        float rateHeight = ((float)Screen.height) / 640.0f;

        Rect uiRect = new Rect(0.0f, 0.0f, 640.0f, 640.0f);
        uiRect.x *= rateWidth;
        uiRect.width *= rateWidth;
        uiRect.y *= rateHeight;
        uiRect.height *= rateHeight;

        Vector2 mousePos = Vector2.zero;
        int nRet = CInputHelp.GetMousePosition(false, ref mousePos);
        // A non-negative result means a press is active.
        bool bMouseDown = (0 <= nRet) ? true : false;
        bool bShouldOpera = bMouseDown && uiRect.Contains(mousePos);


        // Release of a press that began inside: the drag is judged by its largest horizontal
        // offset, and the threshold scales with width, e.g. 40 px on a 1920 px screen.
        if (m_bClkingInside && !bMouseDown)
        {
            m_bClkingInside = bMouseDown;
            float xOffset = m_MaxOffset.x;
            
            if (20.0f * rateWidth <= Mathf.Abs(xOffset))
                MoveOneTick((0.0f < xOffset )? true : false);

            m_MaxOffset.x = 0;
            m_MaxOffset.y = 0;

            return;
        }

        if (bMouseDown)
        {
            // While held, only the extreme offset is kept, so dragging out and back still counts.
            if (m_bClkingInside)
            {
                float offx = mousePos.x - m_ClkPos.x;
                float offy = mousePos.y - m_ClkPos.y;

                m_MaxOffset.x = (Mathf.Abs(m_MaxOffset.x) < Mathf.Abs(offx)) ? offx : m_MaxOffset.x;
                m_MaxOffset.y = (Mathf.Abs(m_MaxOffset.y) < Mathf.Abs(offy)) ? offy : m_MaxOffset.y;
            }
            else if (bShouldOpera && !m_bClkingInside)
            {
                m_bClkingInside = true;
                m_ClkPos = mousePos;
                m_MaxOffset = Vector2.zero;
            }
        }
    }

    void MoveOneTick(bool bToLower)
    {
        int count = logicActivityPic.GetInstance().GetCount();

        if (count <= 1)
            return;

        m_bToLower = bToLower;
        m_fTime = 0.0f;
        m_active0 = !m_active0;

        if (bToLower)
        {
            // Adding count before subtracting keeps the result non-negative: with 5 pictures,
            // index 0 becomes 4 and the outgoing index is 0.
            m_curPicIndex = (count + m_curPicIndex - 1) % count;
            m_OldFadeOut = (m_curPicIndex + 1) % count;
        }
        else
        {
            // Forward wrap: with 5 pictures, index 4 becomes 0 and the outgoing index is 4.
            m_curPicIndex = (m_curPicIndex + 1) % count;
            m_OldFadeOut = (count + m_curPicIndex - 1) % count;
        }

        // After the toggle, the cell selected by m_active0 gets the new index and the other shows
        // the old one during the slide.
        if (m_active0)
        {
            m_Texture1.gameObject.SetActive(true);
            m_Texture1.SetIndex(m_OldFadeOut);
            m_Texture0.gameObject.SetActive(true);
            m_Texture0.SetIndex(m_curPicIndex);
        }
        else
        {
            m_Texture0.gameObject.SetActive(true);
            m_Texture0.SetIndex(m_OldFadeOut);
            m_Texture1.gameObject.SetActive(true);
            m_Texture1.SetIndex(m_curPicIndex);
        }

        string str = CTextHelp.GetInstance().GetText("text_color_yellow");
        m_billIndex.text = string.Format(str, m_curPicIndex + 1) + "/" + logicActivityPic.GetInstance().GetCount().ToString();
    }

    void OnClose()
    {
        Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();

        if (null != uiCamera)
            uiCamera.gameObject.SendMessage("Return2MainPage", SendMessageOptions.DontRequireReceiver);            
    }

	public void OnPageShow()
	{
        CMiscHelp.SetAvatarVisible(false);
	}
	
	public void OnPageHide()
	{
        // Marks the bill display as finished once the page is hidden.
        CActivityManager.HasActivityBillShowOver = true;
	}
}
