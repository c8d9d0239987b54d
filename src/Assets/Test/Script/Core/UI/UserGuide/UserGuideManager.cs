using System.Collections.Generic;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;

// The newbie guide, on the lasting "UserGuide" object that logoState makes. CUserGuideHelp reads
// text/userguide: the steps (id -> sub-steps by index) and the functions each role level opens.
// The server keeps the steps done in "NewbieGuideStep" (bit id-1). A window's UserGuideCheckStep
// calls CheckStep(id, index) when it shows; the guide then darkens the screen, points the arrow
// and shows the tip. A click on the guide ("OnClickGuide") clicks the guided object (clickPath
// under the UI camera) after its delay and moves the step on by indexadd.
public class UserGuideManager : MonoBehaviour
{
    public static UserGuideManager Instance;

    public GameObject m_BG;
    public Transform m_Arrow;
    public UILabel m_Text;

    private Dictionary<int, List<UserGuideStepData>> m_StepDataDic = new Dictionary<int, List<UserGuideStepData>>();
    private Dictionary<int, List<string>> m_LevelOpenData = new Dictionary<int, List<string>>();
    private Dictionary<int, int> m_StepIndex = new Dictionary<int, int>();     //step id -> index shown next
    private int m_StepCount = 0;
    private int m_DoneMask = -1;
    private int m_CurStep = -1;
    private UserGuideStepData m_CurData;
    private string m_ClickPath;
    private float m_ClickTime = -1f;
    private bool m_LevelUp = false;

    void Awake()
    {
        Instance = this;
        GameObject.DontDestroyOnLoad(gameObject);
        HideBG();
        CUserGuideHelp.GetInstance();
    }

    void OnDestroy()
    {
        if (this == Instance)
        {
            Instance = null;
        }
    }

    void Update()
    {
        if (m_ClickTime >= 0f)
        {
            m_ClickTime -= Time.deltaTime;
            if (m_ClickTime < 0f)
            {
                Camera uiCam = IHelp.GetUICamera();
                Transform target = (null != uiCam && !string.IsNullOrEmpty(m_ClickPath)) ? uiCam.transform.Find(m_ClickPath) : null;
                if (null != target)
                {
                    target.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        if (m_LevelUp)
        {
            m_LevelUp = false;
            CheckLevelOpenData();
        }
    }

    public void SetData(Dictionary<int, List<int>> stepDic, Dictionary<int, List<UserGuideStepData>> stepDataDic)
    {
        m_StepDataDic = stepDataDic ?? new Dictionary<int, List<UserGuideStepData>>();
    }

    public void SetLevelOpenData(Dictionary<int, List<string>> levelOpenData)
    {
        m_LevelOpenData = levelOpenData ?? new Dictionary<int, List<string>>();
    }

    //The role's "NewbieGuideStep": the number of steps and the bits of those done.
    public void SetStep(int stepCount, int doneMask)
    {
        bool bShownDone = null != m_CurData && IsStepDone(m_CurStep);     // its last sub-step, shown as done
        m_StepCount = stepCount;
        m_DoneMask = doneMask;
        if (null != m_CurData && !bShownDone && IsStepDone(m_CurStep))
        {
            ReSetIndex();
            HideBG();
        }
    }

    public bool CheckOver()
    {
        for (int id = 1; id <= m_StepCount; id++)
        {
            if (!IsStepDone(id) && m_StepDataDic.ContainsKey(id))     //a step text/userguide lacks is never shown
            {
                return false;
            }
        }
        return true;
    }

    //A window of the step shows: guide it if the step is at that index.
    public void CheckStep(int id, int index)
    {
        List<UserGuideStepData> list;
        if (IsStepDone(id) || !m_StepDataDic.TryGetValue(id, out list) || 0 == list.Count)
        {
            return;
        }
        int cur;
        if (!m_StepIndex.TryGetValue(id, out cur))
        {
            cur = list[0].index;
        }
        UserGuideStepData data = (cur == index) ? list.Find(d => d.index == index) : null;
        if (null == data)
        {
            return;
        }
        m_CurStep = id;
        m_CurData = data;
        CMiscHelp.SetActive(m_BG, true);
        if (null != m_Arrow)
        {
            m_Arrow.gameObject.SetActive(true);
            m_Arrow.localPosition = data.arrowPos;
            m_Arrow.localEulerAngles = data.arrowRotation;
        }
        if (null != m_Text)
        {
            m_Text.gameObject.SetActive(true);
            m_Text.text = CTextHelp.GetInstance().GetText(data.text);
            m_Text.transform.localPosition = data.textPos;
        }
        if (data.sendOver)
        {
            m_DoneMask |= 1 << (id - 1);
            CDataArray msg = new CDataArray();
            msg.Push(1071);
            msg.Push(id);
            msg.Flush();
        }
    }

    //The player clicked the guided place.
    void OnClickGuide()
    {
        if (null == m_CurData)
        {
            return;
        }
        UserGuideStepData data = m_CurData;
        m_StepIndex[m_CurStep] = data.index + (data.indexadd > 0 ? data.indexadd : 1);
        HideBG();
        m_ClickPath = data.clickPath;
        m_ClickTime = Mathf.Max(0f, data.clickDelay);
        if (data.findNext)
        {
            CheckStep(m_CurStep, m_StepIndex[m_CurStep]);
        }
    }

    //Where a step goes on after a result (e.g. the PVE won or lost).
    public void SetSpecialIndex(int id, int index)
    {
        m_StepIndex[id] = index;
    }

    //Back to the first sub-step of each step (after the link was lost).
    public void ReSetIndex()
    {
        m_StepIndex.Clear();
        m_CurStep = -1;
    }

    public void HideBG()
    {
        m_CurData = null;
        CMiscHelp.SetActive(m_BG, false);
        CMiscHelp.SetActive(m_Arrow, false);
        CMiscHelp.SetActive(m_Text, false);
    }

    //Shows the functions the role's level has opened and hides the others.
    public void CheckLevelOpenData()
    {
        Camera uiCam = IHelp.GetUICamera();
        if (null == uiCam || null == IHelp.GetMainRole())
        {
            return;
        }
        int level = IHelp.GetMainRole().GetNetProperty().GetInt("Level", 0);
        foreach (KeyValuePair<int, List<string>> pair in m_LevelOpenData)
        {
            for (int i = 0; i < pair.Value.Count; i++)
            {
                Transform fun = uiCam.transform.Find(pair.Value[i]);
                if (null != fun)
                {
                    fun.gameObject.SetActive(pair.Key <= level);
                }
            }
        }
    }

    public void SetLevelUp()
    {
        m_LevelUp = true;
    }

    private bool IsStepDone(int id)
    {
        return id <= 0 || id > 31 || 0 != (m_DoneMask & (1 << (id - 1)));
    }
}
