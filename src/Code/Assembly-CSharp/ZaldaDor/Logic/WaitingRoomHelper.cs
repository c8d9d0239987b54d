/*
 * Gathers static helpers for the waiting room and the marriage room. Some helpers show or hide
 * their windows and the scene roles. Others answer ownership, ready and busy questions from
 * network properties, and others send room-setting requests, including a random choice of music
 * and scene. StartWatchPropertyChange registers one handler, OnPropertyChanged, on a fixed set of
 * scene and main-role keys. That handler only raises static "need refresh" flags, which stay set
 * until they are cleared through their setters, so UI code can poll them. StopWatchPropertyChange
 * must list the same keys so that every registration is undone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;
using ZaldaDor.DanceMode;

namespace ZaldaDor.Logic
{
    public class WaitingRoomHelper
    {
        private static bool s_IsNeedRefreshRoomID = false;
        private static bool s_IsNeedRefreshRoomName = false;
        private static bool s_IsNeedRefreshRoomPwd = false;
        private static bool s_IsNeedRefreshMusicName = false;
        private static bool s_IsNeedRefreshSceneName = false;
        private static bool s_IsNeedRefreshRoomOwner = false;
        private static bool s_IsNeedRefreshReadyState = false;
        private static bool s_IsUIVisibleChanged = false;
        private static bool s_IsNeedRefreshDanceMode = false;
        private static bool s_IsNeedRefreshTeamID = false;
        private static bool s_IsShowCurrentUI = false;

        private static bool s_IsNeedRefreshMarryRoomName = false;
        private static bool s_IsNeedRefreshMarryRoomWatchNum = false;
        private static bool s_IsNeedRefreshMarryRoomWatchMax = false;

        /// <summary>
        /// These count the attempts made by the random music and scene pickers; each picker resets
        /// its counter at the start of every call.
        /// </summary>
        private static int s_CnterRandomMusic = 0;
        private static int s_CnterRandomScene = 0;
        /// <summary>
        /// Both lists are filled lazily from localized text on first use. They stay empty, and are
        /// retried on every call, while that text is missing.
        /// </summary>
        private static List<string> s_GiftModifierSender = new List<string>();
        private static List<string> s_GiftModifierReceiver = new List<string>();

        /// <summary>
        /// Sets IsUIVisibleChanged before doing anything else, so the flag is raised even if the
        /// window is not found under the UI camera.
        /// </summary>
        public static void SetWaitingRoomUIVisible(bool bShow)
        {
            IsUIVisibleChanged = true;

            UnityEngine.Camera ui_camera = IHelp.GetUICamera();
            Transform wnd_home_virtual = (null != ui_camera ? ui_camera.transform.FindChild("Wnd_WaitingRoom") : null);
            GameObject go_wnd_waitingroom = (null != wnd_home_virtual ? wnd_home_virtual.gameObject : null);
            if (null != go_wnd_waitingroom)
            {
                go_wnd_waitingroom.SetActive(bShow);
            }

            // Walks role objects by index from 0 until GetRoleObj returns null. Roles whose Hide
            // property is 1 are skipped and left in whatever state they already have.
            ISceneBaseObj scene_obj = null;
            int base_obj_index = -1;
            while ((scene_obj = IHelp.GetSceneManager().GetRoleObj(++base_obj_index)) != null)
            {
                if (scene_obj.GetNetProperty().GetInt("Hide", 0) != 1)
                {
                    scene_obj.SetEnable(bShow);
                }
            }
        }

        /// <summary>
        /// Unlike SetWaitingRoomUIVisible, this only toggles the marriage window: it neither
        /// touches scene roles nor raises IsUIVisibleChanged.
        /// </summary>
        public static void SetMarryRoomUIVisible(bool bShow)
        {
            UnityEngine.Camera ui_camera = IHelp.GetUICamera();
            Transform wnd_home_virtual = (null != ui_camera ? ui_camera.transform.FindChild("Wnd_WaittingMarriage") : null);
            GameObject go_wnd_waitingroom = (null != wnd_home_virtual ? wnd_home_virtual.gameObject : null);
            if (null != go_wnd_waitingroom)
            {
                go_wnd_waitingroom.SetActive(bShow);
            }
        }

        /// <summary>
        /// True only when the main role is marked ready and is not the room owner. In that case a
        /// "cancel ready first" hint is shown as a side effect, so callers can use it as a guard
        /// before other actions.
        /// </summary>
        public static bool IsInReadyState()
        {
            bool bInReadyState = (IHelp.GetMainRole().GetNetProperty().GetInt("ReadyState", 0) == (int)enumReadyState.Ready) && !IsRoomOwner();
            if (bInReadyState)
            {
                CMiscHelp.ShowMessageHint("Please_Cancel_Ready_Before", true);
            }

            return bInReadyState;
        }

        /// <summary>
        /// Closes the invite panel and the settings panel on the waiting room window; it does
        /// nothing if the window or its component is absent.
        /// </summary>
        public static void SetVisibleInvatie()
        {
            UnityEngine.Camera ui_camera = IHelp.GetUICamera();
            Transform wnd_home_virtual = (null != ui_camera ? ui_camera.transform.FindChild("Wnd_WaitingRoom") : null);
            if (wnd_home_virtual == null)
                return;
            uiWaitingRoom uiCmp = wnd_home_virtual.GetComponent<uiWaitingRoom>();
            if (uiCmp == null)
                return;
            uiCmp.OnClkHideInvite();
            uiCmp.HideSettings();
        }

        /// <summary>
        /// Destroys the card view window instead of deactivating it. Unity destroys the object at
        /// the end of the current frame, so it must be rebuilt to be shown again.
        /// </summary>
        public static void SetVisibleViewCard()
        {
            UnityEngine.Camera ui_camera = IHelp.GetUICamera();
            Transform wnd_home_virtual = (null != ui_camera ? ui_camera.transform.FindChild("SubWnd_ViewCard") : null);
            if (wnd_home_virtual == null)
                return;

            UnityEngine.Object.Destroy(wnd_home_virtual.gameObject);
        }

        public static void SetBackGroundShow(bool isShow)
        {
            UnityEngine.Camera ui_camera = IHelp.GetUICamera();
            Transform wnd_home_virtual = (null != ui_camera ? ui_camera.transform.FindChild("Wnd_WaitingRoom") : null);
            if (wnd_home_virtual == null)
                return;
            uiWaitingRoom uiCmp = wnd_home_virtual.GetComponent<uiWaitingRoom>();
            if (uiCmp == null)
                return;
            uiCmp.m_Background.gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Sends the ready request with the protocol id alone and no payload.
        /// </summary>
        public static void StartDance()
        {
            CDataArray clientData = new CDataArray();
            clientData.Push((int)enumC2SProtocol.ENUM_C2S_PROTOCOL_DRAMA_READY);
            clientData.Flush();
        }

        public static bool IsRoomOwner()
        {
            ISceneRole mainRole = IHelp.GetMainRole();

            return IsRoomOwner(mainRole.GetUserId());
        }

		/// <summary>
		/// A role that cannot be found in the scene counts as not busy; otherwise any nonzero
		/// NoResponseFlag means busy.
		/// </summary>
		public static bool IsBusy(long user_id)
		{
			ISceneRole sceneRole = IHelp.GetSceneManager().FindRoleByUserID(user_id);
			if(sceneRole != null && sceneRole.GetNetProperty().GetInt("NoResponseFlag", 0) != 0)
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// The scene-wide RoomHost id takes priority whenever it is nonzero. Only when it is 0 does
        /// the check fall back to the role's own IsRoomHost flag, and an unknown role then yields
        /// false.
        /// </summary>
        public static bool IsRoomOwner(long user_id)
        {
            long hostUserId = IHelp.GetSceneManager().GetSceneNetProperty().GetLong("RoomHost", 0);
            if (hostUserId != 0)
            {
                return hostUserId == user_id ? true : false;
            }

            ISceneRole sceneRole = IHelp.GetSceneManager().FindRoleByUserID(user_id);
            return (null != sceneRole) && !(0 == sceneRole.GetNetProperty().GetInt("IsRoomHost", 0));
        }

        /// <summary>
        /// True when user_id matches either of the two host ids stored on the scene.
        /// </summary>
        public static bool IsCouple(long user_id)
        {
            long hostUserId1 = IHelp.GetSceneManager().GetSceneNetProperty().GetLong("RoomHostId1", 0);
            long hostUserId2 = IHelp.GetSceneManager().GetSceneNetProperty().GetLong("RoomHostId2", 0);

            return (hostUserId1 == user_id || hostUserId2 == user_id) ? true : false;
        }

        /// <summary>
        /// Types below ChangeRoomName or at or past ChangeEnd are silently ignored. The packet
        /// carries the protocol id, the type as an int, and appendParam as a string.
        /// </summary>
        public static void RequestChangeRoomInfo(enumChangeRoomInfoType type, string appendParam)
        {
            if ((type < enumChangeRoomInfoType.ChangeRoomName) ||
                (type >= enumChangeRoomInfoType.ChangeEnd))
            {
                return;
            }

            // Only a room name is screened for sensitive words. The request is dropped after the
            // hint is shown, so no packet is sent.
            if (type == enumChangeRoomInfoType.ChangeRoomName &&
                CSensitiveWordManager.GetInstance().IfExistSensitiveWord(appendParam))
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("Room_Invalid_Name_Exist_Sensitive_Word", true);
                return;
            }

            CDataArray clientData = new CDataArray();
            clientData.Push((int)enumC2SProtocol.ENUM_C2S_PROTOCOL_DRAMA_CONFSET);
            clientData.Push((int)type);
            clientData.Push(appendParam);
            clientData.Flush();
        }

        /// <summary>
        /// Packet order is protocol id, ChangeMusicId, musicID, difficulty, starLevel, range.
        /// Afterwards the local random flag is set to true for any range other than None.
        /// </summary>
        public static void RequestChangeDanceMusic(int musicID, int difficuty, int starLevel, enumRandomMusicRange appendParam4)
        {
            CDataArray clientData = new CDataArray();
            clientData.Push((int)enumC2SProtocol.ENUM_C2S_PROTOCOL_DRAMA_CONFSET);
            clientData.Push((int)enumChangeRoomInfoType.ChangeMusicId);
            clientData.Push(musicID);
            clientData.Push(difficuty);
            clientData.Push(starLevel);
            clientData.Push((int)appendParam4);
            clientData.Flush();

            CSongManager.GetInstance().IsRandomLocal = ((int)appendParam4 == (int)enumRandomMusicRange.None) ? false : true;
        }

        /// <summary>
        /// The last field is -1 for a random scene and the None value of enumRandomMusicRange
        /// otherwise. The local random-scene flag is updated to match.
        /// </summary>
        public static void RequestChangeDanceScene(int sceneID, bool isRandomScene)
        {
            CDataArray clientData = new CDataArray();
            clientData.Push((int)enumC2SProtocol.ENUM_C2S_PROTOCOL_DRAMA_CONFSET);
            clientData.Push((int)enumChangeRoomInfoType.ChangeSceneId);
            clientData.Push(sceneID);
            clientData.Push(isRandomScene ? -1 : (int)enumRandomMusicRange.None);
            clientData.Flush();

            DanceSceneManager.IsRandomLocal = isRandomScene;
        }

        /// <summary>
        /// Sends the locally selected play mode and key mode, in that order, as ints.
        /// </summary>
        public static void RequestChangeDanceMode()
        {
            CDataArray clientData = new CDataArray();
            clientData.Push((int)enumC2SProtocol.ENUM_C2S_PROTOCOL_DRAMA_CONFSET);
            clientData.Push((int)enumChangeRoomInfoType.ChangeGameMode);
            clientData.Push((int)(CDanceModeManager.LocalPlayMode));
            clientData.Push((int)(CDanceModeManager.LocalKeyMode));
            clientData.Flush();
        }

        /// <summary>
        /// Picks a random song from the selected group, retrying while GetSongId returns a negative
        /// id. It gives up after five attempts, logs the failure and sends the last id it got. If
        /// the group is empty the loop never runs and musicID stays -1.
        /// </summary>
        public static void SendRandomDanceMusic()
        {
            s_CnterRandomMusic = 0;

            enumRandomMusicRange appendParam = CSongManager.GetInstance().RandomRange;                        
            int nMusicCountInGroup = CSongManager.GetInstance().GetGroupSize((int)CSongManager.GetInstance().SelectedGroup);
            int musicID = -1;
            while (nMusicCountInGroup > 0 && musicID < 0)
            {
                // Unity's int Random.Range excludes the upper bound, so the index falls in 0 to
                // count-1; the clamp keeps it there. For example, a group of 4 yields 0 to 3.
                int nRandomIndex = UnityEngine.Random.Range(0, nMusicCountInGroup);
                nRandomIndex = Mathf.Clamp(nRandomIndex, 0, nMusicCountInGroup - 1);

                musicID = CSongManager.GetInstance().GetSongId((int)CSongManager.GetInstance().SelectedGroup, nRandomIndex);

                if (++s_CnterRandomMusic >= 5)
                {
                    IHelp.GetLogManager().LogFile("Random music, music id is invalid.");
                    break;
                }
            }

            // World rooms always send difficulty 0. Other rooms draw from Easy up to, but not
            // including, Max, and clamp the result to Easy..Hard.
            int difficultyLevel = 0;
            int nRoomLevel = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("RoomLvType", (int)enumRoomLevel.Common);
            if (nRoomLevel != (int)enumRoomLevel.World)
            {
                difficultyLevel = UnityEngine.Random.Range((int)(enumDifficutyLevel.Easy), (int)(enumDifficutyLevel.Max));
                difficultyLevel = Mathf.Clamp(difficultyLevel, (int)(enumDifficutyLevel.Easy), (int)(enumDifficutyLevel.Hard));
            }

            // The star level is looked up for the chosen song and difficulty before the request is
            // sent.
            int starLevel = CMusicManager.GetInstance().GetMusicDifficutyStar(musicID, (enumDifficutyLevel)(difficultyLevel));
            RequestChangeDanceMusic(musicID, difficultyLevel, starLevel, appendParam);
        }

        /// <summary>
        /// Draws scene indexes from 1 upward, so index 0 is never picked, and retries while the
        /// scene id is 0 or less. After five attempts it logs the failure and sends the last id it
        /// got. With no scenes, the loop is skipped and sceneID 0 is sent.
        /// </summary>
        public static void SendRandomDanceScene()
        {
            s_CnterRandomScene = 0;

            int nSceneCount = DanceSceneManager.GetSceneCount();
            int sceneID = 0;
            while (nSceneCount > 0 && sceneID <= 0)
            {
                int nRandomIndex = UnityEngine.Random.Range(1, nSceneCount);
                nRandomIndex = Mathf.Clamp(nRandomIndex, 1, nSceneCount - 1);

                sceneID = DanceSceneManager.GetSceneID(nRandomIndex);

                if (++s_CnterRandomScene >= 5)
                {
                    IHelp.GetLogManager().LogFile("Random scene, scene id is invalid.");
                    break;
                }
            }

            RequestChangeDanceScene(sceneID, true);
        }

        /// <summary>
        /// Reads the random range, music id and difficulty from the scene's network properties,
        /// with defaults 0, -1 and 1, and takes the key mode from CDanceModeManager.
        /// </summary>
        public static void SetMusicInfo(UILabel infoHost)
        {
            int nRandomMusicRange = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("RandomMusicId", 0);
            int nMusicID = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("MusicId", -1);
            int nMusicDifficutyLevel = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("MusicLevel", 1);

            SetMusicInfo(infoHost, (enumRandomMusicRange)nRandomMusicRange, nMusicID, (enumDifficutyLevel)nMusicDifficutyLevel, CDanceModeManager.KeyMode);
        }

        public static void SetMusicInfo(UILabel infoHost, enumRandomMusicRange randomRange, int musicID, enumDifficutyLevel diffLevel, ENUM_KEY_MODE keyMode)
        {
            if (null == infoHost)
            {
                return;
            }

            // A random selection shows only a range label: its text key uses the absolute range
            // value, so -2 becomes "random_music_range_2".
            if ((int)randomRange != (int)enumRandomMusicRange.None)
            {
                string strTextKey = "random_music_range_" + Mathf.Abs((int)randomRange);
                infoHost.text = CTextHelp.GetInstance().GetText(strTextKey);
            }
            else
            {
                // An unknown music id clears the label instead of keeping stale text.
                CMusicDescription desc = CMusicManager.GetInstance().GetMusicDescription(musicID);
                if (desc == null)
                {
                    infoHost.text = string.Empty;
                    return;
                }

                // Classic key mode derives the stars from the song's BPM and ignores the
                // difficulty. Otherwise Easy and Hard use their own star counts, and every other
                // difficulty uses the normal count.
                int starLevel = 1;
                if (keyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS)
                {
                    starLevel = CMusicManager.GetInstance().GetClassicalKeyStarCount(desc._Bpm);
                }
                else if (diffLevel == enumDifficutyLevel.Easy)
                {
                    starLevel = desc._StarEasy;
                }
                else if (diffLevel == enumDifficutyLevel.Hard)
                {
                    starLevel = desc._StarHard;
                }
                else
                {
                    starLevel = desc._StarNormal;
                }

                // Stars 3 or fewer, 4 to 6, and above 6 each get their own color. For example, 5
                // stars selects "33beff", giving text that starts "[33beff][" and is closed by
                // "[-]" before the music name.
                string starColor = string.Empty;
                if (starLevel <= 3)
                {
                    starColor = "b6f94d";
                }
                else if (starLevel > 3 && starLevel <= 6)
                {
                    starColor = "33beff";
                }
                else
                {
                    starColor = "ff4bac";
                }

                infoHost.text = "[" + starColor + "][" + CTextHelp.GetInstance().GetText("music_difficulty_level") + starLevel + "][-] " + desc._MusicName;
            }
        }

        /// <summary>
        /// Returns a random entry from the sender word list, loading it on first use, or an empty
        /// string if the localized text yields no entries.
        /// </summary>
        public static string GetSenderModifier()
        {
            if (s_GiftModifierSender.Count == 0)
            {
                InitModifierLib(CTextHelp.GetInstance().GetText("send_gift_modifier_sender", string.Empty), ref s_GiftModifierSender);
            }

            if (s_GiftModifierSender.Count == 0)
            {
                return string.Empty;
            }

            return s_GiftModifierSender[CMathHelp.RandomRange(0, s_GiftModifierSender.Count - 1)];
        }

        /// <summary>
        /// Returns a random entry from the receiver word list in the same way as GetSenderModifier,
        /// built from its own text key.
        /// </summary>
        public static string GetReceiverModifier()
        {
            if (s_GiftModifierReceiver.Count == 0)
            {
                InitModifierLib(CTextHelp.GetInstance().GetText("send_gift_modifier_receiver", string.Empty), ref s_GiftModifierReceiver);
            }

            if (s_GiftModifierReceiver.Count == 0)
            {
                return string.Empty;
            }

            return s_GiftModifierReceiver[CMathHelp.RandomRange(0, s_GiftModifierReceiver.Count - 1)];
        }

        /// <summary>
        /// Splits the text on '|' and appends every non-empty piece, so "a||b|" adds "a" and "b".
        /// Pieces are added to whatever the list already holds.
        /// </summary>
        private static void InitModifierLib(string modifierGroup, ref List<string> modifierContainer)
        {
            if (string.IsNullOrEmpty(modifierGroup))
            {
                return;
            }

            string[] modifierLib = modifierGroup.Split('|');
            for (int i = 0, cnt = modifierLib.Length; i < cnt; ++i)
            {
                if (string.IsNullOrEmpty(modifierLib[i]))
                {
                    continue;
                }

                modifierContainer.Add(modifierLib[i]);
            }
        }

        /// <summary>
        /// Clears most refresh flags and marks the current UI as shown. The room owner, ready state
        /// and marriage-room flags keep their values. Every key registered here has a matching
        /// unregister in StopWatchPropertyChange, and both lists must stay in step.
        /// </summary>
        public static void StartWatchPropertyChange()
        {
            IsNeedRefreshRoomID = false;
            IsNeedRefreshRoomName = false;
            IsNeedRefreshRoomPwd = false;
            IsNeedRefreshMusicName = false;
            IsNeedRefreshSceneName = false;
            IsRoomTopCard = false;
            s_IsNeedRefreshDanceMode = false;
            s_IsNeedRefreshTeamID = false;
            s_IsShowCurrentUI = true;

            CProperty rndSceneProperty = IHelp.GetSceneManager().GetSceneNetProperty();
            rndSceneProperty.RegisterWatchKey("RoomName", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.RegisterWatchKey("RoomPwd", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.RegisterWatchKey("MusicId", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.RegisterWatchKey("MusicLevel", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.RegisterWatchKey("StageModel", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.RegisterWatchKey("RoomHost", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.RegisterWatchKey("RandomMusicId", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.RegisterWatchKey("RandomStageModel", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.RegisterWatchKey("KeyMode", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.RegisterWatchKey("PlayMode", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.RegisterWatchKey("TopCardTime", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.RegisterWatchKey("WatchNum", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.RegisterWatchKey("WatchNumMax", new CProperty.OnPropValChangedEnd(OnPropertyChanged));

            // These four keys are watched on the main role rather than on the scene, so they react
            // only to changes of the local player.
            CProperty currentRoleNetAttri = IHelp.GetMainRole().GetNetProperty();
            currentRoleNetAttri.RegisterWatchKey("RoomId", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            currentRoleNetAttri.RegisterWatchKey("IsRoomHost", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            currentRoleNetAttri.RegisterWatchKey("ReadyState", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            currentRoleNetAttri.RegisterWatchKey("TeamId", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
        }

        /// <summary>
        /// Passes new delegates wrapping the same static method. C# delegate equality matches them
        /// to the ones registered earlier.
        /// </summary>
        public static void StopWatchPropertyChange()
        {
            CProperty rndSceneProperty = IHelp.GetSceneManager().GetSceneNetProperty();
            rndSceneProperty.UnRegisterWatchKey("RoomName", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.UnRegisterWatchKey("RoomPwd", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.UnRegisterWatchKey("MusicId", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.UnRegisterWatchKey("MusicLevel", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.UnRegisterWatchKey("StageModel", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.UnRegisterWatchKey("RoomHost", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.UnRegisterWatchKey("RandomMusicId", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.UnRegisterWatchKey("RandomStageModel", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.UnRegisterWatchKey("KeyMode", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.UnRegisterWatchKey("PlayMode", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.UnRegisterWatchKey("TopCardTime", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.UnRegisterWatchKey("WatchNum", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            rndSceneProperty.UnRegisterWatchKey("WatchNumMax", new CProperty.OnPropValChangedEnd(OnPropertyChanged));

            CProperty currentRoleNetAttri = IHelp.GetMainRole().GetNetProperty();
            currentRoleNetAttri.UnRegisterWatchKey("RoomId", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            currentRoleNetAttri.UnRegisterWatchKey("IsRoomHost", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            currentRoleNetAttri.UnRegisterWatchKey("ReadyState", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
            currentRoleNetAttri.UnRegisterWatchKey("TeamId", new CProperty.OnPropValChangedEnd(OnPropertyChanged));
        }

        /// <summary>
        /// Maps a changed key to its refresh flag. Several keys share one flag; for example,
        /// MusicId, MusicLevel and RandomMusicId all raise IsNeedRefreshMusicName. Unlisted keys
        /// are ignored. Flags are only ever set to true here.
        /// </summary>
        private static void OnPropertyChanged(string propKey)
        {
            if (string.IsNullOrEmpty(propKey))
            {
                return;
            }

            switch (propKey)
            {
                case "RoomId":
                    IsNeedRefreshRoomID = true;
                    break;
                case "RoomName":
                    IsNeedRefreshRoomName = true;
                    break;
                case "RoomPwd":
                    IsNeedRefreshRoomPwd = true;
                    break;
                case "TopCardTime":
                    IsRoomTopCard = true;
                    break;
                case "MusicId":
                case "MusicLevel":
                case "RandomMusicId":
                    IsNeedRefreshMusicName = true;
                    break;
                case "StageModel":
                case "RandomStageModel":
                    IsNeedRefreshSceneName = true;
                    break;
                case "RoomHost":
                case "IsRoomHost":
                    IsNeedRefreshRoomOwner = true;
                    break;
                case "ReadyState":
                    s_IsNeedRefreshReadyState = true;
                    break;
                case "KeyMode":
                case "PlayMode":
                    s_IsNeedRefreshDanceMode = true;
                    break;
                case "TeamId":
                    s_IsNeedRefreshTeamID = true;
                    break;
                case "RoomHostId1":
                    s_IsNeedRefreshMarryRoomName = true;
                    break;
                case "RoomHostId2":
                    s_IsNeedRefreshMarryRoomName = true;
                    break;
                case "WatchNum":
                    s_IsNeedRefreshMarryRoomWatchNum = true;
                    break;
                case "WatchNumMax":
                    s_IsNeedRefreshMarryRoomWatchMax = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each of the following properties reads and writes one static flag. Consumers are
        /// expected to clear a flag through its setter after handling the refresh.
        /// </summary>
        public static bool IsNeedRefreshRoomID
        {
            get { return s_IsNeedRefreshRoomID; }
            set { s_IsNeedRefreshRoomID = value; }
        }

        public static bool IsNeedRefreshRoomName
        {
            get { return s_IsNeedRefreshRoomName; }
            set { s_IsNeedRefreshRoomName = value; }
        }

        public static bool IsNeedRefreshRoomPwd
        {
            get { return s_IsNeedRefreshRoomPwd; }
            set { s_IsNeedRefreshRoomPwd = value; }
        }

        /// <summary>
        /// Unlike the other flags, this one has no named backing field; StartWatchPropertyChange
        /// clears it and the TopCardTime key sets it.
        /// </summary>
        public static bool IsRoomTopCard
        {
            get;
            set;
        }

        public static bool IsNeedRefreshMusicName
        {
            get { return s_IsNeedRefreshMusicName; }
            set { s_IsNeedRefreshMusicName = value; }
        }

        public static bool IsNeedRefreshSceneName
        {
            get { return s_IsNeedRefreshSceneName; }
            set { s_IsNeedRefreshSceneName = value; }
        }

        public static bool IsNeedRefreshRoomOwner
        {
            get { return s_IsNeedRefreshRoomOwner; }
            set { s_IsNeedRefreshRoomOwner = value; }
        }

        public static bool IsNeedRefreshReadyState
        {
            get { return s_IsNeedRefreshReadyState; }
            set { s_IsNeedRefreshReadyState = value; }
        }

        public static bool IsUIVisibleChanged
        {
            get { return s_IsUIVisibleChanged; }
            set { s_IsUIVisibleChanged = value; }
        }

        public static bool IsNeedRefreshDanceMode
        {
            get { return s_IsNeedRefreshDanceMode; }
            set { s_IsNeedRefreshDanceMode = value; }
        }

        public static bool IsNeedRefreshTeamID
        {
            get { return s_IsNeedRefreshTeamID; }
            set { s_IsNeedRefreshTeamID = value; }
        }

        public static bool IsNeedRefreshMarryRoomName
        {
            get { return s_IsNeedRefreshMarryRoomName; }
            set { s_IsNeedRefreshMarryRoomName = value; }
        }

        public static bool IsNeedRefreshMarryRoomWatchNum
        {
            get { return s_IsNeedRefreshMarryRoomWatchNum; }
            set { s_IsNeedRefreshMarryRoomWatchNum = value; }
        }

        public static bool IsNeedRefreshMarryRoomWatchMax
        {
            get { return s_IsNeedRefreshMarryRoomWatchMax; }
            set { s_IsNeedRefreshMarryRoomWatchMax = value; }
        }

        /// <summary>
        /// Set to true by StartWatchPropertyChange; nothing else in this class changes it.
        /// </summary>
        public static bool IsShowCurrentUI
        {
            get { return s_IsShowCurrentUI; }
            set { s_IsShowCurrentUI = value; }
        }
    }
}
