/*
 * Shows one logicActivityPic picture in a texture. SetIndex picks the picture, and Update asks for
 * its texture every frame until it arrives or the index proves out of range.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Logic;

public class uiActivityBilCell : MonoBehaviour
{
    public UITexture m_bill_texture;

    bool m_is_ready;
    int m_lastIndex;
    int m_curIndex;

    void Awake()
    {
        m_is_ready = false;
        // Because -2 differs from -1, the first Update always treats the index as changed.
        m_lastIndex = -2;
        m_curIndex = -1;
    }

	void Start()
    {
        m_bill_texture.gameObject.SetActive(false);
	}

    public void SetIndex(int index)
    {
        if (m_curIndex == index)
            return;

        m_curIndex = index;
        m_is_ready = false;
    }
	
	void Update()
    {
        if (m_lastIndex != m_curIndex)
        {
            m_lastIndex = m_curIndex;
            m_is_ready = false;
        }

        if (m_is_ready)
            return;
        
        // An out-of-range index, including the initial -1, clears and hides the texture and stops
        // polling.
        if (0 > m_curIndex ||  m_curIndex >= logicActivityPic.GetInstance().GetCount())
        {
            m_is_ready = true;
            m_bill_texture.mainTexture = null;
            m_bill_texture.gameObject.SetActive(false);
            return;
        }

        Texture2D tex = logicActivityPic.GetInstance().GetTexture(m_curIndex);

        if (null != tex)
        {
            m_is_ready = true;
            m_bill_texture.mainTexture = tex;
            m_bill_texture.gameObject.SetActive(true);
        }
        else
        {
            // Not loaded yet: stays hidden and retries next frame.
            m_bill_texture.gameObject.SetActive(false);
        }
	}
}
