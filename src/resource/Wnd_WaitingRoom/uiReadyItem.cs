/*
 * Keeps a head-top marker over one scene role in LateUpdate. It picks a world point from the
 * role's transform and head bone, or from the scene point indexed by its PosPoint property when
 * the role isn't valid. It then projects that point to the screen and into this UI object's local
 * position. Outside the marriage level it shows a loading effect for roles not yet valid, a load
 * percentage with a spinner, and an owner, away or ready icon. In that level only the couple get
 * an icon. SetRoleObj assigns the role, and a null role hides the loading effect.
 */
using UnityEngine;
using ZaldaDor.Framework.Scene;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

/// <summary>
/// 对象头顶 UI 显示
/// </summary>
public class uiReadyItem : MonoBehaviour 
{
    [SerializeField] public UISprite m_uiReady = null;
    [SerializeField] public GameObject m_uiState = null;
    [SerializeField] public Transform m_RootLoading = null;
    [SerializeField] public Transform m_iconLoading = null;
    [SerializeField] public UILabel m_LabelLoading = null;
    
    /// <summary>
    /// Set through SetRoleObj. While it is null, LateUpdate only hides the loading effect.
    /// </summary>
    ISceneBaseObj m_Role = null;
    /// <summary>
    /// Instantiated the first time an invalid role is seen, then reused and toggled on and off.
    /// </summary>
    GameObject m_LoadingEffect = null;
    
    void Awake()
    {
        m_LoadingEffect = null;
    }

