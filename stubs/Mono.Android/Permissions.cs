// Stand-in for Mono.Android's Android.Manifest, AndroidX.Core's ActivityCompat and
// ContextCompat, Google Play services' AdvertisingIdClient and Plugin.Permissions'
// PermissionsImplementation (none served here). Permissions follow the phone's rules: one the
// manifest does not declare is denied; a declared install-time one is granted; a declared
// runtime one (the storage pair) is granted once the app requests it and the person allows it.
// Grants and the advertising id are kept in the device folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string RequestInstallPackages = "android.permission.REQUEST_INSTALL_PACKAGES";
        }
    }

    /// <summary>The device's permission state for the app.</summary>
    internal static class DevicePermissions
    {
        static readonly string[] RuntimePermissions =
        {
            Manifest.Permission.ReadExternalStorage,
            Manifest.Permission.WriteExternalStorage,
        };

        static readonly object s_lock = new object();

        static string GrantsFile => Path.Combine(Application.DeviceFolder, "permissions");

        public static Permission Check(string permission)
        {
            if (!AppManifest.Load().Permissions.Contains(permission))
            {
                return Permission.Denied;
            }
            if (!RuntimePermissions.Contains(permission))
            {
                return Permission.Granted;
            }
            lock (s_lock)
            {
                return File.Exists(GrantsFile) && File.ReadAllLines(GrantsFile).Contains(permission)
                    ? Permission.Granted
                    : Permission.Denied;
            }
        }

        /// <summary>The person allows every requested permission that the manifest declares.</summary>
        public static Permission[] Request(string[] permissions)
        {
            var declared = AppManifest.Load().Permissions;
            var allowed = permissions.Where(p => declared.Contains(p) && RuntimePermissions.Contains(p)).ToList();
            lock (s_lock)
            {
                var granted = File.Exists(GrantsFile) ? File.ReadAllLines(GrantsFile).ToList() : new List<string>();
                File.WriteAllLines(GrantsFile, granted.Union(allowed));
            }
            if (allowed.Count > 0)
            {
                Console.WriteLine("[device] permissions allowed: " + string.Join(", ", allowed));
            }
            return permissions.Select(Check).ToArray();
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return Android.DevicePermissions.Check(permission);
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Asks the person (who allows), then delivers the results to the activity's
        /// OnRequestPermissionsResult later on the UI loop, as Android does.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = Android.DevicePermissions.Request(permissions);
            var context = SynchronizationContext.Current;
            if (context == null)
            {
                activity.OnRequestPermissionsResult(requestCode, permissions, results);
            }
            else
            {
                context.Post(_ => activity.OnRequestPermissionsResult(requestCode, permissions, results), null);
            }
        }
    }
}

namespace Android.Gms.Ads.Identifier
{
    public class AdvertisingIdClient
    {
        static readonly object s_lock = new object();

        /// <summary>The device's advertising id: made once and kept in DEVICE/advertising_id.</summary>
        public static Info GetAdvertisingIdInfo(Context context)
        {
            string file = Path.Combine(Application.DeviceFolder, "advertising_id");
            lock (s_lock)
            {
                if (!File.Exists(file))
                {
                    File.WriteAllText(file, Guid.NewGuid().ToString());
                }
                return new Info(File.ReadAllText(file).Trim());
            }
        }

        public class Info
        {
            public Info(string id)
            {
                Id = id;
            }

            public string Id { get; }
        }
    }
}

namespace Plugin.Permissions
{
    /// <summary>
    /// Receives the activity's permission results. The Plugin.Permissions stand-in answers its own
    /// requests at once, so no request waits here; the latest result of each permission is kept.
    /// </summary>
    public class PermissionsImplementation
    {
        readonly Dictionary<string, Permission> _results = new Dictionary<string, Permission>();

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public IReadOnlyDictionary<string, Permission> Results
        {
            get
            {
                lock (_results)
                {
                    return new Dictionary<string, Permission>(_results);
                }
            }
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            lock (_results)
            {
                for (int i = 0; i < permissions.Length && i < grantResults.Length; i++)
                {
                    _results[permissions[i]] = grantResults[i];
                }
            }
        }
    }
}
