/*
 * CVipManager reads the main role's VIP level, recharged value and gift flags from its net
 * properties, and uses CVipConfig to work out each level's gift state before sending a gift
 * request. CVipConfig parses Config/vipCfg once, on the first call that needs it, into per-level
 * maps of recharge, privilege texts and gifts. It also keeps a map of which item icons are marked
 * loaded. Property watches and the gift reply only raise two refresh flags, which the VIP pages
 * are left to read. The status icon helpers build a row of textured children under a parent and
 * remove them again by their shared name.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Logic
{
    // VIP of the main role: level "Vip" and recharged value "GrowValue" from the server, the gifts
    // got ("VipGiftFlag": one char a level, '1' got), the VIP number and status icons shown by names.
    public class CVipManager
    {
        private const string STATUS_ICON = "statusIcon";

        private static CVipManager s_Instance;

        /// <summary>
        /// The instance is created on the first call, and every later call returns that same
        /// instance.
        /// </summary>
        public static CVipManager GetInstance()
        {
            if (null == s_Instance)
            {
                s_Instance = new CVipManager();
            }
            return s_Instance;
        }

        /// <summary>
        /// These flags are raised by OnPropertyChanged and OnGetVipGiftResult, and nothing in this
        /// file lowers them again.
        /// </summary>
        public bool IsNeedRefreshMainPage { get; set; }
        public bool IsNeedRefreshGiftPage { get; set; }

        public int GetVipLevelFromSvr()
        {
            return IHelp.GetMainRole().GetNetProperty().GetInt("Vip", 0);
        }

        public float GetRechargedValueFromSvr()
        {
            return IHelp.GetMainRole().GetNetProperty().GetFloat("GrowValue", 0f);
        }

        public bool IsGiftGot(int level)
        {
            string flag = IHelp.GetMainRole().GetNetProperty().GetWideStr("VipGiftFlag", string.Empty);
            // Levels count from 1 on the flag string. For example, with flag "101", level 1 gives
            // true, level 2 gives false, and level 0 or level 4 gives false because it falls
            // outside the string.
            return 0 < level && level <= flag.Length && '1' == flag[level - 1];
        }

        public bool IsValid(int vipLevel)
        {
            // Both bounds are inclusive.
            return Common.MIN_VIP_LEVEL <= vipLevel && vipLevel <= Common.MAX_VIP_LEVEL;
        }

        //Shows the level as the sprite "vip" + level; false if it is no VIP level.
        public static bool SetVipLevel(UISprite sprite, int vipLevel)
        {
            // When this returns false, the sprite is left as it was.
            if (null == sprite || !GetInstance().IsValid(vipLevel))
            {
                return false;
            }
            sprite.spriteName = "vip" + vipLevel;
            return true;
        }

        //Some gift of the levels reached is not got yet.
        public bool IfVIPGiftCanGet()
        {
            // The bound is read from the server properties on each pass. Levels with no configured
            // gift give null and are skipped, and GetGift refreshes each node's State before it is
            // tested.
            for (int level = Common.MIN_VIP_LEVEL; level <= GetVipLevelFromSvr(); level++)
            {
                GiftInfoNode node = CVipConfig.GetGift(level);
                if (null != node && enumVipGiftState.CanGet == node.State)
                {
                    return true;
                }
            }
            return false;
        }

        public void SendGetGiftRequest(int level)
        {
            // Only a level no higher than the current VIP level whose flag character is not '1'
            // passes this guard.
            if (enumVipGiftState.CanGet != CVipConfig.GetGiftState(level))
            {
                return;
            }
            CDataArray msg = new CDataArray();
            msg.Push(1046);
            msg.Push(level);
            msg.Flush();
        }

        //The VIP window watches the VIP properties while it is shown.
        public void StartWatchVipPropertyChange()
        {
            CProperty prop = IHelp.GetMainRole().GetNetProperty();
            // All three keys share one handler. Call StopWatchVipPropertyChange when the window
            // hides, so the registrations are undone.
            prop.RegisterWatchKey("Vip", OnPropertyChanged);
            prop.RegisterWatchKey("GrowValue", OnPropertyChanged);
            prop.RegisterWatchKey("VipGiftFlag", OnPropertyChanged);
        }

        public void StopWatchVipPropertyChange()
        {
            CProperty prop = IHelp.GetMainRole().GetNetProperty();
            prop.UnRegisterWatchKey("Vip", OnPropertyChanged);
            prop.UnRegisterWatchKey("GrowValue", OnPropertyChanged);
            prop.UnRegisterWatchKey("VipGiftFlag", OnPropertyChanged);
        }

        private void OnPropertyChanged(string key)
        {
            //the main page shows level and recharge, the gift page level and gifts got
            IsNeedRefreshMainPage |= "Vip" == key || "GrowValue" == key;
            // For example, a "Vip" change raises both flags, "GrowValue" raises only the main page
            // flag, and "VipGiftFlag" raises only the gift page flag. Because of |=, a flag stays
            // raised until something outside this file clears it.
            IsNeedRefreshGiftPage |= "Vip" == key || "VipGiftFlag" == key;
        }

        //A newly shown gift box loads its item icons again.
        public void SetGiftBoxState()
        {
            // The whole loaded map is emptied, so every gift item counts as not loaded until
            // SetGiftIconState marks it again.
            CVipConfig.ResetGiftIconState();
        }

        public bool IsNeedRefreshGiftIcon(int level)
        {
            // A missing config or a level with no gift gives false, so nothing is reloaded for it.
            GiftInfoNode node = CVipConfig.GetGift(level);
            if (null == node)
            {
                return false;
            }
            for (int i = 0; i < node.GiftSet.Count; i++)
            {
                if (!CVipConfig.IsGiftIconLoaded(node.GiftSet[i].Key))
                {
                    return true;
                }
            }
            return false;
        }

        //Icon names (Texture/vipicon/...) of a guide flag and a membership level, joined by '/'.
        public string GetStatusNames(int status, int memberLevel)
        {
            // For example, status 2 with member level 3 gives "guide2/member3", and values of 0 or
            // less on both give an empty string.
            List<string> names = new List<string>();
            if (status > 0)
            {
                names.Add("guide" + status);
            }
            if (memberLevel > 0)
            {
                names.Add("member" + memberLevel);
            }
            return string.Join("/", names.ToArray());
        }

        //Puts the icons under the parent in a row from the position, leftwards or rightwards.
        public void AddStatusItem(Transform parent, string[] names, bool toLeft, Vector2 pos)
        {
            // The old icons are removed first, even when names is null, so a null array leaves the
            // parent with no status icons.
            ClearStatusIcon(parent);
            if (null == parent || null == names)
            {
                return;
            }
            float x = pos.x;
            for (int i = 0; i < names.Length; i++)
            {
                // Empty names and textures that fail to load are skipped without moving x, so no
                // gap is left for them.
                Texture2D tex = string.IsNullOrEmpty(names[i]) ? null : IResourceManager.GetInstance().GetTexture("Texture/vipicon/" + names[i]);
                if (null == tex)
                {
                    continue;
                }
                GameObject icon = new GameObject(STATUS_ICON);
                icon.layer = parent.gameObject.layer;
                icon.transform.parent = parent;
                icon.AddComponent<UITexture>().mainTexture = tex;
                // Each icon is centred half its width away from x in the chosen direction, then x
                // moves past it plus a 2-unit gap. For example, going rightwards from 0 with
                // widths 20 and 30, the centres are 10 and 37 and x ends at 54.
                float half = (toLeft ? -0.5f : 0.5f) * tex.width;
                icon.transform.localPosition = new Vector3(x + half, pos.y, 0f);
                icon.transform.localRotation = Quaternion.identity;
                icon.transform.localScale = new Vector3(tex.width, tex.height, 1f);
                x += 2f * half + (toLeft ? -2f : 2f);
            }
        }

        public void ClearStatusIcon(Transform parent)
        {
            if (null == parent)
            {
                return;
            }
            // The loop walks backwards because detaching a child shifts the indices of the
            // children after it. Detaching before Destroy takes the icon off the parent at once,
            // since Unity destroys the object only later in the frame.
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                Transform child = parent.GetChild(i);
                if (STATUS_ICON == child.name)
                {
                    child.parent = null;
                    GameObject.Destroy(child.gameObject);
                }
            }
        }
    }

    // Config/vipCfg: for each level <vip level rmb> the recharge it needs, its privileges
    // <privilege desc> (text ids) and its gift <gift id count>.
    public static class CVipConfig
    {
        private const string CONFIG_PATH = "Config/vipCfg";

        /// <summary>
        /// These three maps stay null until Load succeeds, and a non-null s_Gifts is what marks the
        /// config as loaded.
        /// </summary>
        private static Dictionary<int, float> s_LevelRMB;
        private static Dictionary<int, string[]> s_Privileges;
        private static Dictionary<int, GiftInfoNode> s_Gifts;
        /// <summary>
        /// This map is created up front and does not depend on the config file.
        /// </summary>
        private static Dictionary<int, bool> s_IconLoaded = new Dictionary<int, bool>();

        public static float GetLevelRMB(int level)
        {
            float rmb;
            // A level of 0 or less, a failed load, or an unknown level all give 0.
            return (level > 0 && Load() && s_LevelRMB.TryGetValue(level, out rmb)) ? rmb : 0f;
        }

        public static string[] GetPrivilege(int level)
        {
            string[] ret;
            // A level listed in the config with no privilege elements gives an empty array, while
            // an unlisted level gives null.
            return (Load() && s_Privileges.TryGetValue(level, out ret)) ? ret : null;
        }

        public static GiftInfoNode GetGift(int level)
        {
            GiftInfoNode node;
            if (!Load() || !s_Gifts.TryGetValue(level, out node))
            {
                return null;
            }
            // The state is written into the cached node that every caller shares, so each call
            // recomputes it from the current server properties.
            node.State = GetGiftState(level);
            return node;
        }

        public static enumVipGiftState GetGiftState(int level)
        {
            // A level above the current VIP level is CantGet, whatever its flag says.
            if (level > CVipManager.GetInstance().GetVipLevelFromSvr())
            {
                return enumVipGiftState.CantGet;
            }
            return CVipManager.GetInstance().IsGiftGot(level) ? enumVipGiftState.AlreadyGetted : enumVipGiftState.CanGet;
        }

        public static void SetGiftIconState(int itemID, bool loaded)
        {
            s_IconLoaded[itemID] = loaded;
        }

        public static bool IsGiftIconLoaded(int itemID)
        {
            bool loaded;
            return s_IconLoaded.TryGetValue(itemID, out loaded) && loaded;
        }

        public static void ResetGiftIconState()
        {
            s_IconLoaded.Clear();
        }

        //Answer to the gift request: result (1 got), level.
        public static void OnGetVipGiftResult(CDataArray msg)
        {
            // The hint's text key is built from the result at index 1. For example, a result of 1
            // gives "vip_gift_result_1".
            int result = msg.GetInt(1, 0);
            CMiscHelp.ShowMessageHint("vip_gift_result_" + result);
            CVipManager.GetInstance().IsNeedRefreshMainPage = true;
            CVipManager.GetInstance().IsNeedRefreshGiftPage = true;
        }

        private static bool Load()
        {
            // After one successful parse, every call returns at once. If the file is missing,
            // s_Gifts stays null, so the next call tries the load again.
            if (null != s_Gifts)
            {
                return true;
            }
            TextAsset text = IResourceManager.GetInstance().CreateResource(CONFIG_PATH, false) as TextAsset;
            if (null == text)
            {
                IHelp.GetLogManager().LogConsole(string.Format("File [{0}] isn't exist!!!", CONFIG_PATH));
                return false;
            }
            s_LevelRMB = new Dictionary<int, float>();
            s_Privileges = new Dictionary<int, string[]>();
            s_Gifts = new Dictionary<int, GiftInfoNode>();
            XmlDocument doc = new XmlDocument();
            // With no resolver, the document fetches no external DTDs or entities while it parses.
            doc.XmlResolver = null;
            doc.LoadXml(text.text);
            // The resource cache can be cleared here because the text has already been parsed into
            // doc.
            IResourceManager.GetInstance().ClearCache(CONFIG_PATH);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                XmlElement vip = node as XmlElement;
                if (null == vip)
                {
                    continue;
                }
                // A missing level attribute reads as 0. If a level repeats, its later element
                // overwrites the earlier one's recharge, privileges and gift.
                int level = CMiscHelp.GetXmlElemInt(vip, "level", 0);
                s_LevelRMB[level] = CMiscHelp.GetXmlElemFloat(vip, "rmb", 0f);
                List<string> privileges = new List<string>();
                GiftInfoNode gift = new GiftInfoNode();
                gift.Index = level;
                foreach (XmlNode child in vip.ChildNodes)
                {
                    XmlElement elem = child as XmlElement;
                    if (null != elem && "privilege" == elem.Name)
                    {
                        // The desc attribute is a text id that is translated here, at load time,
                        // and the translated string is what gets stored.
                        privileges.Add(CTextHelp.GetInstance().GetText(CMiscHelp.GetXmlElemString(elem, "desc")));
                    }
                    else if (null != elem && "gift" == elem.Name)
                    {
                        gift.GiftSet.Add(new KeyValuePair<int, int>(CMiscHelp.GetXmlElemInt(elem, "id", 0), CMiscHelp.GetXmlElemInt(elem, "count", 0)));
                    }
                }
                s_Privileges[level] = privileges.ToArray();
                // Levels with no gift elements get no entry, so GetGift returns null for them.
                if (gift.GiftSet.Count > 0)
                {
                    s_Gifts[level] = gift;
                }
            }
            return true;
        }
    }
}
