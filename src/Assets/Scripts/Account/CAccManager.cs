/*
 * Keeps the current account and secret, four on/off settings and a sign string, and persists them
 * as XML under the user root path. The constructor resets every field, reads Account.bytes through
 * Load and WhiteSign.bytes through LoadWhiteSign, then pushes the MIDI flag to the sound manager.
 * Save writes the same three elements that Load reads back, so their names must stay in step. The
 * selected server ID is not held here; it round-trips through the CServerChoice singleton. When no
 * config was read, down mode comes from the processor count.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.IO;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;





namespace ZaldaDor
{
    // Temp Impliation
    public class CAccManager
    {
        // 初始化
        public CAccManager()
        {
            // These values stay in effect for any element the file lacks; a missing attribute
            // inside systemSet falls back to Load's own defaults, which match these.
            m_strAccount = string.Empty;
            m_strSecret = string.Empty;
            m_strWhiteSign = string.Empty;
            m_bVibrator = true;
            m_DownMode = false;   
            m_PlayMidi = true;
            m_Accept = true;
            m_SavedConfig = false;
            Load();
            LoadWhiteSign();
            // Runs after Load so the sound manager gets the stored MIDI setting rather than the
            // default; SetPlayMidi keeps it in sync afterwards.
            IHelp.GetSoundManager().SetBeatKeyMidiEnable(m_PlayMidi);
            
            // m_SavedConfig is true only when Load parsed the file to the end, so after a missing,
            // empty or failed read the processor-count heuristic decides down mode.
            if (!m_SavedConfig)
            {
                m_DownMode = !IfDefaultQualityHigh();
            }
        }

        /// <summary>
        /// Two or more logical processors count as high quality. With one processor this returns
        /// false, so the constructor sets m_DownMode to true.
        /// </summary>
        public static bool IfDefaultQualityHigh()
        {
            bool bHigh = false;           
            if (2 <= SystemInfo.processorCount)
            {
                bHigh = true;
            }
            else
            {
                bHigh = false;
            }

            return bHigh;
        }

        /// <summary>
        /// Only stores the values; nothing reaches disk until Save is called.
        /// </summary>
        public void SetCurAcc(string acc, string secret)
        {
            m_strAccount = acc;
            m_strSecret = secret;
        }

        public void GetCurAcc(ref string acc, ref string secret)
        {
            acc = m_strAccount;
            secret = m_strSecret;
        }

        public bool IfVibrator() { return m_bVibrator; }
        public void SetVibrator(bool b) { m_bVibrator = b; }

        public bool IfPlayMidi() { return m_PlayMidi; }
        /// <summary>
        /// Besides storing the flag, forwards it to the sound manager at once, so beat-key MIDI
        /// changes take effect without a reload.
        /// </summary>
        public void SetPlayMidi(bool b) { m_PlayMidi = b; IHelp.GetSoundManager().SetBeatKeyMidiEnable(m_PlayMidi); }

        public bool IfAccept() { return m_Accept; }
        public void SetAccept(bool b) { m_Accept = b; }

        public bool IfDownMode() { return m_DownMode; }
        public void SetDownMode(bool b) { m_DownMode = b; }

        /// <summary>
        /// Rewrites Account.bytes from scratch: the old file is deleted first, then a root element
        /// with accNode, systemSet and serverInfo children is built. Returns false when doc.Save
        /// throws; exceptions from deleting the file are not caught here.
        /// </summary>
        public bool Save()
        {
            string savePath = GetSavePath();

            // 存在就删除
            if (File.Exists(savePath))
            {
                File.Delete(savePath);
            }

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("root");
            doc.AppendChild(root);

            //记录帐号密码
            XmlElement accNode = doc.CreateElement("accNode");
            root.AppendChild(accNode);
            // Both values must be non-empty to be written; otherwise accNode is saved with no
            // attributes.
            if (!string.IsNullOrEmpty(m_strAccount) && !string.IsNullOrEmpty(m_strSecret))
            {
                accNode.SetAttribute("acc", m_strAccount);
                accNode.SetAttribute("secret", m_strSecret);
            }

            //系统设置
            XmlElement systemSet = doc.CreateElement("systemSet");
            root.AppendChild(systemSet);
            // Flags are stored as "1" or "0"; Load treats any non-zero integer it reads as true.
            systemSet.SetAttribute("vibrator", m_bVibrator ? "1" : "0");
            systemSet.SetAttribute("downMode", m_DownMode ? "1" : "0");
            systemSet.SetAttribute("playMidi", m_PlayMidi ? "1" : "0");
            systemSet.SetAttribute("accept", m_Accept ? "1" : "0");

            //登陆时服务器ID
            XmlElement serverInfo = doc.CreateElement("serverInfo");
            root.AppendChild(serverInfo);
            // Saved so that Load can restore the server choice into the same singleton on the next
            // start.
            serverInfo.SetAttribute("serverID", CServerChoice.GetInstance().selectedServerID);

            m_SavedConfig = true;

            try
            {
                doc.Save(savePath);
                return true;
            }
            catch (Exception)
            { return false; }
        }

        /// <summary>
        /// Removes Account.bytes if present, without touching the values held in memory.
        /// </summary>
        private void ClearSaved()
        {
            string savePath = GetSavePath();

            // 存在就删除
            if (File.Exists(savePath))
            {
                File.Delete(savePath);
            }
        }

        /// <summary>
        /// Reads WhiteSign.bytes and keeps the sign attribute of the first SignNode child of the
        /// root. Returns false for a missing or empty file or for any I/O or parse exception. A
        /// file with no SignNode still returns true and leaves m_strWhiteSign empty.
        /// </summary>
        private bool LoadWhiteSign()
        {
            string savePath = GetWhiteSignPath();
            if (!File.Exists(savePath))
            {
                return false;
            }

            try
            {
                FileStream fs = new FileStream(savePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                StreamReader trs = new StreamReader(fs);
                trs.BaseStream.Position = 0; //在read之前先设置为零解决null错误
                string sXml = trs.ReadToEnd();
                if (sXml == null || sXml.Length == 0)
                {
                    // 打开错误
                    trs.Close();
                    return false;
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sXml);
                trs.Close();

                XmlNode root = null;
                if (doc != null)
                {
                    root = doc.DocumentElement;
                }

                XmlNodeList childCollection = null;
                if (root != null)
                {
                    childCollection = root.ChildNodes;
                }

                if (childCollection == null)
                {
                    return false;
                }

                for (int i = 0; i < childCollection.Count; i++)
                {
                    // Non-element children, such as comments or text, fail the cast, come back
                    // null and are skipped.
                    XmlElement childElem = childCollection.Item(i) as XmlElement;
                    if (childElem == null)
                    {
                        continue;
                    }

                    // SignNode
                    if (String.Compare("SignNode", childElem.Name) == 0)
                    {
                        m_strWhiteSign = CMiscHelp.GetXmlElemString(childElem, "sign", string.Empty);
                        // Stops at the first match, so any later SignNode elements are ignored.
                        break;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }            
        }

        /// <summary>
        /// Returns an empty string unless LoadWhiteSign found a SignNode during construction.
        /// </summary>
        public string GetWhiteSign()
        {
            return m_strWhiteSign;
        }

        /// <summary>
        /// Parses Account.bytes in the layout Save defines. A missing file clears the account and
        /// returns false. An empty file or an exception also returns false with m_SavedConfig left
        /// false, though fields set before the exception keep their new values.
        /// </summary>
        private bool Load()
        {
            string savePath = GetSavePath();

            if (!File.Exists(savePath))
            {
                SetCurAcc(string.Empty, string.Empty);

                m_SavedConfig = false;
                return false;
            }

            try
            {
                FileStream fs = new FileStream(savePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                StreamReader trs = new StreamReader(fs);
                trs.BaseStream.Position = 0; //在read之前先设置为零解决null错误
                string sXml = trs.ReadToEnd();
                if (sXml == null || sXml.Length == 0)
                {
                    // 打开错误
                    trs.Close();
                    return false;
                }
                
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sXml);
                trs.Close();

                XmlNode root = null;
                if (doc != null)
                {
                    root = doc.DocumentElement;
                }

                XmlNodeList childCollection = null;
                if (root != null)
                {
                    childCollection = root.ChildNodes;
                }

                if (childCollection == null)
                {
                    return false;
                }

                // Children are matched by exact, case-sensitive name. Unknown elements are
                // ignored, and a repeated element overwrites what an earlier one set.
                for (int i = 0; i < childCollection.Count; i++)
                {
                    XmlElement childElem = childCollection.Item(i) as XmlElement;
                    if (childElem == null)
                    {
                        continue;
                    }

                    // accNode
                    if (String.Compare("accNode", childElem.Name) == 0)
                    {
                        string sAcc = CMiscHelp.GetXmlElemString(childElem, "acc");
                        string sSecret = CMiscHelp.GetXmlElemString(childElem, "secret");
                        SetCurAcc(sAcc, sSecret);
                    }
                    else if (String.Compare("systemSet", childElem.Name) == 0)
                    {
                        // Defaults for missing attributes equal the constructor's values; any
                        // non-zero integer read means on.
                        m_bVibrator = CMiscHelp.GetXmlElemInt(childElem, "vibrator", 1) != 0 ? true : false;
                        m_DownMode = CMiscHelp.GetXmlElemInt(childElem, "downMode", 0) != 0 ? true : false;
						m_PlayMidi = CMiscHelp.GetXmlElemInt(childElem, "playMidi", 1) != 0 ? true : false;
                        m_Accept = CMiscHelp.GetXmlElemInt(childElem, "accept", 1) != 0 ? true : false;
                    }
                    else if (String.Compare("serverInfo", childElem.Name) == 0)
                    {
                        // Written straight into the CServerChoice singleton rather than into a
                        // field here; a missing attribute gives an empty ID.
                        CServerChoice.GetInstance().selectedServerID = CMiscHelp.GetXmlElemString(childElem, "serverID", String.Empty);
                    }
                }

                // Reached only after a complete parse; the constructor relies on this to decide
                // whether to apply the processor-count default.
                m_SavedConfig = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private string GetSavePath()
        {
            // Both data files sit directly in the user root path, and their .bytes extension holds
            // XML text.
            string savePath = CIOVar.GetUserRootPath() + "/Account.bytes";
            return savePath;
        }

        private string GetWhiteSignPath()
        {
            string savePath = CIOVar.GetUserRootPath() + "/WhiteSign.bytes";
            return savePath;
        }





        /// <summary>
        /// Held exactly as passed to SetCurAcc, and written to accNode only when both are
        /// non-empty.
        /// </summary>
        string m_strAccount;
        string m_strSecret;
        string m_strWhiteSign;
        bool   m_bVibrator;
        bool   m_PlayMidi;
        bool   m_DownMode;
        bool   m_Accept; //隐私协议，是否接受
        /// <summary>
        /// True after a complete Load or a Save. The constructor reads it to choose between the
        /// stored down mode and the processor-count default.
        /// </summary>
        bool   m_SavedConfig;
    }
}
