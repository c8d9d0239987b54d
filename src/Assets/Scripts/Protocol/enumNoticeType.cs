namespace ZaldaDor.Net.Protocol
{
    // Bits of SMsgSystemInfo.m_InfoType: where a system notice is shown
    public enum enumNoticeType : short
    {
        INFORM_BYTE_NOTIFY = 0x01,      // hint
        INFORM_BYTE_CHAT = 0x02,        // chat system channel
        INFORM_BYTE_ALERT = 0x04,
        INFORM_BYTE_MSGBOX = 0x08,      // message box
        INFORM_BYTE_BROADCAST = 0x10,   // scrolling broadcast
        INFORM_BYTE_ANNOUNCE = 0x20,
        INFORM_BYTE_BOTTOM = 0x40,
    }
}
