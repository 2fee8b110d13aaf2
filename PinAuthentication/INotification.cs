/*
 * Platform notifications: a timed notification with an id, an immediate local one, and
 * cancellation by id.
 */
namespace PinAuthentication
{
    public interface INotification
    {
        void SendNotificationInDetail(long timeInMilliSecs, string Title,
                string MessageText, int NotifId);

        void SendLocalNotification(string title, string description, int iconID);

        bool CancelNotification(int NotifId);
    }
}
