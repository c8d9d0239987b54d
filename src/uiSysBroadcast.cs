/*
 * Runs one scrolling broadcast strip and destroys its GameObject once the text has crossed it.
 * ShowSystemBroadcast sets the text and its colour and resets the elapsed time. RecalPosRange then
 * lays out the clip area, side lights and background between two positions and works out the
 * scroll duration. Update moves the text root left by SYSTEMBROAD_ROLL_SPEED per second; when the
 * duration has passed, it invokes each registered callback once and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiSysBroadcast : MonoBehaviour
{
    /// <summary>
    /// 左侧灯光。
    /// </summary>
    public UISprite m_spriteL;
    /// <summary>
    /// 中间灯光.
    /// </summary>
    public UISprite m_spriteC;
    /// <summary>
    /// 右侧灯光。
    /// </summary>
    public UISprite m_spriteR;

    /// <summary>
    /// 跑马灯控制器
    /// </summary>
    public GameObject m_UICtrlorRoot;
    /// <summary>
    /// 文字
    /// </summary>
    public UILabel m_LabelText;

    /// <summary>
    /// 背景
    /// </summary>
    public UISprite m_bg;

    /// <summary>
    /// 裁剪区域.
    /// </summary>
    public UIPanel m_panel;

    /// <summary>
    /// 滚动时间.
    /// </summary>
    private float m_fTimeLabor;

    /// <summary>
    /// 起始滚动位置.
    /// </summary>
    private float m_fPosStart;

    /// <summary>
    /// 完全滚过整个区域的时候发出消息在.
    /// </summary>
    private List<OnSysBroadcastEnd> m_CallBack;


    public delegate void OnSysBroadcastEnd();

	void Awake () 
    {
        m_bUsBG = false;
        m_fPosStart = 0f;
        // -1 makes the first Update end and destroy the strip, so ShowSystemBroadcast or
        // RecalPosRange must run before it.
        m_fTimeLabor = -1f;
        m_drawSize = Vector2.zero;
	}

    private float m_ElapsedTime;
    private bool m_bUsBG;
    private Vector2 m_drawSize;

    /// <summary>
    /// 显示系统广播
    /// </summary>
    /// <param name="strText">广播的内容</param>
    /// <param name="leftPos">广播的左侧位置</param>
    public void ShowSystemBroadcast(string strText, Vector3 leftPos, Vector3 rightPos, bool bUseBgImage, OnSysBroadcastEnd ptrCallBack)
    {
        m_bUsBG = bUseBgImage;
        m_ElapsedTime = 0f;

        m_drawSize = CChatManager.GetInstance().SelectEmoticons(strText, m_LabelText);
        m_LabelText.color = CSystemBroadCast.GetInstance().IsSystemBroadcastMsg(strText) ? Common.COLOR_SYSTEM_BROADCAST : Common.COLOR_PLAYER_BROADCAST;

        RecalPosRange(leftPos, rightPos, ptrCallBack);
    }


    public void RecalPosRange(Vector3 leftPos, Vector3 rightPos, OnSysBroadcastEnd ptrCallBack)
    {
        if (ptrCallBack != null)
        {
            if (null == m_CallBack)
                m_CallBack = new List<OnSysBroadcastEnd>();
            // Each callback is added at most once, so calling RecalPosRange again with the same
            // one does not make it fire twice.
            if( !m_CallBack.Contains(ptrCallBack) )
                m_CallBack.Add(ptrCallBack);
        }

        float fRateModifier = Mathf.Min(CAppOSHelp.GetRealScaleX(), CAppOSHelp.GetRealScaleY());
        Vector3 middlePos = Vector3.Lerp(leftPos, rightPos, 0.5f);
        transform.localPosition = middlePos;
        float fDif = Mathf.Abs(leftPos.x - rightPos.x);
        float fHeight = 30.0f * fRateModifier;
        m_panel.clipping = UIDrawCall.Clipping.SoftClip;
        m_panel.clipSoftness = Vector2.one;
        m_panel.clipRange = new Vector4(0f, 0f, fDif, fHeight);

        // The text starts at the right edge of the clip area, and the duration covers the area
        // width plus the text width. For example, width 400, text 600, speed 100 and scale 1 give
        // a start of 200 and a duration of 10 s.
        m_fPosStart = 0.5f * fDif / fRateModifier;
        m_fTimeLabor = (m_drawSize.x + fDif) / Common.SYSTEMBROAD_ROLL_SPEED / fRateModifier;
        CMiscHelp.SetObjectScaleX(m_spriteC.gameObject, (fDif + 12.0f) / fRateModifier);
        CMiscHelp.SetObjectPositionX(m_spriteR.gameObject, (0.5f * fDif + 6.0f) / fRateModifier);
        CMiscHelp.SetObjectPositionX(m_spriteL.gameObject, (-0.5f * fDif - 6.0f) / fRateModifier);
        // m_ElapsedTime is not reset here, so a relayout during scrolling keeps the current
        // progress.
        CMiscHelp.SetObjectPositionX(m_UICtrlorRoot, m_fPosStart - Common.SYSTEMBROAD_ROLL_SPEED * m_ElapsedTime);

        if (m_bUsBG)
        {
            m_bg.gameObject.SetActive(true);
            // Cancels the strip's own x offset for the background and widens it to the screen
            // width plus 2.
            CMiscHelp.SetObjectPositionX(m_bg.gameObject, -middlePos.x / fRateModifier);
            m_bg.transform.localScale = new Vector3((Screen.width + 2.0f) / fRateModifier, fHeight, 1.0f);
        }
        else
        {
            m_bg.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        m_ElapsedTime += Time.deltaTime;
        if (m_ElapsedTime > m_fTimeLabor)
        {
            if (null != m_CallBack)
            {
                for (int i = 0; i < m_CallBack.Count; ++i)
                {
                    if (null != m_CallBack[i])
                    {
                        m_CallBack[i].Invoke();
                    }
                }
                // The list is emptied and dropped after one run, so the callbacks fire once per
                // strip.
                m_CallBack.Clear();
                m_CallBack = null;
            }

            Destroy(this.gameObject);
            return;
        }
        else
        {
            CMiscHelp.SetObjectPositionX(m_UICtrlorRoot, m_fPosStart - Common.SYSTEMBROAD_ROLL_SPEED * m_ElapsedTime);
        }
    }
}
