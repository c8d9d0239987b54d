// The chat windows, read off their scripts: the lobby page Chat (13, uiChatManager on "Wnd_Chat")
// that CDelayBindWndCtrl makes from text/uiPageCfg, its chat bubbles ui/chatHistory/Wnd_ChatMe and
// Wnd_ChatOther (uiChatCell), the emotion atlas ui/chatButton/emoticonsPrefab, the loudspeaker window
// ui/Speaker/Wnd_Speaker (uiSpeaker, its box "Panel/anchorT/box" uiSpeakBox) that logicRegisterUICamera keeps,
// and the system broadcast Prefab/wnd_ZZSysBroadcast (uiSysBroadcast). A list is a DMListView whose row
// template is a switched-off child; its rows are "item0", "item1"... under its "Controler". Nothing is drawn,
// so PrintChat prints each chat line, loudspeaker line and broadcast as it is shown ("screen: ...").
using System.Collections.Generic;
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// Maps each resource path to a builder. Assigning through the indexer replaces any builder
        /// already stored under that path instead of throwing. Both bubble paths share
        /// BuildChatCell and differ only in the root name they pass.
        /// </summary>
        static partial void AddChatPrefabs()
        {
            s_Prefabs["ui/chat/Wnd_Chat"] = BuildChat;
            s_Prefabs["ui/chatHistory/Wnd_ChatMe"] = () => BuildChatCell("Wnd_ChatMe");
            s_Prefabs["ui/chatHistory/Wnd_ChatOther"] = () => BuildChatCell("Wnd_ChatOther");
            s_Prefabs["ui/chatButton/emoticonsPrefab"] = BuildEmoticons;
            s_Prefabs["ui/Speaker/Wnd_Speaker"] = BuildSpeaker;
            s_Prefabs["Prefab/wnd_ZZSysBroadcast"] = BuildSysBroadcast;
        }

        // 表情: Config/emotionCfg 的 index 就是图集里的图名
        private static readonly string[] s_ChatFaces = { "UI_Face_01", "UI_Face_02", "UI_Face_03", "UI_Face_04" };
        /// <summary>
        /// Made on first use by NewChatLabel and then shared by every chat label, so all chat text
        /// across these windows measures against one font object.
        /// </summary>
        private static UIFont s_ChatFont;

        // 有字体的文字 (表情与气泡按字体量宽度, 没有字体就不排文字)
        private static UILabel NewChatLabel(string name, GameObject parent)
        {
            // Unity's overloaded null comparison is also true once the font object has been
            // destroyed, for example together with its scene. In that case a new font object is
            // made instead of keeping a dead reference.
            if (null == s_ChatFont)
            {
                s_ChatFont = new GameObject("ChatFont").AddComponent<UIFont>();
            }
            UILabel label = NewWidget<UILabel>(name, parent);
            label.font = s_ChatFont;
            // Every chat label gets the same fixed line width and scale, so bubbles, loudspeaker
            // lines and broadcast text all lay out the same way.
            label.lineWidth = 300;
            label.transform.localScale = new Vector3(20f, 20f, 1f);
            return label;
        }

        /// <summary>
        /// Builds count sprites named prefix plus index, in order. For example, prefix "Ani" with
        /// count 3 gives Ani0, Ani1 and Ani2. A count of 0 gives an empty array.
        /// </summary>
        private static UISprite[] NewChatSprites(string prefix, GameObject parent, int count)
        {
            UISprite[] sprites = new UISprite[count];
            for (int i = 0; i < count; ++i)
            {
                sprites[i] = NewWidget<UISprite>(prefix + i, parent);
            }
            return sprites;
        }

        // 聊天页: 频道 (btn_ChooseChannel 打开频道表, btn_Selection1..4 选频道), 输入 (Input_Chat, 私聊 Input_Private),
        // 发送 btn_Send, 图片 btn_Picture, 表情 btn_Emoticon 与表情按钮 (以表情名为名), 语音 btn_Voice 与按住说话 btn_Talk,
        // 世界频道号 btn_WorldChannel / Input_Channel / btn_SubmitChannel, 联系人标签与列表 ContactList, 聊天内容 ChatContent
        private static GameObject BuildChat()
        {
            // Nearly every button in this window passes wnd, the object that carries
            // uiChatManager, together with a handler name. Those names have to match methods on
            // that script.
            GameObject wnd = new GameObject("Wnd_Chat");
            uiChatManager chat = wnd.AddComponent<uiChatManager>();
            GameObject main = NewObj("Main", wnd);
            chat.m_SubWndMain = main.transform;
            NewButton("btn_Close", main, wnd, "OnClkClosePage");
            chat.m_SelectedPic = NewWidget<UISprite>("SelectedPic", main);
            NewButton("btn_ChooseChannel", main, wnd, "OnClkChooseChannel");
            // Builds three channel lists, each with its own btn_Selection1 to btn_Selection4,
            // which makes twelve buttons that all send OnClkChangeChannel. A button's name is
            // unique only within its own list.
            chat.m_ListChannel = new GameObject[3];
            for (int i = 0; i < 3; ++i)
            {
                chat.m_ListChannel[i] = NewObj("ChannelList" + i, main);
                for (int j = 1; j <= 4; ++j)
                {
                    NewWidget<UISprite>("Background", NewButton("btn_Selection" + j, chat.m_ListChannel[i], wnd, "OnClkChangeChannel"));
                }
            }

            chat.m_btnVioce = NewButton("btn_Voice", main, wnd, "OnClkVoice");
            // The two input-type sprites, InputType0 and InputType1, sit under the voice button.
            chat.m_InputType = NewChatSprites("InputType", chat.m_btnVioce, 2);
            // 按住说话: 按下 btn_Talk 开始录音, 它换成 btn_Talking, 松开即停 ("btn_Talk OnPress true", "btn_Talking OnPress false")
            GameObject talk = NewButton("btn_Talk", main, wnd, "OnVoiceStartProc");
            talk.GetComponent<UIButtonMessage>().trigger = UIButtonMessage.Trigger.OnPress;
            // Index 0 of m_InputBG is the hold-to-talk button and index 1 is the text background,
            // so code that indexes this array depends on this order.
            chat.m_InputBG = new GameObject[] { talk, NewObj("TextBG", main) };
            chat.m_StartVoiceInput = NewButton("btn_Talking", main, wnd, "OnVoiceStopProc");
            chat.m_StartVoiceInput.GetComponent<UIButtonMessage>().trigger = UIButtonMessage.Trigger.OnRelease;
            GameObject tips = NewObj("VoiceInputTips", main);
            uiVoiceInputTips voiceTips = tips.AddComponent<uiVoiceInputTips>();
            voiceTips.m_TipStartInput = NewObj("TipStart", tips).transform;
            // Three animation frames, Ani0 to Ani2, sit under the start tip. The stop tip and the
            // need-more tip hold only a label each.
            voiceTips.m_AniResources = NewChatSprites("Ani", voiceTips.m_TipStartInput.gameObject, 3);
            voiceTips.m_TipStopInput = NewObj("TipStop", tips).transform;
            voiceTips.m_TipNeedMoreTime = NewObj("TipNeedMore", tips).transform;
            voiceTips.m_StartTip = NewWidget<UILabel>("StartTip", voiceTips.m_TipStartInput.gameObject);
            voiceTips.m_EndTip = NewWidget<UILabel>("EndTip", voiceTips.m_TipStopInput.gameObject);
            voiceTips.m_NeedMore = NewWidget<UILabel>("NeedMore", voiceTips.m_TipNeedMoreTime.gameObject);
            chat.m_VoiceInputTips = tips;

            // The private input is made first, so in both m_InputContent and m_InputLabel index 0
            // is the private input and index 1 is the chat input. The content object is taken as
            // the parent of each returned label.
            UILabel privateInput = NewInput("Input_Private", main);
            UILabel chatInput = NewInput("Input_Chat", main);
            chat.m_InputContent = new GameObject[] { privateInput.transform.parent.gameObject, chatInput.transform.parent.gameObject };
            chat.m_InputLabel = new UILabel[] { privateInput, chatInput };
            chat.m_PrivateName = NewChatLabel("PrivateName", main);
            chat.m_BtnEmoticon = NewButton("btn_Emoticon", main, wnd, "OnClkEmoticon");
            chat.m_ListEmoticon = NewObj("ListEmoticon", main);
            chat.m_PageActiveFlag = new Transform[2];
            chat.m_emotionPages = new GameObject[2];
            // Page i gets the faces at indices i*2 and i*2+1. Page 0 gets UI_Face_01 and
            // UI_Face_02, and page 1 gets UI_Face_03 and UI_Face_04. Two pages of two use exactly
            // the four entries of s_ChatFaces. A shorter array would throw an index error here,
            // and a longer one would leave the extra faces without buttons.
            for (int i = 0; i < 2; ++i)
            {
                chat.m_PageActiveFlag[i] = NewWidget<UISprite>("PageFlag" + i, chat.m_ListEmoticon).transform;
                chat.m_emotionPages[i] = NewObj("EmotionPage" + i, chat.m_ListEmoticon);
                for (int j = i * 2; j < i * 2 + 2; ++j)
                {
                    NewButton(s_ChatFaces[j], chat.m_emotionPages[i], wnd, "ClickEmotionIcon");
                }
            }
            // Send and picture both send OnClkSend. Index 0 of m_SendOrPic is the send background
            // and index 1 is the picture background.
            chat.m_SendOrPic = new UISprite[]
            {
                NewWidget<UISprite>("Background", NewButton("btn_Send", main, wnd, "OnClkSend")),
                NewWidget<UISprite>("Background", NewButton("btn_Picture", main, wnd, "OnClkSend")),
            };
            // The image texture is a child of btn_HideImage, so the shown picture sits inside the
            // button that sends OnHideChatImageProc.
            chat.m_ChatImageContainer = NewWidget<UITexture>("ChatImage", NewButton("btn_HideImage", main, wnd, "OnHideChatImageProc"));

            // 世界频道: 频道名, 人数, 换频道 (输入频道号)
            chat.m_btnChannel = NewButton("btn_WorldChannel", main, wnd, "OnClkShowChannelFrame");
            chat.m_ChannelName = NewWidget<UILabel>("ChannelName", chat.m_btnChannel);
            chat.m_ChannelNumber = NewWidget<UILabel>("ChannelNumber", main);
            chat.m_ChannelSwitch = NewObj("ChannelSwitch", main);
            chat.m_ChannelInput = NewInput("Input_Channel", chat.m_ChannelSwitch);
            NewButton("btn_SubmitChannel", chat.m_ChannelSwitch, wnd, "OnSubmitChannel");
            NewButton("btn_HideChannel", chat.m_ChannelSwitch, wnd, "OnClkHideChannelFrame");
            // The cells and the page buttons pass selection instead of wnd, so OnClickCallback,
            // OnNextPage and OnPrePage are aimed at the uiChannelSelection on that object.
            GameObject selection = NewObj("ChannelSelection", chat.m_ChannelSwitch);
            chat.m_ChannelSelection = selection.AddComponent<uiChannelSelection>();
            chat.m_ChannelSelection.m_cellList = new uiChannelCell[3];
            for (int i = 0; i < 3; ++i)
            {
                GameObject cell = NewButton("ChannelCell" + i, selection, selection, "OnClickCallBack");
                chat.m_ChannelSelection.m_cellList[i] = cell.AddComponent<uiChannelCell>();
                chat.m_ChannelSelection.m_cellList[i].m_channelname = NewWidget<UILabel>("Name", cell);
                chat.m_ChannelSelection.m_cellList[i].m_active = NewObj("Active", cell);
            }
            chat.m_ChannelSelection.m_curChannelID = NewWidget<UILabel>("CurChannel", selection);
            chat.m_ChannelSelection.m_btnNext = NewButton("btn_NextChannels", selection, selection, "OnNextPage").AddComponent<UIButton>();
            chat.m_ChannelSelection.m_btnPre = NewButton("btn_PreChannels", selection, selection, "OnPrePage").AddComponent<UIButton>();
            // The whole channel switcher, including its input and selection cells, starts
            // inactive. It stays hidden until something activates it.
            chat.m_ChannelSwitch.SetActive(false);

            // 联系人: 好友、关注、最近、公会, 行点击即与他私聊
            GameObject contact = NewObj("Contact", wnd);
            chat.m_SubWndContact = contact.transform;
            NewButton("btn_Friend", contact, wnd, "OnClkFriendLabel");
            NewButton("btn_Concern", contact, wnd, "OnClkConcernLabel");
            NewButton("btn_Recent", contact, wnd, "OnClkRecentLabel");
            chat.m_BtnGuildLabel = NewButton("btn_Guild", contact, wnd, "OnClkGuildLabel");
            chat.m_BtnGuildLabel.AddComponent<BoxCollider>();
            chat.m_ActiveState = new GameObject[4];
            chat.m_DisactiveState = new GameObject[4];
            // Four label states, LabelOn0 to LabelOn3 and LabelOff0 to LabelOff3, share the same
            // index in m_ActiveState and m_DisactiveState.
            for (int i = 0; i < 4; ++i)
            {
                chat.m_ActiveState[i] = NewObj("LabelOn" + i, contact);
                chat.m_DisactiveState[i] = NewObj("LabelOff" + i, contact);
            }
            chat.m_UnreadMessageSign = NewWidget<UISprite>("UnreadSign", contact);
            // The contact row is made with no parent because it is only the template handed to
            // NewRowList. Its UIButtonMessage gets a function name here but no target.
            GameObject row = new GameObject("ContactRow");
            row.AddComponent<UIButtonMessage>().functionName = "OnClickedProc";
            uiContactListCell cellContact = row.AddComponent<uiContactListCell>();
            cellContact.m_uiUserPhoto = NewWidget<UITexture>("Photo", row);
            cellContact.m_uiUserName = NewWidget<UILabel>("Name", row);
            cellContact.m_uiVipNumber = NewWidget<UISprite>("Vip", row);
            cellContact.m_uiGuildName = new UILabel[] { NewWidget<UILabel>("Guild", row) };
            cellContact.m_uiMessageCount = NewWidget<UILabel>("Count", row);
            cellContact.m_uiState = NewChatSprites("State", row, 3);
            cellContact.m_uiOnlineState = NewChatSprites("Online", row, 2);
            cellContact.m_uiUnreadTag = NewObj("Unread", row);
            // Per the file header, the list shows copies of this template as item0, item1 and so
            // on under its Controler.
            chat.m_ContactList = NewRowList("ContactList", contact, row);

            // 聊天内容: 每行一个 uiChatCellMgr, 它按说话的人装上 Wnd_ChatMe 或 Wnd_ChatOther
            GameObject area = NewObj("ChatArea", wnd);
            chat.m_SubWndChatArea = area.transform;
            // The bubble row template carries only uiChatCellMgr. The bubble content comes from
            // the cell prefab that the script adds per message.
            GameObject bubbleRow = new GameObject("ChatRow");
            bubbleRow.AddComponent<uiChatCellMgr>();
            chat.m_ChatContent = NewRowList("ChatContent", area, bubbleRow);
            return wnd;
        }

        // 聊天气泡: 头像 (点开名片), 名字, VIP, 时间, 文字, 三套九宫格气泡 (男、女、自己), 语音 (点开播放) 与图片
        private static GameObject BuildChatCell(string name)
        {
            GameObject root = new GameObject(name);
            uiChatCell cell = root.AddComponent<uiChatCell>();
            // The cell's own buttons pass root, the object with uiChatCell, as the message object.
            cell.m_uiUserPhoto = NewWidget<UITexture>("Photo", NewButton("btn_Photo", root, root, "OnHeadPhotoClick"));
            cell.m_uiUserName = NewChatLabel("Name", root);
            cell.m_uiUserVipLevel = NewWidget<UISprite>("Vip", root);
            cell.m_uiDateTime = NewWidget<UILabel>("Time", root);
            cell.m_uiChatContent = NewChatLabel("Content", root);
            // Each of the three bubble styles is a set of nine sprites: BubbleMan0 to BubbleMan8,
            // BubbleWom0 to BubbleWom8, and BubbleSelf0 to BubbleSelf8.
            cell.m_uiBubbleMan = NewChatSprites("BubbleMan", root, 9);
            cell.m_uiBubbleWom = NewChatSprites("BubbleWom", root, 9);
            cell.m_uiBubbleSelf = NewChatSprites("BubbleSelf", root, 9);
            cell.m_uiVoiceRoot = NewButton("btn_VoicePlay", root, root, "OnRequestVoiceDataProc");
            cell.m_uiVoiceRoot.AddComponent<BoxCollider>();
            NewObj("unreadSign", cell.m_uiVoiceRoot);
            cell.m_uiVoiceAnimation = NewObj("VoiceAni", cell.m_uiVoiceRoot);
            cell.m_uiAniResources = NewChatSprites("Ani", cell.m_uiVoiceAnimation, 3);
            cell.m_uiVoiceLength = NewWidget<UILabel>("VoiceLength", cell.m_uiVoiceRoot);
            // The image button sends the same OnRequestVoiceDataProc message as the voice button.
            // Both carry a BoxCollider.
            cell.m_uiImageContainer = NewWidget<UITexture>("Image", NewButton("btn_Image", root, root, "OnRequestVoiceDataProc"));
            cell.m_uiImageContainer.gameObject.AddComponent<BoxCollider>();
            return root;
        }

        // 表情图集: 每个表情一张图 (空白)
        private static GameObject BuildEmoticons()
        {
            // The blank 128 by 128 texture gives the atlas material a main texture.
            UIAtlas atlas = new GameObject("emoticonsPrefab").AddComponent<UIAtlas>();
            atlas.spriteMaterial = new Material((Shader)null) { mainTexture = new Texture2D(128, 128, TextureFormat.ARGB32, false) };
            foreach (string face in s_ChatFaces)
            {
                // Each face covers the same 32 by 32 rectangle at the origin, with inner equal to
                // outer, so there is no border. The sprite names are the s_ChatFaces entries, the
                // same names the emotion buttons use.
                atlas.spriteList.Add(new UIAtlas.Sprite { name = face, outer = new Rect(0f, 0f, 32f, 32f), inner = new Rect(0f, 0f, 32f, 32f) });
            }
            return atlas.gameObject;
        }

        // 小喇叭: uiSpeaker 找 "Panel/anchorT/box" (uiSpeakBox: 头像、名字、内容、VIP, 点它去聊天页)
        private static GameObject BuildSpeaker()
        {
            GameObject wnd = new GameObject("Wnd_Speaker");
            wnd.AddComponent<uiSpeaker>();
            // This nesting produces the path Panel/anchorT/box that uiSpeaker looks up. The box is
            // built with a null message object.
            GameObject box = NewButton("box", NewObj("anchorT", NewObj("Panel", wnd)), null, "OnOpenChat");
            uiSpeakBox speakBox = box.AddComponent<uiSpeakBox>();
            speakBox.m_background = NewWidget<UISprite>("BG", box);
            speakBox.m_headPhoto = NewWidget<UITexture>("Photo", box);
            speakBox.m_userName = NewChatLabel("Name", box);
            speakBox.m_vipLevel = NewWidget<UISprite>("Vip", NewObj("VipRoot", box));
            speakBox.m_contentRoot = NewObj("ContentRoot", box);
            speakBox.m_content = NewChatLabel("Content", speakBox.m_contentRoot);
            // The box starts inactive. PrintChat's GetComponentsInChildren skips inactive objects,
            // so no loudspeaker line prints until the box is shown.
            box.SetActive(false);
            return wnd;
        }

        // 系统广播 (跑马灯): 左中右灯, 滚动的文字, 背景, 裁剪面板
        private static GameObject BuildSysBroadcast()
        {
            GameObject wnd = new GameObject("wnd_ZZSysBroadcast");
            uiSysBroadcast broadcast = wnd.AddComponent<uiSysBroadcast>();
            broadcast.m_panel = NewWidget<UIPanel>("Panel", wnd);
            broadcast.m_spriteL = NewWidget<UISprite>("LightL", wnd);
            broadcast.m_spriteC = NewWidget<UISprite>("LightC", wnd);
            broadcast.m_spriteR = NewWidget<UISprite>("LightR", wnd);
            broadcast.m_bg = NewWidget<UISprite>("BG", wnd);
            // The scrolling text sits under Roll, which is a child of the clipping panel and not
            // of wnd directly.
            broadcast.m_UICtrlorRoot = NewObj("Roll", broadcast.m_panel.gameObject);
            broadcast.m_LabelText = NewChatLabel("Text", broadcast.m_UICtrlorRoot);
            return wnd;
        }

        /// <summary>
        /// Keyed by component instance. Each value is the last line printed for that bubble, box or
        /// broadcast, which stops the same line from printing every frame.
        /// </summary>
        private static readonly Dictionary<Component, string> s_ChatShown = new Dictionary<Component, string>();

        // 文字所示: 标签的字, 或 (有表情时) 它旁边 emotionRoot 下的字与表情 (从上到下、从左到右)
        private static string ChatShownText(UILabel label)
        {
            // Looks for emotionRoot as a sibling of the label. A label with no parent, or with no
            // such sibling, shows its own text.
            Transform root = null != label.transform.parent ? label.transform.parent.Find("emotionRoot") : null;
            if (null == root)
            {
                return label.text;
            }
            // GetComponentsInChildren returns only active transforms, at every depth, and includes
            // root itself, so root is removed. The sort puts higher y first, then lower x. For
            // example, parts at (0,10), (5,0) and (20,10) come out as (0,10), (20,10), (5,0).
            List<Transform> parts = new List<Transform>(root.GetComponentsInChildren<Transform>());
            parts.Remove(root);
            parts.Sort((a, b) => a.localPosition.y != b.localPosition.y ? b.localPosition.y.CompareTo(a.localPosition.y) : a.localPosition.x.CompareTo(b.localPosition.x));
            string text = string.Empty;
            foreach (Transform part in parts)
            {
                UILabel partLabel = part.GetComponent<UILabel>();
                UISprite face = part.GetComponent<UISprite>();
                // A label adds its text and a sprite adds its name in brackets, such as
                // "[UI_Face_01]". A part with both uses only the label, and a part with neither
                // adds nothing.
                text += null != partLabel ? partLabel.text : (null != face ? "[" + face.spriteName + "]" : string.Empty);
            }
            return text;
        }

        private static void PrintChatLine(Component shown, string what)
        {
            string last;
            // The entry is stored before logging, so a line that stays unchanged prints only once
            // per component.
            if (!s_ChatShown.TryGetValue(shown, out last) || last != what)
            {
                s_ChatShown[shown] = what;
                Debug.Log("screen: " + what);
            }
        }

        // 没有画面: 新显示的聊天气泡、小喇叭与系统广播, 打印出来
        public static void PrintChat()
        {
            GameObject uiCamera = GameObject.Find("UI Root (2D)/Camera");
            // Without the UI camera the method returns before pruning, so stale entries stay until
            // a later call finds the camera.
            if (null == uiCamera)
            {
                return;
            }
            // 关掉或没了的, 下次再显示时再打印
            foreach (Component shown in new List<Component>(s_ChatShown.Keys))
            {
                if (null == shown || !shown.gameObject.activeInHierarchy)
                {
                    s_ChatShown.Remove(shown);
                }
            }
            foreach (uiChatCell cell in uiCamera.GetComponentsInChildren<uiChatCell>())
            {
                string text = ChatShownText(cell.m_uiChatContent);
                // Cells with an empty name or empty shown text print nothing and add no entry.
                // Loudspeaker boxes and broadcasts below print even when their text is empty.
                if (!string.IsNullOrEmpty(cell.m_uiUserName.text) && !string.IsNullOrEmpty(text))
                {
                    PrintChatLine(cell, "chat " + cell.m_uiUserName.text + ": " + text);
                }
            }
            foreach (uiSpeakBox box in uiCamera.GetComponentsInChildren<uiSpeakBox>())
            {
                PrintChatLine(box, "loudspeaker " + box.m_userName.text + ": " + ChatShownText(box.m_content));
            }
            foreach (uiSysBroadcast broadcast in uiCamera.GetComponentsInChildren<uiSysBroadcast>())
            {
                PrintChatLine(broadcast, "broadcast " + ChatShownText(broadcast.m_LabelText));
            }
        }
    }
}
