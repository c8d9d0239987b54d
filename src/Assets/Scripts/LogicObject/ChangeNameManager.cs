/*
 * Runs the nickname-change flow as a single shared window manager. ProcessUseChangeNameCard
 * records the server id (-1 when none) and opens the window. SendChangeNameMsg2Server builds the
 * change request, and the static RecieveChangeNameMsgFromServer handles its reply. A separate
 * check path sends a candidate name; if the server rejects it, the check is retried with a random
 * name for the main role's sex until the retry limit. The UI is expected to poll IsNeedRefreshName
 * and IsNeedRefreshUI, then clear each flag with its matching Reset method once it has reacted.
 */
using System;
using ZaldaDor;
using ZaldaDor.Logic;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Net.Protocol;
using ZaldaDor.Framework.Resource;

/// <summary>
/// 修改昵称的功能管理器
/// </summary>
namespace ZaldaDor.Logic
{
    /// <summary>
    /// The constructor registers the atlas path, and InitUI and DestroyUI, inherited from the base,
    /// are used here to open and close the window.
    /// </summary>
    public class CChangeNameManager : CSimpleDelayBindWndBase
    {
        #region Enum (local)

        /// <summary>
        /// This enum holds two unrelated values: an item config id and the retry limit that
        /// ProcessChenckNameResult compares _request_count against.
        /// </summary>
        public enum enumItemID
        {
            Change_name_card = 6, // 修改昵称卡片道具id
            /// <summary>
            /// With a limit of 3, the first rejection counts 1 and the second counts 2, and each
            /// retries; the third counts 3 and stops retrying, so a check is repeated at most
            /// twice.
            /// </summary>
            Max_Request_Number = 3, // 请求次数
        };

        #endregion

        #region Variables (local)

        /// <summary>
        /// 请求管理器的实例对象
        /// </summary>
        static CChangeNameManager s_instance = null;

        /// <summary>
        /// 请求总数
        /// </summary>
        private int _request_count;

        /// <summary>
        /// 照片ID
        /// </summary>
        private int _server_id;

        /// <summary>
        /// 是否需要刷新页面
        /// </summary>
        private bool _is_need_refresh_name;

        /// <summary>
        /// 是否需要刷新修改昵称的页面
        /// </summary>
        private bool _is_need_refresh_change_name;

        /// <summary>
        /// 新名字
        /// </summary>
        private string _new_name;

        #endregion

        #region Constructors (local)

        private CChangeNameManager()
        {
            _request_count = 0;
            // -1 means no server id; IsInPackagePage and SendChangeNameMsg2Server both test for
            // exactly this value.
            _server_id = -1;
            _is_need_refresh_name = false;
            _is_need_refresh_change_name = false;
            _new_name = string.Empty;

            PushAtlasMat("ui/ChangeName/ALLChangeName");
        }

        #endregion

        #region Methods (local)

        /// <summary>
        /// 获取请求管理器的唯一实例
        /// </summary>
        /// <returns></returns>
        public static CChangeNameManager GetInstance()
        {
            // The instance is created on the first call and reused afterwards, so _request_count
            // and the flags carry over between openings of the window.
            if (s_instance == null)
            {
                s_instance = new CChangeNameManager();
            }
            return s_instance;
        }

        /// <summary>
        /// 获取类型值
        /// </summary>
        /// <returns></returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_ChangeName;
        }

        /// <summary>
        /// 是否是修改昵称的卡片
        /// </summary>
        /// <param name="configID"></param>
        /// <returns></returns>
        public static bool IsChangeNameCardItem(int configID)
        {
            return configID == (int)enumItemID.Change_name_card ? true : false;
        }

        /// <summary>
        /// 从背包界面使用时，照片ID不是-1
        /// </summary>
        /// <returns></returns>
        public bool IsInPackagePage()
        {
            // Returns true only after ProcessUseChangeNameCard(int) stored an id other than -1.
            return _server_id == -1 ? false : true;
        }

