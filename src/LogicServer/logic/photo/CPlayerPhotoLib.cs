/*
 * Caches player photos as Unity textures, with one CPlayerPhotoLib per user held by the
 * CPhotoManager singleton. The manager creates a lib on first request and calls OnInit, so the
 * user ID is in place before any download path is built. Each lib keeps a list of CPhotoInfo
 * entries, each with a small and a big texture, along with the head photo ID and an index list
 * that maps the order given to FreshPhotoID onto list positions. Downloads are queued on
 * CURLManager with a cache name and a callback. The callback decodes the bytes into a Texture2D
 * and PushPhotoResult files it under the photo ID, adding an entry if none exists. Textures are
 * released with GameObject.Destroy when entries are dropped or a copy arrives twice.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework.URL;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class CPlayerPhotoLib
    {
        /// <summary>
        /// One cached photo: the small texture from a normal request and the big texture from a big
        /// request, kept in separate slots and destroyed together by DestroyAll.
        /// </summary>
        private class CPhotoInfo
        {
            public long _photoID;//>0:图片,0:未初始化,-1:拒绝服务器,-2:下载失败
            public Texture2D _tex2D;
            public Texture2D _tex2DBig;
            public CPhotoInfo()
            {
                _photoID = 0;
                _tex2D = null;
                _tex2DBig = null;
            }
            public void DestroyAll()
            {
                // Each slot is nulled after Destroy so PushPhotoResult sees it as empty and will
                // accept a new texture for it.
                if(null != _tex2D)
                {
                    GameObject.Destroy(_tex2D);
                    _tex2D = null;
                }

                if(null != _tex2DBig)
                {
                    GameObject.Destroy(_tex2DBig);
                    _tex2DBig = null;
                }
            }
        }

        private List<CPhotoInfo> m_PhotoList;
        /// <summary>
        /// For each ID passed to the last FreshPhotoID, its position in m_PhotoList; ClearAll and
        /// ClearExceptPhoto empty it, and entries appended later by SetHeadPhotoID or
        /// PushPhotoResult are not listed in it.
        /// </summary>
        private List<int> m_PhotoListIndex;
        private long m_UserID;
        private int m_sex;
        private long m_PhotoHeadID;

        /// <summary>
        /// Set only by RequestBigPhotos and never cleared in this class; once set, FreshPhotoID and
        /// SetHeadPhotoID also request the big version of every newly added photo.
        /// </summary>
        private bool m_NeedBigPic;

        public CPlayerPhotoLib()
        {
            m_PhotoList = new List<CPhotoInfo>();
            m_PhotoHeadID = 0;
            m_sex = 2;
            m_UserID = 0;
            m_NeedBigPic = false;
            m_PhotoListIndex = new List<int>();
        }

        public Texture2D RequsetHeadPhoto()
        {
            long photoID = GetHeadPhotoID();
            // A head ID of 0 means no head photo, so nothing is requested.
            if (0 == photoID) return null;

            Texture2D buf = null;
            for (int i = 0; i < m_PhotoList.Count; i++)
            {
                long bufID = m_PhotoList[i]._photoID;
                if (bufID == photoID)
                {
                    buf = m_PhotoList[i]._tex2D;
                    break;
                }
            }
            
            // A missing entry, one still downloading, and one whose download stored null all read
            // as null here and queue another small download, so a caller that polls gets the
            // texture on a later call.
            if (null == buf) RequestGetPhoto(GetHeadPhotoID(), false);

            return buf;
        }

        public void RequestBigPhoto(long photoID)
        {
            RequestGetPhoto(photoID, true);
        }
        public void RequestBigPhotos()
        {
            m_NeedBigPic = true;

            for (int i = 0; i < m_PhotoList.Count; i++)
            {
                // A big version is requested for every entry, even one that already holds it;
                // PushPhotoResult destroys such a second copy.
                RequestGetPhoto( m_PhotoList[i]._photoID, true);
            }
        }

        public void FreshPhotoID(long[] ids)
        {
            //删除ids中不包含的
            List<long> needFresh = new List<long>();
            int i = 0;
            // The index only advances when an entry is kept, because RemoveAt shifts the next
            // entry into position i.
            while(i < m_PhotoList.Count)
            {
                long curID = m_PhotoList[i]._photoID;
                bool haveIt = false;
                for(int j = 0; j < ids.Length; j++)
                {
                    long bufID = ids[j];
                    if(curID == bufID)
                    {
                        haveIt = true;
                        break;
                    }
                }
                // Any entry whose ID is not in ids is destroyed, including the head photo's entry
                // when its ID is absent; RequsetHeadPhoto will then queue that photo again.
                if(!haveIt)
                {
                    CPhotoInfo bufInfo = m_PhotoList[i];
                    bufInfo.DestroyAll();
                    m_PhotoList.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            //添加ids中不包含的,刷新
            for(i = 0; i < ids.Length; i++)
            {
                // Example: with cached [A, B] and ids [B, C], A is destroyed and removed, C is
                // appended, the index list becomes [0, 1], and only C is downloaded.
                long addID = ids[i];
                bool haveIt = false;
                for(int j = 0; j < m_PhotoList.Count; j++)
                {
                    long curID = m_PhotoList[j]._photoID;
                    if(curID == addID)
                    {
                        haveIt = true;
                        break;
                    }
                }
                if(!haveIt)
                {
                    CPhotoInfo bufInfo = new CPhotoInfo();
                    bufInfo._photoID = addID;
                    bufInfo._tex2D = null;
                    bufInfo._tex2DBig = null;
                    m_PhotoList.Add(bufInfo);

                    needFresh.Add(addID);
                }
            }

            //同步Index
            m_PhotoListIndex.Clear();
            // Rebuilt from scratch in the order of ids; a repeated ID maps to the same position,
            // so ids [B, B] gives [0, 0].
            for (int j = 0; j < ids.Length; j++)
            {
                long bufID = ids[j];
                int bufIndex = -1;
                for (int k = 0; k < m_PhotoList.Count; k++)
                {
                    if (bufID == m_PhotoList[k]._photoID)
                    {
                        bufIndex = k;
                        break;
                    }
                }
                m_PhotoListIndex.Add(bufIndex);
            }

            //刷新
            for(i = 0; i < needFresh.Count; i++)
            {
                // Only newly added IDs are downloaded; entries that were kept retain the textures
                // they already have.
                RequestGetPhoto(needFresh[i], false);
                if (m_NeedBigPic) RequestGetPhoto(needFresh[i], true);
            }
        }

        public void SetHeadPhotoID(long headPhotoId, int sex)
        {
            // The sex is stored even when the ID is 0, because GetDefaultPhoto picks its picture
            // from it.
            m_sex = sex;
            m_PhotoHeadID = headPhotoId;

            // Only a head ID not yet cached creates an entry and starts downloads; a cached ID
            // just updates m_PhotoHeadID.
            if (m_PhotoHeadID != 0)
            {
                bool needCreate = true;
                for (int i = 0; i < m_PhotoList.Count; i++)
                {
                    if (m_PhotoHeadID == m_PhotoList[i]._photoID)
                    {
                        needCreate = false;
                        break;
                    }
                }
                if (needCreate)
                {
                    CPhotoInfo bufInfo = new CPhotoInfo();
                    bufInfo._photoID = m_PhotoHeadID;
                    bufInfo._tex2D = null;
                    bufInfo._tex2DBig = null;
                    m_PhotoList.Add(bufInfo);
                }

                if (needCreate)
                {
                    RequestGetPhoto(m_PhotoHeadID, false);
                    if (m_NeedBigPic)  RequestGetPhoto(m_PhotoHeadID, true);
                }
            }
        }

        public long GetHeadPhotoID()
        {
            return m_PhotoHeadID;
        }

        public Texture2D GetHeadPhotoTexture()
        {
            // Reads the cache only and never starts a download, unlike RequsetHeadPhoto.
            if (0 == m_PhotoHeadID) return null;

            return GetTextureByPhotoID(m_PhotoHeadID, false);
        }

        public int GetPhotoCount()
        {
            return m_PhotoListIndex.Count;
        }
        public long GetPhotoID(int index)
        {
            // The index counts in FreshPhotoID order; an out-of-range value at either level gives
            // 0.
            if (0 > index || m_PhotoListIndex.Count <= index) return 0;
            int indexInPhotoList = m_PhotoListIndex[index];
            if (0 > indexInPhotoList || m_PhotoList.Count <= indexInPhotoList) return 0;
            return m_PhotoList[indexInPhotoList]._photoID;
        }

        public Texture2D GetTexture(int index, bool bigOne)
        {
            Texture2D buf = null;
            // Same two-level lookup as GetPhotoID, giving null when either index is out of range
            // or the slot is not loaded.
            if(0 <= index && index < m_PhotoListIndex.Count)
            {
                int indexInPhotoList = m_PhotoListIndex[index];
                if (0 <= indexInPhotoList && indexInPhotoList < m_PhotoList.Count)
                {
                    if (bigOne) 
                        buf = m_PhotoList[indexInPhotoList]._tex2DBig;
                    else 
                        buf = m_PhotoList[indexInPhotoList]._tex2D;
                }
            }
            return buf;
        }

        public Texture2D GetTextureByPhotoID(long photoID, bool bigOne)
        {
            Texture2D buf = null;
            for (int i = 0; i < m_PhotoList.Count; i++)
            {
                // Returns the slot of the first entry with this ID, or null when there is none.
                if (m_PhotoList[i]._photoID == photoID)
                {
                    if (bigOne)
                        buf = m_PhotoList[i]._tex2DBig;
                    else
                        buf = m_PhotoList[i]._tex2D;
                    break;
                }
            }
            return buf;
        }

        public void OnInit(long userID)
        {
            m_UserID = userID;
        }
        public void ClearAll()
        {
            for (int i = 0; i < m_PhotoList.Count; i++)
            {
                CPhotoInfo bufInfo = m_PhotoList[i];
                bufInfo.DestroyAll();
            }
            m_PhotoListIndex.Clear();
            m_PhotoList.Clear();
        }
        public void ClearExceptPhoto()
        {
            // Keeps only the head photo's entry with its small texture, destroying its big texture
            // and every other entry; the index list is emptied, so GetPhotoCount is 0 until the
            // next FreshPhotoID.
            int i = 0;
            while (i < m_PhotoList.Count)
            {
                CPhotoInfo bufInfo = m_PhotoList[i];
                long bufCheck = bufInfo._photoID;
                if (m_PhotoHeadID == bufCheck)
                {
                    if (null != bufInfo._tex2DBig)
                    {
                        GameObject.Destroy(bufInfo._tex2DBig);
                        bufInfo._tex2DBig = null;
                    }
                    i++;
                    continue;
                }
                bufInfo.DestroyAll();
                m_PhotoList.RemoveAt(i);
            }
            m_PhotoListIndex.Clear();
        }

        private Texture2D GetDefaultPhoto(bool isHeadPhoto)
        {
            //添加默认头像
            if (isHeadPhoto)
            {
                // The default picture is chosen from the stored sex; photos other than the head
                // photo have no default.
                return CMiscHelp.GetDefaultUserPhoto(m_sex);
            }
            return null;
        }
        private void PushPhotoResult(long PhotoID, Texture2D tex, bool bigOne)
        {
            bool added = false;
            for (int i = 0; i < m_PhotoList.Count; i++)
            {
                if (PhotoID == m_PhotoList[i]._photoID)
                {
                    if (bigOne)
                    {
                        // When the slot already holds a texture, the new non-null one is destroyed
                        // and the old one kept; otherwise tex is stored, including null from a
                        // failed download.
                        if (null != tex && null != m_PhotoList[i]._tex2DBig) GameObject.Destroy(tex);
                        else m_PhotoList[i]._tex2DBig = tex;
                    }
                    else
                    {
                        if (null != tex && null != m_PhotoList[i]._tex2D) GameObject.Destroy(tex);
                        else m_PhotoList[i]._tex2D = tex;
                    }
                    added = true;
                    break;
                }
            }
            // The entry may have been dropped by FreshPhotoID or a clear while the download ran;
            // the result is then added as a new entry that m_PhotoListIndex does not point to.
            if (!added)
            {
                CPhotoInfo bufInfo = new CPhotoInfo();
                bufInfo._photoID = PhotoID;
                if (bigOne)
                    bufInfo._tex2DBig = tex;
                else
                    bufInfo._tex2D = tex;
                m_PhotoList.Add(bufInfo);
            }
        }
        void OnUrlGetTaskDown(string path, long photoID)
        {
            byte[] bufData = CURLManager.GetInstance().GetUrlObject(path);
            if (null != bufData && bufData.Length > 0)
            {
                // LoadImage replaces the 1x1 placeholder's size with that of the decoded image;
                // the bytes are removed from the URL manager once they have become a texture.
                Texture2D bufTex = new Texture2D(1, 1, TextureFormat.RGB24, false);
                bufTex.LoadImage(bufData);
                PushPhotoResult(photoID, bufTex, false);

                CURLManager.GetInstance().RemoveUrlObject(path);
            }
            else
            {
                // Null or empty data is recorded as a null small texture, which RequsetHeadPhoto
                // treats as not loaded.
                PushPhotoResult(photoID, null, false);
            }
            bufData = null;
        }
        /// <summary>
        /// Same flow as OnUrlGetTaskDown, but fills the big slot.
        /// </summary>
        void OnUrlGetTaskDownBig(string path, long photoID)
        {
            byte[] bufData = CURLManager.GetInstance().GetUrlObject(path);
            if (null != bufData && bufData.Length > 0)
            {
                Texture2D bufTex = new Texture2D(1, 1, TextureFormat.RGB24, false);
                bufTex.LoadImage(bufData);
                PushPhotoResult(photoID, bufTex, true);

                CURLManager.GetInstance().RemoveUrlObject(path);
            }
            else
            {
                PushPhotoResult(photoID, null, true);
            }
            bufData = null;
        }

        void RequestGetPhoto(long photoID, bool bigOne)
        {
            // Every photo of a user shares the path Photos/<userID> and only the cache name tells
            // them apart, e.g. user 42, photo 7 gives 42_7_s for the small request and 42_7 for
            // the big one.
            string path = "Photos/" + m_UserID.ToString();

            if (bigOne)
            {
                string cacheName = m_UserID.ToString() + "_" + photoID.ToString();
                CURLManager.GetInstance().PushTask(cacheName, false, path, OnUrlGetTaskDownBig, photoID);
            }
            else
            {
                string cacheName = m_UserID.ToString() + "_" + photoID.ToString() + "_s";
                CURLManager.GetInstance().PushTask(cacheName, false, path, OnUrlGetTaskDown, photoID);
            }
        }

    }

    /// <summary>
    /// Singleton that owns one photo lib per user ID, plus the active photo, its local path and the
    /// camera choice, which are set from outside.
    /// </summary>
    public class CPhotoManager
    {
        Dictionary<long, CPlayerPhotoLib> m_rolePhotoLibArray;

        //客户端外部体型设置的时候使用作为活跃的玩家,不参与照片下载进程
        long m_activeUserID;
        Texture2D m_curActivePhoto;
        string m_curActivePhotoPath;
        bool m_curTypeCamera;

        static CPhotoManager s_Instance = null;

        private CPhotoManager()
        {
            m_rolePhotoLibArray = new Dictionary<long, CPlayerPhotoLib>();
            m_activeUserID = -1;
            m_curActivePhoto = null;
            m_curActivePhotoPath = string.Empty;
            m_curTypeCamera = true;
        }
        public static CPhotoManager GetInstance()
        {
            // Created on the first call and reused after that.
            if (null != s_Instance) return s_Instance;
            s_Instance = new CPhotoManager();
            return s_Instance;
        }

        public void ClearAll()
        {
            //清除所有
            var itr = m_rolePhotoLibArray.GetEnumerator();
            while (itr.MoveNext())
            {
                // Each lib destroys its textures before the dictionary drops it, and the active
                // state returns to its constructor values; the active texture is released by
                // reference only, not destroyed.
                itr.Current.Value.ClearAll();
            }
            m_rolePhotoLibArray.Clear();
            m_activeUserID = -1;
            m_curActivePhoto = null;
            m_curActivePhotoPath = string.Empty;
            m_curTypeCamera = true;
        }
        public void ClearExceptSceneRoles()
        {
            var itr = m_rolePhotoLibArray.GetEnumerator();
            while (itr.MoveNext())
            {
                // Libs stay in the dictionary either way: users not found in the scene lose all
                // photos, and users in the scene keep only their head photo.
                if(null == IHelp.GetSceneManager().FindRoleByUserID(itr.Current.Key))
                {
                    itr.Current.Value.ClearAll();
                }
                else
                {
                    itr.Current.Value.ClearExceptPhoto();
                }
            }
        }
        public void ClearExceptMainRole()
        {
            var itr = m_rolePhotoLibArray.GetEnumerator();
            while (itr.MoveNext())
            {
                // Same rule as ClearExceptSceneRoles, with the main role's user ID as the only one
                // that keeps its head photo.
                if (IHelp.GetMainRole().GetUserId() != itr.Current.Key)
                {
                    itr.Current.Value.ClearAll();
                }
                else
                {
                    itr.Current.Value.ClearExceptPhoto();
                }
            }
        }

        public long GetActiveUserID()
        {
            return m_activeUserID;
        }
        public void SetActiveUserID(long userID)
        {
            m_activeUserID = userID;
        }

        public Texture2D GetCurActivePhoto()
        {
            return m_curActivePhoto;
        }
        public string GetCurActivePhotoLocalPath()
        {
            return m_curActivePhotoPath;
        }
        public void SetCurActivePhoto(Texture2D tex, string path)
        {
            m_curActivePhoto = tex;
            m_curActivePhotoPath = path;
        }

        public void SetCurChooseCamera(bool b)
        {
            m_curTypeCamera = b;
        }
        public bool IfCurChooseCamera()
        {
            return m_curTypeCamera;
        }

        public CPlayerPhotoLib GetPlayerPhotoLib(long userID)
        {
            CPlayerPhotoLib bufLib = null;
            if(!m_rolePhotoLibArray.TryGetValue(userID, out bufLib))
            {
                // OnInit has to run before the lib queues any download, since RequestGetPhoto
                // builds paths and cache names from the user ID.
                bufLib = new CPlayerPhotoLib();
                bufLib.OnInit(userID);
                m_rolePhotoLibArray.Add(userID, bufLib);
            }
            return bufLib;
        }

    }
}
