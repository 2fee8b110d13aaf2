/*
 * Delegate type for callbacks that receive a download status as an int.
 */
namespace ApprovalCenter
{
    public delegate void DownloadStatus(int Status);
}
