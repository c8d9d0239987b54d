// Plain stand-in for ZaldaDor's game server: a role's clothes (job 11). A role wears one model item per
// category in its properties Equip_<category> (ISceneRole reads every Equip_ property); a new role is dressed
// in the default clothes of its sex (CJuniorRoleModelItem) when it first enters the lobby.
namespace ZaldaDor.GameServer
{
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Framework.Scene;
    using ZaldaDor.Net;

    public static partial class CCustomHandlers
    {
        static partial void AddAvatars()
        {
            for (int category = (int)enumModelCategory.CategoryHeadwear; category <= (int)enumModelCategory.CategoryLegs; ++category)
            {
                if (!CGameServer.s_PropNames.Contains(ISceneRole.s_EuqipWords + category))
                {
                    CGameServer.AddProp(ISceneRole.s_EuqipWords + category, emUnitType.UNIT_TYPE_DWORD);
                }
            }
            s_OnEnterLobby.Add(DressNewRole);
        }

        // 新角色: 穿上其性别的默认服装 (头发、上衣、裤子、鞋子)
        private static void DressNewRole(CGameSession session)
        {
            foreach (string key in session.m_Role.Props.Keys)
            {
                if (key.StartsWith(ISceneRole.s_EuqipWords))
                {
                    return;
                }
            }
            bool bMale = 0 == session.m_Role.GetInt("Sex");
            Dictionary<string, string> clothes = new Dictionary<string, string>();
            foreach (enumModelCategory category in new[] { enumModelCategory.CategoryHair, enumModelCategory.CategoryCoat, enumModelCategory.CategoryUnderwear, enumModelCategory.CategoryShoes })
            {
                clothes[ISceneRole.s_EuqipWords + (int)category] = CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(bMale, category).ToString();
            }
            session.SetProps(clothes);
        }
    }
}
