/// <summary>
/// Checks whether a newer Android package is published and, if so, hands the check, download and
/// install to the Java class com.plugin.autoupdate.AutoUpdate, reporting each stage to
/// m_LoginTarget through SendMessage. CheckUpdate does real work only on its first call in the
/// process. It removes any leftover update_temp.apk, then queues a web GET of the
/// "appVersionRequest" URL on the web thread. The nested CPkgVersionCheckMsg compares the local and
/// remote dotted versions when the GET ends, and either calls OnStartFullUpdateImpl or ends the
/// check. The string-argument methods CheckResult, DownloadProgress, WaitforInstall, UpdateError
/// and UpdateFinish turn plugin messages into UI text and message boxes. CheckResult's confirm box
/// leads to OnContinueUpdate, which starts the download into the same temp path.
/// </summary>
public class CAutoUpdate : UnityEngine.MonoBehaviour {
    public UnityEngine.Transform m_LoginTarget;
    /// <summary>
    /// Static, so the flag outlives any single component instance; once set, every later
    /// CheckUpdate skips the network check and sends CheckEnd at once.
    /// </summary>
    private static bool s_Checked = false;
    public void CheckUpdate() {
        ZaldaDor.Framework.Plugin.CSystemTool.GetInstance().ClearSystemMemory();
        if (CAutoUpdate.s_Checked) {
            this.CallCheckEnd();
            return;
        }
        // Set before the request is queued, so a failed or negative check is not retried by
        // calling CheckUpdate again.
        CAutoUpdate.s_Checked = true;
        ZaldaDor.IHelp.GetLogManager().LogFile("Setting Name : " + ZaldaDor.Net.CNetServerConfig.GetInstance().GetCurSetting());
        // OnContinueUpdate downloads to this same path, so a package left by an earlier run is
        // removed before a new check begins.
        string existFileName = ZaldaDor.Framework.IO.CIOVar.GetUserRootPath() + "/update_temp.apk";
        if (System.IO.File.Exists(existFileName)) {
            System.IO.File.Delete(existFileName);
        }
        bool flag = false;
        // A missing or empty "appVersionRequest" setting turns the check off and goes straight to
        // CheckEnd.
        string configString = ZaldaDor.Net.CNetServerConfig.GetInstance().GetConfigString("appVersionRequest", string.Empty);
        if (!string.IsNullOrEmpty(configString)) {
            flag = true;
        }
        if (flag) {
            CAutoUpdate.CPkgVersionCheckMsg cPkgVersionCheckMsg = new CAutoUpdate.CPkgVersionCheckMsg();
            cPkgVersionCheckMsg.m_updateInstance = this;
            cPkgVersionCheckMsg.SetUrl(configString);
            // The request runs on the web thread; the flow continues in
            // CPkgVersionCheckMsg.OnEndExcute once the GET finishes.
            ZaldaDor.Framework.Thread.CThreadManager.GetInstance().PushMsg(ZaldaDor.Framework.Thread.enumThreadID.enumThread_Web, cPkgVersionCheckMsg);
        } else {
            this.CallCheckEnd();
        }
    }
    private void OnStartFullUpdateImpl(string versionName) {
        UnityEngine.AndroidJavaClass androidJavaClass = new UnityEngine.AndroidJavaClass("com.plugin.autoupdate.AutoUpdate");
        if (androidJavaClass != null) {
            string configString = ZaldaDor.Net.CNetServerConfig.GetInstance().GetConfigString("appVersionRequest", string.Empty);
            string configString2 = ZaldaDor.Net.CNetServerConfig.GetInstance().GetConfigString("appVersionUpdate", string.Empty);
            // The plugin gets the request URL, the update URL and the newer remote version found
            // by the version compare.
            androidJavaClass.CallStatic("checkUpdate", new object[]
            {
                configString,
                configString2,
                versionName
            });
            if (this.m_LoginTarget != null) {
                this.m_LoginTarget.SendMessage("SetDesc", ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("check_update"), UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
        } else {
            this.CallCheckEnd();
        }
    }
    /// <summary>
    /// Callback of the confirm box pushed by CheckResult; userData holds [0] the version and [1]
    /// the message text, in that order. Cancelling ends the check, while a null array or an empty
    /// entry sends CheckEnd directly.
    /// </summary>
    public void OnContinueUpdate(bool bConfirmed, ZaldaDor.CDataArray userData) {
        if (!bConfirmed) {
            this.CallCheckEnd();
            return;
        }
        if (userData == null) {
            UnityEngine.Debug.Log("OnContinueUpdate: userData is null");
            if (this.m_LoginTarget != null) {
                this.m_LoginTarget.SendMessage("CheckEnd", UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            return;
        }
        string wideStr = userData.GetWideStr(0, string.Empty);
        string wideStr2 = userData.GetWideStr(1, string.Empty);
        if (string.IsNullOrEmpty(wideStr) || string.IsNullOrEmpty(wideStr2)) {
            UnityEngine.Debug.Log("OnContinueUpdate: invalid params");
            if (this.m_LoginTarget != null) {
                this.m_LoginTarget.SendMessage("CheckEnd", UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            return;
        }
        UnityEngine.AndroidJavaClass androidJavaClass = new UnityEngine.AndroidJavaClass("com.plugin.autoupdate.AutoUpdate");
        if (androidJavaClass != null) {
            string text = ZaldaDor.Framework.IO.CIOVar.GetUserRootPath() + "/update_temp.apk";
            // The plugin receives the message text first, then the version, then the download
            // target path.
            androidJavaClass.CallStatic("downloadUpdate", new object[]
            {
                wideStr2,
                wideStr,
                text
            });
        }
        if (this.m_LoginTarget != null) {
            this.m_LoginTarget.SendMessage("SetDesc", ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("check_update"), UnityEngine.SendMessageOptions.DontRequireReceiver);
        }
    }
    private void WaitforInstall() {
        UnityEngine.Debug.Log("WaitforInstall");
        if (this.m_LoginTarget != null) {
            this.m_LoginTarget.SendMessage("SetDesc", ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("install_update"), UnityEngine.SendMessageOptions.DontRequireReceiver);
        }
    }
    private void DownloadProgress(string msg) {
        if (this.m_LoginTarget != null) {
            this.m_LoginTarget.SendMessage("SetStep", msg, UnityEngine.SendMessageOptions.DontRequireReceiver);
            this.m_LoginTarget.SendMessage("SetDesc", ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("download_Update"), UnityEngine.SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// Expects msg as "version&amp;size&amp;text". For "1.2.3&amp;5242880&amp;New content", version
    /// is "1.2.3", size is "5242880", and the Substring start is 7 + 5 + 2 = 14, which keeps "New
    /// content" even if it contains more '&amp;'. The two +2 separators mean msg must hold at least
    /// two '&amp;'.
    /// </summary>
    private void CheckResult(string msg) {
        UnityEngine.Debug.Log("CheckResult:" + msg);
        string[] array = msg.Split(new char[] {
            '&'
        });
        string text = array[1];
        string version = array[0];
        string msgBoxString = msg.Substring(text.Length + version.Length + 2);
        ZaldaDor.CDataArray cDataArray = new ZaldaDor.CDataArray();
        cDataArray.Push(version);
        cDataArray.Push(msgBoxString);
        int num = 0;
        // A size that does not parse as an int ends the check without asking the user.
        try {
            num = System.Convert.ToInt32(text);
        } catch {
            if (this.m_LoginTarget != null) {
                this.m_LoginTarget.SendMessage("CheckEnd", UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            return;
        }
        // Converts bytes to MiB for the prompt: 5242880 / 1048576 = 5.0.
        float num2 = (float)num / 1048576f;
        string text2 = ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("auto_update_please_check_net_state");
        text2 = string.Format(text2, num2);
        // Whatever the user picks, cDataArray is passed back to OnContinueUpdate.
        ZaldaDor.CMsgBoxControl.GetInstance().Push(ZaldaDor.enumMsgBoxType.enumMsgBox_ConfirmCancel, text2, new ZaldaDor.OnMsgBoxClkCallBack(this.OnContinueUpdate), cDataArray);
    }
    private void UpdateError(string msg) {
        UnityEngine.Debug.Log("UpdateError:" + msg);
        // The plugin's error code is appended to "auto_update_error_" to pick the localized text.
        // Either button leads to OnContinueGame, which ends the check.
        string msgBoxContent = ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("auto_update_error_" + msg);
        ZaldaDor.CMsgBoxControl.GetInstance().Push(ZaldaDor.enumMsgBoxType.enumMsgBox_ConfirmCancel, msgBoxContent, new ZaldaDor.OnMsgBoxClkCallBack(this.OnContinueGame), null);
    }
    public void OnContinueGame(bool bConfirmed, ZaldaDor.CDataArray userData) {
        this.CallCheckEnd();
    }
    private void UpdateFinish(string msg) {
        if (this.m_LoginTarget == null) {
            return;
        }
        this.m_LoginTarget.SendMessage("CheckEnd", UnityEngine.SendMessageOptions.DontRequireReceiver);
        this.m_LoginTarget.SendMessage("SetDesc", ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("lastest_version_now"), UnityEngine.SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// Shared exit of the update flow; DontRequireReceiver means a target without a CheckEnd
    /// handler does not log an error.
    /// </summary>
    private void CallCheckEnd() {
        if (null != this.m_LoginTarget) {
            this.m_LoginTarget.SendMessage("CheckEnd", UnityEngine.SendMessageOptions.DontRequireReceiver);
        }
    }
    private class CPkgVersionCheckMsg : ZaldaDor.Framework.Thread.CThreadMsgWebGet {
        public CAutoUpdate m_updateInstance;
        public override void OnEndExcute() {
            string text = null;
            // Only the first line of the response body is used as the remote version. Because the
            // cut requires an index above 0, a body starting with '\n' is kept whole. A decoding
            // failure leaves text null, which counts as "no update".
            if (base.IsSuccess() && 0 < base.GetSize()) {
                try {
                    text = System.Text.Encoding.UTF8.GetString(base.GetBuffer(), 0, base.GetSize());
                    int num = text.IndexOf('\n');
                    if (0 < num) {
                        text = text.Remove(num);
                    }
                } catch {
                    text = null;
                }
            }
            base.OnEndExcute();
            bool flag = false;
            if (!string.IsNullOrEmpty(text)) {
                string appVersion = ZaldaDor.Framework.Plugin.CSystemTool.GetInstance().GetAppVersion();
                ZaldaDor.IHelp.GetLogManager().LogFile("LOCAL=> [" + appVersion + "]  REMOTE=> [" + text + "]");
                string[] array = appVersion.Split(new char[] {
                    '.'
                });
                string[] array2 = text.Split(new char[] {
                    '.'
                });
                // Versions are compared part by part only when both have the same number of parts.
                // Local "1.2.9" against remote "1.3.0" stops at 2 < 3 and updates. Equal versions,
                // or "1.2" against "1.2.1", leave flag false.
                if (array != null && array2 != null && array.Length == array2.Length && 0 < array2.Length) {
                    for (int i = 0; i < array.Length; i++) {
                        int num2 = 0;
                        ZaldaDor.Framework.Misc.CMiscHelp.ToInt(array[i], ref num2);
                        int num3 = 0;
                        ZaldaDor.Framework.Misc.CMiscHelp.ToInt(array2[i], ref num3);
                        if (num2 < num3) {
                            flag = true;
                            break;
                        }
                        if (num2 > num3) {
                            flag = false;
                            break;
                        }
                    }
                }
            }
            if (flag) {
                this.m_updateInstance.OnStartFullUpdateImpl(text);
            } else {
                this.m_updateInstance.CallCheckEnd();
            }
        }
    }
}
