// The dance tutorial's scene "Introduction" (a new role's first stop after the loading), read off
// UIIntroduction: the start page (BtnStart), the four pages shown before each group of beat keys (BtnNext),
// the end page (BtnFinish: OnFinishStudy, then the lobby), the dance's UI, and the pause button (BtnPause)
// with its window: go on (BtnContinue), start again (BtnRestart), leave for the lobby (BtnEnd).
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        static partial void AddIntroScenes()
        {
            s_Scenes["Introduction"] = BuildIntroduction;
        }

        private static void BuildIntroduction()
        {
            GameObject panel = NewObj("Panel", NewLobbyCameras());
            panel.SetActive(false);     // UIIntroduction 的 Awake 就读 m_StepDetail: 先关着, 填好再开
            UIIntroduction intro = panel.AddComponent<UIIntroduction>();
            intro.m_audioSource = panel.AddComponent<AudioSource>();
            intro.m_WinAudio = new AudioClip();
            intro.m_Start = NewObj("PageStart", panel);
            NewButton("BtnStart", intro.m_Start, panel, "CallScenePageEnd");
            intro.m_Pages = new GameObject[4];
            intro.m_StepDetail = new UILabel[4];
            for (int i = 0; i < 4; ++i)
            {
                intro.m_Pages[i] = NewObj("Page" + i, panel);
                intro.m_StepDetail[i] = NewWidget<UILabel>("Detail", intro.m_Pages[i]);
                NewButton("BtnNext", intro.m_Pages[i], panel, "CallUIPageEnd");
            }
            intro.m_End = NewObj("PageEnd", panel);
            NewButton("BtnFinish", intro.m_End, panel, "OnFinishStudy");
            intro.m_3DSceneUI = NewObj("SceneUI", panel);
            intro.m_3DSceneUI.SetActive(false);
            intro.m_PauseBtn = NewButton("BtnPause", panel, panel, "OnClkPause");
            intro.m_PauseWnd = NewObj("WndPause", panel);
            NewButton("BtnContinue", intro.m_PauseWnd, panel, "OnClkContinue");
            NewButton("BtnRestart", intro.m_PauseWnd, panel, "OnClkRestart");
            NewButton("BtnEnd", intro.m_PauseWnd, panel, "OnClkEnd");
            intro.m_PauseWnd.SetActive(false);
            panel.SetActive(true);
        }
    }
}
