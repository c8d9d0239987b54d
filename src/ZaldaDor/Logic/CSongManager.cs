/*
 * Keeps the song catalogue split into selectable groups (all, hot, new and three regional areas)
 * and passes score and ranking requests and replies for songs. A single instance is built on first
 * use. It fills every group except hot from CMusicManager, then builds the hot-song request, and
 * OnFreshHotSong fills the hot group when the reply arrives. Each group holds unique song ids in
 * order, with the random-music id placed at its head. Score and detail replies are cached until
 * CurSongMyScore or CurSongDetail reads them once, which also clears the cache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// 歌库管理
    /// </summary>
    public class CSongManager
    {
        /// <summary>
        /// 歌单分类
        /// </summary>
        public class CSongGroup
        {
            /// <summary>
            /// Ordered list of unique song ids; its id equals the enumSongGroup slot that holds it
            /// in m_groupArr.
            /// </summary>
            public CSongGroup(int id)
            { m_songList = new List<int>(); m_groupId = id; }

            public int GroupId
            { get { return m_groupId; } set { m_groupId = value; } }

            public int Count { get { return m_songList.Count; } }

            /// <summary>
            /// An id already in the list is ignored, so repeated fills never add the same song
            /// twice.
            /// </summary>
            public void AddSong(int songId) { if (_IsExist(songId)) return; m_songList.Add(songId); }

            /// <summary>
            /// The index must lie in 0..Count, as List.Insert requires. An id already present keeps
            /// its old position instead of moving to index.
            /// </summary>
            public void Insert(int songId, int index) { if (_IsExist(songId)) return; m_songList.Insert(index, songId); }

            public void Remove(int songId) { if (!_IsExist(songId)) return; m_songList.Remove(songId); }

            /// <summary>
            /// An out-of-range index yields -1 instead of throwing.
            /// </summary>
            public int GetSongId(int index) { if (index < 0 || index >= m_songList.Count) return -1; return m_songList[index]; }

            /// <summary>
            /// Returns -1 when the id is absent, otherwise its position in insertion order.
            /// </summary>
            public int GetSongIndex(int songId) { if (!m_songList.Contains(songId)) return -1; return m_songList.IndexOf(songId); }

            private bool _IsExist(int destID)
            {
                return m_songList.Exists(curId => curId == destID);
            }

            private List<int> m_songList;
            private int m_groupId = 0;
        }
        /// <summary>
        /// 歌单分组
        /// </summary>
        private CSongGroup[] m_groupArr = null;
        /// <summary>
        /// The group chosen for random play; the RandomRange getter derives its value from this
        /// field.
        /// </summary>
        private enumSongGroup m_SelectedGroup = enumSongGroup.enumSongGroup_All;
        private enumSongGroup m_SelectedSongGroup = enumSongGroup.enumSongGroup_All;
        private enumRandomMusicRange m_RandomRange = enumRandomMusicRange.All;

        /// <summary>
        /// Last score reply; -1 means no reply has arrived or the value was already read.
        /// </summary>
        private int m_myScore = -1;
        /// <summary>
        /// Hot-list version from the last hot-song reply, pushed with each hot-song request.
        /// </summary>
        private int m_version = 0;
        /// <summary>
        /// 成绩排名详情
        /// </summary>
        private CDataArray m_songDetail = null;
        private bool m_isNeedMoveToCurrentSong = false;
        private bool m_isEnableSwitchSong = false;

        /// <summary>
        /// Static, so the detail version from the last reply is shared and pushed with every detail
        /// request.
        /// </summary>
        private static int s_songScoreVersion = 0;

        private CSongManager()
        {
            m_myScore = -1;
            this.m_version = 0;
            this.m_songDetail = null;
            // One group per enum value, so a group is reached by casting its enumSongGroup to int.
            this.m_groupArr = new CSongGroup[(int)enumSongGroup.enumSongGroup_Count];
            for (int i = 0; i < (int)enumSongGroup.enumSongGroup_Count; ++i)
            { m_groupArr[i] = new CSongGroup(i); }
            RankShow = false;
            m_isEnableSwitchSong = false;
            m_isNeedMoveToCurrentSong = false;
            m_SelectedSongGroup = enumSongGroup.enumSongGroup_All;
            ResetRandomVar();
            // LoadConfig reads the music list from CMusicManager, so that manager must already
            // hold it when the first GetInstance call builds this object.
            LoadConfig();
            RequireHotSong();
        }
        private static CSongManager s_instance = null;
        /// <summary>
        /// Maps a random range to the group it draws from. None and any unlisted value fall back to
        /// the all group.
        /// </summary>
        public static enumSongGroup RandomMusicRangeToSongGroup(enumRandomMusicRange musicRange)
        {
            switch (musicRange)
            {
                case enumRandomMusicRange.All:
                case enumRandomMusicRange.None:
                    return enumSongGroup.enumSongGroup_All;
                case enumRandomMusicRange.Hot:
                    return enumSongGroup.enumSongGroup_Hot;
                case enumRandomMusicRange.New:
                    return enumSongGroup.enumSongGroup_New;
                case enumRandomMusicRange.CN:
                    return enumSongGroup.enumSongGroup_Chinese;
                case enumRandomMusicRange.EU:
                    return enumSongGroup.enumSongGroup_United;
                case enumRandomMusicRange.JK:
                    return enumSongGroup.enumSongGroup_Japan;
                default:
                    return enumSongGroup.enumSongGroup_All;
            }
        }
        /// <summary>
        /// The first call runs the constructor, which fills the groups and builds the hot-song
        /// request.
        /// </summary>
        public static CSongManager GetInstance()
        {
            if (s_instance == null)
            { s_instance = new CSongManager(); }
            return s_instance;
        }

        #region for singsing scene
        public bool IsNeedAutoMoveToCurrentSong()
        {
            return m_isNeedMoveToCurrentSong;
        }
        public void SetEnableAutoMoveToCurrentSong(bool bEnable)
        {
            m_isNeedMoveToCurrentSong = bEnable;
        }
        #endregion
        #region init
        private void LoadConfig()
        {
            int nRandomMusic = CMusicManager.GetInstance().GetRandomMusicID();
            int nMusicCount = CMusicManager.GetInstance().GetMusicCount();
            for (int i = 0; i < nMusicCount; ++i)
            {
                int nMusicId = CMusicManager.GetInstance().GetMusicIDByIndex(i);
                // The random entry is skipped here because it is inserted at index 0 of each group
                // after the loop.
                if (nMusicId == nRandomMusic) continue;
                CMusicDescription desc = CMusicManager.GetInstance().GetMusicDescription(nMusicId);
                // Songs marked excepted are left out of every group.
                if (desc._IsExcepted) continue;
                m_groupArr[(int)enumSongGroup.enumSongGroup_All].AddSong(nMusicId);
                if (desc._IfNew)
                { m_groupArr[(int)enumSongGroup.enumSongGroup_New].AddSong(nMusicId); }

                enumMusicArea musicArea = desc._MusicArea;
                // Songs of any other area go only into All, and into New when flagged.
                switch (musicArea)
                {
                    case enumMusicArea.enumMusicArea_CN:
                        m_groupArr[(int)enumSongGroup.enumSongGroup_Chinese].AddSong(nMusicId);
                        break;
                    case enumMusicArea.enumMusicArea_EN:
                        m_groupArr[(int)enumSongGroup.enumSongGroup_United].AddSong(nMusicId);
                        break;
                    case enumMusicArea.enumMusicArea_JK:
                        m_groupArr[(int)enumSongGroup.enumSongGroup_Japan].AddSong(nMusicId);
                        break;
                }
            }
            // 随机歌曲需要插入到当前选择的歌曲ID 的顶部
            m_groupArr[(int)enumSongGroup.enumSongGroup_All].Insert(nRandomMusic, 0);
            m_groupArr[(int)enumSongGroup.enumSongGroup_New].Insert(nRandomMusic, 0);
            m_groupArr[(int)enumSongGroup.enumSongGroup_Chinese].Insert(nRandomMusic, 0);
            m_groupArr[(int)enumSongGroup.enumSongGroup_United].Insert(nRandomMusic, 0);
            // Hot is not touched here; OnFreshHotSong puts the random entry at its head once the
            // hot list arrives.
            m_groupArr[(int)enumSongGroup.enumSongGroup_Japan].Insert(nRandomMusic, 0);
        }
        #endregion
        #region msg handler
        private void RequireHotSong()
        {
            CDataArray pData = new CDataArray();
            // Message code first, then the hot-list version currently held.
            pData.Push(1015);
            pData.Push(m_version);
            pData.Flush();
        }
        /// <summary>
        /// 刷新热门歌曲
        /// </summary>
        /// <param name="hotSong"></param>
        public void OnFreshHotSong(CDataArray hotSong)
        {
            int i = 0; int songId = -1;
            // Index 1 holds the version. The loop runs Count-2 times and reads song ids from index
            // 2 to the last index. With Count 5, the version is at 1 and the songs are at 2, 3 and
            // 4.
            m_version = hotSong.GetInt(++i, -1);
            for (int j = hotSong.GetCount() - 2; j > 0; --j)
            {
                // Negative or missing ids (default -1) are skipped. The hot group is never
                // cleared, so ids from later replies are added to it, and AddSong drops repeats.
                songId = hotSong.GetInt(++i, -1); if (songId < 0) { continue; }; m_groupArr[(int)enumSongGroup.enumSongGroup_Hot].AddSong(songId);
            }
            // If the random id already arrived in the list, Insert leaves it where it is instead
            // of moving it to the top.
            m_groupArr[(int)enumSongGroup.enumSongGroup_Hot].Insert(CMusicManager.GetInstance().GetRandomMusicID(), 0);
        }

        /// <summary>
        /// 请求我的歌曲成绩
        /// </summary>
        /// <param name="songId"></param>
        public void RequestMyScore(int songId, int diff)
        {
            CDataArray pData = new CDataArray();
            pData.Push(1501);
            pData.Push(songId);
            // In classics key mode the difficulty pushed is fixed at 10, whatever diff holds.
            pData.Push(DanceMode.CDanceModeManager.KeyMode == DanceMode.ENUM_KEY_MODE.KEY_MODE_CLASSICS ? 10 : diff);
            pData.Flush();
        }
        public void OnFreshMyScore(CDataArray msg)
        {
            // The score is read from index 3, or 0 when that entry is missing.
            m_myScore = msg.GetInt(3, 0);
        }
        /// <summary>
        /// Returns the cached score once and resets it to -1, so a second call before a new reply
        /// gives -1.
        /// </summary>
        public int CurSongMyScore() { int score = m_myScore; m_myScore = -1; return score; }
        /// <summary>
        /// 请求歌曲评分详情
        /// </summary>
        /// <param name="songId"></param>
        /// <param name="diff"></param>
        public void RequestSongDetail(int songId, int diff)
        {
            CDataArray pData = new CDataArray();
            pData.Push(1500);
            // The last known detail version is pushed before the song id and difficulty.
            pData.Push(s_songScoreVersion);
            pData.Push(songId);
            pData.Push(DanceMode.CDanceModeManager.KeyMode == DanceMode.ENUM_KEY_MODE.KEY_MODE_CLASSICS ? 10 : diff);
            pData.Flush();
        }
        /// <summary>
        /// 刷新当前歌曲详情
        /// </summary>
        /// <param name="msg"></param>
        public void OnFreshSongDetail(CDataArray msg)
        {
            m_songDetail = msg;
            // The version at index 1 is kept for the next RequestSongDetail. RankShow marks that a
            // detail is waiting to be shown.
            s_songScoreVersion = msg.GetInt(1, 0);
            RankShow = true;
        }
        /// <summary>
        /// 获取当前歌曲评分详情
        /// </summary>
        /// <returns></returns>
        public CDataArray CurSongDetail()
        {
            // Works once per reply, like CurSongMyScore: later calls return null until
            // OnFreshSongDetail runs again.
            CDataArray detail = m_songDetail;
            m_songDetail = null;
            return detail;
        }
        #endregion
        #region game scene
        public int GetGroupSize(int groupIdx)
        {
            // An unknown group counts as empty.
            if (groupIdx < 0 || groupIdx >= (int)enumSongGroup.enumSongGroup_Count) { return 0; }
            return m_groupArr[(int)groupIdx].Count;
        }
        public int GetSongId(int catalogue, int index)
        {
            // Any index at or past the group size gives -100, so an unknown catalogue with index 0
            // gives -100. A negative index in a valid group reaches CSongGroup.GetSongId and gives
            // -1.
            if (index >= GetGroupSize(catalogue)) { return -100; }
            return m_groupArr[(int)catalogue].GetSongId((int)index);
        }
        public int GetSongIndex(int catalogue, int songId)
        {
            // Returns -1 for an unknown group or for a song that is not in the group.
            if (catalogue < 0 || catalogue >= (int)enumSongGroup.enumSongGroup_Count) { return -1; }
            return m_groupArr[(int)catalogue].GetSongIndex(songId);
        }
        #endregion
        #region random param
        public enumSongGroup SelectedGroup { get { return m_SelectedGroup; } set { m_SelectedGroup = value; } }
        public enumSongGroup SelectedSongGroup { get { return m_SelectedSongGroup; } set { m_SelectedSongGroup = value; } }
        public enumRandomMusicRange RandomRange
        {
            get
            {
                // The value comes from SelectedGroup; for example enumSongGroup_Japan gives JK.
                // Any group outside the six listed gives None.
                switch (m_SelectedGroup)
                {
                    case enumSongGroup.enumSongGroup_All:
                        return enumRandomMusicRange.All;
                    case enumSongGroup.enumSongGroup_Hot:
                        return enumRandomMusicRange.Hot;
                    case enumSongGroup.enumSongGroup_New:
                        return enumRandomMusicRange.New;
                    case enumSongGroup.enumSongGroup_Chinese:
                        return enumRandomMusicRange.CN;
                    case enumSongGroup.enumSongGroup_United:
                        return enumRandomMusicRange.EU;
                    case enumSongGroup.enumSongGroup_Japan:
                        return enumRandomMusicRange.JK;
                    default:
                        return enumRandomMusicRange.None;
                }
            }
            set { m_RandomRange = value; }
        }

        public bool IsRandomLocal { get; set; }
        /// <summary>
        /// Returns random selection to the all group and to local random mode; the constructor
        /// calls it too.
        /// </summary>
        public void ResetRandomVar()
        {
            SelectedGroup = enumSongGroup.enumSongGroup_All;
            SelectedSongGroup = enumSongGroup.enumSongGroup_All;
            RandomRange = enumRandomMusicRange.All;
            IsRandomLocal = true;
        }

        /// <summary>
        /// OnFreshSongDetail sets this flag; within this class only the constructor sets it back to
        /// false.
        /// </summary>
        public bool RankShow { get; set; }


        /// <summary>
        /// A plain flag for callers; within this class only the constructor resets it.
        /// </summary>
        public bool EnableSwitchSong { get { return m_isEnableSwitchSong; } set { m_isEnableSwitchSong = value; } }
        #endregion
    }
}
