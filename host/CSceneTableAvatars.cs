// The roles in the scenes: nothing is drawn, so in each scene that shows roles the host watches
// them (CRoleWatch) and prints, as it prints the message boxes, what a player would see of each role: its
// name, the clothes on it (the model items under its category nodes) and the animation it plays, each time
// that changes ("screen: role ..."). In the waiting room a touch on another role opens its menu
// (uiWaitingRoom.OnCheckClkRole finds the touched role, then OnShowMenu): the typed line "role<userID> OnClick"
// is that touch (CRoleTouch on each role).
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Logic;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        static partial void AddAvatarPrefabs()
        {
            foreach (string scene in new[] { "createRole", "Personal", "waitingRoom", "stage" })
            {
                AddToScene(scene, () => NewObj("RoleWatch", null).AddComponent<CRoleWatch>());
            }
        }
    }

    public class CRoleWatch : MonoBehaviour
    {
        private Dictionary<ISceneRole, string> m_Shown = new Dictionary<ISceneRole, string>();

        void LateUpdate()
        {
            List<ISceneRole> roles = new List<ISceneRole>();
            ISceneBaseObj obj;
            for (int i = 0; null != (obj = IHelp.GetSceneManager().GetRoleObj(i)); ++i)
            {
                if (obj is ISceneRole)
                {
                    roles.Add((ISceneRole)obj);
                }
            }
            foreach (ISceneRole role in roles)
            {
                if (role.IsValid() && role != IHelp.GetMainRole() && "waitingRoom" == Application.loadedLevelName && null == role.GetTransform().GetComponent<CRoleTouch>())
                {
                    role.GetTransform().gameObject.AddComponent<CRoleTouch>().m_Role = role;
                }
                string seen = Describe(role);
                string shown;
                if (null != seen && (!m_Shown.TryGetValue(role, out shown) || shown != seen))
                {
                    Debug.Log("screen: role " + seen);
                }
                m_Shown[role] = seen;
            }
        }

        // 名字 (或对象名)、身上的衣服、正在播放的动画; 没有模型或不可见: null
        private static string Describe(ISceneRole role)
        {
            Transform trans = role.GetTransform();
            if (null == trans || !trans.gameObject.activeInHierarchy)
            {
                return null;
            }
            string name = role.GetNetProperty().GetWideStr("Name", string.Empty);
            string text = (string.IsNullOrEmpty(name) ? trans.name : name + " (" + trans.name + ")") + ", clothes";
            for (int i = 0; i < trans.childCount; ++i)
            {
                Transform category = trans.GetChild(i);
                if (2 == category.name.Length && 0 < category.childCount)
                {
                    text += " " + category.GetChild(0).name;
                }
            }
            Animation anim = trans.GetComponent<Animation>();
            if (null != anim && null != anim.clip && anim.isPlaying)
            {
                text += ", plays " + anim.clip.name;
            }
            return text;
        }
    }

    // 点到房间里的一个角色: 如 uiWaitingRoom.OnCheckClkRole 点中它之后, 打开它的菜单
    public class CRoleTouch : MonoBehaviour
    {
        public ISceneRole m_Role;

        void OnClick()
        {
            GameObject.Find("Wnd_WaitingRoom").SendMessage("OnShowMenu", m_Role);
        }
    }
}
