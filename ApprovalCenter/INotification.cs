/*
 * Sends local notifications, schedules detailed ones by time in milliseconds, and cancels them by
 * the same int id given when scheduling.
 */
namespace ApprovalCenter
{
    public interface INotification
    {
        void SendNotificationInDetail(long timeInMilliSecs,string Title, string MessageText, int NotifId);
        void SendLocalNotification(string title, string description, int iconID);
        bool CancelNotification(int NotifId);
    }
}
