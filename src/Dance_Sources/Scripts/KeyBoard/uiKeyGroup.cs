/*
 * Lays out a row of key slots centred on zero, up to m_keys.Length of them. It sizes a three-piece
 * base (left cap, stretched middle, right cap), a highlight copy of it, and, for long queues in
 * score mode, a finish-move base. uiClassicKey calls SetKeysInfo when a round starts or a wrong
 * key resets it. SetKeyResult lights matched keys, SetLightBgVisible flashes the highlight on a
 * wrong key, and HideFrame clears the row.
 */
using System.Collections.Generic;
using UnityEngine;

public class uiKeyGroup : MonoBehaviour {

    public uiKey[] m_keys;
    public GameObject m_bgLeft;             // 按键底板
    public GameObject m_bgMiddle;             // 按键底板
    public GameObject m_bgRight;             // 按键底板
    public GameObject m_bgLightLeft;             // 按键底板
    public GameObject m_bgLightMiddle;             // 按键底板
    public GameObject m_bgLightRight;             // 按键底板
    public GameObject m_bgFinishMoveRoot;   // 长队列基底
    public GameObject m_bgFinishMoveLeft;             // 按键基底
    public GameObject m_bgFinishMoveMiddle;             // 按键基底
    public GameObject m_bgFinishMoveRight;             // 按键基底
    public GameObject m_bgFinishMoveFX1;
    public GameObject m_bgFinishMoveFX2;

    /// <summary>
    /// The gap between keys stays 10 until Init sets it.
    /// </summary>
    private float m_keyDistance;
    private int m_groupId;
    private double m_bpmTime;

	// Use this for initialization
	void Awake () {
        m_keyDistance = 10f;
        m_groupId = 0;
        m_bpmTime = 0;
	}

    public void Init(int keyDistance, double bpmTime)
    {
        m_keyDistance = keyDistance;
        m_bpmTime = bpmTime;
    }

    public void SetKeysInfo(List<ZaldaDor.DanceMode.ClassicalKeyUnit> keyData)
    {
        // A null, empty or oversized key list leaves the current layout untouched.
        if (keyData == null || keyData.Count > m_keys.Length || keyData.Count == 0)
        {
            return;
        }

        // 键盘及按钮基底布局
        float fMiddleWidth = (m_keys[0].GetWidth() + m_keyDistance) * (keyData.Count - 1);
        // The middle width runs from the first key's centre to the last one's: (width + gap) ×
        // (count − 1). With a width of 60, a gap of 10 and 4 keys it is 210, so the middle scales
        // to 210.1, the left cap sits at −105 and the right cap at 105 plus its own width.
        ZaldaDor.Framework.Misc.CMiscHelp.SetObjectScaleX(m_bgMiddle, fMiddleWidth + 0.1f);
        ZaldaDor.Framework.Misc.CMiscHelp.SetObjectPositionX(m_bgLeft, -0.5f * fMiddleWidth);
        ZaldaDor.Framework.Misc.CMiscHelp.SetObjectPositionX(m_bgRight, 0.5f * fMiddleWidth + m_bgRight.transform.localScale.x);

        ZaldaDor.Framework.Misc.CMiscHelp.SetObjectScaleX(m_bgLightMiddle, fMiddleWidth + 0.1f);
        ZaldaDor.Framework.Misc.CMiscHelp.SetObjectPositionX(m_bgLightLeft, -0.5f * fMiddleWidth);
        ZaldaDor.Framework.Misc.CMiscHelp.SetObjectPositionX(m_bgLightRight, 0.5f * fMiddleWidth + m_bgLightRight.transform.localScale.x);
        SetLightBgVisible(false);

        // The finish-move base appears only for 7 or more keys in score mode.
        if (keyData.Count >= 7 && ZaldaDor.DanceMode.CDanceModeManager.PlayMode == ZaldaDor.DanceMode.ENUM_PLAY_MODE.PLAY_MODE_SCORE)
        {
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_bgFinishMoveRoot, true);
            ZaldaDor.Framework.Misc.CMiscHelp.SetObjectScaleX(m_bgFinishMoveMiddle, fMiddleWidth + 0.1f);
            ZaldaDor.Framework.Misc.CMiscHelp.SetObjectPositionX(m_bgFinishMoveLeft, -0.5f * fMiddleWidth);
            ZaldaDor.Framework.Misc.CMiscHelp.SetObjectPositionX(m_bgFinishMoveRight, 0.5f * fMiddleWidth + m_bgFinishMoveRight.transform.localScale.x);
        }
        else
        {
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_bgFinishMoveRoot, false);
        }

        // 按钮布局
        float posX = -fMiddleWidth / 2;
        // Keys step right from −fMiddleWidth/2, so the example row sits at −105, −35, 35 and 105;
        // spare slots are deactivated. Every step uses key 0's width.
        for (int i = 0; i < m_keys.Length; ++i)
        {
            if (i < keyData.Count)
            {
                m_keys[i].gameObject.SetActive(true);
                m_keys[i].Init(keyData[i].KeyID, keyData[i].KeyValue);
                ZaldaDor.Framework.Misc.CMiscHelp.SetObjectPositionX(m_keys[i].gameObject, posX);
                posX += m_keys[0].GetWidth() + m_keyDistance;
            }
            else
            {
                m_keys[i].gameObject.SetActive(false);
            }
        }

        SetKeyBgVisible(true);
    }

    public void HideFrame()
    {
        for (int i = 0; i < m_keys.Length; ++i)
        {
            m_keys[i].gameObject.SetActive(false);
        }

        SetKeyBgVisible(false);
    }

    public void SetKeyResult(int keyID, bool bResult)
    {
        // keyID is a zero-based slot, and out-of-range ids are ignored. A false result changes
        // nothing, so lit keys stay lit until the next SetKeysInfo.
        if (m_keys.Length <= 0 || keyID < 0 || keyID >= m_keys.Length)
        {
            return;
        }

        if (bResult)
        {
            m_keys[keyID].SetKeyState(true);
        }
    }

    public void SetKeyBgVisible(bool bVisible)
    {
        m_bgLeft.SetActive(bVisible);
        m_bgMiddle.SetActive(bVisible);
        m_bgRight.SetActive(bVisible);
    }

    public void SetLightBgVisible(bool bVisible)
    {
        m_bgLightLeft.SetActive(bVisible);
        m_bgLightMiddle.SetActive(bVisible);
        m_bgLightRight.SetActive(bVisible);
        // Showing the highlight restarts a 0.3 s timer that hides it again; hiding it directly
        // leaves any pending timer in place.
        if (bVisible)
        {
            ZaldaDor.IHelp.GetEventManager().StopEvent(this.OnHideLightBG);
            ZaldaDor.IHelp.GetEventManager().PushOnce(0.3f, this.OnHideLightBG);
        }
    }

    private void OnHideLightBG(bool firstCall, float fTimeDelta, int userData)
    {
        SetLightBgVisible(false);
    }
}
