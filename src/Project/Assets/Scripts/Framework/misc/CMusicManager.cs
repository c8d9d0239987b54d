/*
 * Holds per-song metadata read from the XML resource SoundInfo/SoundAll in a dictionary keyed by
 * song id, with a shared default entry returned for unknown ids. The lazily created singleton
 * parses the resource at construction. When the package system is used, it instead requests the
 * resource and parses it on the first IsReady call that finds it in memory, so callers in that
 * mode must poll IsReady before reading. Lookups translate between ids and positions in the
 * dictionary's enumeration order, and GetCurMusicDescription resolves the song chosen by CRoot's
 * dance manager.
 */
namespace ZaldaDor.Framework
{
    using ZaldaDor.Framework.Misc;
    using ZaldaDor.Framework.Resource;
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;

    /// <summary>
    /// Metadata for one song: star counts per difficulty, plus _IfNew and _IsExcepted flags read
    /// from the XML.
    /// </summary>
    public class CMusicDescription
    {
        public int _Bpm;
        public bool _IfNew;
        public bool _IsExcepted;
        public enumMusicArea _MusicArea;
        public string _MusicName;
        public string _Singer;
        public int _StarEasy;
        public int _StarHard;
        public int _StarNormal;
    }

    public class CMusicManager
    {
        /// <summary>
        /// Returned for any id not in the table; it has bpm 120 and stars 1/3/5, whereas songs
        /// parsed without a bpm get -1.
        /// </summary>
        private CMusicDescription m_defaultDescrib;
        private Dictionary<int, CMusicDescription> m_DicDescription;
        /// <summary>
        /// Stored and returned as given; nothing here checks it against the table.
        /// </summary>
        private int m_activeMusicIndex;
        private static CMusicManager s_Instance;
        /// <summary>
        /// Set once parsing has been attempted, also when parsing failed with an exception.
        /// </summary>
        private bool m_bIsReady;
        private CMusicManager()
        {
            this.m_activeMusicIndex = -1;
            this.m_DicDescription = new Dictionary<int, CMusicDescription>();
            this.m_defaultDescrib = new CMusicDescription();
            this.m_defaultDescrib._Bpm = 120;
            this.m_defaultDescrib._MusicName = string.Empty;
            this.m_defaultDescrib._Singer = string.Empty;
            this.m_defaultDescrib._StarEasy = 1;
            this.m_defaultDescrib._StarNormal = 3;
            this.m_defaultDescrib._StarHard = 5;
            this.m_bIsReady = false;
            // In package mode this only requests the resource; the table stays empty until IsReady
            // sees the resource loaded.
            if (CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                IResourceManager.GetInstance().CreateResource("SoundInfo/SoundAll", true);
            }
            else
            {
                this.Init();
            }
        }

        public int GetActiveMusicIndex()
        {
            return  this.m_activeMusicIndex;
        }

        /// <summary>
        /// Maps bpm to a 1..9 rating as ceil((bpm - 89) / 10) + 1, clamped. Bpm 120 gives ceil(3.1)
        /// + 1 = 5, bpm 80 gives 0 + 1 = 1, and bpm 200 gives 13, which is clamped to 9.
        /// </summary>
        public int GetClassicalKeyStarCount( int bpm)
        {
             int num = Mathf.CeilToInt((float) ((bpm - 0x59) / 10f)) + 1;
            return Mathf.Clamp(num, 1, 9);
        }

        public CMusicDescription GetCurMusicDescription()
        {
            if (CRoot.GetInstance().GetDanceManager() == null)
            {
                return this.m_defaultDescrib;
            }
            return this.GetMusicDescription(CRoot.GetInstance().GetDanceManager().GetCurMusicID());
        }

