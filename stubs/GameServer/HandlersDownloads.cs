// Plain stand-in for ZaldaDor's game server: the full download's award. The client sends 1074
// (CustomClient_FullDown_Version) with its resource database version once every resource is downloaded;
// a version above the role's DownloadAward (and not above the resource server's newest) earns the gifts
// of text/fullDownGifts newer than DownloadAward (read with the client's own CFullDownGifts, as the
// loading page shows them), and DownloadAward becomes that version: one award for each version.
namespace ZaldaDor.GameServer
{
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Logic;
    using ZaldaDor.Net;

    public static partial class CCustomHandlers
    {
        static partial void AddDownloads()
        {
            CGameServer.AddProp("DownloadAward", emUnitType.UNIT_TYPE_DWORD);
            s_Table[(int)CustomClient.CustomClient_FullDown_Version] = OnFullDownVersion;
        }

        static void OnFullDownVersion(CGameSession session, CDataArray msg)
        {
            int ver = msg.GetInt(1, 0);
            int award = session.m_Role.GetInt("DownloadAward");
            if (ver <= award || ver > CWebServer.s_DBVersion)
            {
                CGameServer.Log("role " + session.m_Role.UserId + " full download of version " + ver + ": no award (awarded up to " + award + ")");
                return;
            }
            List<CFullDownGifts.cFullDownGift> gifts = CFullDownGifts.GetInstance().GetCanGetGifts(award);
            CGameServer.Log("role " + session.m_Role.UserId + " full download of version " + ver + ": " + (null == gifts ? 0 : gifts.Count) + " gifts");
            session.SetProp("DownloadAward", ver);
            foreach (CFullDownGifts.cFullDownGift gift in gifts ?? new List<CFullDownGifts.cFullDownGift>())
            {
                session.GiveItem(gift._itemID, gift._count, 0);
            }
        }
    }
}
