/*
 * Keeps a queue of pending message boxes and shows them one at a time in a single WndMsgBox window
 * under the UI camera. Callers add entries with Push or PushUseTextHelp. Each call to
 * OnTryExecuteHead acts on the head entry: it opens the window for a valid head, or drops a head
 * that Disable has marked invalid. A shown entry ends through OnClkResult, which runs its
 * callback, or through CloseMsgBox, which does not; both pop the head and clear the active flag so
 * the next entry can open. The pivot set through SetPivot is copied into each entry when it is
 * pushed.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor
{
    //MsgBoxControl功能：
    //1.多个地方需要MsgBox,使用队列接受（如HP不足一个人物死亡，此时体力为0技能换装全部无效，需要多个MsgBox处理）；
    //2.规范MsgBox使用流程。

    public class CMsgBoxControl
    {
        //用于多MsgBox的队列数据结构
        class msgBoxData
        {
            public enumMsgBoxType _type;                    //MessageBox类型
            public string _text;                            //MessageText文本
            public OnMsgBoxClkCallBack _callBack;           //回调函数
            public CDataArray _userData;                    //用户参数
            /// <summary>
            /// MsgBoxKey_Count here means the entry has no key. Disable refuses that value, so
            /// entries pushed without a key can't be disabled.
            /// </summary>
            public enumMsgBoxCustomKey _customSearchKey;    //自定义Key
            /// <summary>
            /// Set true on push and cleared only by Disable. Once cleared, OnTryExecuteHead removes
            /// the entry when it reaches the head instead of showing it.
            /// </summary>
            public bool _isValid;                           //是否有效
            /// <summary>
            /// -1 is the default from the constructor and from the shorter Push overloads; the
            /// value is passed unchanged to uiMessageBox.Init.
            /// </summary>
            public float _timeLimit;                        //消息框自动消失的时间
            public string _title;
            /// <summary>
            /// Copied from m_pivot at push time, so a later SetPivot call changes only boxes pushed
            /// after it.
            /// </summary>
            public UIWidget.Pivot _pivot;

            public msgBoxData()
            {
                _timeLimit = -1.0f;
                _title = string.Empty;
                _pivot = UIWidget.Pivot.Center;
            }
        }

        /// <summary>
        /// Set only after uiMessageBox.Init has run for the head entry. While it is true,
        /// OnTryExecuteHead opens nothing new; while it is false, OnClkResult refuses to act.
        /// </summary>
        private bool m_bActive;//true:MessageBoxWindow正在工作;false：相反
        /// <summary>
        /// Only stored here and reported through IsInAnim; no decision in this class reads it.
        /// </summary>
        private bool m_bInAnim;//true:标识MessageBox正处于动画显示；false:反之
        /// <summary>
        /// The head is the entry being shown or the next one to show; new entries join at the tail.
        /// </summary>
        private LinkedList<msgBoxData> m_listAll;//MessageBox队列信息
        private UIWidget.Pivot m_pivot;

        private static CMsgBoxControl s_Instance;

        #region Public Fun
        //Constructor && Destructor
        private CMsgBoxControl() 
        {
            m_bInAnim = false;
            m_bActive = false;

            m_pivot = UIWidget.Pivot.Center;

            m_listAll = new LinkedList<msgBoxData>();
        }
        /// <summary>
        /// Creates the single instance on the first call; the constructor is private, so this is
        /// the only way to obtain one.
        /// </summary>
        public static CMsgBoxControl GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new CMsgBoxControl();
            return s_Instance;
        }

        public bool IsInAnim()
        {
            return m_bInAnim;
        }

        public void AnimBegin()
        {
            m_bInAnim = true;
        }

        public void AinmEnd()
        {
            m_bInAnim = false;
        }

        public UIWidget.Pivot GetPivot()
        {
            return m_pivot;
        }

        public void SetPivot(UIWidget.Pivot curPivot)
        {
            m_pivot = curPivot;
        }

        // 使用 text helper
        public void PushUseTextHelp(enumMsgBoxType type, string itemText, OnMsgBoxClkCallBack callBack, CDataArray userData = null)
        {
            // itemText is a text key resolved through CTextHelp; the resolved string is queued,
            // not the key.
            string text = CTextHelp.GetInstance().GetText(itemText);
            Push(type, text, callBack, userData);
        }
        public void PushUseTextHelp(enumMsgBoxType type, string itemText, OnMsgBoxClkCallBack callBack, CDataArray userData, enumMsgBoxCustomKey customKey)
        {
            string text = CTextHelp.GetInstance().GetText(itemText);
            Push(type, text, callBack, userData, customKey);
        }

        // Push MsgBox
        public void Push(enumMsgBoxType type, string text, OnMsgBoxClkCallBack callBack, CDataArray userData = null)
        {
            // MsgBoxKey_Count marks the entry as having no custom key, and -1 is the default time
            // limit.
            Push(type, text, callBack, userData, enumMsgBoxCustomKey.MsgBoxKey_Count, -1);
        }

        public void Push(enumMsgBoxType type, string text, OnMsgBoxClkCallBack callBack, CDataArray userData, enumMsgBoxCustomKey customKey)
        {
            Push(type, text, callBack, userData, customKey, -1);
        }

        public void Push(enumMsgBoxType type, string text, OnMsgBoxClkCallBack callBack, CDataArray userData, enumMsgBoxCustomKey customKey, float fTimeLimit)
        {
            // The title falls back to the text looked up under "msgbox_title_default".
            Push(type, text, callBack, userData, customKey, fTimeLimit, CTextHelp.GetInstance().GetText("msgbox_title_default"));
        }
        /// <summary>
        /// All the other push overloads end here. The entry is only appended to the list, so
        /// nothing appears until OnTryExecuteHead reaches it.
        /// </summary>
        public void Push(enumMsgBoxType type, string text, OnMsgBoxClkCallBack callBack, CDataArray userData, enumMsgBoxCustomKey customKey, float fTimeLimit, string title)
        {
            msgBoxData item = new msgBoxData();
            item._type = type;
            item._text = text;
            item._callBack = callBack;
            item._userData = userData;
            item._customSearchKey = customKey;
            item._isValid = true;
            item._timeLimit = fTimeLimit;
            item._title = title;
            item._pivot = m_pivot;
            m_listAll.AddLast(item);
        }

        /// <summary>
        /// Marks every queued entry that carries searchKey as invalid and calls its callback at
        /// once with defaultConfirmResult and its user data. The caller gets an answer without the
        /// box being shown. The entries stay in the list until OnTryExecuteHead drops them, one per
        /// call, as each reaches the head.
        /// </summary>
        public void Disable(enumMsgBoxCustomKey searchKey, bool defaultConfirmResult)
        {
            // All keyless entries share MsgBoxKey_Count, so disabling by that value is refused.
            if(searchKey == enumMsgBoxCustomKey.MsgBoxKey_Count)
            {
                return;
            }

            foreach(msgBoxData item in m_listAll)
            {
                if (null == item)
                {
                    continue;
                }

                if (item._customSearchKey == searchKey)
                {
                    item._isValid = false;
                    if(null != item._callBack)
                    {
                        item._callBack(defaultConfirmResult, item._userData);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when it acted on the head, either by opening its window or by discarding it
        /// as invalid. Returns false for an empty queue, a missing UI camera, an already active
        /// box, a WndMsgBox already under the camera, or a prefab without uiMessageBox.
        /// </summary>
        public bool OnTryExecuteHead()
        {
            //队列为空
            if(m_listAll.Count == 0)
            {
                return false;
            }

            //UI Camera Error
            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == uiCamera)
            {
                return false;
            }

            //队列非空
            msgBoxData item = m_listAll.First.Value;
            if (item._isValid)
            {
                //有下一个MsgBox等待执行,但当前MsgBox正在做动画
                if(IsMsgBoxActive())
                {
                    return false;
                }

                //获取UI主窗口
                Transform camChild = uiCamera.transform.Find("WndMsgBox");

                //不存在创建一个,当前存在不做重复创建
                if (null == camChild)
                {
                    //激活UI主窗口
                    float uiDepth = uiCamera.nearClipPlane - 5.0f;
                    GameObject rootPrototype = (GameObject)Resources.Load("Prefab/WndMsgBox");
                    GameObject rootInstance = (GameObject)CMiscHelp.Instantiate(rootPrototype);

                    rootInstance.transform.parent = uiCamera.transform;
                    rootInstance.transform.localPosition = new Vector3(0, 0, uiDepth);
                    rootInstance.transform.localRotation = Quaternion.identity;
                    rootInstance.transform.localScale = Vector3.one;

                    //改名重设置camChild
                    rootInstance.name = "WndMsgBox";
                    camChild = rootInstance.transform;
                }
                else
                {
                    // An existing window means a box is still on screen, so no second one is
                    // created.
                    return false;
                }
                
                uiMessageBox curUI = null != camChild ? camChild.GetComponent<uiMessageBox>() : null;
                if(null == curUI)
                {
                    return false;
                }

                curUI.Init(item._type, item._text, item._timeLimit, item._title, item._pivot);

                // The head stays in place while shown; only OnClkResult or CloseMsgBox removes it.
                m_bActive = true;
            }
            else
            {
                // Disable already ran this entry's callback, so it is dropped without calling the
                // callback again.
                m_listAll.RemoveFirst();
                m_bActive = false;

                //销毁WndMsgBox
                Transform uiInstance = null != uiCamera ? uiCamera.transform.Find("WndMsgBox") : null;
                if (null != uiInstance)
                {
                    GameObject.Destroy(uiInstance.gameObject);
                }
            }

            return true;
        }

        /// <summary>
        /// Removes the head entry and its window without calling its callback. Unlike OnClkResult
        /// it does not check m_bActive, so it also drops a head that was queued but not yet shown.
        /// </summary>
        public void CloseMsgBox()
        {
            //UI Camera Error
            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == uiCamera || 0 == m_listAll.Count)     // 没有消息框可关
            {
                return;
            }

            //销毁WndMsgBox
            m_listAll.RemoveFirst();
            m_bActive = false;

            Transform uiInstance = null != uiCamera ? uiCamera.transform.Find("WndMsgBox") : null;
            if (null != uiInstance)
            {
                GameObject.Destroy(uiInstance.gameObject);
            }
        }

        public bool IsMsgBoxActive()
        {
            return m_bActive;
        }

        //是否直接销毁该msgbox UI
        //true: 由MessageBoxWindow.cs发起的response响应，直接在方法OnMsgBoxResult结束时就销毁，反之
        //当玩家点了MsgBox的确定按钮之后先发送请求到服务器，并等待Server响应，服务器同意之后在由Manager调用MessageBoxWindow响应
        //此时需要销毁MsgboxUI；不同意直接点击UI关闭按钮，清理MsgBox
        public void OnClkResult(bool bConfirmed, bool bDestroyUI)
        {
            // The head must be the entry shown by OnTryExecuteHead, and the list must not be
            // empty.
            if(false == IsMsgBoxActive() || 0 == m_listAll.Count)    //队列头项无效 
            {                                   
                IHelp.GetLogManager().LogConsole("[Error]: Can't Find MsgBox Information!");
                return;
            }

            if(null != m_listAll.First.Value._callBack)
            {
                // The callback runs before the entry is removed and while m_bActive is still true,
                // so an OnTryExecuteHead call made from inside it returns false.
                m_listAll.First.Value._callBack(bConfirmed, m_listAll.First.Value._userData);
            }
            m_listAll.RemoveFirst();
            m_bActive = false;

            if (bDestroyUI)
            {
                //销毁WndMsgBox
                UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
                Transform uiInstance = null != uiCamera ? uiCamera.transform.Find("WndMsgBox") : null;
                if (null != uiInstance)
                {
                    GameObject.Destroy(uiInstance.gameObject);
                }
            }
        }
        #endregion
    }
}
