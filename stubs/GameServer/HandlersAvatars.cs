// Plain stand-in for ZaldaDor's game server: a role's clothes and the paired interactions. A role
// wears one model item per category in its properties Equip_<category> (ISceneRole reads every Equip_
// property); a new role is dressed in the default clothes of its sex (CJuniorRoleModelItem) as it is made.
// An interaction: the sender's invitation (1080) is passed to the invited role (1150) and kept on its link
// until it answers (1081); the answer goes back to the sender (1151) and, accepted, the room's members see
// both play it (1152); each of the two tells when it has played it (1082). Only a role in the sender's
// waiting room is invited, and not while an earlier invitation waits for its answer.
namespace ZaldaDor.GameServer
{
    using ZaldaDor;
    using ZaldaDor.Framework.Scene;
    using ZaldaDor.Net;

    public partial class CGameSession
    {
        public long m_InviteFrom;       // who invited this role to an interaction not yet answered
        public int m_InviteAction;
    }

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
            s_Table[(int)CustomClient.CustomClient_START_INTERACTIVE_ACTIONS] = OnInviteInteraction;
            s_Table[(int)CustomClient.CustomClient_ACCEED_INTERACTIVE_ACTIONS] = OnAnswerInteraction;
            s_Table[(int)CustomClient.CustomClient_END_INTERACTIVE_ACTIONS] = OnEndInteraction;
        }

        // 1080: 对方 userID, 互动编号, 是否单人, 时长
        private static void OnInviteInteraction(CGameSession session, CDataArray msg)
        {
            long targetId = msg.GetLong(1, 0);
            int action = msg.GetInt(2, 0);
            CGameSession target = CGameServer.FindSession(targetId);
            if (null == target || target == session || null == target.m_Room || target.m_Room != session.m_Room || 0 != target.m_InviteFrom)
            {
                CGameServer.Log("interaction " + action + ": " + session.m_UserId + " to " + targetId + " refused");
                CDataArray refused = NewAnswer(CustomServer.CustomServer_ACCEED_INTERACTIVE_ACTIONS);
                refused.Push(0);
                session.SendCustom(refused);
                return;
            }
            target.m_InviteFrom = session.m_UserId;
            target.m_InviteAction = action;
            CGameServer.Log("interaction " + action + ": " + session.m_UserId + " invites " + targetId);
            CDataArray invite = NewAnswer(CustomServer.CustomServer_START_INTERACTIVE_ACTIONS);
            invite.Push(session.m_UserId);
            invite.Push(action);
            target.SendCustom(invite);
        }

        // 1081: 1 接受, 0 拒绝 (或消息框超时)
        private static void OnAnswerInteraction(CGameSession session, CDataArray msg)
        {
            int accepted = msg.GetInt(1, 0);
            long senderId = session.m_InviteFrom;
            int action = session.m_InviteAction;
            session.m_InviteFrom = 0;
            CGameSession sender = CGameServer.FindSession(senderId);
            if (0 == senderId || null == sender)
            {
                return;
            }
            CGameServer.Log("interaction " + action + ": " + session.m_UserId + (1 == accepted ? " accepts " : " refuses ") + senderId);
            CDataArray answer = NewAnswer(CustomServer.CustomServer_ACCEED_INTERACTIVE_ACTIONS);
            answer.Push(accepted);
            sender.SendCustom(answer);
            if (1 == accepted && null != session.m_Room && session.m_Room == sender.m_Room)
            {
                CDataArray play = NewAnswer(CustomServer.CustomServer_DO_INTERACTIVE_ACTIONS);
                play.Push(senderId);
                play.Push(session.m_UserId);
                play.Push(action);
                session.m_Room.Members.ForEach(member => member.SendCustom(play));
            }
        }

        // 1082: 播完了
        private static void OnEndInteraction(CGameSession session, CDataArray msg)
        {
            CGameServer.Log("interaction played by " + session.m_UserId);
        }

        // 新角色: 穿上其性别的默认服装 (头发、上衣、裤子、鞋子)
        public static void DressNewRole(CRole role)
        {
            bool bMale = 0 == role.GetInt("Sex");
            foreach (enumModelCategory category in new[] { enumModelCategory.CategoryHair, enumModelCategory.CategoryCoat, enumModelCategory.CategoryUnderwear, enumModelCategory.CategoryShoes })
            {
                role.Props[ISceneRole.s_EuqipWords + (int)category] = CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(bMale, category).ToString();
            }
        }
    }
}
