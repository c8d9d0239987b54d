/*
 * Drives the profess window and the network requests made from it, through a single lazily created
 * instance. InitUI loads the window through the base class, caches its uiProfess component for the
 * text and name setters, and calls AutoPlayPause(false) on the sound manager. Each request builds
 * a CDataArray of a message code followed by its fields and sends it with Flush; Gift and Boo
 * target the user stored by SetToUserId. Quitting goes through a confirm box. Its callback closes
 * the window and either removes a card-view sub-window or returns the connection to the lobby.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Net;

namespace ZaldaDor.Logic
{
    public class CProfessManager : CSimpleDelayBindWndBase
    {
        private static CProfessManager s_Instance = null;
        private uiProfess mUIProfess = null;

        /// <summary>
        /// Target of Gift and Boo; it stays 0 until SetToUserId is called.
        /// </summary>
        long mToUserId = 0;

        private CProfessManager()
            : base()
        {
            PushAtlasMat("ui/Marry/mat/ALLMarriageSystem");
        }


        public static CProfessManager GetInstance()
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }
            s_Instance = new CProfessManager();
            return s_Instance;
        }

        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Profess;
        }


        public bool IfActive()
        {
            return (null != GetUI() && GetUI().activeSelf);
        }

        public override UnityEngine.GameObject InitUI()
        {
            UnityEngine.GameObject tmpUI = (UnityEngine.GameObject)base.InitUI();
            if (null == tmpUI)
            {
                return null;
            }
            mUIProfess = tmpUI.GetComponent<uiProfess>();

            IHelp.GetSoundManager().AutoPlayPause(false);

            return tmpUI;
        }

        public void SetTxtInfo(string txt)
        { 
            if(mUIProfess == null)
                return;

            mUIProfess.SetTxtInfo(txt);
        }
        public void SetProfessInfo(long toId, string toName,long fromId,string fromName)
        {
            // Unlike SetTxtInfo, this has no null check, so InitUI must have run and found the
            // component.
            mUIProfess.SetProfessNames(toId, toName, fromId, fromName);
        }

        /// <summary>
        /// Sends the op code, then agree or reject depending on acc, then the user id.
        /// </summary>
        public void ProfessRequest(long toUserId, bool acc)
        { 
            CDataArray _data = new CDataArray();
            _data.Push((int)CMessageDefine.GAME_PROP2_MNG_OP);
            if (acc == true)
                _data.Push((int)CMessageDefine.GAME_PROP2_MNG_OP_AGREE);
            else
                _data.Push((int)CMessageDefine.GAME_PROP2_MNG_OP_REJECT);
            _data.Push(toUserId);
            _data.Flush();
        }
            
        public void Gift(int type)
        {
            CDataArray _data = new CDataArray();
            _data.Push((int)CMessageDefine.GAME_WOO_FLOWER_EGG);
            _data.Push(1);//send
            _data.Push(type);
            _data.Push(mToUserId);
            _data.Flush();
        }

        public void Boo(int type)
        {
            CDataArray _data = new CDataArray();
            _data.Push((int)CMessageDefine.GAME_WOO_FLOWER_EGG);
            // Same layout as Gift, with sub-op 2 in place of 1.
            _data.Push(2);
            _data.Push(type);
            _data.Push(mToUserId);
            _data.Flush();
        }
        #region 退出萌结
        /// <summary>
        /// 退出萌结
        /// </summary>
        public void QuiteRoom()
        {
            CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, "waitingRoom_quit_confirm_tips", OnQuitConfirmCallBack);
        }

        private void OnQuitConfirmCallBack(bool bConfirmed, CDataArray userData)
        {
            if (bConfirmed == false)
                return;
            DestroyUI();
            
            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            // A card-view sub-window under the UI camera takes priority: only it is removed, and
            // the net state is left alone.
            UnityEngine.Transform subWnd = (uiCamera != null) ? uiCamera.transform.Find("SubWnd_ViewCard") : null;
            if (null != subWnd)
            {
                UnityEngine.GameObject.Destroy(subWnd.gameObject);
            }
            else
            {
                // Guarded so that a second confirm while already waiting for the lobby does not
                // send the quit event again.
                if (CRoot.GetInstance().GetNetControl().GetNetState() != enumNetState.enumNetStateWaittingLoginLobby)
                {
                    CRoot.GetInstance().GetNetControl().SetNetState(enumNetState.enumNetStateWaittingLoginLobby);
                    CDataArray tmpData = new CDataArray();
                    tmpData.Push((int)enumLogicEvt.enumLogicEvt_QuitSingleGame);
                    tmpData.Flush();
                }
            }
        }
        #endregion
            
        public void SetToUserId(long userId)
        {
            mToUserId = userId;
        }
        
    }
}
