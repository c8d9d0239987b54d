/*
 * Each frame polls the beat-key manager's combo step and reacts only when it differs from the last
 * seen value in m_ComboScaleStep. On a change it plays the higher or lower sound and switches two
 * effect objects on or off by step thresholds.
 */
using UnityEngine;

using ZaldaDor;

using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class ComboEffectPat : MonoBehaviour
{
    public GameObject m_EffStep1;
    public GameObject m_EffStep2;
    public GameObject m_EffStep3;
    public AudioClip m_ToHigher;
    public AudioClip m_ToLower;
    private int m_ComboScaleStep;

    private void Awake()
    {
        m_ComboScaleStep = 0;
    }

    // Update is called once per frame
    private void Update()
    {
        // A missing beat-key manager counts as step 0, so a showing step drops back with the lower
        // sound and both effects switch off.
        int newstep = (null == IHelp.GetBeatKeyManager()) ? 0 : IHelp.GetBeatKeyManager().GetComboStep();
        if (m_ComboScaleStep != newstep)
        {
            if (m_ComboScaleStep < newstep)
            {
                IHelp.GetSoundManager().PlayOnce(m_ToHigher);
            }
            else
            {
                IHelp.GetSoundManager().PlayOnce(m_ToLower);
            }

            m_ComboScaleStep = newstep;
            // Step 2 or more shows m_EffStep3 and step 1 or more shows m_EffStep2, so at step 2
            // both are on. Any object that becomes active has its Animation restarted.
            bool active = (2 <= newstep) ? true : false;
            m_EffStep3.SetActive(active);
            if (active && null != m_EffStep3.GetComponent<Animation>())
            {
                m_EffStep3.GetComponent<Animation>().Play();
            }

            active = (1 <= newstep) ? true : false;
            m_EffStep2.SetActive(active);
            if (active && null != m_EffStep2.GetComponent<Animation>())
            {
                m_EffStep2.GetComponent<Animation>().Play();
            }

        }
    }
}
