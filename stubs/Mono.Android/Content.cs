// Stand-in for Mono.Android's Android.Content, Android.Content.PM and Android.Content.Res (no
// Android SDK here): the context with the app's package name, version and resources from 002's
// AndroidManifest.xml, intents, and the phone's display. Starting an install or view intent
// reports it (the device's installer is not rebuilt) and keeps it in Context.StartedIntents.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public class Context
    {
        const int KeptIntents = 20;
        static readonly List<Intent> s_intents = new List<Intent>();

        /// <summary>The intents started on this device, oldest first (the last 20).</summary>
        public static IReadOnlyList<Intent> StartedIntents
        {
            get
            {
                lock (s_intents)
                {
                    return s_intents.ToList();
                }
            }
        }

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => AppManifest.Load().Package;

        public virtual PackageManager PackageManager => new PackageManager();

        public virtual Resources Resources => Resources.System;

        /// <summary>
        /// Hands the intent to the device: the line "[device] install: FILE" (or view) is written,
        /// and the intent is kept in StartedIntents.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            lock (s_intents)
            {
                s_intents.Add(intent);
                if (s_intents.Count > KeptIntents)
                {
                    s_intents.RemoveAt(0);
                }
            }
            string verb = intent.Action == Intent.ActionInstallPackage ? "install"
                : intent.Action == Intent.ActionView ? "view"
                : intent.Action;
            string target = intent.Data == null ? "" : intent.Data.GetFile() ?? intent.Data.ToString();
            Console.WriteLine("[device] " + verb + ": " + target);
        }

        public void StartActivity(Type type)
        {
            Android.App.Activity.StartActivityHook(type);
        }
    }

    public class Intent
    {
        public const string ActionInstallPackage = "android.intent.action.INSTALL_PACKAGE";
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>The file that Data names (a file: URI or one from FileProvider), else null.</summary>
        public string DataFile => Data?.GetFile();

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1
    }

    public class DialogClickEventArgs : EventArgs
    {
        public const int ButtonPositive = -1;

        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    /// <summary>
    /// 002's AndroidManifest.xml as the device installed it: package, versionName, the
    /// uses-permission names and the FileProvider declarations. Read again when the file or
    /// its path changes.
    /// </summary>
    internal sealed class AppManifest
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static AppManifest s_loaded;

        public string Path { get; private set; }
        public DateTime Written { get; private set; }
        public string Package { get; private set; }
        public string VersionName { get; private set; }
        public List<string> Permissions { get; private set; }
        public XElement Root { get; private set; }

        public static AppManifest Load()
        {
            string path = Android.App.Application.ManifestPath;
            DateTime written = File.GetLastWriteTimeUtc(path);
            var loaded = s_loaded;
            if (loaded != null && loaded.Path == path && loaded.Written == written)
            {
                return loaded;
            }
            var root = XDocument.Load(path).Root;
            loaded = new AppManifest
            {
                Path = path,
                Written = written,
                Root = root,
                Package = (string)root.Attribute("package"),
                VersionName = (string)root.Attribute(AndroidNs + "versionName"),
                Permissions = root.Elements("uses-permission")
                    .Select(e => (string)e.Attribute(AndroidNs + "name"))
                    .Where(n => n != null)
                    .ToList(),
            };
            s_loaded = loaded;
            return loaded;
        }

        /// <summary>
        /// The paths file (res/xml/NAME.xml) that the provider with this authority names in its
        /// FILE_PROVIDER_PATHS meta-data, or null when no provider has the authority.
        /// </summary>
        public string ProviderPathsFile(string authority)
        {
            foreach (var provider in Root.Descendants("provider"))
            {
                var authorities = ((string)provider.Attribute(AndroidNs + "authorities") ?? "")
                    .Replace("${applicationId}", Package)
                    .Split(';');
                if (!authorities.Contains(authority))
                {
                    continue;
                }
                var meta = provider.Elements("meta-data")
                    .FirstOrDefault(m => (string)m.Attribute(AndroidNs + "name") == "android.support.FILE_PROVIDER_PATHS");
                var resource = meta == null ? null : (string)meta.Attribute(AndroidNs + "resource");
                if (resource == null || !resource.StartsWith("@xml/"))
                {
                    return null;
                }
                return ResourceFile("xml", resource.Substring("@xml/".Length) + ".xml");
            }
            return null;
        }

        /// <summary>A file in the app's Resources folder, beside the manifest or one folder up.</summary>
        public string ResourceFile(string kind, string name)
        {
            string dir = System.IO.Path.GetDirectoryName(Path);
            string path = System.IO.Path.Combine(dir, "Resources", kind, name);
            if (!File.Exists(path))
            {
                string up = System.IO.Path.Combine(dir, "..", "Resources", kind, name);
                if (File.Exists(up))
                {
                    path = System.IO.Path.GetFullPath(up);
                }
            }
            return path;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1
    }

    public class PackageInfo
    {
        public string PackageName { get; internal set; }

        public string VersionName { get; internal set; }
    }

    /// <summary>Knows the one app installed from 002's manifest.</summary>
    public class PackageManager
    {
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var manifest = AppManifest.Load();
            if (packageName != manifest.Package)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo { PackageName = manifest.Package, VersionName = manifest.VersionName };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        /// <summary>The phone's resources: a 1080 x 2340 px display at density 3 (360 x 780 dp).</summary>
        public static Resources System { get; } = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics
        {
            WidthPixels = 1080,
            HeightPixels = 2340,
            Density = 3f,
            ScaledDensity = 3f,
        };
    }
}
