/*
 * Runs the profess ceremony shown in the waiting room. A type 1 message starts it: other windows
 * are closed, UI camera input is turned off, and the participants are saved in static fields.
 * DelayUI is then scheduled 3.8 seconds later through the game controller; it turns input back on
 * and builds the profess UI from the saved fields. A type 2 (success) or type 3 (failure) message
 * resumes sound autoplay, destroys the profess UI and shows a hint. The hint's wording depends on
 * whether the main role is the sender, the receiver or a bystander. OnGiftBoo formats gift or boo
 * text and passes it to the profess UI.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

namespace ZaldaDor.Net
{
    public static class cbProfess
    {
        /// <summary>
        /// These fields carry the participants from OnProfess to the delayed DelayUI, and each type
        /// 1 message overwrites them.
        /// </summary>
        private static long stoId = 0;
        private static string stoName;
        private static long sfromId = 0;
        private static string sfromName;
        private static void DelayUI()
        {
            // If the scene changed during the delay, the UI camera disabled in OnProfess stays
            // disabled and no UI is built.
            if (Application.loadedLevelName == "waitingRoom")
            {
                UnityEngine.Camera cameraUI = IHelp.GetUICamera();
                cameraUI.GetComponent<UICamera>().enabled = true;
                CProfessManager.GetInstance().InitUI();
                CProfessManager.GetInstance().SetProfessInfo(stoId, stoName, sfromId, sfromName);
            }
            
        }
        //启动拜师界面
        public static void OnProfess(CDataArray msg)
        {
            int offset = 0;
            // Layout: type, sender id, sender name, receiver id, receiver name.
            int type = msg.GetInt(++offset, 0);
            long fromuserId = msg.GetLong(++offset, 0);
            string fromName = msg.GetWideStr(++offset, string.Empty);
            long touserId = msg.GetLong(++offset, 0);
            string toName = msg.GetWideStr(++offset, string.Empty);
            // The receiver id is set for every type, before the branch.
            CProfessManager.GetInstance().SetToUserId(touserId);
            if (type == 1)
            {
                WaitingRoomHelper.SetWaitingRoomUIVisible(true);
                CChatManager.GetInstance().DestroyUI();
                CDelayBindWndCtrl.GetInstance().DestroyAll();
                WaitingRoomHelper.SetVisibleInvatie();
                WaitingRoomHelper.SetVisibleViewCard();
                CGiftManager.GetInstance().DestroyUI();
                CMenuManager.GetInstance().OnHideMenu();
                UnityEngine.Camera cameraUI = IHelp.GetUICamera();
                // Input stays off until DelayUI turns it back on.
                cameraUI.GetComponent<UICamera>().enabled = false;
                GameObject goController = GameObject.Find("GameController");
                // When the controller object is missing, no callback is scheduled, so DelayUI
                // never runs for this ceremony.
                CGameController gameController = null != goController ? goController.GetComponent<CGameController>() : null;
                stoId = touserId;
                stoName = toName;
                sfromId = fromuserId;
                sfromName = fromName;
                CMsgBoxControl.GetInstance().CloseMsgBox();
                if (gameController != null)
                {
                    gameController.SetDelayCallBack(DelayUI, 3.8f);
                }
                // Only the sender's client sends interaction code "10006".
                if (fromuserId == IHelp.GetMainRole().GetUserId())
                {
                    CMenuManager.GetInstance().OnSendInteractionMsg("10006", 0);
                }
            }
            else if (type == 2)
            {
                IHelp.GetSoundManager().AutoPlayPause(true);
                CProfessManager.GetInstance().DestroyUI();
                // The sender and receiver both get "successe_profess1", filled with the other
                // party's name. A bystander gets "successe_profess2" with both names, sender
                // first.
                if (fromuserId == CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId())
                {
                    string text = CTextHelp.GetInstance().GetText("successe_profess1");
                    string content = string.Format(text, toName);
                    CMsgManager.GetInstance().PushHint(content, false);
                }
                else if (touserId == CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId())
                {
                    string text = CTextHelp.GetInstance().GetText("successe_profess1");
                    string content = string.Format(text, fromName);
                    CMsgManager.GetInstance().PushHint(content, false);
                }
                else
                {
                    string text = CTextHelp.GetInstance().GetText("successe_profess2");
                    string content = string.Format(text, fromName,toName);
                    CMsgManager.GetInstance().PushHint(content, false);
                }
            }
            else if (type == 3)
            {
                IHelp.GetSoundManager().AutoPlayPause(true);
                CProfessManager.GetInstance().DestroyUI();
                // The receiver is checked first here. The bystander text gets the receiver name
                // before the sender name, the reverse of the success case.
                if (touserId == CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId())
                {
                    string text = CTextHelp.GetInstance().GetText("fail_profess1");
                    string content = string.Format(text, fromName);
                    CMsgManager.GetInstance().PushHint(content, false);
                }
                else if (fromuserId == CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId())
                {
                    string text = CTextHelp.GetInstance().GetText("fail_profess2");
                    string content = string.Format(text, toName);
                    CMsgManager.GetInstance().PushHint(content, false);
                }
                else
                {
                    string text = CTextHelp.GetInstance().GetText("fail_profess3");
                    string content = string.Format(text, toName,fromName);
                    CMsgManager.GetInstance().PushHint(content, false);
                }
            }
        }
        //礼品和倒戈信息
        public static void OnGiftBoo(CDataArray msg)
        {
            int offset = 0;
            // Layout: type, gift id, receiver id, receiver name, sender id, sender name, and a
            // third name used by the boo texts.
            int type = msg.GetInt(++offset, 0);
            int giftId = msg.GetInt(++offset, 0);
            long touserid = msg.GetLong(++offset, 0);
            string toName = msg.GetWideStr(++offset, string.Empty);
            long fromuserId = msg.GetLong(++offset, 0);
            string fromName = msg.GetWideStr(++offset, string.Empty);
            string desMyName = msg.GetWideStr(++offset, string.Empty);
            string content = string.Empty;
            if (type == 1)
            {
                // Gift ids 1 to 3 each pick their own text and any other id picks the fourth. All
                // are filled with the receiver name, then the sender name.
                if (giftId == 1)
                {
                    string text = CTextHelp.GetInstance().GetText("gift_profess1");
                    content = string.Format(text, toName, fromName);
                }
                else if (giftId == 2)
                {
                    string text = CTextHelp.GetInstance().GetText("gift_profess2");
                    content = string.Format(text, toName, fromName);
                }
                else if (giftId == 3)
                {
                    string text = CTextHelp.GetInstance().GetText("gift_profess3");
                    content = string.Format(text, toName, fromName);
                }
                else
                {
                    string text = CTextHelp.GetInstance().GetText("gift_profess4");
                    content = string.Format(text, toName, fromName);
                }
                CProfessManager.GetInstance().SetTxtInfo(content);
            }
            else if (type == 2)
            {
                // Only gift ids 1 and 0 produce text. For any other id, SetTxtInfo is still
                // called, with an empty string. Types other than 1 and 2 do nothing.
                if (giftId == 1)
                {
                    string text = CTextHelp.GetInstance().GetText("boo_profess1");
                    content = string.Format(text, desMyName, fromName);
                }
                else if (giftId == 0)
                {
                    string text = CTextHelp.GetInstance().GetText("boo_profess2");
                    content = string.Format(text, desMyName, fromName);
                }
                CProfessManager.GetInstance().SetTxtInfo(content);
            }
        }
    }
}
