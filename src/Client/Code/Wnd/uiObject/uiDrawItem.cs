/*
 * Shows one draw panel on the fountain page. OnFreshData takes counts, cooldown and price, writes
 * the paired F and S labels, and decides whether a cooldown countdown runs. Update ticks that
 * countdown and asks CWishFountainMgr for fresh data when it reaches zero. OnPageShow starts a
 * short vertical slide of m_uiRoot and OnClickCallBack toggles it, while IsFree tells callers
 * whether the next single draw costs nothing.
 */
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

public class uiDrawItem : MonoBehaviour
{
    public Transform m_uiRoot;

    public UILabel m_uiFTime;

    public UILabel m_uiFPrice;

    public UILabel m_uiSTime;

    public UILabel m_uiSPrice;

    public UILabel m_uiFameTimes1;

    public UILabel m_uiFameTimes2;

    public UILabel m_tenTotolPrice;

    public UISprite m_uiDiamond;

    /// <summary>
    /// True while the 0.2 s slide is running.
    /// </summary>
    private bool m_bAnim;

    /// <summary>
    /// Slide direction: true lerps y from 420 to 0, false from 0 to 420.
    /// </summary>
    private bool m_bFirst;

    /// <summary>
    /// Seconds elapsed in the slide, unlike RewardWnd's counter, which is in milliseconds.
    /// </summary>
    private float m_bChangeTimeLabor;

    /// <summary>
    /// Remaining cooldown in milliseconds; zero means no cooldown, which IsFree checks.
    /// </summary>
    private long m_leftTime;

    private int m_FreeTotal;

    private int m_curTotal;

    /// <summary>
    /// Set by OnFreshData only when a positive cooldown should be counted down.
    /// </summary>
    private bool m_bChangeTime;

    private string m_orignalFameTimesDesc;

    private void Awake()
    {
        this.m_orignalFameTimesDesc = CTextHelp.GetInstance().GetText("WishFountain_times_to_fameItem");
    }

    private void Start()
    {
        this.m_bAnim = false;
        this.m_bFirst = true;
        this.m_bChangeTime = false;
        this.m_bChangeTimeLabor = 0f;
        this.m_leftTime = 0L;
        this.m_FreeTotal = 0;
        this.m_curTotal = 0;
    }

    private void OnEnable()
    {
        // Raising the shared flag on every enable makes Update rewrite the fame count after the
        // panel is shown again.
        CWishFountainMgr.GetInstance().IsLegendItemTimesChanged = true;
    }

    private void Update()
    {
        this.OnPlayAnim();
        if (this.m_bChangeTime)
        {
            // For example, 3725000 ms left gives 3725 s, shown as 1 h, 2 min, 5 s.
            this.m_leftTime -= (long)(Time.deltaTime * 1000f);
            if (this.m_leftTime > 0L)
            {
                long totalSeconds = this.m_leftTime / 1000L;
                long hours = totalSeconds / 3600L;
                long minutes = totalSeconds / 60L % 60L;
                long seconds = totalSeconds % 60L;
                string text = CTextHelp.GetInstance().GetText("WishFountain_cdTime");
                text = string.Format(text, hours, minutes, seconds);
                this.m_uiFTime.text = text;
                this.m_uiSTime.text = text;
            }
            else
            {
                // Requested once, after which the countdown stops; new values come back through
                // OnFreshData.
                CWishFountainMgr.GetInstance().OnRequestDrawInitData();
                this.m_bChangeTime = false;
            }
        }
        // Only an instance that has both labels clears the flag, so a panel without them leaves it
        // for the other.
        if (CWishFountainMgr.GetInstance().IsLegendItemTimesChanged && null != this.m_uiFameTimes1 && null != this.m_uiFameTimes2)
        {
            CWishFountainMgr.GetInstance().IsLegendItemTimesChanged = false;
            // Draws remaining until the fame item: 100 minus the role's DCashTreviCurIndex,
            // clamped to 0–100, so 37 gives 63 and 130 gives 0.
            int remainingTimes = IHelp.GetMainRole().GetNetProperty().GetInt("DCashTreviCurIndex", 0);
            remainingTimes = 100 - remainingTimes;
            remainingTimes = Mathf.Clamp(remainingTimes, 0, 100);
            string fameTimesDesc = string.Format(this.m_orignalFameTimesDesc, remainingTimes);
            this.m_uiFameTimes1.text = fameTimesDesc;
            this.m_uiFameTimes2.text = fameTimesDesc;
        }
    }

    public void OnPageShow()
    {
        this.m_bAnim = true;
        this.m_bFirst = true;
        // Seeded with one frame's deltaTime so the slide already moves on its first frame.
        this.m_bChangeTimeLabor = Time.deltaTime;
    }

