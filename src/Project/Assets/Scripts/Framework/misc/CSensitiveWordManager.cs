/*
 * Keeps a list of words loaded from the text resource text/sensitiveWord through the ITextBase
 * task queue and masks them in user text. Until OnLoad has run the list is empty, so nothing is
 * detected or replaced.
 */
namespace ZaldaDor.Framework.Misc
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class CSensitiveWordManager : ITextBase
    {
        private List<string> m_SensitiveWordLib;
        private static CSensitiveWordManager s_Instance;
        private CSensitiveWordManager()
        {
            this.m_SensitiveWordLib = new List<string>();
            base.PushTask("text/sensitiveWord", 0);
        }

        public static CSensitiveWordManager GetInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new CSensitiveWordManager();
            }
            return s_Instance;
        }

        /// <summary>
        /// Returns the input unchanged when no word matches, including null or empty input.
        /// Otherwise each word is replaced by three asterisks in list order, so a word can stop
        /// matching once an overlapping earlier word has been masked; with the list [ab, abc],
        /// "abcd" becomes "***cd".
        /// </summary>
        public string FilterSensitiveWord( string rowInput)
        {
            string str = rowInput;
            if (this.IfExistSensitiveWord(rowInput))
            {
                for (int num = 0, count = this.m_SensitiveWordLib.Count; num < count; num++)
                {
                    if (rowInput.Contains(this.m_SensitiveWordLib[num]))
                    {
                        rowInput = rowInput.Replace(this.m_SensitiveWordLib[num], "***");
                    }
                }
                str = rowInput;
            }
            return str;
        }

        public bool IfExistSensitiveWord( string rowInput)
        {
            if (!string.IsNullOrEmpty(rowInput))
            {
                for (int num = 0, count = this.m_SensitiveWordLib.Count; num < count; num++)
                {
                    // Ordinal, case-sensitive substring test.
                    if (rowInput.Contains(this.m_SensitiveWordLib[num]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        protected override bool OnLoad( TextAsset loadedObj,  int UnUsed)
        {
            if (null == loadedObj)
            {
                return false;
            }
             string text = loadedObj.text;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            try
            {
                // Replaces the whole list on each read that gets this far.
                this.m_SensitiveWordLib.Clear();
                // Only CRLF separates entries; a file with bare LF line ends stays one entry,
                // because Trim only strips the ends.
                string[] separator = new string[] { "\r\n" };
                string[] strArray = text.Split(separator, StringSplitOptions.None);
                for (int num = 0, length = strArray.Length; num < length; num++)
                {
                     string item = strArray[num].Trim();
                    // Lines that are blank after trimming are skipped.
                    if (string.IsNullOrEmpty(item))
                    {
                        continue;
                    }
                    this.m_SensitiveWordLib.Add(item);
                }
                return true;
            }
            catch (Exception exception)
            {
                IHelp.GetLogManager().LogFile(exception.ToString());
            }
            return false;
        }
    }
}
