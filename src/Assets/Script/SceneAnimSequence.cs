/*
 * Plays the m_list clips one after another on the first valid, enabled role at ScenePointIndex,
 * timing each clip by its length in LateUpdate. The role is searched again before every clip. If
 * no role matches or the list ends, m_timeLabor goes to -1 and the sequence stops for good.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Scene;

public class SceneAnimSequence : MonoBehaviour
{
    public AnimationClip[] m_list;
    public int ScenePointIndex;
    private float m_timeLabor;
    private int m_activeIndex;

    // Use this for initialization
    private void Start()
    {
        m_timeLabor = -1.0f;
        m_activeIndex = 0;
        PlayNext();
    }

    //LateUpdate
    private void LateUpdate()
    {
        if (-0.5f > m_timeLabor) return;
        m_timeLabor -= Time.deltaTime;
        if (0.0f > m_timeLabor)
        {
            PlayNext();
        }
    }

    private void PlayNext()
    {
        int pointIndex = ScenePointIndex;
        ISceneRole role = null;
        ISceneRole scenetrans = null;
        int scenecount = 0;
        while (null != (scenetrans = (ISceneRole)IHelp.GetSceneManager().GetRoleObj(scenecount++)))
        {
            int index = scenetrans.GetNetProperty().GetInt("PosPoint", -1);
            if (index == pointIndex && scenetrans.IsValid() && scenetrans.IsEnable())
            {
                role = scenetrans;
                break;
            }
        }

        if (null == role || null == m_list || m_list.Length <= m_activeIndex)
        {
            m_timeLabor = -1.0f;
            return;
        }

        AnimationClip clip = m_list[m_activeIndex];
        // The index advances before the name is built, so the first clip is named "seq_1".
        ++m_activeIndex;
        if (null != clip)
        {
            string clipNm = "seq_" + m_activeIndex.ToString();

            role.StopAnim();
            role.PlayAnimClip(clip, clipNm, 1, clip.length, 0, true, 0);
            role.Update(0.001f);

            m_timeLabor = clip.length;
        }
        else
        {
            // A null entry takes zero time, so the next clip starts after the following frame's
            // tick.
            m_timeLabor = 0.0f;
        }
    }

}
