/*
 * Draws one chapter's stage map. OnInit, sent by ScenePersonalWndPVE.UpdateSectionUI, compares
 * each stage's ID with the next stage the player may play and shows either a star rating or a
 * locked look, switching the connecting line sprites to match. A click on a stage sends its
 * number, parsed from the object name, to that screen's ShowPageStageInfo, so OnInit must have run
 * before any click.
 */
using System;
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiLogicSection : MonoBehaviour
{
    /// <summary>
    /// 章节关卡
    /// </summary>
    public int m_MainLevel;
    /// <summary>
    /// Stage objects in play order; their names are the 1-based stage numbers read by OnClkStage,
    /// and each one holds "pass" and "miss" children.
    /// </summary>
    public GameObject[] m_ArrayStage;

    /// <summary>
    /// 2个关卡之间的连线图标
    /// </summary>
    public UISprite[] m_ArrayLine;//关卡之间的连线


    /// <summary>
    /// Set by OnInit; OnClkStage sends clicks to it.
    /// </summary>
    private ScenePersonalWndPVE m_PveMainPage;

    
    public void OnInit(ScenePersonalWndPVE page)
    {
        this.m_PveMainPage = page;
        Int32 curMaxPassedSectionLevel = 0;
        Int32 nextMainLevelStageID = 0;
        Int32 maxPassedLevel = 0;
        maxPassedLevel = CPveManager.GetInstance().GetMaxPassedLevel(ref curMaxPassedSectionLevel);
        // The next playable stage ID marks how far the player has reached: every stage with an ID
        // at or below it counts as reached.
        nextMainLevelStageID = CPveManager.GetInstance().GetNextPveStageID(maxPassedLevel, curMaxPassedSectionLevel);
        Int32 curSectionLevelStageID = CPveManager.LevelToStageID(m_MainLevel, m_ArrayStage.Length);
        // The NPC appears once that reach extends to this chapter's last stage.
        if (nextMainLevelStageID >= curSectionLevelStageID)
        {
            m_ArrayStage[0].transform.parent.FindChild("NPC").gameObject.SetActive(true);
        }
        else
        {
            m_ArrayStage[0].transform.parent.FindChild("NPC").gameObject.SetActive(false);
        }
        UISprite lineSprite = null;
        for (int i = 0; i < m_ArrayStage.Length; i++)
        {
            GameObject gameObj = this.m_ArrayStage[i];
            // 当为最后一个关卡对象后，禁止连线的使用，因为没有对应关系
            if (i >= (m_ArrayStage.Length - 1))
            {
                lineSprite = null;
            }
            else
            {
                lineSprite = m_ArrayLine[i];
            }

            // 获取关卡的星星结果，若没有结果则为0
            int subLevel = 0;
            // Stage numbers are 1-based; stars is 0 for a stage with no result.
            Int32 stars = CPveManager.GetInstance().GetLevelResult(m_MainLevel, i + 1, ref subLevel);

            // 寻找组件
            Transform obj1   = (null != gameObj) ? gameObj.transform.Find("pass") : null;
            Transform obj2 = (null != gameObj) ? gameObj.transform.Find("miss") : null;
            Int32 sectionLevelStageID = CPveManager.LevelToStageID(m_MainLevel, i + 1);
            // A reached stage gets the "LanSe" line sprite and shows its star row.
            if (nextMainLevelStageID >= sectionLevelStageID)
            {
                if (lineSprite != null)
                {
                    lineSprite.spriteName = "LanSe";
                }
                CMiscHelp.SetActive(obj2, false);
                CMiscHelp.SetActive(obj1, true);

                Transform obj1_1 = (null != obj1) ? obj1.Find("star1") : null;
                Transform obj1_2 = (null != obj1) ? obj1.Find("star2") : null;
                Transform obj1_3 = (null != obj1) ? obj1.Find("star3") : null;

                // The three sprites fill in order, so 2 stars gives "star1", "star1", "star1b".
                if (stars >= 1)
                {
                    obj1_1.GetComponent<UISprite>().spriteName = "star1";
                }
                else
                {
                    obj1_1.GetComponent<UISprite>().spriteName = "star1b";
                }
                if (stars >= 2)
                {
                    obj1_2.GetComponent<UISprite>().spriteName = "star1";
                }
                else
                {
                    obj1_2.GetComponent<UISprite>().spriteName = "star1b";
                }
                if (stars >= 3)
                {
                    obj1_3.GetComponent<UISprite>().spriteName = "star1";
                }
                else
                {
                    obj1_3.GetComponent<UISprite>().spriteName = "star1b";
                }

                CMiscHelp.SetActive(obj1_1, true);
                CMiscHelp.SetActive(obj1_2, true);
                CMiscHelp.SetActive(obj1_3, true);
            }
            else
            {
                // An unreached stage gets the "ZiSe" line sprite and shows its "miss" child.
                if (lineSprite != null)
                {
                    lineSprite.spriteName = "ZiSe";
                }
                CMiscHelp.SetActive(obj1, false);
                CMiscHelp.SetActive(obj2, true);
            }
        }
    }

    
    void OnClkStage(GameObject obj)
    {
        int t = 0;
        // The NPC object shares this click handler and is ignored.
        if (obj.name == "NPC")
        {
            return ;
        }
        // The stage number comes from the clicked object's name and reaches ShowPageStageInfo by
        // message.
        CMiscHelp.ToInt(obj.name, ref t);
        this.m_PveMainPage.transform.SendMessage ("ShowPageStageInfo", t, SendMessageOptions.DontRequireReceiver);
    }

    void OnDestroy()
    {
        // Loads this chapter's background, keyed by m_MainLevel, only to release it from memory
        // when the chapter is destroyed.
        UnityEngine.Object obj = Resources.Load("ui/pveStage/PVE_BG/bg" + m_MainLevel.ToString());
        if (null != obj)
        {
            Resources.UnloadAsset(obj);
            obj = null;
        }
    }
}
