/*
 * Keeps an in-memory list of user ids, at most MAX_COUNT long, for whichever role is logged in,
 * and stores it as one id per line. Every public call goes through GetList, which reloads from
 * that role's file when the logged-in id differs from the cached owner. Additions set a dirty flag
 * that SaveRecentInteractive checks, so nothing is written unless the list changed.
 */
using System.Collections.Generic;
using System.IO;

namespace ZaldaDor.Logic
{
    // The players the main role lately chatted, danced or exchanged gifts with, newest first,
    // kept in a file per role beside the chat records.
    public static class CRecentInteractiveObj
    {
        private const int MAX_COUNT = 20;

        private static List<long> s_List;
        private static long s_OwnerID;
        private static bool s_Changed;

        public static void AddToRecentInteractive(long userID)
        {
            List<long> list = GetList();
            // Checked after GetList because GetList sets s_OwnerID; ids of zero or below and the
            // role's own id are never stored.
            if (userID <= 0 || userID == s_OwnerID)
            {
                return;
            }
            // Moving an existing id to the front keeps the list free of duplicates.
            list.Remove(userID);
            list.Insert(0, userID);
            if (list.Count > MAX_COUNT)
            {
                list.RemoveRange(MAX_COUNT, list.Count - MAX_COUNT);
            }
            s_Changed = true;
        }

        public static int GetRecentInteractiveCount()
        {
            return GetList().Count;
        }

        public static long GetRecentInteractiveID(int index)
        {
            List<long> list = GetList();
            // An out-of-range index returns 0, which is never a stored id.
            return (0 <= index && index < list.Count) ? list[index] : 0L;
        }

        //Asks the server again for each one's info, which carries the online state.
        public static void RefreshOnlineState()
        {
            List<long> list = GetList();
            for (int i = 0; i < list.Count; i++)
            {
                CChatManager.GetInstance().RequestUserInfo(list[i]);
            }
        }

        public static void SaveRecentInteractive()
        {
            // There is nothing to write without changes or without a logged-in owner; this also
            // covers s_List still being null.
            if (!s_Changed || s_OwnerID <= 0)
            {
                return;
            }
            Directory.CreateDirectory(CChatHelper.DEST_DIRECTORY);
            // Overwrites the file with the ids joined by '\n', newest first.
            File.WriteAllText(GetFileName(), string.Join("\n", s_List.ConvertAll<string>(id => id.ToString()).ToArray()));
            s_Changed = false;
        }

        private static string GetFileName()
        {
            return CChatHelper.DEST_DIRECTORY + s_OwnerID + "-recent.txt";
        }

        //The list of the role now logged in, read on first use.
        private static List<long> GetList()
        {
            long owner = null != IHelp.GetMainRole() ? IHelp.GetMainRole().GetUserId() : 0L;
            if (null != s_List && owner == s_OwnerID)
            {
                return s_List;
            }
            // Switching owner replaces the list and clears the dirty flag, so the previous role's
            // additions are lost unless saved first.
            s_OwnerID = owner;
            s_List = new List<long>();
            s_Changed = false;
            if (owner > 0 && File.Exists(GetFileName()))
            {
                foreach (string line in File.ReadAllLines(GetFileName()))
                {
                    long id;
                    // Lines that do not parse, are not positive or are repeated are dropped.
                    if (long.TryParse(line, out id) && id > 0 && !s_List.Contains(id))
                    {
                        s_List.Add(id);
                    }
                }
            }
            return s_List;
        }
    }
}
