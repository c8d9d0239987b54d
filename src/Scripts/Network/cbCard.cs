/*
 * Applies card-related server messages to the card manager. Profile updates and photo lists find
 * or create a user's card through AllocUserCard and mark the manager as changed. Room info is
 * written field by field and then flagged.
 */
using ZaldaDor.Logic;

namespace ZaldaDor.Net
{
    public static class CCustomMsgProcCard
    {
        #region 通用

        /// <summary>
        /// Builds a partial card from the message starting at index 1 and merges it into the stored
        /// card rather than replacing it.
        /// </summary>
        public static void OnCardRefresh(CDataArray msg)/// 一般情况用来刷新自己的名片，并非单指刷新名片
        {
            CUserCardParams updateCard = new CUserCardParams();
            updateCard.DeSerialFromMsg(msg, 1);

            long nUpdateValueUserID = updateCard.GetUserID();

            // A user ID of zero on the wire is treated as the local player's own ID.
            if (nUpdateValueUserID == 0)
            {
                nUpdateValueUserID = IHelp.GetMainRole().GetUserId(); //加强代码可理解性
            }

            CUserCardParams card = logicCardManager.GetInstance().AllocUserCard(nUpdateValueUserID);
            card.Append(updateCard);

            // The changed flag is raised only after the merge, so observers see the finished card.
            logicCardManager.GetInstance().SetChanged(true);
        }

        public static void OnCardRoomInfo(CDataArray msg)
        {
            int nCurIndex = 0;
            // The field order is fixed: host (long), room ID, room type, password flag, main room
            // type.
            logicCardManager.GetInstance().RoomInfoHost = msg.GetLong(++nCurIndex);
            logicCardManager.GetInstance().RoomID = msg.GetInt(++nCurIndex);
            logicCardManager.GetInstance().RoomType = msg.GetInt(++nCurIndex);
            // Any non-zero value counts as a password being required.
            logicCardManager.GetInstance().NeedPassword = (msg.GetInt(++nCurIndex) != 0);
            logicCardManager.GetInstance().MainRoomType = msg.GetInt(++nCurIndex);

            // The flag is set last, after all five fields are written.
            logicCardManager.GetInstance().IsCardRoomInfoChanged = true;
        }

        public static void OnFreshPhotoList(CDataArray msg)
        {
            int nCurIndex = 0;
            var userId = msg.GetLong(++nCurIndex);
            int cnt = msg.GetInt(++nCurIndex);
            var card = logicCardManager.GetInstance().AllocUserCard(userId);
            // The photo list is cleared before the new IDs are pushed, so the message replaces the
            // list rather than adding to it. A count of zero leaves the list empty.
            card.ClearPhoto();
            for (int i = 0; i < cnt; i++)
            {
                card.PushPhotoID(msg.GetLong(++nCurIndex));
            }
            // Loading is started only after the whole ID list is in place.
            card.CallPhotoLoad(userId);

            logicCardManager.GetInstance().SetChanged(true);
        }

        #endregion
    }
    
}
