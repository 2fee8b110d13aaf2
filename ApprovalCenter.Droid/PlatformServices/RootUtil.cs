using System.Linq;
using Android.OS;

namespace ApprovalCenter.Droid.PlatformServices
{
    /// <summary>
    /// The usual signs of a rooted device: a build signed with test keys, or an su binary at one
    /// of Android's known paths.
    /// </summary>
    public static class RootUtil
    {
        static readonly string[] SuPaths =
        {
            "/system/app/Superuser.apk",
            "/system/bin/su",
            "/system/xbin/su",
            "/system/sd/xbin/su",
            "/system/bin/failsafe/su",
            "/data/local/su",
            "/data/local/bin/su",
            "/data/local/xbin/su",
            "/su/bin/su"
        };

        public static bool IsDeviceRooted()
        {
            string tags = Build.Tags;
            return (tags != null && tags.Contains("test-keys")) || SuPaths.Any(path => new Java.IO.File(path).Exists());
        }
    }
}
