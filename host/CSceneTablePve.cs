// The PVE campaign's prefabs, read off their scripts: the play-mode page (ScenePersonalWndPlayMode: BtnStartPVE),
// the PVE page (ScenePersonalWndPVE, with its stage info uiLogicStageInfo and chapter award
// uiLogicSectionAward), the chapters it loads (Prefab/ui/pve/chapter<N>, uiLogicSection: stages "1".. with
// pass/star1-3 and miss, and "NPC"), the story (ui/pveStage/npc, uiPVEStory), the result (Prefab/PVEScoreRoot:
// 3DRoot/RolePos, UIRoot/Camera/UI_PVE with PVEScore) and the sweep window (uiPveSweep). Nothing is drawn: the host
// prints the chapter's stages and stars, the windows' labels and the result (`screen: ...`).
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.DanceMode;
using ZaldaDor.Logic;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// Registers one factory per resource path in s_Prefabs and adds a log object to the
        /// "stage" scene. The factories only run when invoked, so work such as reading a chapter's
        /// stage count happens at that point, not during registration.
        /// </summary>
        static partial void AddPvePrefabs()
        {
            // The play-mode window is a bare root with ScenePersonalWndPlayMode and one button
            // whose click names OnClkStartPVE on that same root.
            s_Prefabs["ui/personal/playMode/Wnd_PlayMode"] = () =>
            {
                GameObject root = NewObj("Wnd_PlayMode", null);
                root.AddComponent<ScenePersonalWndPlayMode>();
                NewButton("BtnStartPVE", root, root, "OnClkStartPVE");
                return root;
            };
            s_Prefabs["Prefab/ui/pve/Wnd_PVE"] = BuildPvePage;
            for (int i = 1; i <= 9; ++i)
            {
                // Copying the loop variable gives each lambda its own chapter number. C# shares
                // one variable across every pass of a for loop, so capturing i directly would make
                // every factory see i after the loop ends, which is 10. Only paths chapter1
                // through chapter9 are registered.
                int chapter = i;
                s_Prefabs["Prefab/ui/pve/chapter" + chapter] = () => BuildPveChapter(chapter);
            }
            // The story prefab exposes the head texture and dialog label through uiPVEStory. A
            // continue button calls OnContinue, and CHostWndLog sits on the same root.
            s_Prefabs["ui/pveStage/npc"] = () =>
            {
                GameObject root = NewObj("npc", null);
                uiPVEStory story = root.AddComponent<uiPVEStory>();
                story.m_uiHead = NewWidget<UITexture>("Head", root);
                story.m_uiDialog = NewWidget<UILabel>("Dialog", root);
                NewButton("BtnStoryContinue", root, root, "OnContinue");
                root.AddComponent<CHostWndLog>();
                return root;
            };
            s_Prefabs["Prefab/PVEScoreRoot"] = BuildPveScore;
            s_Prefabs["ui/pveStage/pveNewDetails/Wnd_PveSweep"] = BuildPveSweep;
            // This log object has neither uiLogicSection nor PVEScore, so its Update takes the
            // branch that prints the dance mode's per-player section totals.
            AddToScene("stage", () => NewObj("PveSections", null).AddComponent<CHostPveLog>());
        }

        // 图标与数量 (iconTexture, Label_Num) 的格子
        private static Transform[] NewPveCells(string name, GameObject parent, int count)
        {
            // Builds count cells named name plus index, each with iconTexture, icon and Label_Num
            // children. For example, NewPveCells("Award", info, 4) yields Award0 to Award3. A
            // count of zero returns an empty array.
            Transform[] cells = new Transform[count];
            for (int i = 0; i < count; ++i)
            {
                GameObject cell = NewObj(name + i, parent);
                NewWidget<UITexture>("iconTexture", cell);
                NewWidget<UITexture>("icon", cell);
                NewWidget<UILabel>("Label_Num", cell);
                cells[i] = cell.transform;
            }
            return cells;
        }

        // PVE 页: 章的位置 (SectionRoot), 前后章 (BtnPreSection, BtnNextSection), 章的奖励 (BtnSectionAward), 星数,
        // 关卡信息 (StageInfo: BtnStart, BtnSweep), 章奖励页 (SectionAward: BtnGetAward), 返回 (BtnPveReturn)
        private static GameObject BuildPvePage()
        {
            GameObject root = NewObj("Wnd_PVE", null);
            // The root stays inactive until every field below is assigned. Unity defers Awake and
            // OnEnable of components added to an inactive object until it is activated, so the
            // page's components start with their references already set.
            root.SetActive(false);
            ScenePersonalWndPVE page = root.AddComponent<ScenePersonalWndPVE>();
            page.m_SectionRoot = NewObj("SectionRoot", root).transform;
            page.m_btnPreSection = NewButton("BtnPreSection", root, root, "MovePreSection");
            page.m_btnNextSection = NewButton("BtnNextSection", root, root, "MoveNextSection");
            page.m_btnSectionAward = NewButton("BtnSectionAward", root, root, "ShowSectionAward");
            NewButton("BtnPveReturn", root, root, "OnClkReturn");
            page.m_LabelStarGet = NewWidget<UILabel>("StarGet", root);
            page.m_LabelStarTotal = NewWidget<UILabel>("StarTotal", root);
            page.m_EquipProp = NewObj("EquipProp", root).transform;

            GameObject info = NewObj("StageInfo", root);
            uiLogicStageInfo stage = info.AddComponent<uiLogicStageInfo>();
            // Gives the stage info panel a back reference to the page that owns it. The same page
            // later stores the panel in m_musicInfo.
            stage.m_PveUIRoot = page;
            stage.m_StageMainLevel = NewWidget<UISprite>("MainLevel", info);
            stage.m_StageSubLevel = NewWidget<UISprite>("SubLevel", info);
            stage.m_MusicName = NewWidget<UILabel>("MusicName", info);
            stage.m_SingerName = NewWidget<UILabel>("Singer", info);
            stage.m_LabelBpm = NewWidget<UILabel>("Bpm", info);
            stage.m_MaxScore = NewWidget<UILabel>("MaxScore", info);
            stage.m_Difficute = NewWidget<UILabel>("Difficulty", info);
            stage.m_MusicIcon = NewWidget<UITexture>("MusicIcon", info);
            // Three star sprites, Star0 to Star2, followed by seven difficulty markers named
            // Difficult0 to Difficult6.
            stage.m_StartIcons = new UISprite[3];
            for (int i = 0; i < 3; ++i)
            {
                stage.m_StartIcons[i] = NewWidget<UISprite>("Star" + i, info);
            }
            stage.m_DifficultStars = new Transform[7];
            for (int i = 0; i < 7; ++i)
            {
                stage.m_DifficultStars[i] = NewObj("Difficult" + i, info).transform;
            }
            stage.m_Factors = new Transform[2];
            for (int i = 0; i < 2; ++i)
            {
                GameObject factor = NewObj("Factor" + i, info);
                NewWidget<UILabel>("Label_Descrip", factor);
                NewWidget<UISprite>("icon", factor);
                stage.m_Factors[i] = factor.transform;
            }
            stage.m_Awards = NewPveCells("Award", info, 4);
            stage.m_Materials = NewPveCells("Material", info, 2);
            stage.m_AlreadyGet = NewObj("AlreadyGet", info).transform;
            // CanRun groups the start and sweep buttons, and CanNotRun is left empty. Both buttons
            // sit under canRun but pass info as the third argument, which is the object carrying
            // uiLogicStageInfo with OnClkStart and OnClkSweep.
            GameObject canRun = NewObj("CanRun", info);
            NewWidget<UILabel>("Label_title", NewObj("root", canRun));
            NewButton("BtnStart", canRun, info, "OnClkStart");
            NewButton("BtnSweep", canRun, info, "OnClkSweep");
            stage.m_BtnRootCanRun = canRun.transform;
            stage.m_BtnRootCanNotRun = NewObj("CanNotRun", info).transform;
            info.AddComponent<CHostWndLog>();
            page.m_musicInfo = stage;

            // The chapter award panel passes its own root in as m_uiRoot. It holds four award
            // cells, a description label, star counters and three progress bar sprites.
            GameObject award = NewObj("SectionAward", root);
            uiLogicSectionAward sectionAward = award.AddComponent<uiLogicSectionAward>();
            sectionAward.m_uiRoot = award;
            sectionAward.m_Awards = NewPveCells("Award", award, 4);
            sectionAward.m_descrip = NewWidget<UILabel>("Descrip", award);
            sectionAward.m_BtnGetAward = NewButton("BtnGetAward", award, award, "OnGetAwardProc");
            sectionAward.m_StarGet = NewWidget<UILabel>("StarGet", award);
            sectionAward.m_StarAll = NewWidget<UILabel>("StarAll", award);
            sectionAward.m_BarProgress = NewWidget<UISprite>("BarProgress", award);
            sectionAward.m_BarStart = NewWidget<UISprite>("BarStart", award);
            sectionAward.m_BarEnd = NewWidget<UISprite>("BarEnd", award);
            award.AddComponent<CHostWndLog>();
            page.m_WndStageGetAllStar = sectionAward;
            root.SetActive(true);
            return root;
        }

        // 一章: 关卡 "1".."N" (点击 OnClkStage), 各有 pass (star1-3) 与 miss; 关卡之间的连线; 下一关的 NPC
        private static GameObject BuildPveChapter(int chapter)
        {
            // The stage count comes from CPveManager when the factory runs. With zero stages both
            // arrays are empty, and only the NPC child is created.
            int count = CPveManager.GetInstance().GetSubLevelCount(chapter);
            GameObject root = NewObj("chapter" + chapter, null);
            root.SetActive(false);
            uiLogicSection section = root.AddComponent<uiLogicSection>();
            section.m_MainLevel = chapter;
            section.m_ArrayStage = new GameObject[count];
            section.m_ArrayLine = new UISprite[count];
            for (int i = 0; i < count; ++i)
            {
                // Stages are named "1" to count, and CHostPveLog prints these names. Each stage
                // has a "pass" child holding star1 to star3 and a "miss" child, and the log finds
                // the stars by exactly those names.
                GameObject stage = NewButton((i + 1).ToString(), root, root, "OnClkStage");
                GameObject pass = NewObj("pass", stage);
                for (int s = 1; s <= 3; ++s)
                {
                    NewWidget<UISprite>("star" + s, pass);
                }
                NewObj("miss", stage);
                section.m_ArrayStage[i] = stage;
                // One line sprite is created per stage, so m_ArrayLine always has the same length
                // as m_ArrayStage.
                section.m_ArrayLine[i] = NewWidget<UISprite>("Line" + i, root);
            }
            // CHostPveLog looks up this child by the name "NPC" on every frame and reads whether
            // it is active. Without it, that lookup returns null and the log throws.
            NewObj("NPC", root);
            // The log sits next to uiLogicSection, so its Update takes the chapter branch.
            root.AddComponent<CHostPveLog>();
            root.SetActive(true);
            return root;
        }

        // 成绩: 成功/失败, 三颗星, 各判定数、分数、体力、奖励 (uiPVEAwardItem), 回大厅、回 PVE、再来一次
        private static GameObject BuildPveScore()
        {
            GameObject root = NewObj("PVEScoreRoot", null);
            root.SetActive(false);
            NewObj("RolePos", NewObj("3DRoot", root));
            // The result UI is nested as UIRoot, then the camera made by NewUICamera, then UI_PVE.
            // All score widgets hang directly under UI_PVE.
            GameObject ui = NewObj("UI_PVE", NewUICamera(NewObj("UIRoot", root)));
            PVEScore score = ui.AddComponent<PVEScore>();
            score.m_uiRoot = NewObj("Root", ui).transform;
            score.m_Success = NewSprite("Success", ui).gameObject;
            score.m_Failed = NewSprite("Failed", ui).gameObject;
            score.m_Star0 = NewObj("Star0", ui);
            score.m_Star1 = NewObj("Star1", ui);
            score.m_Star2 = NewObj("Star2", ui);
            score.m_StarEffect0 = NewObj("StarEffect0", ui);
            score.m_StarEffect1 = NewObj("StarEffect1", ui);
            score.m_StarEffect2 = NewObj("StarEffect2", ui);
            score.m_BestScore = NewWidget<UILabel>("BestScore", ui);
            score.m_LabelCombo = NewWidget<UILabel>("Combo", ui);
            score.m_LabelPerfect = NewWidget<UILabel>("Perfect", ui);
            score.m_LabelCool = NewWidget<UILabel>("Cool", ui);
            score.m_LabelNice = NewWidget<UILabel>("Nice", ui);
            score.m_LabelMiss = NewWidget<UILabel>("Miss", ui);
            score.m_LabelPVELevel = NewWidget<UILabel>("PVELevel", ui);
            score.m_LabelScore = NewWidget<UILabel>("Score", ui);
            score.m_LabelMusicName = NewWidget<UILabel>("MusicName", ui);
            score.m_LabelMusicInfo = NewWidget<UILabel>("MusicInfo", ui);
            score.m_TextureMusicIcon = NewWidget<UITexture>("MusicIcon", ui);
            score.m_energyCost = NewWidget<UILabel>("EnergyCost", ui);
            score.m_AudioSuccess = new AudioClip();
            score.m_AudioFailed = new AudioClip();
            score.m_AudioStep0 = new AudioClip();
            score.m_AudioStep1 = new AudioClip();
            score.m_AudioStep2 = new AudioClip();
            score.m_awardArray = new uiPVEAwardItem[4];
            // Four award slots, Award0 to Award3, each holding a frame, amount label and icon
            // wired into uiPVEAwardItem.
            for (int i = 0; i < 4; ++i)
            {
                GameObject item = NewObj("Award" + i, ui);
                uiPVEAwardItem award = item.AddComponent<uiPVEAwardItem>();
                award.m_uiFrame = NewWidget<UISprite>("Frame", item);
                award.m_uiAmount = NewWidget<UILabel>("Amount", item);
                award.m_uiIcon = NewWidget<UITexture>("Icon", item);
                score.m_awardArray[i] = award;
            }
            NewButton("BtnReturnLobby", ui, ui, "OnClkReturnLobby");
            NewButton("BtnReturnPVE", ui, ui, "OnClkReturnPVE");
            NewButton("BtnPlayAgain", ui, ui, "OnClkPlayAgain");
            // Placed on the same object as PVEScore, so the log finds the score and prints the
            // result once Success or Failed is active.
            ui.AddComponent<CHostPveLog>();
            root.SetActive(true);
            return root;
        }

        // 扫荡: 一次与五次 (体力, 扫荡卡), 扫荡的结果 (每次的奖励), 再来、关闭
        private static GameObject BuildPveSweep()
        {
            GameObject root = NewObj("Wnd_PveSweep", null);
            root.SetActive(false);
            uiPveSweep sweep = root.AddComponent<uiPveSweep>();
            // The Sweep container holds the one-sweep and five-sweep cost labels. The five-sweep
            // labels are named Energy5 and Card5 but stored in mLabelEnergy2 and mLabelCard2.
            sweep.mSweepContainer = NewObj("Sweep", root);
            sweep.mLabelEnergy1 = NewWidget<UILabel>("Energy1", sweep.mSweepContainer);
            sweep.mLabelCard1 = NewWidget<UILabel>("Card1", sweep.mSweepContainer);
            sweep.mLabelEnergy2 = NewWidget<UILabel>("Energy5", sweep.mSweepContainer);
            sweep.mLabelCard2 = NewWidget<UILabel>("Card5", sweep.mSweepContainer);
            NewButton("BtnSweepOne", sweep.mSweepContainer, root, "OnClickOne");
            NewButton("BtnSweepFive", sweep.mSweepContainer, root, "OnClickFive");
            sweep.mSweepDetailContainer = NewObj("Detail", root);
            sweep.mLabelEnergyDetail = NewWidget<UILabel>("Energy", sweep.mSweepDetailContainer);
            sweep.mLabelCardDetail = NewWidget<UILabel>("Card", sweep.mSweepDetailContainer);
            GameObject[][] icons = new GameObject[2][];
            GameObject[] boxes = { NewObj("RewardOne", sweep.mSweepDetailContainer), NewObj("RewardFive", sweep.mSweepDetailContainer) };
            for (int b = 0; b < 2; ++b)
            {
                // The first box, RewardOne, gets 4 icon slots and the second, RewardFive, gets 20.
                // Slot names restart at Reward0 in each box, so they are unique only within their
                // box.
                icons[b] = new GameObject[0 == b ? 4 : 20];
                for (int i = 0; i < icons[b].Length; ++i)
                {
                    icons[b][i] = NewObj("Reward" + i, boxes[b]);
                    NewWidget<UILabel>("count", icons[b][i]);
                    NewWidget<UITexture>("iconTexture", icons[b][i]);
                    // Every reward slot, both boxes, CloseAndAgain and the Detail container start
                    // hidden. When the window opens, only the Sweep container and the close button
                    // are visible.
                    icons[b][i].SetActive(false);
                }
                boxes[b].SetActive(false);
            }
            sweep.mRewardOne = boxes[0];
            sweep.mRewardOneIcons = icons[0];
            sweep.mRewardFive = boxes[1];
            sweep.mRewardFiveIcons = icons[1];
            sweep.mDetailCloseAndAgain = NewObj("CloseAndAgain", sweep.mSweepDetailContainer);
            NewButton("BtnSweepAgain", sweep.mDetailCloseAndAgain, root, "OnOnceAgain");
            sweep.mDetailCloseAndAgain.SetActive(false);
            sweep.mSweepDetailContainer.SetActive(false);
            NewButton("BtnSweepClose", root, root, "OnClickClose");
            root.AddComponent<CHostWndLog>();
            root.SetActive(true);
            return root;
        }
    }

    // 没有画面: 一章的关卡 (开放与否, 星), PVE 舞台上各人的段结果 (总分, 赢的段) 与 PVE 的成绩, 变了就打印
    public class CHostPveLog : MonoBehaviour
    {
        /// <summary>
        /// Holds the last text this component printed. It is compared each frame so that a line is
        /// logged only when the text changes.
        /// </summary>
        private string m_Shown;

        void OnDisable()
        {
            // Clearing the text on disable means the current state is printed again once the
            // object is re-enabled, even if nothing changed.
            m_Shown = null;
        }

        void Update()
        {
            string shown;
            uiLogicSection section = GetComponent<uiLogicSection>();
            PVEScore score = GetComponent<PVEScore>();
            // A chapter is checked first. An object with no PVEScore falls to the dance-mode
            // totals. A result is printed only after Success or Failed has been shown.
            if (null != section)
            {
                List<string> stages = new List<string>();
                foreach (GameObject stage in section.m_ArrayStage)
                {
                    // Relies on the "pass" child that BuildPveChapter creates. A stage whose pass
                    // object is inactive counts as locked.
                    Transform pass = stage.transform.Find("pass");
                    string stars = string.Empty;
                    // The loop condition stops immediately for locked stages, so they get no star
                    // marks. A star prints "*" when its sprite name is "star1" and "-" otherwise.
                    // For example, sprites star1, star1 and any other name give "2 open **-".
                    for (int s = 1; s <= 3 && pass.gameObject.activeSelf; ++s)
                    {
                        stars += "star1" == pass.Find("star" + s).GetComponent<UISprite>().spriteName ? "*" : "-";
                    }
                    stages.Add(stage.name + (pass.gameObject.activeSelf ? " open " + stars : " locked"));
                }
                // Uses the GameObject's name, so a chapter might print as "chapter3: 1 open ***, 2
                // locked (NPC)".
                shown = name + ": " + string.Join(", ", stages) + (transform.Find("NPC").gameObject.activeSelf ? " (NPC)" : string.Empty);
            }
            else if (null == score)
            {
                // The dance mode is read only while CPveManager reports PVE mode. Otherwise mode
                // stays null and the loop adds nothing.
                CDanceMode mode = CPveManager.GetInstance().IsPveMode() ? CDanceModeManager.GetDanceModeIns() : null;
                List<string> totals = new List<string>();
                for (int i = 0; null != mode && i < mode.GetData_TotalCount(); ++i)
                {
                    CRoleBeatKeyData_Total total = mode.GetData_TotalByIndex(i);
                    totals.Add(total.userName + " " + total.score + " (" + total.winCount + " won)");
                }
                // An empty list returns without touching m_Shown. If the same text appears again
                // later, it will not be printed a second time.
                if (0 == totals.Count)
                {
                    return;
                }
                shown = "PVE sections: " + string.Join(", ", totals);
            }
            else if (score.m_Success.activeSelf || score.m_Failed.activeSelf)
            {
                // The star count is the number of active star objects, from 0 to 3.
                int stars = (score.m_Star0.activeSelf ? 1 : 0) + (score.m_Star1.activeSelf ? 1 : 0) + (score.m_Star2.activeSelf ? 1 : 0);
                string awards = string.Empty;
                CAwardList list = CPveAwardManager.GetInstance().PVEAward;
                // A null award list, or one with no entries, prints "awards none".
                for (int i = 0; null != list && i < list.Count; ++i)
                {
                    awards += " " + list.GetAwardItem(i).ConfigId + " x" + list.GetAwardItem(i).Amount;
                }
                // The value from the Nice label is printed under the word "hit".
                shown = "PVE result " + score.m_LabelPVELevel.text + " " + (score.m_Success.activeSelf ? "passed" : "failed") + ", stars " + stars + ", score " + score.m_LabelScore.text
                    + " (perfect " + score.m_LabelPerfect.text + ", cool " + score.m_LabelCool.text + ", hit " + score.m_LabelNice.text + ", miss " + score.m_LabelMiss.text
                    + "), energy " + score.m_energyCost.text + ", awards" + (awards.Length > 0 ? awards : " none") + " (BtnReturnPVE, BtnReturnLobby, BtnPlayAgain OnClick)";
            }
            else
            {
                return;
            }
            // Logging only on change keeps the per-frame Update from repeating identical lines.
            if (shown != m_Shown)
            {
                m_Shown = shown;
                Debug.Log("screen: " + shown);
            }
        }
    }
}
