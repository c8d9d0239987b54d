/*
 * Runs the prop bar and the face buttons on the dance screen. Start gives each prop item its
 * index, and OnInit registers the root transforms with the CGameDancing on the passed transform.
 * Update refreshes the prop counts when CPropEquipManager reports a change and animates the face
 * sprites. A face click broadcasts a message and starts a 4-second fill cooldown, followed by a
 * 0.4-second scale pulse.
 */
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;
/// <summary>
/// 跳舞界面道具菜单栏
/// </summary>

public class uiPropEquipInDance : MonoBehaviour
{
    public uiEquipItemInDance[] m_uiEquipPropArr;//道具数组
    public Transform[] m_roots;
    public UISprite[] m_faceList;
    public AudioClip m_midi;
    /// <summary>
    /// Holds -1 when idle, otherwise the seconds since a face click; the -0.5 checks treat any
    /// negative value as idle.
    /// </summary>
    private float m_timeLabor = -1;
    /// <summary>
    /// Holds -1 when idle, otherwise the seconds into the pulse that follows the cooldown.
    /// </summary>
    private float m_endLabor = -1;
    // Use this for initialization
    void Start()
    {
        m_timeLabor = -1.0f;
        m_endLabor = -1.0f;
        if (null != m_uiEquipPropArr)
        {
            for (int idx = 0; idx < m_uiEquipPropArr.Length; ++idx)
            {
                if (null != m_uiEquipPropArr[idx])
                {
                    m_uiEquipPropArr[idx].Init(idx);
                }
            }
        }
    }

    //跳舞游戏开始后激活脚本
    void OnInit(Transform GameCtrlor)
    {
        CGameDancing danceControl = null != GameCtrlor ? GameCtrlor.GetComponent<CGameDancing>() : null;
        if (null != danceControl)
        {
            for (int i = 0; i < m_roots.Length; i++)
            {
                danceControl.AddBroadTransform(m_roots[i]);
            }
        }
    }

    void Update()
    {
        if (-0.5 < m_timeLabor)
        {
            float scale = 0;
            m_timeLabor += Time.deltaTime;
            // At 4 seconds the fill is completed, the cooldown ends and the pulse starts.
            if (4.0f <= m_timeLabor)
            {
                m_timeLabor = -1.0f;
                scale = 1.0f;
                m_endLabor = 0.0f;
            }
            else
            {
                // The fill grows linearly: 2 seconds gives 0.5.
                scale = m_timeLabor * 0.25f;
            }
            for (int i = 0; i < m_faceList.Length; i++)
            {
                m_faceList[i].fillAmount = scale;
            }
        }
        if (-0.5 < m_endLabor)
        {
            m_endLabor += Time.deltaTime;
            float fScale = 1;
            if(0.4 <= m_endLabor)
            {
                m_endLabor = -1.0f;
            }
            else
            {
                // Multiplying by 2.5 makes the third argument run from 0 to 1 over the 0.4-second
                // pulse, between scales 1.0 and 1.2.
                fScale = CMathHelp.GetPingPong(1.0f, 1.2f, 2.5f * m_endLabor);
            }
            Vector3 tempScale = Vector3.one;
            tempScale.x = fScale;
            tempScale.y = fScale;
            for (int i = 0; i < m_faceList.Length; i++)
            {
                // The parents of the face sprites are scaled in x and y only. On the final frame
                // fScale stays 1, which restores the normal size.
                m_faceList[i].transform.parent.localScale = tempScale;
            }
        }
        if (null == m_uiEquipPropArr)
        {
            return;
        }
        //装备的道具发生变化，刷新数目
        if (CPropEquipManager.GetInstance().IsChanged)
        {
            for (int idx = 0; idx < m_uiEquipPropArr.Length; ++idx)
            {
                if (null != m_uiEquipPropArr[idx])
                {
                    m_uiEquipPropArr[idx].FreshCount();
                }
            }
            // The flag is cleared after the refresh, so the counts are refreshed once per change.
            CPropEquipManager.GetInstance().IsChanged = false;
        }

    }

    void OnClkFace0
    ()
    {
        OnClkFace(0);
    }

    void OnClkFace1()
    {
        OnClkFace(1);
    }

    void OnClkFace2()
    {
        OnClkFace(2);
    }

    void OnClkFace3()
    {
        OnClkFace(3);
    }

    void OnClkFace(int index)
    {
        // Clicks are ignored during the cooldown but accepted during the pulse.
        if (-0.5 < m_timeLabor) return;
        m_timeLabor = 0;
        CDataArray arr = CMiscHelp.CreateBroadCastMsg();
        arr.Push(2);
        arr.Push(IHelp.GetMainRole().GetUserId());
        // Faces are sent 1-based: face 0 sends 1, after the 2 and the user id.
        arr.Push(index + 1);
        arr.Flush();
        CRoot.GetInstance().GetSoundManager().PlayOnce(m_midi);
    }
}
