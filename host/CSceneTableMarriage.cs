// The marriage and couple pages (jobs 20, 21), read off their scripts: the marriage list (40, uiMarryList), the
// wedding room's candies (41, uiCandies) and blessings (42, uiMarryBless), the love history (36, uiLoveHis), the
// couple card (34, uiCouples) and the love confession (32, uiProfess), made by their managers from text/uiPageCfg.
// In the wedding room ("marriage") the ceremony's storyboard ends by its clock (CHostStoryBoard) and the room's
// way back to the lobby (uiMarryRoomReturn) waits on its quit button; the waiting room's UI camera has the
// UICamera the confession switches off and on. Nothing is drawn, so the labels that change are printed.
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// This registers six page builders and two scene hooks: one for the wedding room and one
        /// for the waiting room.
        /// </summary>
        static partial void AddMarriagePrefabs()
        {
            s_Prefabs["ui/MarriageSystem/marryRoom/Wnd_MarryList"] = BuildMarryList;
            s_Prefabs["ui/MarriageSystem/marryRoom/Wnd_MarryCandy"] = BuildMarryCandy;
            s_Prefabs["ui/MarriageSystem/marryRoom/Wnd_MarryBless"] = BuildMarryBless;
            s_Prefabs["ui/MarriageSystem/couples/Wnd_LoveHis"] = BuildLoveHis;
            s_Prefabs["ui/MarriageSystem/couples/Wnd_Couples"] = BuildCouples;
            s_Prefabs["ui/Marry/Wnd_Profess"] = BuildProfess;
            AddToScene("marriage", () =>
            {
                // The hook looks up the ceremony's controller on LogicRoot and adds the host-only
                // parts to its StoryBoard object.
                CMarriageCtrl ctrl = GameObject.Find("LogicRoot").GetComponent<CMarriageCtrl>();
                // The three IDs and the three labels pair up by index: "1" with Talk1, and so on.
                uiInitMarrayTalk talk = ctrl.StoryBoard.AddComponent<uiInitMarrayTalk>();
                talk.m_TalkLabelID = new string[] { "1", "2", "3" };
                talk.m_TalkLabel = new UILabel[] { NewWidget<UILabel>("Talk1", ctrl.StoryBoard), NewWidget<UILabel>("Talk2", ctrl.StoryBoard), NewWidget<UILabel>("Talk3", ctrl.StoryBoard) };
                // CHostStoryBoard shares the same label array, so it prints whatever text
                // uiInitMarrayTalk puts into those labels.
                ctrl.StoryBoard.AddComponent<CHostStoryBoard>().m_Talk = talk.m_TalkLabel;
                // The quit button is found by name anywhere in the scene, so its name must be
                // unique there.
                GameObject.Find("BtnQuitMarry").AddComponent<uiMarryRoomReturn>();
                uiMarryRoom room = GameObject.Find("Wnd_WaittingMarriage").GetComponent<uiMarryRoom>();
                // The room's id, both names and the viewer count are the labels watched here.
                LogLabels(room.m_uiMainMarryRoom, room.mLabelRoomId, room.mLabelName1, room.mLabelName2, room.mLabelLookNum);
            });
            // The UICamera added here is the one the confession switches off and on.
            AddToScene("waitingRoom", () => GameObject.Find("UI Root (2D)/Camera").AddComponent<UICamera>());
        }

        // 婚礼列表: 婚礼列表 (BtnMarryList) 与祝福排行 (BtnBlessList) 两页, 求婚 (BtnApply); 一行三个婚礼 (Cell0..Cell2:
        // 点它 OnClickThis, 再 BtnLook 进去或 BtnBlessRoom 祝福)
        private static GameObject BuildMarryList()
        {
            GameObject root = new GameObject("Wnd_MarryList");
            // Under Unity, a component added to an inactive object gets Awake only once the object
            // is activated. Keeping root off until the end lets uiMarryList start with every field
            // set.
            root.SetActive(false);
            uiMarryList wnd = root.AddComponent<uiMarryList>();
            wnd.mBtnList = NewButton("BtnMarryList", root, root, "OnClickMarryList");
            wnd.mBtnBless = NewButton("BtnBlessList", root, root, "OnClickBlessList");
            // Both tabs get the same pair of children, named a and b.
            foreach (GameObject tab in new[] { wnd.mBtnList, wnd.mBtnBless })
            {
                NewObj("a", tab);
                NewObj("b", tab);
            }
            wnd.mBtnApply = NewButton("BtnApply", root, root, "OnClickApply");
            NewButton("BtnMarryHelp", root, root, "OnClickHelp");
            wnd.mContainerMarryList = NewObj("MarryContainer", root);
            wnd.mContainerBlessList = NewObj("BlessContainer", root);
            // The marriage list is the tab on show at first, so the blessing container starts
            // hidden.
            wnd.mContainerBlessList.SetActive(false);

            // The row template holds three cells, so each list row shows three weddings side by
            // side.
            GameObject row = new GameObject("MarryRow");
            MarryListCell cell = row.AddComponent<MarryListCell>();
            GameObject[] cells = new GameObject[3];
            for (int i = 0; i < 3; ++i)
            {
                cells[i] = NewButton("Cell" + i, row, null, "OnClickThis");
                MarryListCellItem item = cells[i].AddComponent<MarryListCellItem>();
                item.mNo1 = NewWidget<UISprite>("No1", cells[i]);
                item.mNo2 = NewWidget<UISprite>("No2", cells[i]);
                item.mNo3 = NewWidget<UISprite>("No3", cells[i]);
                item.mNo4 = NewWidget<UISprite>("No4", cells[i]);
                item.mLabelTime = NewWidget<UILabel>("Time", cells[i]);
                item.mLabelING = NewObj("ING", cells[i]);
                item.mTexture1 = NewWidget<UITexture>("Photo1", cells[i]);
                item.mTexture2 = NewWidget<UITexture>("Photo2", cells[i]);
                item.mLabelName1 = NewWidget<UILabel>("Name1", cells[i]);
                item.mLabelName2 = NewWidget<UILabel>("Name2", cells[i]);
                item.mLabelLookNum = NewWidget<UILabel>("LookNum", cells[i]);
                item.mVip1 = NewWidget<UISprite>("Vip1", cells[i]);
                item.mVip2 = NewWidget<UISprite>("Vip2", cells[i]);
                item.mBtnBless = NewButton("BtnBlessRoom", cells[i], cells[i], "OnClickBless");
                item.mBtnLook = NewButton("BtnLook", cells[i], cells[i], "OnClickGetIn");
                item.mBG = NewObj("BG", cells[i]);
                item.mBGMine = NewObj("BGMine", cells[i]);
                // This runs last, once every field of the item is filled in.
                item.HideAllBtns();
                LogLabels(cells[i], item.mLabelName1, item.mLabelName2, item.mLabelLookNum, item.mLabelTime);
            }
            // Cells 0 to 2 map to mCell1 to mCell3 in order.
            cell.mCell1 = cells[0];
            cell.mCell2 = cells[1];
            cell.mCell3 = cells[2];
            // The row stays outside the window; NewRowList gets it as the template for the list
            // under the marriage container.
            wnd.mDMListViewMarry = NewRowList("MarryList", wnd.mContainerMarryList, row);

            GameObject blessRow = new GameObject("BlessRow");
            BlessListCell bless = blessRow.AddComponent<BlessListCell>();
            // Ranks 1 to 3 use the single No123 sprite. From rank 4 on, No4 shows three digit
            // sprites.
            bless.mSpriteNo123 = NewWidget<UISprite>("No123", blessRow);
            bless.m4 = NewObj("No4", blessRow);
            bless.m4_1 = NewWidget<UISprite>("Digit1", bless.m4);
            bless.m4_2 = NewWidget<UISprite>("Digit2", bless.m4);
            bless.m4_3 = NewWidget<UISprite>("Digit3", bless.m4);
            bless.mLabel1 = NewWidget<UILabel>("Name1", blessRow);
            bless.mVip1 = NewWidget<UISprite>("Vip1", blessRow);
            bless.mLabel2 = NewWidget<UILabel>("Name2", blessRow);
            bless.mVip2 = NewWidget<UISprite>("Vip2", blessRow);
            bless.mLabelBless = NewWidget<UILabel>("Bless", blessRow);
            LogLabels(blessRow, bless.mLabel1, bless.mLabel2, bless.mLabelBless);
            wnd.mDMListViewBless = NewRowList("BlessList", wnd.mContainerBlessList, blessRow);
            root.SetActive(true);
            return root;
        }

        // 婚礼房间的喜糖: 剩下的个数, 点它 (Wnd_MarryCandy OnClick) 拿一颗
        private static GameObject BuildMarryCandy()
        {
            GameObject root = new GameObject("Wnd_MarryCandy");
            // The window is kept off while filled, so uiCandies wakes up with m_LabelNum already
            // set.
            root.SetActive(false);
            uiCandies candies = root.AddComponent<uiCandies>();
            candies.m_LabelNum = NewWidget<UILabel>("Num", root);
            LogLabels(root, candies.m_LabelNum);
            root.SetActive(true);
            return root;
        }

        // 祝福: 小红包 (BtnSmallRed) 或大红包 (BtnBigRed), 个数 (BtnBlessAdd, BtnBlessDel, BtnBlessMax), 送出 (BtnSendBless)
        private static GameObject BuildMarryBless()
        {
            GameObject root = new GameObject("Wnd_MarryBless");
            root.SetActive(false);
            uiMarryBless wnd = root.AddComponent<uiMarryBless>();
            wnd.mLabelName1 = NewWidget<UILabel>("Name1", root);
            wnd.mLabelNum1 = NewWidget<UILabel>("Num1", root);
            wnd.mLabelBless1 = NewWidget<UILabel>("Bless1", root);
            wnd.mTexture1 = NewWidget<UITexture>("Icon1", root);
            wnd.mLabelName2 = NewWidget<UILabel>("Name2", root);
            wnd.mLabelNum2 = NewWidget<UILabel>("Num2", root);
            wnd.mLabelBless2 = NewWidget<UILabel>("Bless2", root);
            wnd.mTexture2 = NewWidget<UITexture>("Icon2", root);
            wnd.m_FormTitleDesc = NewWidget<UILabel>("Title", root);
            wnd.mSmallBG = NewObj("SmallBG", root);
            wnd.mBigBG = NewObj("BigBG", root);
            NewButton("BtnSmallRed", root, root, "OnClickSmall");
            NewButton("BtnBigRed", root, root, "OnClickBig");
            NewButton("BtnCloseBless", root, root, "OnClickCloseBless");
            // Only the two counts are watched on the main view, since they are the labels that
            // change there.
            LogLabels(root, wnd.mLabelNum1, wnd.mLabelNum2);

            // The detail panel starts hidden (see below). Its buttons still target root, so Add,
            // Del, Max and OnClickBless reach uiMarryBless.
            wnd.mDetail = NewObj("BlessDetail", root);
            wnd.mTextureDetail = NewWidget<UITexture>("Icon", wnd.mDetail);
            wnd.mLabelNameDetail = NewWidget<UILabel>("Name", wnd.mDetail);
            wnd.mLabelDes = NewWidget<UILabel>("Desc", wnd.mDetail);
            wnd.mLabelNum = NewWidget<UILabel>("Num", wnd.mDetail);
            wnd.mLabelNumMax = NewWidget<UILabel>("NumMax", wnd.mDetail);
            NewButton("BtnBlessAdd", wnd.mDetail, root, "Add");
            NewButton("BtnBlessDel", wnd.mDetail, root, "Del");
            NewButton("BtnBlessMax", wnd.mDetail, root, "Max");
            NewButton("BtnSendBless", wnd.mDetail, root, "OnClickBless");
            NewButton("BtnCloseDetail", wnd.mDetail, root, "OnClickCloseDetail");
            LogLabels(wnd.mDetail, wnd.mLabelDes);
            wnd.mDetail.SetActive(false);
            root.SetActive(true);
            return root;
        }

        // 爱的足迹: 标题在 "GameObject/Pannel/title", 每条一行, 关闭 (BtnLoveHisClose)
        private static GameObject BuildLoveHis()
        {
            GameObject root = new GameObject("Wnd_LoveHis");
            root.SetActive(false);
            uiLoveHis wnd = root.AddComponent<uiLoveHis>();
            // The title is nested three levels deep to match the path "GameObject/Pannel/title".
            UILabel title = NewWidget<UILabel>("title", NewObj("Pannel", NewObj("GameObject", root)));
            GameObject row = new GameObject("LoveHisRow");
            uiLoveHisItem item = row.AddComponent<uiLoveHisItem>();
            item.mLabel1 = NewWidget<UILabel>("Text", row);
            item.mLabel2 = NewWidget<UILabel>("Time", row);
            // Only the text of each history row is watched, not its time.
            LogLabels(row, item.mLabel1);
            wnd.mDMListView = NewRowList("LoveHisList", root, row);
            NewButton("BtnLoveHisClose", root, root, "OnClickClose");
            LogLabels(root, title);
            root.SetActive(true);
            return root;
        }

        // 情侣名片: 两人的名字与照片, 亲密度 (进度、等级), 爱情树 (BtnLoveTree), 礼物 (BtnCoupleGift, 详情 BtnShowGift),
        // 分手 (BtnRemoveLover)、挽回 (BtnRestoreLover), 爱的足迹 (BtnLoveHis), 返回 (BtnCoupleReturn)
        private static GameObject BuildCouples()
        {
            GameObject root = new GameObject("Wnd_Couples");
            root.SetActive(false);
            uiCouples wnd = root.AddComponent<uiCouples>();
            wnd.mTexture1 = NewWidget<UITexture>("Photo1", root);
            wnd.mTexture2 = NewWidget<UITexture>("Photo2", root);
            wnd.mLabel1Name = NewWidget<UILabel>("Name1", root);
            wnd.mLabel2Name = NewWidget<UILabel>("Name2", root);
            wnd.mSprite1Vip = NewWidget<UISprite>("Vip1", root);
            wnd.mSprite2Vip = NewWidget<UISprite>("Vip2", root);
            wnd.mLoveLevel = NewWidget<UILabel>("LoveLevel", root);
            wnd.mLoveLevelDes = NewWidget<UILabel>("LoveLevelDes", root);
            wnd.mLabelQinmidu = NewWidget<UILabel>("Intimacy", root);
            wnd.mLabelLoveDay = NewWidget<UILabel>("LoveDay", root);
            wnd.mTitleLover = NewObj("TitleLover", root);
            wnd.mTitlePartner = NewObj("TitlePartner", root);
            wnd.mDayLover = NewObj("DayLover", root);
            wnd.mDayPartner = NewObj("DayPartner", root);
            wnd.mLabelPartnerDay = NewWidget<UILabel>("PartnerDay", wnd.mDayPartner);
            wnd.mRemove = NewButton("BtnRemoveLover", root, root, "OnClickRemove");
            wnd.mRestore = NewButton("BtnRestoreLover", root, root, "OnClickRestore");
            // Two labels are called "Timer": one under the restore button, one under Removed.
            // Names are only unique within a parent.
            wnd.mLabelTimer = NewWidget<UILabel>("Timer", wnd.mRestore);
            wnd.mBRemoved = NewObj("Removed", root);
            wnd.mmLabelBTimer = NewWidget<UILabel>("Timer", wnd.mBRemoved);
            wnd.mShuihu = NewButton("BtnLoveTree", root, root, "OnClickTree");
            // The tree and gift buttons each get an Animation, and so does root at the end
            // (mAnim).
            wnd.mShuihu.AddComponent<Animation>();
            wnd.mEffect = NewObj("TreeEffect", root);
            wnd.mLabelProgress = NewWidget<UILabel>("Progress", root);
            wnd.mGift = NewButton("BtnCoupleGift", root, root, "OnClickGift");
            wnd.mGift.AddComponent<Animation>();
            wnd.mGiftLabel = NewObj("GiftLabel", root);
            wnd.mBar = NewObj("Bar", root);
            wnd.mBar1 = NewObj("Bar1", root);
            wnd.mLoveHis = NewButton("BtnLoveHis", root, root, "OnClickLoveHis");
            NewButton("BtnShowGift", root, root, "OnClickShowGift");
            NewButton("BtnCoupleHelp", root, root, "OnClickHelp");
            NewButton("BtnCoupleReturn", root, root, "OnClkReturn");
            NewButton("BtnFruit", root, root, "OnClickFruit");
            wnd.mAnim = root.AddComponent<Animation>();

            wnd.mGiftDetail = NewObj("GiftDetail", root);
            wnd.m_FormGiftTileDesc = NewWidget<UILabel>("Title", wnd.mGiftDetail);
            wnd.mDetailLabel = NewWidget<UILabel>("Notice", wnd.mGiftDetail).gameObject;
            // The detail's BtnOpenGift sends OnClickGift, the same handler as BtnCoupleGift.
            wnd.mDetailBtn = NewButton("BtnOpenGift", wnd.mGiftDetail, root, "OnClickGift");
            wnd.mDetailLabelProgress = NewWidget<UILabel>("Progress", wnd.mGiftDetail);
            wnd.mTextureDetail1 = NewWidget<UITexture>("Icon1", wnd.mGiftDetail);
            wnd.mTextureDetail2 = NewWidget<UITexture>("Icon2", wnd.mGiftDetail);
            wnd.mTextureDetail3 = NewWidget<UITexture>("Icon3", wnd.mGiftDetail);
            wnd.mNum1 = NewWidget<UILabel>("Num1", wnd.mGiftDetail);
            wnd.mNum2 = NewWidget<UILabel>("Num2", wnd.mGiftDetail);
            wnd.mNum3 = NewWidget<UILabel>("Num3", wnd.mGiftDetail);
            NewButton("BtnCloseGift", wnd.mGiftDetail, root, "OnCloseGiftDetail");
            // The gift detail starts hidden, while the rest of the card is visible once root turns
            // on.
            wnd.mGiftDetail.SetActive(false);
            LogLabels(root, wnd.mLabel1Name, wnd.mLabel2Name, wnd.mLabelQinmidu, wnd.mLoveLevelDes, wnd.mLabelLoveDay, wnd.mLabelProgress);
            root.SetActive(true);
            return root;
        }

        // 表白: 表白的人送礼物 (1001..1004), 被表白的人接受 (Btn_Accept) 或拒绝 (Btn_Refuse), 旁人起哄 (2001) 或喝倒彩 (2002)
        private static GameObject BuildProfess()
        {
            GameObject root = new GameObject("Wnd_Profess");
            root.SetActive(false);
            uiProfess wnd = root.AddComponent<uiProfess>();
            wnd.mLabelTo = NewWidget<UILabel>("To", root);
            wnd.mLabelFrom = NewWidget<UILabel>("From", root);
            wnd.mLabelProfessInfo = NewWidget<UILabel>("Info", root);
            wnd.mLabelTimer = NewWidget<UILabel>("Timer", root);
            wnd.mProgress = NewObj("Progress", root);
            wnd.mLeftContainer = NewObj("GiftContainer", root);
            wnd.mTexture1 = NewWidget<UITexture>("Icon1", wnd.mLeftContainer);
            wnd.mTexture2 = NewWidget<UITexture>("Icon2", wnd.mLeftContainer);
            wnd.mTexture3 = NewWidget<UITexture>("Icon3", wnd.mLeftContainer);
            wnd.mTexture4 = NewWidget<UITexture>("Icon4", wnd.mLeftContainer);
            // Every button in this window sends the same OnClickBtn, so they differ only by their
            // names, which are the ProfessType constants.
            foreach (string name in new[] { ProfessType.ProfessType_Mg, ProfessType.ProfessType_Bh, ProfessType.ProfessType_Xs, ProfessType.ProfessType_Sj })
            {
                NewButton(name, wnd.mLeftContainer, root, "OnClickBtn");
            }
            // The cheer container holds the bystanders' two buttons, apart from the four gift
            // buttons on the left.
            wnd.mRightContainer = NewObj("CheerContainer", root);
            NewButton(ProfessType.ProfessType_OtherAccept, wnd.mRightContainer, root, "OnClickBtn");
            NewButton(ProfessType.ProfessType_OtherRefuse, wnd.mRightContainer, root, "OnClickBtn");
            wnd.mBtnAccept = NewButton(ProfessType.ProfessType_Accept, root, root, "OnClickBtn");
            wnd.mBtnRefuse = NewButton(ProfessType.ProfessType_Refuse, root, root, "OnClickBtn");
            wnd.mBtnClose = NewButton(ProfessType.ProfessType_Close, root, root, "OnClickBtn");
            GameObject row = new GameObject("ProfessRow");
            NewWidget<UILabel>("Text", row);
            // The row has no UILabel of its own, so GetComponentInChildren returns its one Text
            // label.
            LogLabels(row, row.GetComponentInChildren<UILabel>());
            wnd.mDMListView = NewRowList("ProfessList", root, row);
            LogLabels(root, wnd.mLabelProfessInfo);
            root.SetActive(true);
            return root;
        }
    }

    // 婚礼的剧情 (StoryBoard): Unity 里是一段动画, 放完时把 OnStoryBoardEnd 交给 LogicRoot 的 CMarriageCtrl;
    // 这里不画, 按剧情的时长计时, 到了就送 OnStoryBoardEnd, 并打印剧情里的对白
    public class CHostStoryBoard : MonoBehaviour
    {
        /// <summary>
        /// The ceremony's running time in seconds, counted with no animation behind it.
        /// </summary>
        public const float LENGTH = 6f;
        public UILabel[] m_Talk;
        /// <summary>
        /// m_Time holds the seconds since the storyboard was last enabled.
        /// </summary>
        private float m_Time;

        void OnEnable()
        {
            // The clock resets on every enable, so showing the storyboard again starts a fresh six
            // seconds.
            m_Time = 0f;
            Debug.Log("screen: wedding storyboard: " + string.Join(" / ", System.Array.ConvertAll(m_Talk, l => l.text)));
        }

        void Update()
        {
            m_Time += Time.deltaTime;
            // The clock adds up deltaTime. At 0.02 s per frame the end comes around frame 300.
            if (LENGTH <= m_Time)
            {
                Debug.Log("screen: wedding storyboard ends");
                // CMarriageCtrl sits on LogicRoot, the parent of StoryBoard. SendMessage uses
                // RequireReceiver by default, so it logs an error if the parent has no
                // OnStoryBoardEnd.
                transform.parent.SendMessage("OnStoryBoardEnd");
            }
        }
    }
}
