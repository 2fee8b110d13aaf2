/*
 * Platform queries for version and name, plus calls to install an app, open a file, check whether
 * a package is installed, and download then install an app.
 */
namespace ApprovalCenter
{
    public interface IPlatformServices
    {
        string GetPlatformVersion();

        string GetPlatformName();

        void InstallApp(string appPath);

        bool OpenFile(string filePath);

        /// <summary>
        /// Takes the file URL together with a token and user details such as role and country, and
        /// reports the outcome as a bool.
        /// </summary>
        bool DownloadAndInstallApp(string fileURL, string token, string id, string userName, string role, string fullName, string country);

        bool IsAppInstalled(string appPackageName);
    }
}
