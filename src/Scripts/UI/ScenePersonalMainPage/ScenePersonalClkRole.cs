/*
 * Lets the player spin the current shop model about its vertical axis by dragging across this
 * object's box collider. Each frame, Update maps the collider to a screen rectangle. It starts a
 * drag when a touch lands inside that rectangle while the object is hovered. After that it rotates
 * the model by the horizontal distance from the press point, applied on top of the rotation saved
 * at press time. Lifting the touch ends the drag, and nothing rotates while couples are shown.
 */
using System;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor;
using ZaldaDor.Logic;

public class ScenePersonalClkRole : MonoBehaviour
{
    /// <summary>
    /// True from a press that started inside the rectangle until the release.
    /// </summary>
    bool m_bClkingInside;
    Vector2 m_MaxOffset;
    Vector2 m_ClkPos;
    /// <summary>
    /// Model rotation at press time. Each drag frame sets an absolute rotation from it, so offsets
    /// never accumulate.
    /// </summary>
    Quaternion m_RotateOld;
    bool m_bFirstTimePress;
    Vector2 m_RotateStartPos;
    void Awake()
    {
        m_bClkingInside = false;
        m_MaxOffset = Vector2.zero;
        m_ClkPos = Vector2.zero;
        m_RotateOld = Quaternion.identity;

        m_bFirstTimePress = true;
        m_RotateStartPos = Vector2.zero;
    }

    void Start () 
    { 
	}

    void Reset()
    {
        m_bClkingInside = false;
        m_MaxOffset = Vector2.zero;
        m_ClkPos = Vector2.zero;
        m_bFirstTimePress = true;
        m_RotateStartPos = Vector2.zero;

        if(shopModel.GetInstance().GetCurShopModel().IsValid())
        {
            m_RotateOld = shopModel.GetInstance().GetCurShopModel().GetTransform().rotation;
        }
        else
        {
            m_RotateOld = Quaternion.identity;
        }
    }

    // Update is called once per frame
    void Update()
    {
        BoxCollider boxCollider = GetComponent<BoxCollider>();
        Vector2 colliderPos = Vector2.zero;
        // Converts the local position to a top-left origin on a 960x640 layout, then scales by the
        // screen ratio. For example, local (0,0), a 200x300 box centred on the object and a
        // 1920x1080 screen give x 760, y 286.875, width 400 and height 506.25.
        colliderPos.x = transform.localPosition.x + 480;
        colliderPos.y = 320 - transform.localPosition.y;
        
        float fHorRatio = Screen.width / 960.0f;
        float fVerRatio = Screen.height / 640.0f;
        Rect clkRect = new Rect();

        clkRect.x = fHorRatio * (colliderPos.x - 0.5f * boxCollider.size.x + boxCollider.center.x);
        clkRect.y = fVerRatio * (colliderPos.y - 0.5f * boxCollider.size.y - boxCollider.center.y);
        clkRect.width = fHorRatio * boxCollider.size.x;
        clkRect.height = fVerRatio * boxCollider.size.y;

        Vector2 clkPos = Vector2.zero;
        int iRes = CInputHelp.GetMousePosition(false, ref clkPos);
        // A negative result from GetMousePosition means no touch this frame.
        bool bTouchScreen = 0 <= iRes;

        bool bInside = bTouchScreen && clkRect.Contains(clkPos) 
                    && (UICamera.hoveredObject == gameObject);

        // Records where the mouse button went down on its first held frame. During a drag,
        // rotation continues after the hover leaves the object if this point lies in the
        // rectangle.
        if(m_bFirstTimePress && Input.GetMouseButton(0))
        {
            m_bFirstTimePress = false;
            m_RotateStartPos.x = Input.mousePosition.x;
            m_RotateStartPos.y = Input.mousePosition.y;
        }

        if(!Input.GetMouseButton(0) && !m_bFirstTimePress)
        {
            m_bFirstTimePress = true;
            m_RotateStartPos = Vector2.zero;
        }

        // Releasing ends the drag and skips the rest of this frame.
        if(m_bClkingInside && !bTouchScreen)
        {
            m_bClkingInside = bTouchScreen;
            return;
        }

        if(shopModel.GetInstance().IfShowCouples())
        {
            return;
        }

        if (bTouchScreen)
        {
            if(m_bClkingInside)
            {
                if ((UICamera.hoveredObject == gameObject) ||
                    ((UICamera.hoveredObject != gameObject) && clkRect.Contains(m_RotateStartPos)))
                {
                    float fOffsetX = clkPos.x - m_ClkPos.x;
                    float fOffsetY = clkPos.y - m_ClkPos.y;

                    // Example: a 100-unit horizontal drag with a ratio of 2 gives 200, which
                    // becomes -144 degrees about the up axis.
                    float iRotateY = fOffsetX * fHorRatio;

                    m_MaxOffset.x = Mathf.Max(m_MaxOffset.x, Mathf.Abs(fOffsetX));
                    m_MaxOffset.y = Mathf.Max(m_MaxOffset.y, Mathf.Abs(fOffsetY));

                    if (null != shopModel.GetInstance().GetCurShopModel()
                        && shopModel.GetInstance().GetCurShopModel().IsValid())//rotate
                    {
                        Quaternion yRotate = Quaternion.AngleAxis(iRotateY * (-0.72f), Vector3.up);
                        shopModel.GetInstance().GetCurShopModel().GetTransform().rotation = m_RotateOld*yRotate;
                    }
                }
            }
            else if(bInside && !m_bClkingInside)
            {
                m_bClkingInside = true;
                m_ClkPos = clkPos;
                m_MaxOffset = Vector2.zero;
                if (null != shopModel.GetInstance().GetCurShopModel())
                {
                    if (shopModel.GetInstance().GetCurShopModel().IsValid())
                    {
                        m_RotateOld = shopModel.GetInstance().GetCurShopModel().GetTransform().rotation;
                    }
                    else
                    {
                        m_RotateOld = Quaternion.identity;
                    }
                }
            }
        }
    }
}
