/*
 * Keeps a FIFO queue of broadcast texts and shows them one at a time in a window created under the
 * UI camera. IfShowValid decides whether a new window may open, refilling the queue from the
 * speaker queue in the "stage" level; Invok creates the window and hands it the next text, and
 * TryMove repositions one already open. IsPlaying, IfShowValid and TryMove find the window again
 * by its fixed name "wnd_ZZSysBroadcast".
 */
using System;
using System.Collections.Generic;
using System.Web;
using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class CSystemBroadCast
    {
        private CSystemBroadCast()
        {
            m_list = new LinkedList<string>();
        }

        private static CSystemBroadCast s_Instance;
        private LinkedList<string> m_list;

        public static CSystemBroadCast GetInstance()
        {
            if (s_Instance != null)
                return s_Instance;

            s_Instance = new CSystemBroadCast();
            return s_Instance;
        }

        public bool IsMsgEmpty()
        {
            if (0 == m_list.Count)
                return true;
            return false;
        }

        public string Pop()
        {
            // Returns null on an empty queue, which ends Invok's skipping loop.
            if (0 == m_list.Count)
                return null;

            string firstText = m_list.First.Value;
            m_list.RemoveFirst();

            return firstText;
        }

        public void Push(string text)
        {
            m_list.AddLast(text);
        }

        public bool IsPlaying()
        {
            if (null != FindUISystemBroadCast())
                return true;

            return false;
        }

        /// <summary>
        /// With an empty queue, only the "stage" level refills it, with one speaker message
        /// formatted through "speaker_format_in_dance_scene"; elsewhere, or with no usable speaker,
        /// it returns false. With text queued it returns true only if no broadcast window is open.
        /// </summary>
        public bool IfShowValid()
        {
            if (GetInstance().IsMsgEmpty())
            {
                if (Application.loadedLevelName.CompareTo("stage") == 0)
                {
                    if (!CSpeaker.GetInstance().IsEmpty)
                    {
                        stSpeaker speaker = CSpeaker.GetInstance().PopSpeaker();
                        if (null != speaker && null != speaker._stUserInfo)
                        {
                            string msg = string.Format(CTextHelp.GetInstance().GetText("speaker_format_in_dance_scene"), speaker._stUserInfo.UserName, speaker._stContent);
                            Push(msg);
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return(false);
            }

            if (null == FindUISystemBroadCast())
            {
                return true;
            }

            return false;
        }

        public bool Invok(Vector3 left, Vector3 right, bool bUseBgImage = false, uiSysBroadcast.OnSysBroadcastEnd ptrCallBack = null)
        {
            // The prefab is instantiated first; without a UI camera the method returns false
            // before parenting it.
            GameObject instNode = CMiscHelp.Instantiate(IResourceManager.GetInstance().GetGameObj("Prefab/wnd_ZZSysBroadcast")) as GameObject;

            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == uiCamera)
                return false;

            instNode.transform.parent = uiCamera.transform;
            // The fixed name lets FindUISystemBroadCast locate this window later.
            instNode.name = "wnd_ZZSysBroadcast";
            instNode.transform.localScale = Vector3.one;
            instNode.transform.localRotation = Quaternion.identity;

            string curText = GetInstance().Pop();

            // Outside "stage", texts that IsSystemBroadcastMsg rejects are popped and discarded
            // until a system text or the end of the queue; in "stage" the first text is used as
            // is.
            while (null != curText && !IsSystemBroadcastMsg(curText) && Application.loadedLevelName.CompareTo("stage") != 0)
            {
                curText = GetInstance().Pop();
            }

            if (!string.IsNullOrEmpty(curText))
            {
                instNode.GetComponent<uiSysBroadcast>().ShowSystemBroadcast(curText, left, right, bUseBgImage, ptrCallBack);
            }

            // Returns true once the window is parented, even if no text was found to show.
            return true;
        }

        public bool TryMove(Vector3 left, Vector3 right, uiSysBroadcast.OnSysBroadcastEnd ptrCallBack)
        {
            Transform trans = FindUISystemBroadCast();
            if (null == trans)
                return false;

            trans.GetComponent<uiSysBroadcast>().RecalPosRange(left, right, ptrCallBack);

            return true;
        }

        /// <summary>
        /// Offsets are scaled by the device scale. On a 1280×720 screen at scale 1, the shop,
        /// package and create-room pages get a strip from (360, 262) to (600, 262); other pages get
        /// (-420, 274) to (420, 274); z is -19 in both.
        /// </summary>
        public void GetBroadCastPos(ref Vector3 left, ref Vector3 right)
        {
            enumPersonPage activatePage = CDelayBindWndCtrl.GetInstance().GetActivePage();
            float halfScreenWidth = 0.5f*Screen.width;
            float halfScreenHeight = 0.5f*Screen.height;

            float curScaleX = CAppOSHelp.GetRealScaleX();
            float curScaleY = CAppOSHelp.GetRealScaleY();
            float curMinScale = Mathf.Min(curScaleX, curScaleY);

            if (activatePage == enumPersonPage.PersonPage_Shop
                || activatePage == enumPersonPage.PersonPage_MyPackage
                || activatePage == enumPersonPage.PersonPage_CreateRoom)
            {
                left.Set(halfScreenWidth - 280.0f*curMinScale, halfScreenHeight - 98.0f*curMinScale, -19.0f);
                right.Set(halfScreenWidth - 40.0f*curMinScale, halfScreenHeight - 98.0f*curMinScale, -19.0f);
            }
            else
            {
                left.Set(-halfScreenWidth + 220.0f*curScaleX, halfScreenHeight - 86.0f*curMinScale, -19.0f);
                right.Set(halfScreenWidth - 220.0f*curScaleX, halfScreenHeight - 86.0f*curMinScale, -19.0f);
            }
        }

        /// <summary>
        /// Speaker texts start with the localized "speaker_id_in_dance_scene" prefix; any other
        /// non-empty text counts as a system message.
        /// </summary>
        public bool IsSystemBroadcastMsg(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return false;
            }

            string tempFrontId = CTextHelp.GetInstance().GetText("speaker_id_in_dance_scene");
            if (content.StartsWith(tempFrontId))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null when there is no UI camera or no child of that name.
        /// </summary>
        private Transform FindUISystemBroadCast()
        {
            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == uiCamera)
                return null;

            Transform retTrans = uiCamera.transform.Find("wnd_ZZSysBroadcast");
            return retTrans;
        }
    }
}
