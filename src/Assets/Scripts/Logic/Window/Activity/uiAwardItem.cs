/*
 * An award entry that numbers itself: its InitAward overload sets up the inherited award display
 * without a callback, then keeps its own index and listener so a click reports that index.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;





public class uiAwardItem : uiActivityAward
{
    public delegate void OnAcceptItem(int itemIndex);

    public UILabel m_uiDesc;

    private int m_curIndex;
    private OnAcceptItem m_listener;

	// Use this for initialization
	void Start()
    {

    }
	
    // Update is called once per frame
    void Update()
    {
        OnFreshIcon();
    }

    private void OnClickItem()
    {
        if (null != m_listener) {
            m_listener(m_curIndex);
        }
    }

    public void InitAward(enumAwardState acceptState, AwardInfo[] awardArr, OnAcceptItem listener, int index)
    {
        // Passes null so the base callback stays unset; clicks go through m_listener instead.
        InitAward(acceptState, awardArr, null);
        m_listener = listener;
        m_curIndex = index;
        if (null != m_uiDesc) {
            // The shown number is one-based, so index 0 is displayed as 1.
            m_uiDesc.text = string.Format(CTextHelp.GetInstance().GetText("Day_Rank_format"), m_curIndex+1);
        }
    }

    private void OnActive()
    {

    }

    private void OnDisactive()
    {

    }
}
