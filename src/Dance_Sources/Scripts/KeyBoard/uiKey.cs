/*
 * Draws one key slot and remembers its ID and direction. The sprite swaps between a coloured idle
 * look and a green pressed look for that direction. uiKeyGroup sets it up through Init and lights
 * it through SetKeyState.
 */
using UnityEngine;

public class uiKey : MonoBehaviour {

    public UISprite m_keyRoot;

    private ZaldaDor.DanceMode.enumClassicalKeyValue  m_direction;
    private int                                     m_keyID;
    private bool                    m_isDown;       // 按钮是否按下

    /// <summary>
    /// Both tables are indexed by the direction's enum value, and index 0 maps to an empty name.
    /// For direction values past the end of the table, UpdateState leaves the sprite unchanged.
    /// </summary>
    private string[] m_keySpriteNames = { string.Empty, "red", "blue", "yellow" };
    private string[] m_keydownSpriteNames = { string.Empty, "green_up", "green_left", "green_down" };

	// Use this for initialization
    void Awake()
    {
        m_direction = ZaldaDor.DanceMode.enumClassicalKeyValue.INITVAL;
        m_keyID = -1;
        m_isDown = false;
    }

    public void Init(int id, ZaldaDor.DanceMode.enumClassicalKeyValue kd)
    {
        m_keyID = id;
        m_direction = kd;
        m_isDown = false;
        UpdateState();
    }

    public void SetKeyID(int id)
    {
        m_keyID = id;
    }

    public int getKeyID()
    {
        return m_keyID;
    }

    public void SetKeyState(bool bDown)
    {
        m_isDown = bDown;
        UpdateState();
    }

    public bool GetKeyState()
    {
        return m_isDown;
    }

    // 获取按钮本身中心x坐标
    public float GetX()
    {
        return m_keyRoot.transform.localPosition.x;
    }
    // 获取按钮宽度
    public float GetWidth()
    {
        // The width is the object's localScale.x; uiKeyGroup uses key 0's width to space the row.
        return this.transform.localScale.x;
    }

    private void UpdateState()
    {
        int idx = (int)m_direction;
        if (idx >= m_keySpriteNames.Length)
        {
            return;
        }

        if (m_isDown)
        {
            m_keyRoot.spriteName = m_keydownSpriteNames[idx];
        }
        else
        {
            m_keyRoot.spriteName = m_keySpriteNames[idx];
        }
    }
}
