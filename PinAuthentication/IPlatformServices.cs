using System;

namespace PinAuthentication
{
    /// <summary>
    /// Platform-specific services: platform version and name, opening files, and installing apps.
    /// </summary>
    public interface IPlatformServices
    {
        string GetPlatformVersion();

        string GetPlatformName();

        void InstallApp(string appPath);

        bool OpenFile(String filePath);

        // downloads and install App
        bool DownloadAndInstallApp(string fileURL, string token, string id, string userName, string role, string fullName, string country);

        // to check client app installed or not
        bool IsAppInstalled(string appPackageName);
    }
}
