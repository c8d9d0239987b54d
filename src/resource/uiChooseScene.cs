/*
 * Lets the player pick a dance scene with a circular scroll view. Start sizes the view to the
 * scene count. Start and each scroll change copy the view's active index into
 * DanceSceneManager.ActiveIndex and show that scene's name. OK requests a random scene for index
 * 0, or the chosen scene's id otherwise, then closes the window; the arrow buttons move the view
 * one step.
 */
using UnityEngine;

/// <summary>
/// 请求场景切换
/// </summary>
public class uiChooseScene : MonoBehaviour 
{
    [SerializeField] public UILabel m_SceneName = null;
    [SerializeField] public GameObject m_BtnLastScene = null;
    [SerializeField] public GameObject m_BtnNextScene = null;

	// Use this for initialization
	void Start () 
    {
        // Needs a DMCDCirculateScrollView on the same object; each handler here looks it up again.
        gameObject.GetComponent<DMCDCirculateScrollView>().SetMaxCount(ZaldaDor.Logic.DanceSceneManager.GetSceneCount());
        ZaldaDor.Logic.DanceSceneManager.ActiveIndex = gameObject.GetComponent<DMCDCirculateScrollView>().GetActiveLogicIndex();
        m_SceneName.text = ZaldaDor.Logic.DanceSceneManager.GetSceneName(ZaldaDor.Logic.DanceSceneManager.ActiveIndex);
    }

    private void OnCDScrollSetActive(int index)
    {
        // Keeps ActiveIndex and the name label in step with the scroll view each time it reports a
        // new active entry.
        ZaldaDor.Logic.DanceSceneManager.ActiveIndex = gameObject.GetComponent<DMCDCirculateScrollView>().GetActiveLogicIndex();
        m_SceneName.text = ZaldaDor.Logic.DanceSceneManager.GetSceneName(ZaldaDor.Logic.DanceSceneManager.ActiveIndex);
    }

    /// <summary>
    /// /按钮触发
    /// </summary>
    /// <param name="destObj"></param>
    private void OnButtonClicked(GameObject destObj)
    {
        if (null == destObj)
        {
            return;
        }
        switch (destObj.name)
        {
            case "btnOK":
                // Index 0 sends a random-scene request. Any other index is first turned into a
                // scene id through DanceSceneManager.
                if (ZaldaDor.Logic.DanceSceneManager.ActiveIndex == 0)
                {
                    ZaldaDor.Logic.WaitingRoomHelper.SendRandomDanceScene();
                }
                else
                {
                    int SceneID = ZaldaDor.Logic.DanceSceneManager.GetSceneID(ZaldaDor.Logic.DanceSceneManager.ActiveIndex);
                    ZaldaDor.Logic.WaitingRoomHelper.RequestChangeDanceScene(SceneID, false);
                }
                gameObject.SetActive(false);
                break;
            case "btnClose":
                gameObject.SetActive(false);
                break;
            case "btnLastScene":
                gameObject.GetComponent<DMCDCirculateScrollView>().MoveOneTick(true);
                break;
            case "btnNextScene":
                gameObject.GetComponent<DMCDCirculateScrollView>().MoveOneTick(false);
                break;
        }
    }
}
