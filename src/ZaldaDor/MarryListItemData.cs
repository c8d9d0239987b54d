namespace ZaldaDor
{
    // One wedding room of the marriage list (SMsgMarryList.MarryInfo as the list shows it).
    public class MarryListItemData
    {
        public int roomId;
        public int roomNo;              //place in the list, numbered by the list window
        public int roomState;
        public int time;                //seconds left
        public int createTime;
        public int lookNumCur;          //guests now
        public int lookNumMax;

        public long userId1;
        public string userName1;
        public long userPhoto1;
        public int userVip1;
        public int sex1;

        public long userId2;
        public string userName2;
        public long userPhoto2;
        public int userVip2;
        public int sex2;
    }
}
