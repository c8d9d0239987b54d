/*
 * A lazily created single instance backs the member page window: construction registers two atlas
 * materials with the base window, GetWndPageID ties it to the member page, and InitUI only passes
 * on the base result. Everything else is plain state that other code reads and writes through
 * properties, with no checks or side effects.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Net;
using UnityEngine;

public class MemberManager : ZaldaDor.Logic.CSimpleDelayBindWndBase
{
    private int mLeftTime = 0;
    private int mUpdateTime = 0;
    private int mGetState = 0;

    /// <summary>
    /// Comma-separated default of three values; Price hands it out unparsed.
    /// </summary>
    private string mPrice = "15,60,90";

    private static MemberManager s_Instance = null;
    private MemberManager()
        : base()
    {
        PushAtlasMat("ui/VIP/mat/ALLVIP");
        PushAtlasMat("ui/VIP/mat/ALLVIPNR");
    }


    /// <summary>
    /// The first call creates the instance; every later call returns that same object.
    /// </summary>
    public static MemberManager GetInstance()
    {
        if (s_Instance != null)
        {
            return s_Instance;
        }
        s_Instance = new MemberManager();
        return s_Instance;
    }

    public override ZaldaDor.Logic.enumPersonPage GetWndPageID()
    {
        return ZaldaDor.Logic.enumPersonPage.PersonPage_Member;
    }


    public bool IfActive()
    {
        return (null != GetUI() && GetUI().activeSelf);
    }

    public override GameObject InitUI()
    {
        GameObject tmpUI = (GameObject)base.InitUI();
        if (null == tmpUI)
        {
            return null;
        }
     
        return tmpUI;
    }
    public override void DestroyUI()
    {
        base.DestroyUI();
    }

    /// <summary>
    /// Starts true; only the Changed setter alters it.
    /// </summary>
    private bool mDataChanged = true;
    public bool Changed
    {
        get { return mDataChanged; }
        set { mDataChanged = value; }

    }
    public int LeftTime
    {
        get { return mLeftTime; }
        set { mLeftTime = value; }
    }
    public string Price
    {
        get { return mPrice; }
        set { mPrice = value; }
    }
	public int UpdateTime
    {
        get { return mUpdateTime; }
        set { mUpdateTime = value; }
    }
    public int GetState
    {
        get { return mGetState; }
        set { mGetState = value; }
    }

}