        /// <summary>
        /// 重置修改昵称标识
        /// </summary>
        public void ResetChangeNameFlag()
        {
            // Clears the server id, the name and the name-refresh flag, but leaves _request_count
            // and _is_need_refresh_change_name for their own reset methods.
            _server_id = -1;
            _is_need_refresh_name = false;
            _new_name = string.Empty;
            DestroyUI();
        }

        /// <summary>
        /// 重置请求的次数
        /// </summary>
        public void ResetRequestCounts()
        {
            _request_count = 0;
        }

        /// <summary>
        /// 设置新的名称
        /// </summary>
        public string NewName
        {
            get { return _new_name; }
            set { _new_name = value; }
        }

        /// <summary>
        /// 是否需要刷新名称
        /// </summary>
        /// <returns></returns>
        public bool IsNeedRefreshName()
        {
            return _is_need_refresh_name;
        }

        /// <summary>
        /// 重置需要刷新名字状态
        /// </summary>
        public void ResetFreshNameState()
        {
            _is_need_refresh_name = false;
        }

        /// <summary>
        /// 是否需要刷新界面
        /// </summary>
        /// <returns></returns>
        public bool IsNeedRefreshUI()
        {
            return _is_need_refresh_change_name;
        }

        /// <summary>
        /// 重置需要刷新界面状态
        /// </summary>
        public void ResetFreshUIState()
        {
            _is_need_refresh_change_name = false;
        }

        /// <summary>
        /// 处理使用改名卡道具
        /// </summary>
        public void ProcessUseChangeNameCard()
        {
            // Passing -1 means the later change request carries only the new name, with no server
            // id.
            ProcessUseChangeNameCard(-1);
        }

        /// <summary>
        /// 处理使用改名卡道具
        /// </summary>
        public void ProcessUseChangeNameCard(int server_id)
        {
            // The id is stored before the window opens, so a SendChangeNameMsg2Server call from
            // that window includes it.
            _server_id = server_id;
            ProcessShowChangeNameWnd();
        }

        /// <summary>
        /// 发送修改昵称的JSON数据
        /// </summary>
        /// <param name="new_name"></param>
        public void SendChangeNameMsg2Server(string new_name)
        {
            // The array holds a leading numeric value, then the new name, then the server id only
            // when one is set; Flush is called after every field has been pushed.
            CDataArray array = new CDataArray();

            array.Push(944);
            array.Push(new_name);

            if (_server_id != -1)
            {
                array.Push(_server_id);
            }

            array.Flush();
        }

        /// <summary>
        /// 在登录成功后，检查name是否被占用（UI层调用检查账号是否被占用后，存入UserCache中）
        ///	在登录界面中，判断昵称是否存在时使用
        /// </summary>
        public void SendCheckName2ServerByEngineMsg(string new_name)
        {
            // The name is remembered here, but ProcessChenckNameResult overwrites it with the name
            // the server returns.
            _new_name = new_name;
            CMsgCheckName checkName = new CMsgCheckName();
            checkName._newName = new_name;
            CRoot.GetInstance().GetNetService().SendMsgStruct(checkName);
        }

        /// <summary>
        /// 从服务端回来的检查昵称是否有效
        /// </summary>
        /// <param name="msg"></param>
        public void RecieveCheckNameMsgFromServer(SMsgCheckNameResult msg)
        {
            if (msg == null)
            {
                return;
            }

            // A valid result with an empty name is dropped: no flag is raised and _request_count
            // keeps its value.
            if (msg.result == (int)enumCheckNameResult.NickName_Is_Valid && string.IsNullOrEmpty(msg.new_name))
            {
                return;
            }

            ProcessChenckNameResult(msg.result, msg.new_name);
        }