        public static CMusicManager GetInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new CMusicManager();
            }
            return s_Instance;
        }

        /// <summary>
        /// Finds the id's position in the dictionary's enumeration by a linear walk, or returns -1
        /// if absent. GetMusicIDByIndex walks the same order, so the two agree while the table is
        /// unchanged.
        /// </summary>
        public int GetIndexByMusicID( int musicID)
        {
             int num = 0;
             Dictionary<int, CMusicDescription>.Enumerator enumerator = this.m_DicDescription.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Key == musicID)
                {
                    return  num;
                }
                num++;
            }
            return -1;
        }

        public int GetMusicCount()
        {
            return  this.m_DicDescription.Count;
        }

        /// <summary>
        /// Never returns null: unknown ids get the shared default, so changing a returned default
        /// changes it for every unknown id.
        /// </summary>
        public CMusicDescription GetMusicDescription( int musicID)
        {
            CMusicDescription description = null;
            if (this.m_DicDescription.TryGetValue(musicID, out description))
            {
                return description;
            }
            return  this.m_defaultDescrib;
        }

        /// <summary>
        /// Returns -1 for a difficulty other than Easy, Normal or Hard; unknown ids yield the
        /// default's stars.
        /// </summary>
        public int GetMusicDifficutyStar( int musicID,  enumDifficutyLevel difficuty)
        {
             CMusicDescription description = this.GetMusicDescription(musicID);
            if (description == null)
            {
                return -1;
            }
            switch (difficuty)
            {
                case enumDifficutyLevel.Easy:
                    return description._StarEasy;
                case enumDifficutyLevel.Normal:
                    return description._StarNormal;
                case enumDifficutyLevel.Hard:
                    return description._StarHard;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Rejects indices outside 0..Count-1 before walking. The post-decrement loop calls
        /// MoveNext index + 1 times, so index 0 lands on the first entry and index 2 on the third.
        /// </summary>
        public int GetMusicIDByIndex( int index)
        {
            if ((0 > index) || (this.m_DicDescription.Count <= index))
            {
                return -1;
            }
             Dictionary<int, CMusicDescription>.Enumerator enumerator = this.m_DicDescription.GetEnumerator();
            while (0 <= index--)
            {
                enumerator.MoveNext();
            }
            return enumerator.Current.Key;
        }

        public int GetRandomMusicID()
        {
            return -1000;
        }

        private bool Init()
        {
            try
            {
                TextAsset asset = (TextAsset) IResourceManager.GetInstance().CreateResource("SoundInfo/SoundAll", false);
                if (null == asset)
                {
                    return false;
                }
                XmlDocument doc = new XmlDocument();
                // Turns off external resolution, so DTDs or entities referenced by the XML are not
                // fetched.
                doc.XmlResolver = null;
                doc.LoadXml(asset.text);
                // The cached resource can be released once its text has been parsed into the
                // document.
                IResourceManager.GetInstance().ClearCache("SoundInfo/SoundAll");
                XmlNode node = doc.DocumentElement;
                if ((node == null) || (node.ChildNodes == null))
                {
                    return false;
                }
                // Each child of the root is one song; the id falls back to 0x2710 when missing,
                // and a repeated id overwrites the earlier entry.
                for (int num = 0; num < node.ChildNodes.Count; num++)
                {
                    // A child that is not an element makes this cast throw, and the catch below
                    // then keeps the songs already added.
                    XmlElement elem = (XmlElement) node.ChildNodes.Item(num);
                     int xmlElemInt = CMiscHelp.GetXmlElemInt(elem, "id", 0x2710);
                    CMusicDescription description = new CMusicDescription();
                    description._MusicName = CMiscHelp.GetXmlElemString(elem, "name", string.Empty);
                    description._Singer = CMiscHelp.GetXmlElemString(elem, "Singer", string.Empty);
                    description._Bpm = CMiscHelp.GetXmlElemInt(elem, "bpm", -1);
                    description._StarEasy = CMiscHelp.GetXmlElemInt(elem, "StarEasy", 1);
                    description._StarNormal = CMiscHelp.GetXmlElemInt(elem, "StarNormal", 3);
                    description._StarHard = CMiscHelp.GetXmlElemInt(elem, "StarHard", 5);
                     // The area is matched case-insensitively after ToLower; anything other than
                     // jk, cn or en, including a missing value, becomes Other.
                     string xmlElemString = CMiscHelp.GetXmlElemString(elem, "Area", string.Empty).ToLower();
                    if (xmlElemString.CompareTo("jk") == 0)
                    {
                        description._MusicArea = enumMusicArea.enumMusicArea_JK;
                    }
                    else if (xmlElemString.CompareTo("cn") == 0)
                    {
                        description._MusicArea = enumMusicArea.enumMusicArea_CN;
                    }
                    else if (xmlElemString.CompareTo("en") == 0)
                    {
                        description._MusicArea = enumMusicArea.enumMusicArea_EN;
                    }
                    else
                    {
                        description._MusicArea = enumMusicArea.enumMusicArea_Other;
                    }
                    // New counts any non-zero value, while IsExcepted counts only exactly 1.
                    description._IfNew = CMiscHelp.GetXmlElemInt(elem, "New", 0) != 0;
                    description._IsExcepted = CMiscHelp.GetXmlElemInt(elem, "IsExcepted", 0) == 1;
                    this.m_DicDescription[xmlElemInt] = description;
                }
                this.m_bIsReady = true;
                return true;
            }
            catch (Exception exception)
            {
                // Marked ready even on failure, so IsReady stops waiting; the table keeps whatever
                // was parsed before the error.
                this.m_bIsReady = true;
                IHelp.GetLogManager().LogFile(exception.ToString());
                IResourceManager.GetInstance().ClearCache("SoundInfo/SoundAll");
                return false;
            }
        }

        /// <summary>
        /// Without the package system this just reports the flag set by the constructor's Init
        /// call; other resource states report not ready.
        /// </summary>
        public bool IsReady()
        {
            if (CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                if (this.m_bIsReady)
                {
                    return true;
                }
                enumResState state = IResourceManager.GetInstance().GetResState("SoundInfo/SoundAll");
                // Re-issues the request and reports not ready until a later call finds the
                // resource in memory.
                if (state == enumResState.enumResState_UnKnow)
                {
                    IResourceManager.GetInstance().CreateResource("SoundInfo/SoundAll", true);
                    return false;
                }
                if (state == enumResState.enumResState_InMemory)
                {
                    // Init's result is ignored; readiness is set either way.
                    this.Init();
                    this.m_bIsReady = true;
                    return true;
                }
                return false;
            }
            return  this.m_bIsReady;
        }

        public void SetActiveMusicIndex( int id)
        {
            this.m_activeMusicIndex = id;
        }
    }
}
