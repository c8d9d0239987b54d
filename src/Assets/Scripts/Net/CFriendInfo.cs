namespace ZaldaDor.Logic
{
    // One player of a friend, focus, fans, search or invite list, as the server sends it.
    public class CFriendInfo
    {
        public enumFriendType _FriendType = enumFriendType.enumFriendType_Max;
        public string _name = string.Empty;
        public long _userID;
        public int _sex;
        public int _Level;
        public int _VipLevel;
        public int _Distance;                   //metres, <0 unknown
        public enumOnlineState _OnlineState = enumOnlineState.enumOnlineState_Offline;
        public long _photoHeadID;
        public int _member_level;
        public int _isLover;                    //1 lover, 2 partner
        public bool _IsSelected;                //chosen in the invite list
        public int _SendInviteTimes;            //invitations sent this game

        //Takes the server's data of the same player; the local choice and counts stay.
        public void Copy(CFriendInfo other)
        {
            if (null == other)
            {
                return;
            }
            _FriendType = other._FriendType;
            _name = other._name;
            _userID = other._userID;
            _sex = other._sex;
            _Level = other._Level;
            _VipLevel = other._VipLevel;
            _Distance = other._Distance;
            _OnlineState = other._OnlineState;
            _photoHeadID = other._photoHeadID;
            _member_level = other._member_level;
            _isLover = other._isLover;
        }
    }
}