    private void OnPlayAnim()
    {
        if (!this.m_bAnim)
        {
            return;
        }
        float duration = 0.2f;
        this.m_bChangeTimeLabor += Time.deltaTime;
        // For example, 0.1 s elapsed gives progress 0.5 and y 210. Progress is capped at 1, so the
        // root ends exactly at its target.
        float progress = this.m_bChangeTimeLabor / duration;
        if (1f <= progress)
        {
            this.m_bAnim = false;
            this.m_bChangeTimeLabor = -1f;
            progress = 1f;
        }
        float y = -250f;
        if (this.m_bFirst)
        {
            y = Mathf.Lerp(420f, 0f, progress);
        }
        else
        {
            y = Mathf.Lerp(0f, 420f, progress);
        }
        Vector3 localPosition = this.m_uiRoot.localPosition;
        localPosition.y = y;
        this.m_uiRoot.localPosition = localPosition;
    }

    public void OnFreshData(int freeTotal, int curTotal, int cdTime, int diamondTotalPrice, int diamondDiscount)
    {
        this.m_FreeTotal = freeTotal;
        this.m_curTotal = curTotal;
        // cdTime is taken as seconds, so 90 becomes 90000 ms.
        this.m_leftTime = cdTime * 1000;
        this.m_bChangeTime = false;
        // A value of -1 for either argument means no ten-draw price; otherwise 2800 and 8 give
        // 2240.
        if (this.m_tenTotolPrice != null && diamondTotalPrice != -1 && diamondDiscount != -1)
        {
            this.m_tenTotolPrice.text = ((float)diamondTotalPrice * (float)diamondDiscount / 10f).ToString();
        }
        if (this.m_uiDiamond != null)
        {
            if (diamondDiscount >= 10)
            {
                this.m_uiDiamond.gameObject.SetActive(false);
            }
            else
            {
                this.m_uiDiamond.gameObject.SetActive(true);
                this.m_uiDiamond.spriteName = "discount" + diamondDiscount;
            }
        }
        // Multi-free panel. With no draws left it shows the empty text and zeroes the cooldown, so
        // no countdown starts. With draws and no cooldown it shows "current/total", e.g. "3/5", as
        // free. With a cooldown the countdown starts, and Update fills the time labels.
        if (freeTotal > 1)
        {
            if (curTotal == 0)
            {
                this.m_uiFTime.text = CTextHelp.GetInstance().GetText("WishFountain_freeEmpty");
                this.m_uiFPrice.text = CTextHelp.GetInstance().GetText("WishFountain_gold_onePrice");
                this.m_uiSTime.text = CTextHelp.GetInstance().GetText("WishFountain_freeEmpty");
                this.m_uiSPrice.text = CTextHelp.GetInstance().GetText("WishFountain_gold_onePrice");
                this.m_leftTime = 0L;
            }
            else if (this.m_leftTime == 0L)
            {
                this.m_uiFTime.text = string.Format(CTextHelp.GetInstance().GetText("WishFountain_freeNum"), curTotal + "/" + freeTotal);
                this.m_uiFPrice.text = CTextHelp.GetInstance().GetText("WishFountain_Free");
                this.m_uiSTime.text = string.Format(CTextHelp.GetInstance().GetText("WishFountain_freeNum"), curTotal + "/" + freeTotal);
                this.m_uiSPrice.text = CTextHelp.GetInstance().GetText("WishFountain_Free");
            }
            else if (this.m_leftTime > 0L)
            {
                this.m_bChangeTime = true;
                this.m_uiFPrice.text = CTextHelp.GetInstance().GetText("WishFountain_gold_onePrice");
                this.m_uiSPrice.text = CTextHelp.GetInstance().GetText("WishFountain_gold_onePrice");
            }
        }
        else if (freeTotal == 1)
        {
            if (this.m_leftTime == 0L && this.m_curTotal > 0)
            {
                this.m_uiFTime.text = CTextHelp.GetInstance().GetText("WishFountain_diamondFree");
                this.m_uiSTime.text = CTextHelp.GetInstance().GetText("WishFountain_diamondFree");
                this.m_uiFPrice.text = CTextHelp.GetInstance().GetText("WishFountain_Free");
                this.m_uiSPrice.text = CTextHelp.GetInstance().GetText("WishFountain_Free");
            }
            else if (this.m_leftTime > 0L)
            {
                this.m_bChangeTime = true;
                this.m_uiFPrice.text = CTextHelp.GetInstance().GetText("WishFountain_diamond_onePrice");
                this.m_uiSPrice.text = CTextHelp.GetInstance().GetText("WishFountain_diamond_onePrice");
            }
            else
            {
                this.m_uiFTime.text = this.m_leftTime.ToString();
                this.m_uiSTime.text = this.m_leftTime.ToString();
                this.m_uiFPrice.text = CTextHelp.GetInstance().GetText("WishFountain_diamond_onePrice");
                this.m_uiSPrice.text = CTextHelp.GetInstance().GetText("WishFountain_diamond_onePrice");
            }
        }
    }

    /// <summary>
    /// Flips the direction and replays the slide, so successive clicks move the root out and back
    /// in.
    /// </summary>
    public void OnClickCallBack()
    {
        this.m_bAnim = true;
        this.m_bFirst = !this.m_bFirst;
        this.m_bChangeTimeLabor = Time.deltaTime;
    }

    /// <summary>
    /// Free only when a draw is left and there is no cooldown; WishFountainWnd uses this to skip
    /// the confirm box.
    /// </summary>
    public bool IsFree()
    {
        return this.m_curTotal > 0 && this.m_leftTime == 0L;
    }
}
