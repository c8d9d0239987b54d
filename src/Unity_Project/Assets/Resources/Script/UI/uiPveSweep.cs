/*
 * Drives the panel for sweeping a PVE stage once or five times. Init compares the "Tili" energy
 * with the per-sweep cost, and the count of prop 10005 with 1 or 5. It stores one flag per option
 * and colors each label with sweep_1 or sweep_2. The click handlers read those flags: short energy
 * opens the energy page, short cards show a hint, and otherwise the panel hides, records the sweep
 * type and sends a request. ShowSweepDetail reveals reward icons one by one and logs each load
 * result in mStateDic, which Update uses to retry icons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZaldaDor.Logic;
using ZaldaDor;
using ZaldaDor.Framework.Misc;


public class uiPveSweep : MonoBehaviour
{
    public UILabel mLabelEnergy1;
    public UILabel mLabelEnergy2;
    public UILabel mLabelCard1;
    public UILabel mLabelCard2;

    public GameObject mSweepContainer;


    //扫荡详情
    public GameObject mSweepDetailContainer;
    public UILabel mLabelEnergyDetail;
    public UILabel mLabelCardDetail;

    public GameObject mRewardOne;
    public GameObject[] mRewardOneIcons;
    public GameObject mRewardFive;
    public GameObject[] mRewardFiveIcons;

    public GameObject mDetailCloseAndAgain;


    /// <summary>
    /// Whether the one- and five-sweep options are affordable by energy and by cards. Init sets all
    /// four, OnOnceAgain resets the energy ones, and the click handlers check them.
    /// </summary>
    bool mEnergyOne;
    bool mEnergyFive;
    bool mCardOne;
    bool mCardFive;


    /// <summary>
    /// Original local positions of mRewardOneIcons by index, saved in Start. Each single-sweep
    /// reveal starts from these positions instead of adding its offset to the previous one.
    /// </summary>
    Dictionary<int, Vector3> mPos;

    /// <summary>
    /// One "id_True" or "id_False" entry per shown icon, in icon order, saying whether its texture
    /// loaded; Update retries the False ones.
    /// </summary>
    List<string> mStateDic;

    /// <summary>
    /// Energy at the last Init. -1 differs from any non-negative energy, so the first Update runs
    /// Init.
    /// </summary>
    int mEnergyMaxOld = -1;

	void Start ()
    {
        mEnergyOne = false;
        mEnergyFive = false;
        mCardOne = false;
        mCardFive = false;


        mStateDic = new List<string>();

        mPos = new Dictionary<int, Vector3>();
        for (int i = 0; i < mRewardOneIcons.Length;i++ )
        {
            mPos.Add(i, mRewardOneIcons[i].transform.localPosition);
        }
	}


    void Init()
    {
        int needEnergyOne = PveSweepManager.GetInstance().GetSweepEnergy(); //1次消耗几点体力
        int ownEngery = IHelp.GetMainRole().GetNetProperty().GetInt("Tili", 0);

        mEnergyMaxOld = ownEngery;

       

        //体力1
        mLabelEnergy1.text = needEnergyOne.ToString();
        

        if (needEnergyOne <= ownEngery)
        {
            mEnergyOne = true;
            mLabelEnergy1.color = NGUITools.ParseColor(ColorMap.GetColorValue("sweep_1"), 0);
        }
        else
        {
            mEnergyOne = false;
            mLabelEnergy1.color = NGUITools.ParseColor(ColorMap.GetColorValue("sweep_2"), 0);
        }


        //5次消耗多少体力
        mLabelEnergy2.text = (needEnergyOne * 5).ToString();
        if (needEnergyOne * 5 <= ownEngery)
        {
            mEnergyFive = true;
            mLabelEnergy2.color = NGUITools.ParseColor(ColorMap.GetColorValue("sweep_1"), 0);
        }
        else
        {
            mEnergyFive = false;
            mLabelEnergy2.color = NGUITools.ParseColor(ColorMap.GetColorValue("sweep_2"), 0);
        }



        int ownCardAmount = CPropManager.GetInstance().GetPropAmount(10005);
        // Card labels read owned/needed, e.g. "3/1" and "3/5", so 3 cards allow one sweep but not
        // five.
        mLabelCard1.text = ownCardAmount + "/1";
        if (ownCardAmount >= 1)
        {
            mCardOne = true;
            mLabelCard1.color = NGUITools.ParseColor(ColorMap.GetColorValue("sweep_1"), 0);
        }
        else
        {
            mCardOne = false;
            mLabelCard1.color = NGUITools.ParseColor(ColorMap.GetColorValue("sweep_2"), 0);
        }

        mLabelCard2.text = ownCardAmount + "/5";
        if (ownCardAmount >= 5)
        {
            mCardFive = true;
            mLabelCard2.color = NGUITools.ParseColor(ColorMap.GetColorValue("sweep_1"), 0);
        }
        else
        {
            mCardFive = false;
            mLabelCard2.color = NGUITools.ParseColor(ColorMap.GetColorValue("sweep_2"), 0);
        }

    }

    /// <summary>
    /// Energy is checked before cards, so when both are short only the energy page opens.
    /// </summary>
    void OnClickOne()
    {
        if (!mEnergyOne)
        {
            CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_EnergyValue, true);
            return;
        }
        if (!mCardOne)
        {
            string strError = CTextHelp.GetInstance().GetText("pve_sweep_carderror");
            CMsgManager.GetInstance().PushHint(strError, true);
            return;
        }

        HideSweepContainer();
        PveSweepManager.GetInstance().SetSweepType(enumSweep.Sweep_One);
        int stageID = PveSweepManager.GetInstance().GetStageId();
        PveSweepManager.GetInstance().RequestSweep(stageID, 1);
    }

    void HideAllBox()
    {
        mRewardOne.SetActive(false);
        for (int i = 0; i < mRewardOneIcons.Length;i++ )
        {
            mRewardOneIcons[i].SetActive(false);
        }

        mRewardFive.SetActive(false);
        for (int i = 0; i < mRewardFiveIcons.Length; i++)
        {
            mRewardFiveIcons[i].SetActive(false);
        }
    }

    /// <summary>
    /// Repeats the last sweep type. It refreshes only the energy flags and mEnergyMaxOld, hides all
    /// reward boxes, then goes through the same click handler and its checks.
    /// </summary>
    void OnOnceAgain()
    {
        int needEnergyOne = PveSweepManager.GetInstance().GetSweepEnergy(); //1次消耗几点体力
        int ownEngery = IHelp.GetMainRole().GetNetProperty().GetInt("Tili", 0);

        mEnergyMaxOld = ownEngery;

    

        if (needEnergyOne <= ownEngery)
        {
            mEnergyOne = true;
        }
        else
        {
            mEnergyOne = false;
        }

        if (needEnergyOne * 5 <= ownEngery)
        {
            mEnergyFive = true;
        }
        else
        {
            mEnergyFive = false;
        }

        enumSweep type = PveSweepManager.GetInstance().GetSweepType();
        HideAllBox();
        if (type == enumSweep.Sweep_One)
        {
            OnClickOne();
        }
        else
        {
            OnClickFive();
        }
    }

    public void HideSweepContainer()
    {
        mSweepContainer.SetActive(false);
    }

    public void ShowSweepDetail(List<string> data)
    {
        // Old load results are dropped before the new reveal, so Update never retries icons from a
        // previous sweep.
        mStateDic.Clear();
        StartCoroutine(IShowSweepDetail(data));
    }

    IEnumerator IShowSweepDetail(List<string> data)
    {
        mSweepDetailContainer.SetActive(true);
        enumSweep sweepType = PveSweepManager.GetInstance().GetSweepType();
        GameObject []showIcons = null;

        if (sweepType == enumSweep.Sweep_One)
        {
            mRewardOne.SetActive(true);
            mRewardFive.SetActive(false);
            showIcons = mRewardOneIcons;
        }
        else
        {
            mRewardOne.SetActive(false);
            mRewardFive.SetActive(true);
            showIcons = mRewardFiveIcons;
        }


        float offset = 0;
        float delay = 0.5f;
        // For a single sweep the icons first return to their saved positions; then 1 reward shifts
        // 150 right, 2 rewards shift 75, and more rewards do not shift. Five-sweep reveals keep
        // offset 0 and step every 0.2 s instead of 0.5 s.
        if (PveSweepManager.GetInstance().GetSweepType() == enumSweep.Sweep_One)
        {
            for (int i = 0; i < mRewardOneIcons.Length; i++)
            {
                mRewardOneIcons[i].transform.localPosition = mPos[i];
            }

            if (data.Count == 1)
            {
                offset = 150;
            }
            else if (data.Count == 2)
            {
                offset = 75;
            }
        }
        else
        {
            delay = 0.2f;

        }

        for (int i = 0; i < data.Count; i++)
        {
            // Rewards beyond the available icons are skipped before the wait, so they add no
            // delay. Because skips only happen past the last icon, mStateDic index i always
            // matches icon i.
            if (i >= showIcons.Length)
            {
                continue;
            }
            yield return new WaitForSeconds(delay);

            // Each entry is "id_amount"; e.g. "2001_3" shows a count of 3 on the icon for id 2001.
            // A missing part or a non-number throws here and ends the coroutine.
            int id = int.Parse(data[i].Split('_')[0]);
            int num = int.Parse(data[i].Split('_')[1]);
            showIcons[i].SetActive(true);
            showIcons[i].transform.localPosition += new Vector3(offset, 0, 0); 
            showIcons[i].transform.FindChild("count").GetComponent<UILabel>().text = num.ToString();

            string path = CPropManager.GetIconPath(id);
            UITexture txt = showIcons[i].transform.FindChild("iconTexture").GetComponent<UITexture>();
            bool loaded = CMiscHelp.SetTextureIcon(txt, path, new Vector3(110, 110, 1)); 
            mStateDic.Add(id + "_" + loaded.ToString());
        }
        // The close and again buttons appear only after every icon has been revealed.
        mDetailCloseAndAgain.SetActive(true);
    }


    void OnClickFive()
    {
        if (!mEnergyFive)
        {
            CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_EnergyValue, true);
            return;
        }
        if (!mCardFive)
        {
            string strError = CTextHelp.GetInstance().GetText("pve_sweep_carderror");
            CMsgManager.GetInstance().PushHint(strError, true);
            return;
        }

        HideSweepContainer();
        PveSweepManager.GetInstance().SetSweepType(enumSweep.Sweep_Five);
        int stageID = PveSweepManager.GetInstance().GetStageId();
        PveSweepManager.GetInstance().RequestSweep(stageID, 5);

    }

    void OnClickClose()
    {
        PveSweepManager.GetInstance().DestroyUI();
    }

	/// <summary>
	/// Runs Init whenever energy differs from the value at the last Init, then rewrites the detail
	/// labels for the current sweep type every frame. With cost 6 and five sweeps, the label shows
	/// 30 and uses sweep_2 below 30 energy.
	/// </summary>
	void Update ()
    {
        //如果升级 刷新
        int ownEngery = IHelp.GetMainRole().GetNetProperty().GetInt("Tili", 0);
        if (ownEngery != mEnergyMaxOld)
        {
            Init();
        }

        int needEnergyOne = PveSweepManager.GetInstance().GetSweepEnergy(); //1次消耗几点体力
        int ownCardAmount = CPropManager.GetInstance().GetPropAmount(10005);
        enumSweep type = PveSweepManager.GetInstance().GetSweepType();

        int needEngeryInLabel = 1;
        int cardNeedInLabel = 1;

        if (type == enumSweep.Sweep_One)
        {
            mLabelEnergyDetail.text = needEnergyOne.ToString();
            needEngeryInLabel = needEnergyOne;
            mLabelCardDetail.text = ownCardAmount + "/1";
            cardNeedInLabel = 1;
        }
        else
        {
            mLabelEnergyDetail.text = (needEnergyOne * 5).ToString();
            needEngeryInLabel = needEnergyOne * 5;
            mLabelCardDetail.text = ownCardAmount + "/5";
            cardNeedInLabel = 5;
        }

        if (ownEngery >= needEngeryInLabel)
        {
            mLabelEnergyDetail.color = NGUITools.ParseColor(ColorMap.GetColorValue("sweep_1"), 0);
        }
        else
        {
            mLabelEnergyDetail.color = NGUITools.ParseColor(ColorMap.GetColorValue("sweep_2"), 0);
        }
        if (ownCardAmount >= cardNeedInLabel)
        {
            mLabelCardDetail.color = NGUITools.ParseColor(ColorMap.GetColorValue("sweep_1"), 0);
        }
        else
        {
            mLabelCardDetail.color = NGUITools.ParseColor(ColorMap.GetColorValue("sweep_2"), 0);
        }

        // Retries only icons whose last load reported False, using the shop manager's icon path.
        // The new result is recorded so that an icon, once loaded, is not loaded again.
        if (mStateDic.Count > 0)
        {
            GameObject []rectiveRewardIcon = null;
            if (type == enumSweep.Sweep_One)
            {
                rectiveRewardIcon = mRewardOneIcons;
            }
            else
            {
                rectiveRewardIcon = mRewardFiveIcons;
            }
            for (int i = 0; i < mStateDic.Count;i++ )
            {
                string text = mStateDic[i];
                int id = int.Parse(text.Split('_')[0]);
                bool isFinishBuilt = bool.Parse(text.Split('_')[1]);
                
                if (!isFinishBuilt)
                {
                    string paths = CShopManager.GetIconPath(id);
                    bool loadIcon = CMiscHelp.SetTextureIcon(rectiveRewardIcon[i].transform.FindChild("iconTexture").GetComponent<UITexture>(), paths, new Vector3(110, 110, 1)); 
                    mStateDic[i] = id + "_" + loadIcon.ToString();
                }
            }
        }
	}
}
