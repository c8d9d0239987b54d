using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;

public class uiMessageHint : MonoBehaviour
{
    public UILabel m_labelText;
    public GameObject m_uiRoot = null;
    public Transform m_uiIcon = null;

    private bool m_bVisible;
    private float m_timeLabor;
    private float m_deltaTime;

    // Use this for initialization
    void Awake()
    {
        m_bVisible = false;
        m_timeLabor = 0.0f;
        m_deltaTime = 0.0f;
    }

    void OnDestroy()
    {
        CMsgManager.GetInstance().SetHintItemEnd();
    }

    public void Init(string text)
    {
        m_bVisible = true;
        m_timeLabor = 0;
        m_labelText.text = text;
        if (null != m_uiIcon)
        {
            float width = CFontHelp.GetDrawPixelWidth(m_labelText);
            Vector3 vPos = m_uiIcon.localPosition;
            vPos.x = m_labelText.transform.localPosition.x - 0.5f * width - 4.0f;
            m_uiIcon.localPosition = vPos;
        }
        m_uiRoot.SetActive(true);

        CMiscHelp.ResetAnim(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_bVisible)
        {
            return;
        }
        m_deltaTime += Time.deltaTime;
      
        if (m_deltaTime > 0.1f)
        {
            m_deltaTime = 0;
            CMsgManager.GetInstance().SetHintItemEnd();
        }

        m_timeLabor += Time.deltaTime;
        if (1.8f <= m_timeLabor)
        {
            m_bVisible = false;
            m_timeLabor = 0;
            m_uiRoot.SetActive(false);

            CMsgManager.GetInstance().SetHintItemEnd();
        }
    }

}
