/*
 * Event data for downloads. DownloadEventArgs reports whether a file was saved plus an int user
 * state. DownloadProgressEventArgs, the only one of the two deriving from EventArgs, gives a
 * percentage and a detail id.
 */
using System;

namespace ApprovalCenter.DependencyImpl
{
    public class DownloadEventArgs
    {
        public bool FileSaved;
        public int UserState;

        public DownloadEventArgs(bool fileSaved, int _UserState)
        {
            FileSaved = fileSaved;
            UserState = _UserState;
        }
    }

    public class DownloadProgressEventArgs : EventArgs
    {
        public int progressPercentage;
        public int DetailID;

        public DownloadProgressEventArgs(int _progressPercentage,int DetailID)
        {
            progressPercentage = _progressPercentage;
            this.DetailID = DetailID;
        }
    }
}
