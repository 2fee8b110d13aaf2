// Stand-in for Xamarin.Essentials' AppInfo and VersionTracking: the served package's
// netstandard build throws for both, since their real code is per device. The theme is Light;
// the version is the app's android:versionName from 002's AndroidManifest.xml.
using System;
using System.IO;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public enum AppTheme
    {
        Unspecified,
        Light,
        Dark
    }

    public static class AppInfo
    {
        public static AppTheme RequestedTheme => AppTheme.Light;
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => VersionName();

        public static string CurrentBuild => VersionName();

        static string VersionName()
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            return (string)XDocument.Load(ManifestPath()).Root.Attribute(android + "versionName");
        }

        // The manifest is found through APPROVALCENTER_MANIFEST, else by walking up from the
        // program's folder to the checkout that holds ApprovalCenter.Droid.
        static string ManifestPath()
        {
            var path = Environment.GetEnvironmentVariable("APPROVALCENTER_MANIFEST");
            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                path = Path.Combine(dir.FullName, "ApprovalCenter.Droid", "AndroidManifest.xml");
                if (File.Exists(path))
                {
                    return path;
                }
            }
            throw new FileNotFoundException("ApprovalCenter.Droid/AndroidManifest.xml");
        }
    }
}
