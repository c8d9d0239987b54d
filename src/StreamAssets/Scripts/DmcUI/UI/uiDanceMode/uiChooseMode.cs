/*
 * Drives the dance-mode picker, which has two key-mode tabs, each with its own play-mode cells.
 * OnInitUI loads the room's saved key and play modes into CDanceModeManager and draws them. Button
 * clicks change only the local selection through _OnChangeDanceMode, which hides every tab and
 * cell and then shows the chosen ones. The OK button sends a change request only when
 * IsNeedChangeDanceMode is set and then closes the panel.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Misc;

public class uiChooseMode : MonoBehaviour
{
    public GameObject m_rootPaopaoMode = null;
    public UISprite m_paopaoActive = null;
    public UISprite m_paopaoDisactive = null;

    public GameObject m_rootClassicalMode = null;
    public UISprite m_classicalActive = null;
    public UISprite m_classicalDisactive = null;

    public uiDanceModeCell m_cellPaopaoSection = null;
    public uiDanceModeCell m_cellPaopaoHeart = null;
    public uiDanceModeCell m_cellPaopaoScore = null;
    public uiDanceModeCell m_cellClassicalSection = null;
    public uiDanceModeCell m_cellClassicalScore = null;

    public void OnInitUI()
    {
        // Both modes come from the scene's network properties, with 0 as the default when a key is
        // missing, and become the saved modes that the tab buttons compare against.
        CDanceModeManager.KeyMode = (ENUM_KEY_MODE)ZaldaDor.IHelp.GetSceneManager().GetSceneNetProperty().GetInt("KeyMode", 0);
        CDanceModeManager.PlayMode = (ENUM_PLAY_MODE)ZaldaDor.IHelp.GetSceneManager().GetSceneNetProperty().GetInt("PlayMode", 0);

        _OnChangeDanceMode(CDanceModeManager.KeyMode, CDanceModeManager.PlayMode);
    }

    void OnButtonClickProc(GameObject destObj)
    {
        if (null == destObj) return;

        switch (destObj.name)
        {
            // The tab buttons pass PLAY_MODE_MAX to mean "keep the saved play mode if this is the
            // saved key mode".
            case "paopaoBtn":
                _OnChangeDanceMode(ENUM_KEY_MODE.KEY_MODE_PAOPAO, ENUM_PLAY_MODE.PLAY_MODE_MAX);
                break;
            case "jingdianBtn":
                _OnChangeDanceMode(ENUM_KEY_MODE.KEY_MODE_CLASSICS, ENUM_PLAY_MODE.PLAY_MODE_MAX);
                break;
            case "btnModePaopaoHeart":
                _OnChangeDanceMode(ENUM_KEY_MODE.KEY_MODE_PAOPAO, ENUM_PLAY_MODE.PLAY_MODE_HEART);
                break;
            case "btnModePaopaoNormal":
                _OnChangeDanceMode(ENUM_KEY_MODE.KEY_MODE_PAOPAO, ENUM_PLAY_MODE.PLAY_MODE_NORMAL);
                break;
            case "btnModePaopaoCrown":
                _OnChangeDanceMode(ENUM_KEY_MODE.KEY_MODE_PAOPAO, ENUM_PLAY_MODE.PLAY_MODE_SCORE);
                break;
            case "btnModeClassicalNormal":
                _OnChangeDanceMode(ENUM_KEY_MODE.KEY_MODE_CLASSICS, ENUM_PLAY_MODE.PLAY_MODE_NORMAL);
                break;
            case "btnModeCrownlNormal":
                _OnChangeDanceMode(ENUM_KEY_MODE.KEY_MODE_CLASSICS, ENUM_PLAY_MODE.PLAY_MODE_SCORE);
                break;
            case "btnOK":
                // Save
                if (CDanceModeManager.IsNeedChangeDanceMode)
                {
                    CDanceModeManager.IsNeedChangeDanceMode = false;
                    WaitingRoomHelper.RequestChangeDanceMode();
                }
                gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }

    void _OnChangeDanceMode(ENUM_KEY_MODE destKeyMode, ENUM_PLAY_MODE destPlayMode)
    {
        // KEY_MODE_MAX is not a selectable mode, so the UI is left unchanged.
        if (ENUM_KEY_MODE.KEY_MODE_MAX == destKeyMode) return;
        if (ENUM_PLAY_MODE.PLAY_MODE_MAX == destPlayMode)
        {
            // For example, if the saved modes are paopao and heart, clicking the classics tab
            // gives classics and normal, and clicking back to paopao gives paopao and heart again.
            destPlayMode = CDanceModeManager.KeyMode == destKeyMode ? CDanceModeManager.PlayMode : ENUM_PLAY_MODE.PLAY_MODE_NORMAL;
        }

        // Only the local copies change here; the saved KeyMode and PlayMode are untouched until
        // the server applies a change.
        CDanceModeManager.LocalKeyMode = destKeyMode;
        CDanceModeManager.LocalPlayMode = destPlayMode;

        // Everything is hidden and unselected first, so exactly one tab's widgets remain visible
        // afterwards.
        CMiscHelp.SetActive(m_rootPaopaoMode,false);
        CMiscHelp.SetActive(m_paopaoActive, false);
        CMiscHelp.SetActive(m_paopaoDisactive, false);
        CMiscHelp.SetActive(m_rootClassicalMode, false);
        CMiscHelp.SetActive(m_classicalActive, false);
        CMiscHelp.SetActive(m_classicalDisactive, false);

        m_cellPaopaoSection.OnUnselected();
        m_cellPaopaoHeart.OnUnselected();
        m_cellPaopaoScore.OnUnselected();
        m_cellClassicalSection.OnUnselected();
        m_cellClassicalScore.OnUnselected();

        switch (destKeyMode)
        {
            case ENUM_KEY_MODE.KEY_MODE_PAOPAO:
                CMiscHelp.SetActive(m_rootPaopaoMode, true);
                // Each tab shows its own active sprite together with the other tab's inactive
                // sprite.
                CMiscHelp.SetActive(m_classicalDisactive, true);
                CMiscHelp.SetActive(m_paopaoActive, true);
                switch (destPlayMode)
                {
                    case ENUM_PLAY_MODE.PLAY_MODE_NORMAL:
                        m_cellPaopaoSection.OnSelected();
                        break;
                    case ENUM_PLAY_MODE.PLAY_MODE_HEART:
                        m_cellPaopaoHeart.OnSelected();
                        break;
                    case ENUM_PLAY_MODE.PLAY_MODE_SCORE:
                        m_cellPaopaoScore.OnSelected();
                        break;
                }
                break;
            case ENUM_KEY_MODE.KEY_MODE_CLASSICS:
                CMiscHelp.SetActive(m_rootClassicalMode, true);
                CMiscHelp.SetActive(m_classicalActive, true);
                CMiscHelp.SetActive(m_paopaoDisactive, true);
                switch (destPlayMode)
                {
                    case ENUM_PLAY_MODE.PLAY_MODE_NORMAL:
                        m_cellClassicalSection.OnSelected();
                        break;
                    case ENUM_PLAY_MODE.PLAY_MODE_HEART:
                        // Classics has no heart cell, so this combination leaves no cell selected.
                        break;
                    case ENUM_PLAY_MODE.PLAY_MODE_SCORE:
                        m_cellClassicalScore.OnSelected();
                        break;
                }
                break;
        }
    }
}
