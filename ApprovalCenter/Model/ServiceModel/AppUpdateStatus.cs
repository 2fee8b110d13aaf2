/*
 * Plain record of one app's update state for a user: install status, current version, push
 * notification flag, download count, link, title and whether a download has started.
 */
namespace ApprovalCenter.Model.ServiceModel
{
    public class AppUpdateStatus
    {
        public int ID { get; set; }
        public string InstallStstus { get; set; }
        public int AppID { get; set; }
        public string UserID { get; set; }
        public string AppCurrentVersion { get; set; }
        public bool UpdatedPushNotification { get; set; }
        public string NoofDownload { get; set; }
        public string AppURL { get; set; }
        public string AppTitle { get; set; }
        public bool IsStartDownload { get; set; }
    }
}
