/*
 * Download contract with folder-and-id, folder-only and URL-only file downloads, a cancel call,
 * and an OnFileDownloaded event carrying DependencyImpl.DownloadEventArgs. Two DownloadFile
 * overloads differ only by parameters, so the argument count picks which one runs.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ApprovalCenter.DependencyServices
{
    public interface IDownloader
    {	
        Task DownloadFile(string url, string folder, int ID);

        Task DownloadIndivisualFile(string url, string folder);
	
		Task DownloadFile_new(string url, string folder, int ID);
		
		event EventHandler<DependencyImpl.DownloadEventArgs> OnFileDownloaded;
        Task DownloadFile(string url);
        void CancelDownload();
    }
}
