namespace ZaldaDor.Net
{
    // Custom message ids of the state, sweep and reminder requests
    public enum opID
    {
        ChangeStateReqID = (int)CustomClient.CustomClient_CUSTOMMSG_BUSY_CTRL,
        SweepPveReqID = (int)CustomClient.CustomClient_REQUEST_SWEEP,
        ReminderID = (int)CustomClient.CustomClient_REQUEST_NOTIFY_MESSAGE,
        DelReminderID = (int)CustomClient.CustomClient_DELETE_NOTIFY_MESSAGE,
    }
}