    void LateUpdate()
    {
        // Without a PosPoint property the role has no anchor, so the marker keeps its last
        // position.
        if (null == m_Role || !m_Role.GetNetProperty().Check("PosPoint"))
        {
            CMiscHelp.SetActive(m_LoadingEffect, false);
            return;
        }

        Vector3 Pos = Vector3.zero;
        bool isFindPoint = false;

        Transform tempRoleTrans = null;
        if (m_Role.IsValid())
        {
            Vector3 HeadPos = Vector3.zero;
            Quaternion HeadRot = Quaternion.identity;

            tempRoleTrans = m_Role.GetTransform();
            if (null != tempRoleTrans)
            {
                isFindPoint = true;
                Pos = tempRoleTrans.position;
            }

            // Only the head bone's x and z are used. The height stays at the role root, so the
            // fixed offset further down sets the marker height.
            Transform HeadBone = m_Role.GetChildBoneTrans("Bip01 Head", ref HeadPos, ref HeadRot);
            if (null != HeadBone)
            {
                HeadPos = HeadBone.position;
                Pos.x = HeadPos.x;
                Pos.z = HeadPos.z;
            }
        }
        else
        {
            // While the role isn't valid, the marker sits over the scene point whose index is held
            // in the PosPoint net property.
            int PointIndex = m_Role.GetNetProperty().GetInt("PosPoint", 0);
            tempRoleTrans = IHelp.GetSceneManager().GetScenePointTrans(PointIndex);
            if (null != tempRoleTrans)
            {
                isFindPoint = true;
                Pos = tempRoleTrans.position;
            }
        }
        if (!isFindPoint)
        {
            return;
        }

        // This cast treats every role given to this marker as an ISceneRole.
        long userid = ((ISceneRole)m_Role).GetUserId();

        // 结婚时，新郎新娘不显示loading
        string levelName = Application.loadedLevelName;
        const string marriageString = "marriage";
        if (marriageString != levelName)
        {
            // 显示/剔除loading
            if (m_Role.IsValid())
            {
                CMiscHelp.SetActive(m_LoadingEffect, false);
            }
            else
            {
                if (null == m_LoadingEffect)
                {
                    GameObject efftect = IResourceManager.GetInstance().GetGameObj("Effect/Combine/202/202");
                    m_LoadingEffect = null != efftect ? CMiscHelp.Instantiate(efftect) as GameObject : null;
                    if (null != m_LoadingEffect)
                    {
                        // The effect is positioned only once, when it is created, offset from the
                        // marker point by the prefab's own local position.
                        m_LoadingEffect.transform.position = Pos + efftect.transform.localPosition;
                        m_LoadingEffect.transform.localScale = efftect.transform.localScale;
                    }
                }
                CMiscHelp.SetActive(m_LoadingEffect, true);
            }

            // 房主头像
            if (WaitingRoomHelper.IsRoomOwner(userid))
            {
                if (WaitingRoomHelper.IsBusy(userid))
                {
                    m_uiReady.spriteName = "leaveICON";
                }
                else
                {
                    m_uiReady.spriteName = "homeowners";                   
                }
                CMiscHelp.SetActive(m_uiReady.gameObject, true);
            }
            // 准备状态，非房主
            else
            {
                m_uiReady.spriteName = "READY";
                CMiscHelp.SetActive(m_uiReady.gameObject, 0 == m_Role.GetNetProperty().GetInt("ReadyState", 0) ? false : true);
            }

            
            // The fractional part of the time since level load, from 0 to 1, which turns the
            // loading icon one full turn per second.
            float fLoop = Time.timeSinceLevelLoad - Mathf.Floor(Time.timeSinceLevelLoad);
            // 显示/剔除 loading条
            if (null != m_RootLoading)
            {
                int LoadState = m_Role.GetNetProperty().GetInt("LoadState", 0);
                // A value of 0, or 100 and above, hides the bar. A value in between, e.g. 45,
                // shows "45%" with the spinner.
                if (0 == LoadState || 100 <= LoadState)
                {
                    m_RootLoading.gameObject.SetActive(false);
                }
                else
                {
                    m_RootLoading.gameObject.SetActive(true);
                    m_LabelLoading.text = string.Format("{0:D}%", LoadState);
                    m_iconLoading.localRotation = Quaternion.Euler(0.0f, 0.0f, 360.0f * (1.0f - fLoop));
                }
            }
        }
        else
        {
            // 新郎新娘显示
            if (WaitingRoomHelper.IsCouple(userid))
            {
                m_uiReady.spriteName = "couple";
                m_uiReady.gameObject.SetActive(true);
            }
            else
            {
                m_uiReady.gameObject.SetActive(false);
            }
            m_uiReady.MakePixelPerfect();
        }

        // 调整标示图片
        SelfAdaptionSprite(m_uiReady);

        // 显示跳舞状态
        int currentState = CStateManager.GetInstance().GetRoleState(userid);
        CMiscHelp.SetActive(m_uiState, 0 == currentState ? false : true);

        // 调整位置，通过当前激活的相机， 转移屏幕坐标
        Camera uiCamera = CRoot.GetInstance().GetCamera().GetActiveCamera();
        Vector3 RolePos = Pos;
        bool isValidTitle = CTitleManager.GetInstance().IsValidTitle(m_Role.GetNetProperty().GetInt("Title", 0));
        // The marker sits 1.96 units above the role, raised further by the title manager's extra
        // distance when the role's Title is valid.
        Vector3 ScenePos = new Vector3(RolePos.x, isValidTitle? RolePos.y + 1.96f + CTitleManager.GetInstance().GetDesToWaitTag() : RolePos.y + 1.96f, RolePos.z);
        Vector3 ScreenPos = uiCamera.WorldToScreenPoint(ScenePos);

        // 设置左上角为 0,0
        ScreenPos.y = Screen.height - ScreenPos.y;
        
        // 对屏幕坐标系进行转换，使原点在屏幕中央
        ScreenPos.x -= 0.5f * (Screen.width);
        // After flipping y to a top-left origin and shifting by half the screen, the point is
        // relative to screen centre with y up. On a 1280x720 screen, screen point (640, 360)
        // becomes (0, 0).
        ScreenPos.y = 0.5f * Screen.height - ScreenPos.y;

        // 缩放
        float fScale = Mathf.Min(CAppOSHelp.GetRealScaleX(), CAppOSHelp.GetRealScaleY());
        Vector3 Position = this.transform.localPosition;
        // Dividing by the smaller of the real x and y scales turns pixels into UI units, e.g. a
        // 200-pixel offset at scale 2 becomes 100.
        Position.x = ScreenPos.x / fScale;
        Position.y = ScreenPos.y / fScale;

        this.transform.localPosition = Position;
    }

    void SelfAdaptionSprite(UISprite objtarget)
    {
        ///自适应
        Vector3 sc = objtarget.gameObject.transform.localScale;
        // Sizes the sprite to its atlas region in pixels. innerUV is a fraction of the texture, so
        // 0.25 of a 512-pixel-wide texture gives a width of 128.
        sc.x = objtarget.innerUV.width * objtarget.mainTexture.width;
        sc.y = objtarget.innerUV.height * objtarget.mainTexture.height;
        sc.z = 1f;
        objtarget.gameObject.transform.localScale = sc;
    }

    public void SetRoleObj(ISceneBaseObj obj)
    {
        m_Role = obj;
        // 移除
        if (null == m_Role)
        {
            CMiscHelp.SetActive(m_LoadingEffect, false);
        }
    }
}