        /// <summary>
        /// 处理返回检查昵称结果
        /// </summary>
        /// <param name="ret_code"></param>
        private void ProcessChenckNameResult(int ret_code, string name)
        {
            // A rejected name increments _request_count before it is compared, so the count covers
            // every rejection since the last reset.
            if (ret_code != (int)enumCheckNameResult.NickName_Is_Valid)
            {
                //重新请求名称
                if (++_request_count < (int)enumItemID.Max_Request_Number)
                {
                    Debug.LogError(
                        "Request change name log, not error!! Current request count is " +
                        _request_count);

                    // If the random name is empty, no new check is sent and the method returns
                    // with the count already incremented and no flag raised.
                    string new_name = CRandomRoleName.GetInstance().GetName(IHelp.GetMainRole().GetSex());
                    if (!string.IsNullOrEmpty(new_name))
                    {
                        SendCheckName2ServerByEngineMsg(new_name);
                    }
                    return;
                }
            }

            // Reached on a valid result or once the limit is hit; in the second case the last
            // rejected name is still stored and the refresh flag is still raised.
            _request_count = 0;

            _is_need_refresh_change_name = true;
            _new_name = name;
        }

        /// <summary>
        /// 解析返回修改昵称的数据
        /// </summary>
        /// <param name="msg"></param>
        public static void RecieveChangeNameMsgFromServer(CDataArray msg)
        {
            if (msg == null)
            {
                return;
            }

            // Pre-increment means the name is read from position 1 and the return code from
            // position 2, with defaults of an empty string and -1.
            int index = 0;
            string new_name = msg.GetWideStr(++index, string.Empty);
            int ret_code = msg.GetInt(++index, -1);
            Debug.Log("Change name return code: "+ret_code);

            // On code 0 the open window is closed by sending DoCancel to the child named
            // Wnd_ChangeName under the UI camera, and the name-refresh flag is set on the
            // singleton.
            if (ret_code == 0)
            {
                UnityEngine.Camera ui_camera = CRoot.GetInstance().GetCamera().GetUICamera();
                Transform tr = ui_camera == null ? null : ui_camera.transform.Find("Wnd_ChangeName");
                if (tr != null)
                {
                    tr.SendMessage("DoCancel", SendMessageOptions.DontRequireReceiver);
                }

                // The method is static, so it reaches the manager's state only through s_instance.
                s_instance._is_need_refresh_name = true;
                s_instance._new_name = new_name;
            }

            //返回修改昵称错误提示
            if (ret_code != (int)enumChangeNameReturnCode.Not_Match_Length &&
                ret_code != (int)enumChangeNameReturnCode.Contain_Invalid_Symble)
            {
                // The hint key is built from the code; for example, code 0 gives
                // "change_rt_code_0", so a success also shows a hint through this branch.
                CMiscHelp.ShowMessageHint("change_rt_code_" + ret_code, true);
            }
            else
            {
                // For the length and symbol codes, the change_rt_code_4 text is used as a format
                // string, with the return code substituted at {0}.
                string tempStr = CTextHelp.GetInstance().GetText("change_rt_code_4");
                tempStr = string.Format(tempStr, ret_code);
                CMsgManager.GetInstance().PushHint(tempStr, true);
            }
        }

        /// <summary>
        /// 显示UI页面
        /// </summary>
        private void ProcessShowChangeNameWnd()
        {
            // If InitUI returns null, the window is not shown and Init is never sent.
            GameObject saview = InitUI();
            if (saview == null)
            {
                return;
            }

            saview.SendMessage("Init", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// 购买改名卡回调
        /// </summary>
        /// <param name="is_ok"></param>
        /// <param name="data"></param>
        private void OnNotHaveItemCallBack(bool is_ok, CDataArray data)
        {
            // The purchase confirmation appears only when the first prompt is confirmed and
            // CheckCurrencyState passes for the DIAMOND amount given; confirming it leads to
            // OnBuyAndChangeName.
            if (is_ok)
            {
                if (CurrencyGetManager.CheckCurrencyState(enumCurrencyType.DIAMOND, 500))
                {
                    //弹出购买的消息
                    CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel,
                        CTextHelp.GetInstance().GetText("buy_item_and_change_name"), OnBuyAndChangeName, null);
                }                
            }
        }

        /// <summary>
        /// 弹出显示购买改名卡后改名的消息
        /// </summary>
        /// <param name="is_ok"></param>
        /// <param name="data"></param>
        private void OnBuyAndChangeName(bool is_ok, CDataArray data)
        {
            if (is_ok)
            {
                // Opens the window without touching _server_id, so any id stored earlier is kept.
                ProcessShowChangeNameWnd();
            }
        }

        #endregion
    }
}
