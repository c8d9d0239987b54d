/*
 * Shows one row of top-list rewards. SetItem resets the row and reads the reward and optional
 * title for a rank type and grade from CTopRewardManager. It lights the matching rank icon and
 * item slots, then ProcessItemInformation splits the title and reward items into pages of at most
 * four entries, kept in _item_information. LoadIcon fills the slots of the current page; while any
 * item icon has no texture it shows a spinning wait texture and returns false, and Update calls it
 * again each frame. OnClickLRBtn keeps _cur_page within 0.._max_page-1, reloads the page and shows
 * an arrow only where another page exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

public class uiTopRewardItem : MonoBehaviour
{
    /// <summary>
    /// One slot entry: either a title (_is_tile true, _item_id holds the title id, count left at 0)
    /// or a reward item with its id and count.
    /// </summary>
    public class ItemInformation
    {
        public  ItemInformation()
        {
            _is_tile      = false;
            _item_id      = 0 ;
            _item_count   = 0 ;
            
        }
        public bool _is_tile = false;               //是否是称号
        public int _item_id  = 0;                   //物品ID
        public int _item_count = 0;                 //物品数量
    }
    public Transform m_RewardRoot = null;           //奖励大的节点

    public GameObject m_BtnLeft   = null;           //左朝向按钮
    public GameObject m_BtnRight  = null;           //右边按钮

    public Transform[] m_ItemRoot = null;           //物品的节点
    public Transform[] m_RankIcons   = null;        //排名        依次为  第一名  第二名  第三名  4~10名  11~100名


    /// <summary>
    /// Stays null until ProcessItemInformation runs, and Update checks that null before polling
    /// LoadIcon.
    /// </summary>
    private   Dictionary<int, List<ItemInformation>> _item_information = null;      // 奖励物   int:内容  page
    private int _rank_type         = 0;
    private int _grade             = 0;
    private bool _is_ready         = false;         // 贴图是否加载完成
    private int _max_page          = 0;
    private int _cur_page          = 0;
    /// <summary>
    /// Slots per page, used both to count pages and to cap each page's list.
    /// </summary>
    private static readonly int MAX_ITEMS_ONE_COLUMN = 4;

    void Update()
    {
        // Polling starts only after SetItem has built the page data and stops once LoadIcon
        // reports every icon on the page found; InitItem clears _is_ready again.
        if (!_is_ready && _item_information != null)
        {
            _is_ready = LoadIcon();
        }
    }
    //
    // 左右点击按钮
    //
    void OnClickLRBtn(GameObject obj)
    {
        // The button is identified by its GameObject name; a click at the first or last page
        // leaves _cur_page unchanged but still reloads and refreshes the arrows.
        if(obj.name == "BtnLeft" && _cur_page != 0)
        {
            Debug.Log("Click Left Button");
            _cur_page--;
        }
        else
        if(obj.name == "BtnRight" && _cur_page < _max_page - 1)
        {
            Debug.Log("Click Right Button");
            _cur_page++;
        }
        LoadIcon();
        // Left arrow only past page 0, right arrow only before the last page; with _max_page 3 and
        // _cur_page 1 both show.
        m_BtnLeft.gameObject.SetActive(_cur_page > 0);
        m_BtnRight.gameObject.SetActive(_cur_page < _max_page - 1);

    }

    //
    // 初始化所有资源都不显示
    //
    public void InitItem()
    {
        _grade           = 0        ;
        _rank_type       = 0        ;
        _max_page        = 0        ;
        _cur_page        = 0        ;

        m_BtnLeft.gameObject.SetActive(false)                                       ;
        m_BtnRight.gameObject.SetActive(false)                                      ;
        m_RewardRoot.gameObject.SetActive(false)                                    ;

        //一次初始化所有节点
        for(int i=0; i<m_ItemRoot.Length; i++)
        {
            m_ItemRoot[i].gameObject.SetActive(false)                               ;
        }
        for(int i=0 ;i<m_RankIcons.Length; i++)
        {
            m_RankIcons[i].gameObject.SetActive(false)                             ;
        }
        // Clearing the flag lets Update poll LoadIcon again once page data exists.
        _is_ready        = false                                                    ;
    }

    //
    // 根据等级显示相应的节点
    //
    public void SetItem(int rank_type, int grade)
    {
        // Resetting first means an early return below leaves the row hidden with no arrows.
        InitItem();
        int resultAmount = CTopRewardManager.GetInstance().GetRewardsCountByGrade(rank_type, grade);
        // A grade with no rewards keeps the whole row hidden.
        if(resultAmount == 0)
        {
            return;
        }

        //获取数据
        CTopRewardManager.TopReward  resultReward = CTopRewardManager.GetInstance().GetRewardsByGrade(rank_type,grade);
        if(resultReward == null)
        {
            return ;
        }
        _rank_type             = rank_type;
        _grade                 = grade    ;
        // The row always opens on the first page.
        _max_page              = _cur_page = 0;

        m_RewardRoot.gameObject.SetActive(true)  ;           //礼包大节点显示

        int     pageAmount      = 0 ;
        // A title, when present, takes one slot, so the page count is the ceiling of total / 4;
        // e.g. 6 items plus a title gives 7, and 7 % 4 = 3, so 7 / 4 + 1 = 2 pages.
        int     totalAmount     = resultAmount + (CTopRewardManager.GetInstance().GetTitlesByGrade(rank_type, grade) != null ? 1 : 0);
        if(totalAmount%MAX_ITEMS_ONE_COLUMN==0)
        {
            pageAmount = totalAmount/MAX_ITEMS_ONE_COLUMN ;
        }
        else
        {
            pageAmount = totalAmount/MAX_ITEMS_ONE_COLUMN +1;
        }
        // Opening on page 0, only the right arrow can lead anywhere.
        if(pageAmount>1)
        {
            m_BtnLeft.gameObject.SetActive(false)   ;
            m_BtnRight.gameObject.SetActive(true)   ;
        }
        else
        {
            m_BtnLeft.gameObject.SetActive(false)   ;
            m_BtnRight.gameObject.SetActive(false)  ;
        }
        int    targetMinRank  = resultReward._min_rank  ;
        int    targetMaxRank  = resultReward._max_rank  ;
        // A single rank 1, 2 or 3 uses icons 0 to 2; a range starting below 10 and ending at 10
        // uses icon 3; a range starting above 10 and ending at 100 uses icon 4; any other range
        // shows no rank icon.
        if(targetMinRank == targetMaxRank)
        {
            if (targetMinRank == 1)
                m_RankIcons[0].gameObject.SetActive(true)   ;
            else if (targetMinRank == 2)
                m_RankIcons[1].gameObject.SetActive(true)   ;
            else if (targetMinRank == 3)
                m_RankIcons[2].gameObject.SetActive(true)   ;
        }
        else if(targetMinRank < 10 && targetMaxRank == 10)
        {
            m_RankIcons[3].gameObject.SetActive(true)   ;
        }
        else if(targetMinRank > 10 && targetMaxRank == 100)
        {
            m_RankIcons[4].gameObject.SetActive(true)   ;
        }

        // One slot per reward item, up to the slot count; LoadIcon later shows exactly the slots
        // of the current page and hides the rest.
        int amount = resultReward._items.Count;
        for(int i=0;i< amount && i < m_ItemRoot.Length;i++)
        {
            m_ItemRoot[i].gameObject.SetActive(true)     ;
        }

        //处理资源信息
        ProcessItemInformation();
        // The result is discarded here; Update keeps calling LoadIcon until it returns true.
        LoadIcon();
    }

    // 资源加载
    private bool LoadIcon()
    {
        // Becomes false when any item texture on the page is not returned, so Update tries again
        // next frame.
        bool result = true;
        List<ItemInformation>   resultInformation   = _item_information[_cur_page];
        // A page with more entries than slots is left undrawn and reported as ready.
        if (resultInformation.Count > m_ItemRoot.Length)
        {
            return true;
        }
        for (int i = 0; i < resultInformation.Count; i ++)
        {
            bool   targetType  = resultInformation[i]._is_tile   ;
            int    targetId    = resultInformation[i]._item_id   ;
            // Title entry: the sprite on child neikuang is named "ch" plus the title level, the UI
            // child's texture path ends in that level, and the Num label is blanked.
            if(targetType)
            {
                Transform[]     resultTrans   = new Transform[2] ;
                resultTrans[0]   = m_ItemRoot[i].transform.FindChild("neikuang")                   ;
                resultTrans[1]   = m_ItemRoot[i].transform.FindChild("UI")                         ;
                CTitleManager.CTitleDesc resultDesc = CTitleManager.GetInstance().GetTitleDescById(targetId);
                if (resultDesc != null && resultTrans[0] != null && resultTrans[1] != null )
                {
                    UISprite resultSprite = resultTrans[0].gameObject.GetComponent<UISprite>();
                    if(resultSprite != null)
                    {
                        string name = "ch" + resultDesc.m_level;
                        resultSprite.spriteName = name;
                        resultSprite.transform.localScale = m_ItemRoot[i].transform.FindChild("neikuang").localScale;
                    }

                    UITexture resultLabel = resultTrans[1].gameObject.GetComponent<UITexture>();
                    if(resultLabel != null)
                    {
                        string path = "Texture/chenghaoICON/cht0" + resultDesc.m_level;
                        Texture2D tex = IResourceManager.GetInstance().GetTexture(path);
                        resultLabel.mainTexture = tex;
                        resultLabel.transform.localScale = m_ItemRoot[i].FindChild("UI").localScale;
                        resultLabel.transform.localEulerAngles = new Vector3(0.0f,0.0f,0.0f);
                    }
                }
                m_ItemRoot[i].gameObject.SetActive(true)                ;
                Transform resultTransform = m_ItemRoot[i].transform.FindChild("Num");
                if(resultTransform != null)
                {
                    UILabel resultLabel   = resultTransform.gameObject.GetComponent<UILabel>();
                    if(resultLabel != null)
                    {
                        resultLabel.text = "";
                    }
                }
            }
            else
            {
                Transform resultTransform = m_ItemRoot[i].transform.FindChild("UI");
                UITexture  resultTexture = (null==resultTransform ? null : resultTransform.gameObject.GetComponent<UITexture>());
                if(null!=resultTexture)
                {
                    string           path = CShopManager.GetIconPath(targetId);
                    // When CreateResource gives no texture, the slot shows the wait texture
                    // instead and result turns false.
                    Texture2D targetTexture = IResourceManager.GetInstance().CreateResource(path, false) as Texture2D;
                    if(null==targetTexture)
                    {
                        result = false;
                        Texture2D reading_tex = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
                        if(null != reading_tex)
                        {
                            resultTexture.mainTexture = reading_tex;
                            float ro = Time.timeSinceLevelLoad;
                            // Angle comes from the fractional part of the seconds since level
                            // load, one full turn per second; e.g. 2.25 s gives 360 - 90 = 270
                            // degrees, and redrawing on each Update retry makes it spin.
                            ro = 360.0f-360.0f*(ro-Mathf.Floor(ro));
                            resultTexture.transform.localEulerAngles = new Vector3(0.0f, 0.0f, ro);
                            // Scale is set to the wait texture's size in pixels.
                            resultTexture.transform.localScale = new Vector3((float)(reading_tex.width), (float)(reading_tex.height), 1.0f);
                            resultTexture.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        resultTexture.mainTexture          = targetTexture;
                        resultTexture.transform.localScale = m_ItemRoot[i].FindChild("UI").localScale;
                        // Clears any rotation left on this texture by the wait spinner.
                        resultTexture.transform.localEulerAngles = new Vector3(0.0f,0.0f,0.0f);
                        resultTexture.gameObject.SetActive(true);
                    }
                    m_ItemRoot[i].gameObject.SetActive(true)                ;
                }
                // Item entries show a count label of "X" followed by the count, e.g. X5.
                Transform resultTransformOne = m_ItemRoot[i].transform.FindChild("Num");
                if(resultTransformOne != null)
                {
                    UILabel resultLabel   = resultTransformOne.gameObject.GetComponent<UILabel>();
                    if(resultLabel != null)
                    {
                        if (resultInformation[i]._is_tile)
                        {
                            resultLabel.text = "";
                        }
                        else
                        {
                            resultLabel.text = "X" + resultInformation[i]._item_count;
                        }
                    }
                }
            }
        }
        // Slots beyond the page's entries are hidden; e.g. a last page with 2 entries hides slots
        // 2 and 3 of four.
        if (resultInformation.Count < m_ItemRoot.Length)
        {
            for(int i= resultInformation.Count; i < m_ItemRoot.Length; i ++)
            {
                m_ItemRoot[i].gameObject.SetActive(false);
            }
        }
        return result;
    }

    //统计出有多少页
    private void ProcessItemInformation()
    {
        //处理物品信息
        _item_information = new Dictionary<int, List<ItemInformation>>();
        // One slot is added for a title before dividing; e.g. 4 items gives 5, so 5 / 4 + 1 = 2
        // pages.
        int resultCount  = CTopRewardManager.GetInstance().GetRewardsCountByGrade(_rank_type,_grade) + 1;
        if(resultCount%MAX_ITEMS_ONE_COLUMN == 0)
        {
            _max_page   =     resultCount/MAX_ITEMS_ONE_COLUMN;
        }
        else
        {
            _max_page   =     resultCount/MAX_ITEMS_ONE_COLUMN + 1;
        }
        // A cursor into the reward item list shared across pages, so each page continues where the
        // previous one stopped.
        int _item_count = 0;
        for (int p =0; p<_max_page ; p++)
        {
            List<ItemInformation> resultItems = new List<ItemInformation>();
            // Page 0 puts the title first, then fills with items up to four entries in total.
            if(p == 0)
            {
                // first page
                CTopRewardManager.TopTitle resultTitle = CTopRewardManager.GetInstance().GetTitlesByGrade(_rank_type, _grade);
                if(resultTitle != null)
                {
                    // add
                    ItemInformation resultInfor = new ItemInformation();
                    resultInfor._item_id         = resultTitle._title_id;
                    resultInfor._is_tile         = true;
                    resultItems.Add(resultInfor);
                }
                CTopRewardManager.TopReward resultReward = CTopRewardManager.GetInstance().GetRewardsByGrade(_rank_type, _grade);
                if(resultReward != null)
                {
                    List<CTopRewardManager.RewardItem> items = resultReward._items;
                    int needAmount = (items.Count < MAX_ITEMS_ONE_COLUMN ? items.Count : MAX_ITEMS_ONE_COLUMN );
                    for(int j=0; j<needAmount; j ++)
                    {
                        ItemInformation reInformation = new ItemInformation();
                        reInformation._item_count     = items[_item_count]._item_count;
                        reInformation._item_id        = items[_item_count++]._item_id;
                        reInformation._is_tile        = false;
                        resultItems.Add(reInformation);
                        // With a title this break stops after three items, so page 0 holds the
                        // title plus three items.
                        if(resultItems.Count == MAX_ITEMS_ONE_COLUMN)
                        {
                            break;
                        }
                    }
                }
                _item_information[p] = resultItems;
            }
            else
            {
                CTopRewardManager.TopReward resultReward = CTopRewardManager.GetInstance().GetRewardsByGrade(_rank_type, _grade);
                if (resultReward != null)
                {
                    List<CTopRewardManager.RewardItem> items = resultReward._items;
                    // Later pages take the remaining items, at most four each; e.g. 9 items with a
                    // title: page 0 takes items 0-2, page 1 items 3-6, page 2 items 7-8.
                    int needAmount = (items.Count - _item_count < MAX_ITEMS_ONE_COLUMN ? items.Count - _item_count : MAX_ITEMS_ONE_COLUMN);
                    for (int j = 0; j < needAmount; j++)
                    {
                        ItemInformation reInformation = new ItemInformation();
                        reInformation._item_count = items[_item_count]._item_count;
                        reInformation._item_id = items[_item_count++]._item_id;
                        reInformation._is_tile = false;
                        resultItems.Add(reInformation);
                        if (resultItems.Count == MAX_ITEMS_ONE_COLUMN)
                        {
                            break;
                        }
                    }
                }
                _item_information[p] = resultItems;
            }
        }
    }
}
