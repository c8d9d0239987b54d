// The full download's part of the loading scene, read off CLoadingFullDown: on the loading page's
// FullDownRoot (which CLoadingWatch shows only while a full download runs) the script, its gift slots
// (m_gifts, each with a UITexture "icon" and a UILabel "label") and the quit button (BtnFullDownQuit:
// OnClkQuit). Nothing is drawn, so the host prints the progress and the gifts shown (`screen: ...`).
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        static partial void AddDownloadPrefabs()
        {
            AddToScene("loading", BuildFullDown);
        }

        private static void BuildFullDown()
        {
            GameObject root = GameObject.Find("UI Root (2D)/Camera/Panel/FullDownRoot");
            root.SetActive(false);      // CLoadingWatch 只在完整下载时打开它
            CLoadingFullDown fullDown = root.AddComponent<CLoadingFullDown>();
            CHostLabelLog log = root.AddComponent<CHostLabelLog>();
            fullDown.m_gifts = new Transform[2];
            log.m_Labels = new UILabel[3];
            for (int i = 0; i < 2; ++i)
            {
                GameObject gift = NewObj("Gift" + i, root);
                NewWidget<UITexture>("icon", gift);
                log.m_Labels[i] = NewWidget<UILabel>("label", gift);
                fullDown.m_gifts[i] = gift.transform;
            }
            log.m_Labels[2] = GameObject.Find("UI Root (2D)/Camera/Panel/LabelTotalTips").GetComponent<UILabel>();
            NewButton("BtnFullDownQuit", root, root, "OnClkQuit");
        }
    }

    // 没有画面: 打印这些标签的新文字 (完整下载的进度与奖励)
    public class CHostLabelLog : MonoBehaviour
    {
        public UILabel[] m_Labels;
        private string[] m_Shown;

        void Update()
        {
            m_Shown = m_Shown ?? new string[m_Labels.Length];
            for (int i = 0; i < m_Labels.Length; ++i)
            {
                string text = m_Labels[i].gameObject.activeInHierarchy ? m_Labels[i].text : null;
                if (!string.IsNullOrEmpty(text) && text != m_Shown[i])
                {
                    Debug.Log("screen: " + m_Labels[i].transform.parent.name + "/" + m_Labels[i].name + " " + text);
                }
                m_Shown[i] = text;
            }
        }
    }
}
